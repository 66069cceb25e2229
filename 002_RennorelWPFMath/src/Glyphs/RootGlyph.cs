/*
 * Shows a small editor at the top left, a √ character, and a larger editor whose top border forms
 * the bar over it. Children[0] is the small editor and Children[1] the one under the bar. Typed
 * text is ignored.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Rennorel.WPF.Math.Glyphs
{
    [GlyphMarker('√', "rt")]
    internal class RootGlyph : Glyph
    {
        internal RootGlyph(EquationEditor parent)
            : base(parent)
        {
            StackPanel layout = new StackPanel();
            layout.Orientation = Orientation.Horizontal;

            EquationEditor in_root = parent.CreateChildEditor(this);
            in_root.HorizontalAlignment = HorizontalAlignment.Left;
            in_root.VerticalAlignment = VerticalAlignment.Top;
            // Negative left and top margins pull the small editor up and into the corner of the
            // sign.
            in_root.Margin = new Thickness(-1, -4, 0, 0);
            in_root.FontSize = MiniFontSize;

            this.Children.Add(in_root);
            layout.Children.Add(this.Children.Last());
            // The -4 left margin slides the sign under the small editor, and the 3-unit top margin
            // lowers it toward the bar.
            layout.Children.Add(new TextBlock() { Text = "√", Margin = new Thickness(-4, 3, 0, 0) });

            EquationEditor under_root = parent.CreateChildEditor(this);
            under_root.Margin = new Thickness(0, 1, 0, 0);
            under_root.VerticalAlignment = VerticalAlignment.Top;
            under_root.HorizontalAlignment = HorizontalAlignment.Left;
            under_root.FontSize = MediumFontSize;
            under_root.BorderBrush = Brushes.Black;
            // A 1-unit black top border draws the bar across the editor's width, and the 2-unit
            // top padding keeps the content off it.
            under_root.BorderThickness = new Thickness(0, 1, 0, 0);
            under_root.Padding = new Thickness(0, 2, 0, 0);

            this.Children.Add(under_root);
            layout.Children.Add(this.Children.Last());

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
