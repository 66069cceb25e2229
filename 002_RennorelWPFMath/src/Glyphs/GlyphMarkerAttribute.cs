/*
 * Tags a glyph class with a character that CreateGlyph maps to it and with the XML element name it
 * is written under. AllowMultiple lets one class claim many characters.
 */
using System;

namespace Rennorel.WPF.Math.Glyphs
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    internal class GlyphMarkerAttribute : Attribute
    {
        public char Marker
        {
            get;
            set;
        }
    
        public string SerializeMarker
        {
            get;
            set;
        }

        public GlyphMarkerAttribute(char marker, string serializeMarker)
        {
            this.Marker = marker;
            this.SerializeMarker = serializeMarker;
        }
    }
}
