/*
 * Restores or reapplies the three points of one segment of a freehand line after an edit that
 * already happened, so Execute is empty. Undo and Redo write the stored points into the segment,
 * redraw the selector if the tool is selected, and then pass the tool to the board's SendGeometry.
 */
using System.Collections.Generic;
using System.Windows;
using NorriLia.Tools;
namespace NorriLia.Commands
{
    public class FreehandPointChangeCommand : Command
    {
        private NorriLia.Tools.FreehandLine tool;
        /// <summary>
        /// oldPoints and newPoints must each hold at least three points, in the order Point1,
        /// Point2, Point3; with fewer, the indexing in Undo or Redo throws.
        /// </summary>
        private System.Collections.Generic.List<Point> oldPoints = new List<Point>();
        private System.Collections.Generic.List<Point> newPoints = new List<Point>();
        /// <summary>
        /// segmentId indexes tool.Segments and must still be a valid index whenever Undo or Redo
        /// runs.
        /// </summary>
        private int segmentId = 0;
        public override void Execute()
        {
        }
        public override void Undo()
        {
            tool.Segments[segmentId].Point1 = this.oldPoints[0];
            tool.Segments[segmentId].Point2 = this.oldPoints[1];
            tool.Segments[segmentId].Point3 = this.oldPoints[2];
            // The selector of a selected tool is redrawn so its handles follow the changed points.
            if (tool.BoardParent.SelectedTools.Contains(tool))
            {
                tool.HideSelector();
                tool.ShowSelector();
            }
            tool.BoardParent.SendGeometry(tool);
        }
        public override void Redo()
        {
            tool.Segments[segmentId].Point1 = this.newPoints[0];
            tool.Segments[segmentId].Point2 = this.newPoints[1];
            tool.Segments[segmentId].Point3 = this.newPoints[2];
            if (tool.BoardParent.SelectedTools.Contains(tool))
            {
                tool.HideSelector();
                tool.ShowSelector();
            }
            tool.BoardParent.SendGeometry(tool);
        }
        public FreehandPointChangeCommand(NorriLia.Tools.FreehandLine tool, System.Collections.Generic.List<Point> oldPoints, System.Collections.Generic.List<Point> newPoints, int segmentId)
            : base()
        {
            this.tool = tool;
            this.oldPoints = oldPoints;
            this.newPoints = newPoints;
            this.segmentId = segmentId;
        }
    }
}
