/*
 * Undoes or redoes the move of a single point in a path geometry. The moved point is held as an
 * object that is either a LineSegment, whose Point is changed, or otherwise a PathFigure, whose
 * StartPoint is changed; the two private properties cast it with as. After the write, the selector
 * is refreshed and the tool's geometry is sent through the board, which requires the tool to be a
 * PointShape.
 */
using System.Windows.Media;
using System.Windows;
namespace NorriLia.Commands
{
    public class PointMovedCommand : Command
    {
        private PathFigure PathFigure
        {
            get
            {
                return pathFigureOrLineSegment as System.Windows.Media.PathFigure;
            }
        }
        private LineSegment LineSegment
        {
            get
            {
                return pathFigureOrLineSegment as System.Windows.Media.LineSegment;
            }
        }
        /// <summary>
        /// Must be a LineSegment or a PathFigure. The LineSegment check runs first, and anything
        /// else falls to the PathFigure branch.
        /// </summary>
        private object pathFigureOrLineSegment;
        private System.Windows.Point oldPoint;
        private System.Windows.Point newPoint;
        private NorriLia.Tools.ITool tool;
        public override void Execute()
        {
        }
        public override void Undo()
        {
            if (LineSegment != null)
            {
                this.LineSegment.Point = this.oldPoint;
            }
            else
            {
                this.PathFigure.StartPoint = this.oldPoint;
            }
            // Hiding and then showing the selector redraws its handles at the changed point; an
            // unselected tool (or one a partner removed) has none to redraw.
            if (this.tool.BoardParent.SelectedTools.Contains(this.tool))
            {
                this.tool.HideSelector();
                this.tool.ShowSelector();
            }
            // The cast throws InvalidCastException when the tool is not a PointShape, so only
            // point-based tools can be recorded in this command.
            this.tool.BoardParent.SendGeometry((NorriLia.Tools.PointShape)this.tool);
        }
        public override void Redo()
        {
            if (LineSegment != null)
            {
                this.LineSegment.Point = this.newPoint;
            }
            else
            {
                this.PathFigure.StartPoint = this.newPoint;
            }
            if (this.tool.BoardParent.SelectedTools.Contains(this.tool))
            {
                this.tool.HideSelector();
                this.tool.ShowSelector();
            }
            this.tool.BoardParent.SendGeometry((NorriLia.Tools.PointShape)this.tool);
        }
        public PointMovedCommand(NorriLia.Tools.ITool tool, object pathFigureOrLineSegment, System.Windows.Point oldPoint, System.Windows.Point newPoint)
            : base()
        {
            this.pathFigureOrLineSegment = pathFigureOrLineSegment;
            this.oldPoint = oldPoint;
            this.newPoint = newPoint;
            this.tool = tool;
        }
    }
}
