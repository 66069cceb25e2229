/*
 * Places a large ∑ in a column between a small editor above and one below, with a full-size editor
 * to the right of the column. Children runs above, below, right, and the base class writes and
 * pairs the children back on load in that order. Typed text does nothing here.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Rennorel.WPF.Math.Glyphs
{
    [GlyphMarker('∑', "sum")]
    internal class SumGlyph : Glyph
    {
        internal SumGlyph(EquationEditor parent)
            : base(parent)
        {
            StackPanel layout = new StackPanel();
            layout.Orientation = Orientation.Horizontal;
            layout.Margin = new Thickness(3, 0, 3, 0);

            // Vertical stack: above editor, 28-point sign, below editor, each centered
            // horizontally.
            StackPanel up = new StackPanel();

            this.Children.Add(parent.CreateChildEditor(this));
            up.Children.Add(this.Children.Last());
            this.Children.Last().FontSize = MiniFontSize;
            this.Children.Last().HorizontalAlignment = HorizontalAlignment.Center;

            up.Children.Add(new TextBlock()
            {
                Text = '∑'.ToString(),
                FontSize = 28
            });

            this.Children.Add(parent.CreateChildEditor(this));
            up.Children.Add(this.Children.Last());
            this.Children.Last().FontSize = MiniFontSize;
            this.Children.Last().HorizontalAlignment = HorizontalAlignment.Center;

            layout.Children.Add(up);


            // Children[2], the right editor, keeps its inherited font size and centers vertically
            // beside the column.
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
