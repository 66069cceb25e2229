using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using NorriLia.Commands;
using NorriLia.Tools;

namespace NorriLia.Adorners
{
    /// <summary>
    /// The handle of one point of a PointShape's figure: the start point, or the point a segment
    /// ends at. A Bezier point also shows the control points next to it: its own segment's Point2
    /// and the next segment's Point1, each tied to it by a line. Dragging a handle moves that point;
    /// the release records the change and sends the shape's geometry to the partners.
    /// </summary>
    public class ControlPointAdorner : Adorner
    {
        const double HandleSize = 8;

        enum DraggedPoint { None, Main, OwnControl, NextControl }

        PointShape shape;
        object pathFigureOrSegment;
        int id;
        PathSegment nextSegment;

        DraggedPoint draggedPoint = DraggedPoint.None;
        bool moved;
        Point oldPoint;
        List<Point> oldPoints;

        /// <summary>
        /// pathFigureOrSegment is the PathFigure for the start point (id -1), else the segment with
        /// index id. nextSegment is null for the last point. previous, the adorner of the point
        /// before, is not needed: PointShape redraws the adorners a Bezier change touches.
        /// </summary>
        public ControlPointAdorner(PointShape shape, object pathFigureOrSegment, int id, PathSegment nextSegment, ControlPointAdorner previous)
            : base(shape)
        {
            this.shape = shape;
            this.pathFigureOrSegment = pathFigureOrSegment;
            this.id = id;
            this.nextSegment = nextSegment;
            Cursor = Cursors.Hand;
        }

        #region Points

        private Point MainPoint
        {
            get
            {
                if (pathFigureOrSegment is PathFigure)
                    return (pathFigureOrSegment as PathFigure).StartPoint;
                if (pathFigureOrSegment is BezierSegment)
                    return (pathFigureOrSegment as BezierSegment).Point3;
                return (pathFigureOrSegment as LineSegment).Point;
            }
        }

        private BezierSegment OwnBezier
        {
            get { return pathFigureOrSegment as BezierSegment; }
        }

        private BezierSegment NextBezier
        {
            get { return nextSegment as BezierSegment; }
        }

        private static Rect HandleRect(Point point)
        {
            return new Rect(point.X - HandleSize / 2, point.Y - HandleSize / 2, HandleSize, HandleSize);
        }

        /// <summary>
        /// The main point wins where handles overlap.
        /// </summary>
        private DraggedPoint HandleAt(Point position)
        {
            if (HandleRect(MainPoint).Contains(position))
                return DraggedPoint.Main;
            if (OwnBezier != null && HandleRect(OwnBezier.Point2).Contains(position))
                return DraggedPoint.OwnControl;
            if (NextBezier != null && HandleRect(NextBezier.Point1).Contains(position))
                return DraggedPoint.NextControl;
            return DraggedPoint.None;
        }

        /// <summary>
        /// The Bezier segment a control point drag changes, and its index.
        /// </summary>
        private BezierSegment EditedBezier
        {
            get { return draggedPoint == DraggedPoint.NextControl ? NextBezier : OwnBezier; }
        }

        private int EditedBezierId
        {
            get { return draggedPoint == DraggedPoint.NextControl ? id + 1 : id; }
        }

        #endregion

        protected override void OnRender(DrawingContext drawingContext)
        {
            var pen = new Pen(Brushes.DodgerBlue, 1);
            Point main = MainPoint;
            if (OwnBezier != null)
            {
                drawingContext.DrawLine(pen, main, OwnBezier.Point2);
                drawingContext.DrawEllipse(Brushes.White, pen, OwnBezier.Point2, HandleSize / 2, HandleSize / 2);
            }
            if (NextBezier != null)
            {
                drawingContext.DrawLine(pen, main, NextBezier.Point1);
                drawingContext.DrawEllipse(Brushes.White, pen, NextBezier.Point1, HandleSize / 2, HandleSize / 2);
            }
            drawingContext.DrawRectangle(Brushes.White, pen, HandleRect(main));
        }

        #region Dragging

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            draggedPoint = HandleAt(e.GetPosition(this));
            if (draggedPoint == DraggedPoint.None)
                return;

            moved = false;
            oldPoint = MainPoint;
            if (EditedBezier != null)
                oldPoints = new List<Point>() { EditedBezier.Point1, EditedBezier.Point2, EditedBezier.Point3 };
            CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// Positions are taken on the shape, whose coordinates are those of its geometry.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (draggedPoint == DraggedPoint.None)
                return;

            moved = true;
            Point position = e.GetPosition(AdornedElement);
            if (draggedPoint == DraggedPoint.OwnControl)
                shape.UpdateBezierSegmentMainPoint(id, position.X, position.Y, 2);
            else if (draggedPoint == DraggedPoint.NextControl)
                shape.UpdateBezierSegmentMainPoint(id + 1, position.X, position.Y, 1);
            else if (OwnBezier != null)
                shape.UpdateBezierSegmentMainPoint(id, position.X, position.Y, 3);
            else
                shape.UpdateLineSegmentPoint(id, position.X, position.Y);
            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (draggedPoint == DraggedPoint.None)
                return;
            ReleaseMouseCapture();
            e.Handled = true;
        }

        /// <summary>
        /// Ends the drag on release, and also when the capture is lost to another window. A start
        /// point or a line's point is recorded as a PointMovedCommand, a Bezier's point as the
        /// change of that segment's three points.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            if (draggedPoint == DraggedPoint.None)
                return;

            if (moved)
            {
                Command command;
                if (EditedBezier != null)
                {
                    var newPoints = new List<Point>() { EditedBezier.Point1, EditedBezier.Point2, EditedBezier.Point3 };
                    command = new FreehandPointChangeCommand((FreehandLine)shape, oldPoints, newPoints, EditedBezierId);
                }
                else
                {
                    command = new PointMovedCommand(shape, pathFigureOrSegment, oldPoint, MainPoint);
                }
                shape.BoardParent.UndoRedoService.Execute(command);
                shape.BoardParent.SendGeometry(shape);
            }
            draggedPoint = DraggedPoint.None;
        }

        #endregion
    }
}
