/*
 * Shows a single line of text in a TextBlock that TextInputing overwrites, and highlights it
 * violet while selected. The text is saved as the element's text content, with no child elements.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows;
using System.Xml.Linq;

namespace Rennorel.WPF.Math.Glyphs
{
    [GlyphMarker('香', "t")]
    internal class TextGlyph : Glyph
    {
        internal TextGlyph(EquationEditor parent)
            : base(parent)
        {
            // Replaces the base one-space placeholder with an empty TextBlock, so a new glyph
            // shows nothing until text arrives.
            this.UIHolder = new TextBlock();
        }

        protected TextBlock InternalControl
        {
            get
            {
                return this.UIHolder as TextBlock;
            }
        }

        public override void TextInputing(string args)
        {
            // Replaces the whole text rather than appending to it.
            InternalControl.Text = args;
        }

        public override bool IsOperator
        {
            get { return false; }
        }

        protected override void OnDeselected()
        {
            InternalControl.Background = Brushes.Transparent;
        }

        protected override void OnSelected()
        {
            InternalControl.Background = Brushes.Violet;
        }

        internal override void Serialize(XElement parent)
        {
            // Writes only the text and skips the base child serialization, since text glyphs have
            // no children. For example, a TextGlyph holding "x" becomes <t>x</t> through
            // SerializeGlyph.
            parent.Value = InternalControl.Text;
        }

        internal override void Deserialize(XElement data)
        {
            InternalControl.Text = data.Value;
        }
    }
}
