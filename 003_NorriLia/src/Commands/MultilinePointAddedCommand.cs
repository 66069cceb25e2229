/*
 * Reverses or repeats the adding of one vertex at the end of a multi-line. Undo removes the last
 * point and Redo appends the stored point again. Each one redraws the selector of a selected tool
 * and sends a MultiLinePointOperation naming the tool.
 */
using System.Windows;
using NorriLia.App.Protocol;
using NorriLia.Tools;
namespace NorriLia.Commands
{
    internal class MultilinePointAddedCommand : Command
    {
        private Point p;
        private MultiLine tool;
        public override void Execute()
        {
        }
        public override void Undo()
        {
            // This assumes the stored point is still the last one, because it removes whatever
            // point is last at that moment.
            this.tool.RemoveLastPoint();
            if (tool.BoardParent.SelectedTools.Contains(tool))
            {
                tool.HideSelector();
                tool.ShowSelector();
            }
            // The removal message sets no coordinates, unlike the VertexAdded message sent in
            // Redo.
            tool.BoardParent.SkypeSession.SendMessage(new MultiLinePointOperation()
            {
                ToolName = this.tool.ToolName,
                PointOperation = MultiLinePointOperation.Operation.VertexRemoved
            });
        }
        public override void Redo()
        {
            this.tool.AddLastPoint(p);
            if (tool.BoardParent.SelectedTools.Contains(tool))
            {
                tool.HideSelector();
                tool.ShowSelector();
            }
            tool.BoardParent.SkypeSession.SendMessage(new MultiLinePointOperation()
            {
                ToolName = this.tool.ToolName,
                PointOperation = MultiLinePointOperation.Operation.VertexAdded,
                X = p.X,
                Y = p.Y
            });
        }
        public MultilinePointAddedCommand(MultiLine ml, Point p)
            : base()
        {
            this.p = p;
            this.tool = ml;
        }
    }
}
