/*
 * A text glyph for the listed operator characters, marked as an operator and given 3-unit side
 * margins. Every one of them is written under the element name o.
 */
using System.Windows;
using System.Windows.Controls;

namespace Rennorel.WPF.Math.Glyphs
{
    [GlyphMarker('⇓', "o")]
    [GlyphMarker('⇒', "o")]
    [GlyphMarker('+', "o")]
    [GlyphMarker('-', "o")]
    [GlyphMarker('⇐', "o")]
    [GlyphMarker('⇔', "o")]
    [GlyphMarker('*', "o")]
    [GlyphMarker('⊘', "o")]
    [GlyphMarker('⇑', "o")]
    [GlyphMarker('=', "o")]
    [GlyphMarker('÷', "o")]
    [GlyphMarker('⨉', "o")]
    internal class OperatorGlyph : TextGlyph
    {
        /// <summary>
        /// The TextGlyph constructor runs first, so UIHolder is already a TextBlock when its margin
        /// is set.
        /// </summary>
        internal OperatorGlyph(EquationEditor parent)
            :base(parent)
        {
            (this.UIHolder as TextBlock).Margin = new Thickness(3, 0, 3, 0);
        }

        public override bool IsOperator
        {
            get { return true; }
        }
    }
}
