/*
 * Draws a large ∫ with small editors above and below it, stacked in a column, and a normal-size
 * editor to the right. Children keeps the order above, below, right, which is the order used to
 * write and reload the child elements. Typed text is ignored, and IsOperator is always false.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Rennorel.WPF.Math.Glyphs
{
    [GlyphMarker('∫', "itgrl")]
    internal class IntegralGlyph : Glyph
    {
        internal IntegralGlyph(EquationEditor parent)
            : base(parent)
        {
            StackPanel layout = new StackPanel();
            layout.Orientation = Orientation.Horizontal;
            layout.Margin = new Thickness(3, 0, 3, 0);

            // The column: above editor, 28-point sign, below editor, each centered horizontally.
            StackPanel up = new StackPanel();

            this.Children.Add(parent.CreateChildEditor(this));
            up.Children.Add(this.Children.Last());
            this.Children.Last().FontSize = MiniFontSize;
            this.Children.Last().HorizontalAlignment = HorizontalAlignment.Center;

            up.Children.Add(new TextBlock()
            {
                Text = '∫'.ToString(),
                FontSize = 28
            });

            this.Children.Add(parent.CreateChildEditor(this));
            up.Children.Add(this.Children.Last());
            this.Children.Last().FontSize = MiniFontSize;
            this.Children.Last().HorizontalAlignment = HorizontalAlignment.Center;

            layout.Children.Add(up);


            // The right editor is not shrunk to MiniFontSize and is centered vertically on the
            // column's height.
            this.Children.Add(parent.CreateChildEditor(this));
            layout.Children.Add(this.Children.Last());
            this.Children.Last().HorizontalAlignment = HorizontalAlignment.Left;
            this.Children.Last().VerticalAlignment = System.Windows.VerticalAlignment.Center;

            this.UIHolder = layout;
        }

        public override void TextInputing(string args)
        {

        }

        public override bool IsOperator
        {
            get { return false; }
        }
    }
}
