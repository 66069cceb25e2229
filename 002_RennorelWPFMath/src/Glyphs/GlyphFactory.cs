/*
 * Maps input characters and XML element names to glyph types. A static constructor scans the
 * assembly once for Glyph subclasses and reads their GlyphMarker attributes into two tables.
 * CreateGlyph and DeserializeGlyph then build instances through the non-public constructor that
 * takes the parent editor. SerializeGlyph wraps a glyph's own output in an element named after its
 * type. Unknown characters or element names fall back to a TextGlyph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Rennorel.WPF.Math.Glyphs
{
    internal static class GlyphFactory
    {
        /// <summary>
        /// Input character to glyph type; each character maps to one type.
        /// </summary>
        static Dictionary<char, Type> glyphs = new Dictionary<char, Type>();
        /// <summary>
        /// Glyph type to the element name it is written under.
        /// </summary>
        static Dictionary<Type, string> serializeMarkers = new Dictionary<Type, string>();

        static GlyphFactory()
        {
            foreach (Type type in typeof(GlyphFactory).Assembly.GetTypes())
            {
                if (type.IsSubclassOf(typeof(Glyph)) && type != typeof(Glyph))
                {
                    object[] attributes = type.GetCustomAttributes(typeof(GlyphMarkerAttribute), true);
                    if (attributes != null && attributes.Length > 0)
                    {
                        foreach (var att in attributes)
                        {
                            // If two types claim the same character, the type enumerated first
                            // keeps it and later claims are silently skipped.
                            if (!glyphs.ContainsKey((att as GlyphMarkerAttribute).Marker))
                            {
                                glyphs.Add((att as GlyphMarkerAttribute).Marker, type);
                            }
                            // Only one name is kept per type, taken from the first attribute
                            // returned.
                            if (!serializeMarkers.ContainsKey(type))
                            {
                                serializeMarkers.Add(type, (att as GlyphMarkerAttribute).SerializeMarker);
                            }
                        }
                    }
                }
            }
        }

        public static Glyph CreateGlyph(char marker, EquationEditor parent)
        {
            if (glyphs.ContainsKey(marker))
            {
                // Requires a non-public instance constructor taking exactly one EquationEditor. A
                // type with only a public one yields null here, and Invoke then throws.
                ConstructorInfo constructor = glyphs[marker].GetConstructor(
                    BindingFlags.NonPublic | BindingFlags.Instance,
                    null, new Type[] { typeof(EquationEditor) }, null);

                return constructor.Invoke(new object[] { parent }) as Glyph;
            }
            else
            {
                // Any character without a marker, such as a plain letter, becomes a TextGlyph that
                // starts with empty text.
                return new TextGlyph(parent);
            }
        }

        public static XElement SerializeGlyph(Glyph glyph)
        {
            // Throws KeyNotFoundException for a glyph type with no marker. An OperatorGlyph whose
            // text is "+" comes out as <o>+</o>.
            var serialized = new XElement(serializeMarkers[glyph.GetType()]);
            glyph.Serialize(serialized);
            return serialized;
        }

        public static Glyph DeserializeGlyph(XElement glyphElement, EquationEditor parent)
        {
            string glyphMarker = glyphElement.Name.LocalName;
            if (serializeMarkers.ContainsValue(glyphMarker))
            {
                // If more than one type used the same name, First would pick whichever comes first
                // in the dictionary.
                Type glyphType = (from i in serializeMarkers where i.Value == glyphMarker select i).First().Key;

                ConstructorInfo constructor = glyphType.GetConstructor(
                    BindingFlags.NonPublic | BindingFlags.Instance,
                    null, new Type[] { typeof(EquationEditor) }, null);

                var glyph = constructor.Invoke(new object[] { parent }) as Glyph;
                glyph.Deserialize(glyphElement);
                return glyph;
            }
            else
            {
                // An unknown element name yields an empty TextGlyph, and the element's content is
                // not read.
                return new TextGlyph(parent);
            }
        }
    }
}
