/*
 * Gives the listed letters and logic symbols their own glyph type, which behaves exactly like
 * TextGlyph. It shows whatever text TextInputing sets, highlights when selected, and stores that
 * text as element content. The only difference is the element name gr, which DeserializeGlyph maps
 * back to this type.
 */
namespace Rennorel.WPF.Math.Glyphs
{
    [GlyphMarker('λ', "gr")]
    [GlyphMarker('ο', "gr")]
    [GlyphMarker('π', "gr")]
    [GlyphMarker('ρ', "gr")]
    [GlyphMarker('ς', "gr")]
    [GlyphMarker('σ', "gr")]
    [GlyphMarker('τ', "gr")]
    [GlyphMarker('υ', "gr")]
    [GlyphMarker('φ', "gr")]
    [GlyphMarker('χ', "gr")]
    [GlyphMarker('ψ', "gr")]
    [GlyphMarker('ω', "gr")]
    [GlyphMarker('ϊ', "gr")]
    [GlyphMarker('ϋ', "gr")]
    [GlyphMarker('ό', "gr")]
    [GlyphMarker('ύ', "gr")]
    [GlyphMarker('ώ', "gr")]
    [GlyphMarker('Ω', "gr")]
    [GlyphMarker('∃', "gr")]
    [GlyphMarker('∄', "gr")]
    [GlyphMarker('∀', "gr")]
    [GlyphMarker('∅', "gr")]
    [GlyphMarker('α', "gr")]
    [GlyphMarker('β', "gr")]
    [GlyphMarker('γ', "gr")]
    [GlyphMarker('δ', "gr")]
    [GlyphMarker('ε', "gr")]
    [GlyphMarker('ζ', "gr")]
    [GlyphMarker('η', "gr")]
    [GlyphMarker('ξ', "gr")]
    [GlyphMarker('ι', "gr")]
    [GlyphMarker('κ', "gr")]
    [GlyphMarker('θ', "gr")]
    [GlyphMarker('μ', "gr")]
    [GlyphMarker('ν', "gr")]
    internal class SpecialCharGlyph : TextGlyph
    {
        /// <summary>
        /// Adds nothing beyond the base constructor. Because all these characters share the name
        /// gr, only the stored text tells them apart.
        /// </summary>
        internal SpecialCharGlyph(EquationEditor parent)
            : base(parent)
        {
        }
    }
}
