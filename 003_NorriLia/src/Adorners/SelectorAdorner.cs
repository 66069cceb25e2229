using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using NorriLia.Commands;
using NorriLia.Drawing;
using NorriLia.Tools;

namespace NorriLia.Adorners
{
    /// <summary>
    /// The local selection of a ToolBase: a frame with eight resize handles. Dragging a handle
    /// sends every new size to the partners and records one ResizedObjectCommand on release.
    /// </summary>
    public class SelectorAdorner : Adorner
    {
        const double HandleSize = 8;
        const double MinSize = 10;

        // Handles as fractions of the tool's size, clockwise from the top left corner.
        static readonly Point[] handles = { new Point(0, 0), new Point(0.5, 0), new Point(1, 0), new Point(1, 0.5),
                                            new Point(1, 1), new Point(0.5, 1), new Point(0, 1), new Point(0, 0.5) };
        static readonly Cursor[] cursors = { Cursors.SizeNWSE, Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeWE,
                                             Cursors.SizeNWSE, Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeWE };

        ToolBase tool;
        Canvas canvas;
        Board board;

        int draggedHandle = -1;
        bool resized;
        Point dragStart;
        Rect startBounds;
        double oldWidth;
        double oldHeight;

        public SelectorAdorner(ToolBase tool, Canvas canvas, Board board)
            : base(tool)
        {
            this.tool = tool;
            this.canvas = canvas;
            this.board = board;
        }

        private Rect HandleRect(int handle)
        {
            Size size = AdornedElement.RenderSize;
            return new Rect(handles[handle].X * size.Width - HandleSize / 2, handles[handle].Y * size.Height - HandleSize / 2, HandleSize, HandleSize);
        }

        private int HandleAt(Point position)
        {
            for (int i = 0; i < handles.Length; i++)
            {
                if (HandleRect(i).Contains(position))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The frame has no fill, so clicks inside it reach the tool.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var framePen = new Pen(Brushes.DodgerBlue, 1) { DashStyle = DashStyles.Dash };
            var handlePen = new Pen(Brushes.DodgerBlue, 1);
            drawingContext.DrawRectangle(null, framePen, new Rect(AdornedElement.RenderSize));
            for (int i = 0; i < handles.Length; i++)
                drawingContext.DrawRectangle(Brushes.White, handlePen, HandleRect(i));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            draggedHandle = HandleAt(e.GetPosition(this));
            if (draggedHandle < 0)
                return;

            // Positions are taken on the canvas: the tool, and this adorner with it, moves while
            // its left or top edge is dragged.
            dragStart = e.GetPosition(canvas);
            startBounds = new Rect(tool.GetLeft(), tool.GetTop(), tool.ActualWidth, tool.ActualHeight);
            // NaN (sized by content) is what an undo restores.
            oldWidth = tool.Width;
            oldHeight = tool.Height;
            resized = false;
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (draggedHandle < 0)
            {
                int handle = HandleAt(e.GetPosition(this));
                Cursor = handle < 0 ? null : cursors[handle];
                return;
            }

            Vector delta = e.GetPosition(canvas) - dragStart;
            Point handlePoint = handles[draggedHandle];
            double left = startBounds.Left, top = startBounds.Top, right = startBounds.Right, bottom = startBounds.Bottom;
            if (handlePoint.X == 0)
                left = Math.Min(left + delta.X, right - MinSize);
            else if (handlePoint.X == 1)
                right = Math.Max(right + delta.X, left + MinSize);
            if (handlePoint.Y == 0)
                top = Math.Min(top + delta.Y, bottom - MinSize);
            else if (handlePoint.Y == 1)
                bottom = Math.Max(bottom + delta.Y, top + MinSize);

            resized = true;
            board.ResizeTool(tool, left, top, right - left, bottom - top);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (draggedHandle < 0)
                return;
            ReleaseMouseCapture();
            e.Handled = true;
        }

        /// <summary>
        /// Ends the drag on release, and also when the capture is lost to another window.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            if (draggedHandle < 0)
                return;
            draggedHandle = -1;

            if (resized)
            {
                board.UndoRedoService.Execute(new ResizedObjectCommand(tool, tool.GetLeft(), tool.GetTop(), tool.Width, tool.Height,
                    startBounds.Left, startBounds.Top, oldWidth, oldHeight));
            }
        }
    }
}
