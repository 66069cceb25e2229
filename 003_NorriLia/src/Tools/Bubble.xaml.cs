/*
 * Bubble is a text-bearing drawing tool: its stroke and fill properties are forwarded to the
 * `geometry` element, and its text lives in `editor`. Text editing is bracketed. BeginTextEditing
 * records the current text, and EndTextEditing turns the change into an undoable command, so Begin
 * must run before End. While the user types, each intermediate text is sent to the board's
 * session. Saving and loading cover only the standard tool parameters.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorriLia.App.Protocol;
using NorriLia.Commands;
using NorriLia.Drawing;
using NorriLia.Drawing.IO;
using System.Xml.Linq;
using System.Windows.Controls.Primitives;
using NorriLia.WPF.UI;
using NorriLia.WPF;
using NorriLia.App;

namespace NorriLia.Tools
{
    [Tool(Tool.Bubble)]
    public partial class Bubble : ToolBase, ITextTool, IVersionedLoadSave
    {
        public Bubble()
        {
            InitializeComponent();
        }

        public override double StrokeThickness
        {
            get
            {
                // Thickness is stored only on `geometry`, so this tool keeps no separate copy.
                return geometry.StrokeThickness;
            }
            set
            {
                geometry.StrokeThickness = value;
            }
        }

        public override Color StrokeColor
        {
            get
            {
                // A non-solid brush cannot be expressed as one color, so it reads back as
                // transparent.
                if (geometry.Stroke is SolidColorBrush)
                    return (geometry.Stroke as SolidColorBrush).Color;
                else
                    return Brushes.Transparent.Color;
            }
            set
            {
                geometry.Stroke = new SolidColorBrush(value);
            }
        }

        public override StrokeType StrokeType
        {
            get
            {
                return strokeType;
            }
            set
            {
                // The chosen type is stored so the getter can return it, and the dash pattern on
                // `geometry` is rebuilt from the cached pattern for that type.
                strokeType = value;
                geometry.StrokeDashArray = new DoubleCollection(StrokeTypeCache.Get(strokeType));
            }
        }

        public override Color? FillColor
        {
            get
            {
                // This getter never returns null; a fill set to null reads back as the transparent
                // color.
                if (geometry.Fill is SolidColorBrush)
                    return (geometry.Fill as SolidColorBrush).Color;
                else
                    return Brushes.Transparent.Color;
            }
            set
            {
                if (value != null)
                    geometry.Fill = new SolidColorBrush(value.Value);
                else
                    geometry.Fill = Brushes.Transparent;
            }
        }

        #region ITextTool Members

        /// <summary>
        /// Text captured at BeginTextEditing, used as the undo value when editing ends.
        /// </summary>
        private string oldText;

        public void BeginTextEditing()
        {
            oldText = Text;
            editor.IsInEditMode = true;
        }

        public void EndTextEditing()
        {
            editor.IsInEditMode = false;

            // The command carries both new and old text, and running it through the board's
            // undo/redo service makes the edit undoable.
            TextChangedCommand command = new TextChangedCommand(this, Text, oldText);
            BoardParent.UndoRedoService.Execute(command);
        }

        public string Text
        {
            get
            {
                return editor.Text;
            }
            set
            {
                editor.Text = value;
            }
        }
        #endregion

        private void editor_TextChanging(string text)
        {
            // Raised while typing is still in progress, so others see the text before
            // EndTextEditing commits it.
            BoardParent.SkypeSession.SendMessage(new ObjectTextChanging() { Name = ToolName, Text = text });
        }

        #region IVersionedLoadSave Members

        XElement IVersionedLoadSave._SaveV1()
        {
            XElement element = new XElement(Tool.Bubble.ToString());
            // Only the shared tool parameters are written; text is not stored separately here.
            IToolHelper.SerializeStandardParams(this, element);

            return element;
        }
        void IVersionedLoadSave._LoadV1(XElement element, Board parent)
        {
            IToolHelper.DeserializeStandardParams(this, element);
        }

        #endregion
    }
}
