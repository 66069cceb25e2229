/*
 * Hosts an equation editor as a board tool whose Text is the editor's content serialized as
 * unformatted XML. Each editor change is broadcast over the board's session with that XML and the
 * tool name. BeginTextEditing records the current text and turns on edit mode. EndTextEditing
 * turns it off and runs a TextChangedCommand with the new and recorded text through the board's
 * undo/redo service, so the two calls must come in that order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Rennorel.WPF.Math;
using System.Windows.Media;
using NorriLia.App;
using NorriLia.Commands;
using NorriLia.Drawing;
using NorriLia.Drawing.IO;

namespace NorriLia.Tools
{
    [ToolAttribute(Tool.Equation)]
    public partial class Equation : ToolBase, ITextTool, IVersionedLoadSave
    {
        /// <summary>
        /// Text captured by BeginTextEditing and passed to the undo command as the prior value; it
        /// stays null until editing has begun once.
        /// </summary>
        string oldText;

        public Equation()
        {
            InitializeComponent();

            this.editor.EquationChanged += (obj, e) =>
            {
            	// Fires on every edit, so BoardParent must be set before the user types; the sent
            	// text is the same serialization that Text returns.
            	BoardParent.SkypeSession.SendMessage(new NorriLia.App.Protocol.ObjectTextChanging() {
	            	Text = editor.Serialize().ToString(SaveOptions.DisableFormatting),
	            	Name = ToolName
				});
            };
        }

        XElement IVersionedLoadSave._SaveV1()
        {
            var element = new XElement(Tool.Equation.ToString());
            IToolHelper.SerializeStandardParams(this, element);
            return element;
        }

        void IVersionedLoadSave._LoadV1(XElement element, Board parent)
        {
            IToolHelper.DeserializeStandardParams(this, element);
        }

        #region Overrides

        /// <summary>
        /// Stroke and fill setters discard their values and getters return fixed defaults, so
        /// styling an equation has no effect.
        /// </summary>
        public override double StrokeThickness
        {
            get { return default(double); }
            set { }
        }
        public override System.Windows.Media.Color StrokeColor
        {
            get { return default(System.Windows.Media.Color); }
            set { }
        }
        public override StrokeType StrokeType
        {
            get { return StrokeType.Solid; }
            set { }
        }
        public override System.Nullable<System.Windows.Media.Color> FillColor
        {
            get { return default(Nullable<System.Windows.Media.Color>); }
            set { }
        }
        /// <summary>
        /// After insertion the equation opens for editing, gets selected, and the active tool
        /// switches back to Selector.
        /// </summary>
        internal override void OnInsertedAction(OnInsertedActionParams prms)
        {
            BeginTextEditing();
            prms.SelectControl = true;
            MainWindow.ViewModel.SelectedTool = Tool.Selector;
        }

        #endregion

        #region ITextTool stuff

        public void BeginTextEditing()
        {
            oldText = Text;

            editor.IsInEditMode = true;
            editor.Focus();
        }

        public void EndTextEditing()
        {
            editor.IsInEditMode = false;

            TextChangedCommand command = new TextChangedCommand(this, Text, oldText);
            this.BoardParent.UndoRedoService.Execute(command);
        }

        #endregion

        public string Text
        {
            get { return editor.Serialize().ToString(SaveOptions.DisableFormatting); }
            set 
            {
                // Blank or whitespace text clears the editor instead of being parsed; any other
                // text must be well-formed XML or XElement.Parse throws.
                if (!String.IsNullOrWhiteSpace(value))
                    editor.Deserialize(XElement.Parse(value));
                else
                    editor.Clear();
            }
        }

        public void InsertGlyph(char marker)
        {
            this.editor.InsertGlyph(marker);
        }

    }
}
