/*
 * Builds a structural glyph that stacks two child equation editors vertically, one above the
 * other, with a thin invisible spacer between them. Both editors use the small font. Typed text is
 * ignored, so the content lives only in the two editors. Children keeps them in top-then-bottom
 * order, which the base class relies on when writing and reloading them.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Rennorel.WPF.Math.Glyphs
{
    [GlyphMarker('_', "ab")]
    internal class AboveBelowGlyph : Glyph
    {
        internal AboveBelowGlyph(EquationEditor parent)
            : base(parent)
        {
            StackPanel layout = new StackPanel();

            // Children[0] is the top editor. The same instance goes into the layout, so the
            // Children list and the visuals refer to one object.
            this.Children.Add(parent.CreateChildEditor(this));
            layout.Children.Add(this.Children.Last());
            this.Children.Last().HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            this.Children.Last().VerticalAlignment = System.Windows.VerticalAlignment.Top;
            this.Children.Last().FontSize = MiniFontSize;
            // The 2-unit transparent bar only adds a gap. Its MinWidth of 5 keeps the stack at
            // least that wide when both editors are empty.
            layout.Children.Add(new Rectangle()
            {
                Height = 2,
                Fill = Brushes.Transparent,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                MinWidth = 5
            });

            this.Children.Add(parent.CreateChildEditor(this));
            layout.Children.Add(this.Children.Last());
            this.Children.Last().HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            this.Children.Last().VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            this.Children.Last().FontSize = MiniFontSize;

            // Replaces the base one-space placeholder, so the parent shows this stack instead.
            this.UIHolder = layout;
        }

        public override bool IsOperator
        {
            get { return false; }
        }

        public override void TextInputing(string args)
        {

        }
    }
}
