/*
 * Shows a function name in a TextBlock followed by one child editor in a horizontal row. The name
 * is chosen from the first character passed to TextInputing. It is written to and read from an fnc
 * attribute, next to the child editor element that the base class handles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Rennorel.WPF.Math.Glyphs
{
    [GlyphMarker('首', "fnc")]
    [GlyphMarker('馕', "fnc")]
    [GlyphMarker('馗', "fnc")]
    [GlyphMarker('馓', "fnc")]
    [GlyphMarker('馒', "fnc")]
    [GlyphMarker('馑', "fnc")]
    [GlyphMarker('馘', "fnc")]
    [GlyphMarker('馔', "fnc")]
    internal class FuncGlyph : Glyph
    {
        /// <summary>
        /// Starts with empty text and stays empty until TextInputing receives a listed character or
        /// Deserialize reads a name.
        /// </summary>
        private TextBlock funcName = new TextBlock();

        internal FuncGlyph(EquationEditor parent)
            : base(parent)
        {
            StackPanel layout = new StackPanel();
            layout.Orientation = Orientation.Horizontal;

            layout.Children.Add(funcName);
            funcName.Margin = new Thickness(3, 0, 3, 0);

            EquationEditor editor = parent.CreateChildEditor(this);
            editor.Margin = new Thickness(0, 0, 3, 0);
            this.Children.Add(editor);
            layout.Children.Add(editor);

            this.UIHolder = layout;
        }

        public override bool IsOperator
        {
            get { return false; }
        }

        public override void TextInputing(string args)
        {
            // Only args[0] is looked at; for example "馘" sets the name to sin. An empty string
            // throws IndexOutOfRangeException, and an unlisted first character leaves the current
            // name unchanged.
            switch(args[0])
            {
                case '馘': funcName.Text = "sin"; break;
                case '馗': funcName.Text = "cos"; break;
                case '首': funcName.Text = "tan"; break;
                case '馕': funcName.Text = "cotg"; break;
                case '馔':funcName.Text = "arcsin";break;
                case '馓': funcName.Text = "arccos"; break;
                case '馒': funcName.Text = "arctan"; break;
                case '馑': funcName.Text = "lim"; break;
            }
        }

        internal override void Serialize(XElement parent)
        {
            // The base writes the child editor element first, then the name is added as an
            // attribute on the same element, e.g. fnc="sin".
            base.Serialize(parent);
            parent.Add(new XAttribute("fnc", funcName.Text));
        }

        internal override void Deserialize(XElement data)
        {
            base.Deserialize(data);
            // Throws NullReferenceException if the element has no fnc attribute. Any text is
            // accepted, not only the names from the switch.
            funcName.Text = data.Attribute("fnc").Value;
        }
    }
}
