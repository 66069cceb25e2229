/*
 * Restores or reapplies the fill colour, stroke colour, stroke thickness and stroke type of a set
 * of tools whose style was changed together. Each tool maps to a PropsChanged record holding the
 * old and new values. Undo writes the old values and Redo the new ones, and after each tool an
 * ObjectPropsChanged message is sent, built from the tool's current values. Execute does nothing.
 */
using System.Collections.Generic;
using System.Windows.Media;
using NorriLia.App.Protocol;
using NorriLia.Tools;
using NorriLia.Drawing;
namespace NorriLia.Commands
{
    public class PropsChangedCommand : Command
    {
        private System.Collections.Generic.Dictionary<NorriLia.Tools.ITool, PropsChanged> items = new System.Collections.Generic.Dictionary<NorriLia.Tools.ITool, PropsChanged>();
        public override void Execute()
        {
        }
        public override void Undo()
        {
            foreach (NorriLia.Tools.ITool tool in this.items.Keys)
            {
                tool.FillColor = this.items[tool].OldFillColor;
                tool.StrokeColor = this.items[tool].OldStrokeColor;
                tool.StrokeThickness = items[tool].OldStrokeThickness;
                tool.StrokeType = this.items[tool].OldStrokeType;
                // Colours and stroke type are sent as strings. A null fill colour is sent as an
                // empty string, while the stroke colour is a non-nullable Color and always yields
                // a value.
                tool.BoardParent.SkypeSession.SendMessage(new ObjectPropsChanged()
                {
                    FillColor = tool.FillColor.HasValue ? tool.FillColor.Value.ToString() : "",
                    Name = tool.ToolName,
                    StrokeColor = tool.StrokeColor.ToString(),
                    StrokeThickness = tool.StrokeThickness,
                    StrokeType = tool.StrokeType.ToString()
                });
            }
        }
        public override void Redo()
        {
            foreach (NorriLia.Tools.ITool tool in this.items.Keys)
            {
                tool.FillColor = this.items[tool].FillColor;
                tool.StrokeColor = this.items[tool].StrokeColor;
                tool.StrokeThickness = items[tool].StrokeThickness;
                tool.StrokeType = this.items[tool].StrokeType;
                tool.BoardParent.SkypeSession.SendMessage(new ObjectPropsChanged()
                {
                    FillColor = tool.FillColor.HasValue ? tool.FillColor.Value.ToString() : "",
                    Name = tool.ToolName,
                    StrokeColor = tool.StrokeColor.ToString(),
                    StrokeThickness = tool.StrokeThickness,
                    StrokeType = tool.StrokeType.ToString()
                });
            }
        }
        public PropsChangedCommand(System.Collections.Generic.Dictionary<NorriLia.Tools.ITool, PropsChanged> tools)
            : base()
        {
            this.items = tools;
        }
        /// <summary>
        /// FillColor and OldFillColor are nullable, so a tool can switch between having a fill and
        /// having none; the other three pairs are value types and always hold a value.
        /// </summary>
        public class PropsChanged
        {
            public double StrokeThickness { get; set; }
            public System.Windows.Media.Color StrokeColor { get; set; }
            public StrokeType StrokeType { get; set; }
            public Color? FillColor { get; set; }
            public double OldStrokeThickness { get; set; }
            public System.Windows.Media.Color OldStrokeColor { get; set; }
            public StrokeType OldStrokeType { get; set; }
            public Color? OldFillColor { get; set; }
        }
    }
}
