/*
 * A text box tool whose edits are sent live to the session and recorded as one undoable step per
 * editing pass. BeginTextEditing stores the current text and turns on edit mode. EndTextEditing
 * turns edit mode off and runs a TextChangedCommand with the new and stored texts through the
 * board's undo service, so the two must be called in that order. The stroke, fill and dash
 * settings pass through to the inner geometry.
 */
using NorriLia.Drawing.IO;
using System.Windows.Controls;
using NorriLia.Drawing;
using NorriLia.WPF.UI;
using System.Windows;
using System.Windows.Media;
using NorriLia.Commands;
using System.Xml.Linq;

namespace NorriLia.Tools
{
    [Tool(Tool.TextArea)]
    public partial class TextArea : ToolBase, ITextTool, IVersionedLoadSave
    {
        /// <summary>
        /// Holds the text as it was when editing began; it is null until BeginTextEditing has run
        /// once.
        /// </summary>
        string oldText;
        public TextArea()
        {
            InitializeComponent();
        }
        
        public override double StrokeThickness
        {
            get { return geometry.StrokeThickness; }
            set { this.geometry.StrokeThickness = value; }
        }
        public override System.Windows.Media.Color StrokeColor
        {
            get
            {
                return (geometry.Stroke as SolidColorBrush) != null ? (geometry.Stroke as SolidColorBrush).Color : Brushes.Transparent.Color;
            }
            set { geometry.Stroke = new SolidColorBrush(value); }
        }
        public override NorriLia.Drawing.StrokeType StrokeType
        {
            get { return strokeType; }
            set 
            {
                strokeType = value;
                geometry.StrokeDashArray = new DoubleCollection(StrokeTypeCache.Get(strokeType));
            }
        }
        public override System.Windows.Media.Color? FillColor
        {
            get
            {
                return (geometry.Fill as SolidColorBrush) != null
                    ? (geometry.Fill as SolidColorBrush).Color : Brushes.Transparent.Color;
            }
            set
            {
                // A null fill becomes the transparent brush, which the getter reports as the
                // transparent color rather than null.
                if (value != null)
                    geometry.Fill = new SolidColorBrush((Color)value);
                else 
                    geometry.Fill = Brushes.Transparent;
            }
        }

        public void BeginTextEditing()
        {
            this.oldText = this.Text;
            editor.IsInEditMode = true;
        }

        public void EndTextEditing()
        {
            editor.IsInEditMode = false;
            // The command carries the text from before and after editing, so undoing it brings
            // back what BeginTextEditing saved.
            TextChangedCommand cmd = new TextChangedCommand(this, Text, oldText);
            this.BoardParent.UndoRedoService.Execute(cmd);
        }

        public string Text
        {
            get { return editor.Text; }
            set { editor.Text = value; }
        }

        /// <summary>
        /// Each keystroke is sent to the session as it happens, as the other text tools do.
        /// </summary>
        private void editor_TextChanging(string text)
        {
            BoardParent.SkypeSession.SendMessage(new App.Protocol.ObjectTextChanging() { Name = ToolName, Text = text });
        }

        XElement IVersionedLoadSave._SaveV1()
        {
            // Only the standard parameters are written, and nothing specific to this class is
            // added.
            XElement el = new XElement(Tool.TextArea.ToString());
            this.SerializeStandardParams(el);
            return el;
        }

        void IVersionedLoadSave._LoadV1(XElement element, Board parent)
        {
            this.DeserializeStandardParams(element);
        }
    }
}
