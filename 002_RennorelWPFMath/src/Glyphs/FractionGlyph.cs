/*
 * Stacks a top editor over a 1-unit black bar over a bottom editor, both centered, with a 3-unit
 * margin on either side. Children[0] is the top editor and Children[1] the bottom one. Typed text
 * is ignored.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Rennorel.WPF.Math.Glyphs
{
    [GlyphMarker('/', "frct")]
    internal class FractionGlyph : Glyph
    {
        internal FractionGlyph(EquationEditor parent)
            : base(parent)
        {
            StackPanel layout = new StackPanel();
            layout.Margin = new Thickness(3, 0, 3, 0);

            this.Children.Add(parent.CreateChildEditor(this));
            layout.Children.Add(this.Children.Last());
            this.Children.Last().HorizontalAlignment = HorizontalAlignment.Center;

            // Stretch makes the bar as wide as the wider of the two editors. MinWidth 10 keeps it
            // visible when both are empty.
            layout.Children.Add(new Rectangle()
            {
                Height = 1,
                Fill = Brushes.Black,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                MinWidth = 10
            });

            this.Children.Add(parent.CreateChildEditor(this));
            layout.Children.Add(this.Children.Last());
            this.Children.Last().HorizontalAlignment = HorizontalAlignment.Center;
            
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
