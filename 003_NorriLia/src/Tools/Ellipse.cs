/*
 * Ellipse drawing tool whose stroke, dash and fill properties read and write the `geometry` shape,
 * while its text lives in the `editor` control. Text editing is a bracketed pair: BeginTextEditing
 * snapshots the current text and turns on edit mode, and EndTextEditing turns it off and pushes a
 * TextChangedCommand holding the new and old text through the board's undo/redo service. While
 * typing, each in-progress text is sent to the board's session as an ObjectTextChanging message.
 * Saving writes one element named after the tool with the standard parameters, and loading reads
 * those same parameters back.
 */
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml.Linq;
using NorriLia.Drawing.IO;

namespace NorriLia.Tools
{
    [ToolAttribute(Tool.Ellipse)]
    public partial class Ellipse : ToolBase, ITextTool, IVersionedLoadSave
    {
        /// <summary>
        /// Text captured by BeginTextEditing; EndTextEditing passes it as the old value, so undo
        /// restores what was there before editing began.
        /// </summary>
        private string oldText;

        public Ellipse()
        {
            this.InitializeComponent();
        }


        #region ToolBase Overrides

        public override double StrokeThickness
        {
            get
            {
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
                // Any brush that is not a SolidColorBrush, including null, is reported as the
                // transparent color instead of failing.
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

        public override Drawing.StrokeType StrokeType
        {
            get
            {
                return strokeType;
            }
            set
            {
                strokeType = value;

                // The cached dash pattern for the chosen type is wrapped in a new DoubleCollection
                // each time the type is set.
                geometry.StrokeDashArray = new DoubleCollection(Drawing.StrokeTypeCache.Get(strokeType));
            }
        }

        public override Color? FillColor
        {
            get
            {
                // Never yields null: setting null stores a transparent brush, which reads back as
                // the transparent color value.
                if (geometry.Fill is SolidColorBrush)
                    return (geometry.Fill as SolidColorBrush).Color;
                else
                    return Brushes.Transparent.Color;
            }
            set
            {
                if (value.HasValue)
                    geometry.Fill = new SolidColorBrush(value.Value);
                else
                    geometry.Fill = Brushes.Transparent;
            }
        }

        #endregion

        #region ITextTool

        public void BeginTextEditing()
        {
            oldText = Text;
            this.editor.IsInEditMode = true;
        }

        public void EndTextEditing()
        {
            editor.IsInEditMode = false;

            // The new text is read after edit mode ends and is paired with the snapshot from
            // BeginTextEditing.
            Commands.TextChangedCommand cmd = new Commands.TextChangedCommand(this, this.Text, oldText);
            BoardParent.UndoRedoService.Execute(cmd);
        }

        public string Text
        {
            get
            {
                return this.editor.Text;
            }
            set
            {
                this.editor.Text = value;
            }
        }

        private void editor_TextChanging(string text)
        {
            // Peers identify the shape by its tool name and receive each intermediate text, not
            // just the final one.
            BoardParent.SkypeSession.SendMessage(new App.Protocol.ObjectTextChanging()
            {
                Name = this.ToolName,
                Text = text
            });
        }
        #endregion

        #region IVersionedLoadSave

        XElement IVersionedLoadSave._SaveV1()
        {
            XElement elem = new XElement(Tool.Ellipse.ToString());

            IToolHelper.SerializeStandardParams(this, elem);

            return elem;
        }

        void IVersionedLoadSave._LoadV1(XElement element, Drawing.Board parent)
        {
            IToolHelper.DeserializeStandardParams(this, element);
        }

        #endregion
    }
}
