/*
 * Base class for shapes drawn from a PathGeometry whose points can be dragged. ShowSelector builds
 * a ControlPointAdorner for each figure's start point and one per segment, links each to its
 * neighbours, and adds them to the adorner layer of the parent Canvas. HideSelector removes and
 * forgets them. The Update methods write a moved point back into the first figure and redraw the
 * handles around it. Remote selection shows a separate frame adorner, and the stroke, fill and
 * dash properties map onto the Shape's brushes and dash array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using NorriLia.Drawing;
using NorriLia.Adorners;
using System.Windows.Markup;
using NorriLia.Commands;
using System.Xml.Linq;
using System.Windows.Input;
using System.Windows.Controls;
using NorriLia.App.Protocol;
using NorriLia.Drawing.IO;

namespace NorriLia.Tools
{
    public abstract class PointShape : Shape, ITool
	{
		#region Variables

		/// <summary>
		/// Frame shown while another participant has this shape selected; IsRemoteSelected alone
		/// creates and removes it.
		/// </summary>
		System.Windows.Documents.Adorner remoteSelectorAdorner = null;

        /// <summary>
        /// Filled by ShowSelector and emptied by HideSelector; the Bezier update indexes it by
        /// segment id to redraw the handles next to a moved point.
        /// </summary>
        List<ControlPointAdorner> controlPointsAdorners = new List<ControlPointAdorner>();

        protected PathGeometry geometry = new PathGeometry();
       
        protected StrokeType strokeType = StrokeType.Solid;
        
        Tool toolType;
        public Tool ToolType { get => toolType; set => toolType = value; }

        #region Rendering

        public Geometry ContainedGeometry
        {
            get 
            {
                return DefiningGeometry; 
            }
            set 
            {
                // CreateFromGeometry converts any geometry into a PathGeometry so the update
                // methods can reach its figures and segments; InvalidateVisual then forces a
                // redraw.
                this.geometry = PathGeometry.CreateFromGeometry(value);
                InvalidateVisual();
            }
        }
        protected override Geometry DefiningGeometry
        {
            get 
            {
                throw new InvalidOperationException(); 
            }
        }

        #endregion

        #endregion

        #region Communication

        string toolName;
        public string ToolName { get => toolName; set => toolName = value; }

        bool isRemote;
        public bool IsRemote { get => isRemote; set => isRemote = value; }

        bool isRemoteSelected = false;
        public bool IsRemoteSelected
        {
            get { return isRemoteSelected; }
            set {
                isRemoteSelected = value;
                if(value)
                {
                    // Uses the layer of the parent Canvas, so the shape must be a direct child of
                    // a Canvas when selection changes.
                    var layer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(BoardDesignerParent);
                    // A repeated selection replaces the frame instead of leaving the old one behind.
                    if (remoteSelectorAdorner != null)
                        layer.Remove(remoteSelectorAdorner);
                    remoteSelectorAdorner = new NorriLia.Adorners.RemoteSelectorAdorner(this, BoardDesignerParent, BoardParent);
		            layer.Add(remoteSelectorAdorner);
                }
                else
                {
                    // Clearing only detaches the frame from the layer; the field keeps its
                    // reference, and the next true replaces it.
                    if(remoteSelectorAdorner != null)
                    {
		                var layer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(BoardDesignerParent);
                    	layer.Remove(remoteSelectorAdorner);
                    }
                }
            }
        }

        string lastSelectionOwner;
        public string LastSelectionOwner { get => lastSelectionOwner; set => lastSelectionOwner = value; }

        #endregion
        
                
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        	base.OnPreviewMouseLeftButtonDown(e);
        	// Stores where the press landed, in the shape's own coordinates, after the base
        	// handling.
        	ClickedPoint = e.GetPosition(this);
        }
        
        // used in selecting and creating
        Point clickedPoint = new Point();
        public Point ClickedPoint { get => clickedPoint; set => clickedPoint = value; }

        public void ShowSelector()
        {
            var layer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(BoardDesignerParent);

            
            // Each figure that has segments first gets a handle for its StartPoint, with id -1,
            // the first segment as neighbour and no predecessor.
            foreach(var figure in geometry.Figures)
            {
            	if(figure.Segments.Count > 0)
            	{
            		controlPointsAdorners.Add(new ControlPointAdorner(this, figure, -1, figure.Segments[0], null));
            	}
            	int counter = 0;
            	foreach(var segment in figure.Segments)
            	{
            		// The last segment has no following segment and gets null; the others get the
            		// segment after them. The predecessor comes from the shared list by counter:
            		// with one figure of three segments the list holds start, seg0, seg1, seg2, so
            		// segment 1 links to index 1, the seg0 handle.
            		if(figure.Segments.Count() - 1 <= counter) {
            			controlPointsAdorners.Add(new ControlPointAdorner(this, segment, counter, null, controlPointsAdorners[counter]));
            		} else {
            			controlPointsAdorners.Add(new ControlPointAdorner(this, segment, counter, figure.Segments[counter + 1], controlPointsAdorners[counter]));
            		}
            		counter++;
            	}
            }
            
           	// Handles join the layer only after the whole list is built.
           	foreach(var controlPoint in controlPointsAdorners)
           		layer.Add(controlPoint);
        }

        public virtual void UpdateLineSegmentPoint(int id, double x, double y)
        {
        	// Id -1 means the start point of the first figure; any other id is a segment index in
        	// that figure, and only the first figure is ever changed.
        	if(geometry.Figures.Count < 1)
        		return;
        		
        	if(id == -1) {
				geometry.Figures[0].StartPoint = new Point(x , y);
				return;
        	}
        	
        	// rather check beforehand, in-function check will slow app performance
        	if(geometry.Figures[0].Segments.Count < 1 || !(geometry.Figures[0].Segments[0] is LineSegment))
        		return;
        	
        	(geometry.Figures[0].Segments[id] as LineSegment).Point = new Point(x, y);
        }
        
        public virtual void UpdateBezierSegmentMainPoint(int id, double x, double y, int bezierPointId)
        {
        	if(geometry.Figures.Count < 1)
        		return;
        		
        	if(id == -1) {
				geometry.Figures[0].StartPoint = new Point(x , y);
				return;
        	}
        	
        	// rather check beforehand, in-function check will slow app performance
        	if(geometry.Figures[0].Segments.Count < 1 || !(geometry.Figures[0].Segments[0] is BezierSegment))
        		return;
        	
        	// bezierPointId picks the point that moves: 1 and 2 are the control points and 3 is
        	// the end point; any other value moves nothing but still redraws.
        	if(bezierPointId == 3) 
			{
        		(geometry.Figures[0].Segments[id] as BezierSegment).Point3 = new Point(x, y);
			}
        	else if(bezierPointId == 2) 
			{
        		(geometry.Figures[0].Segments[id] as BezierSegment).Point2 = new Point(x, y);
			}
        	else if(bezierPointId == 1) 
			{
        		(geometry.Figures[0].Segments[id] as BezierSegment).Point1 = new Point(x, y);
			}
        	// With a single figure, segment id owns the handle at index id+1 and the point before
        	// it owns index id. For id 0, the start handle at 0 and the segment 0 handle at 1 are
        	// both redrawn when present.
        	if(controlPointsAdorners.Count > id)
        	{
	        	controlPointsAdorners[id].InvalidateVisual();
	        	if(controlPointsAdorners.Count > id + 1)
	        	{
	        		controlPointsAdorners[id+1].InvalidateVisual();
	        	}
        	}
        }
        
        /// <summary>
        /// Must run before ShowSelector is called again, since ShowSelector only appends and would
        /// otherwise index into stale handles.
        /// </summary>
        public void HideSelector()
        {
            var layer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(BoardDesignerParent);
            foreach(var controlPointAdorner in controlPointsAdorners)
            	layer.Remove(controlPointAdorner);
            
            controlPointsAdorners.Clear();
        }

        NorriLia.Drawing.Board boardParent;
        public NorriLia.Drawing.Board BoardParent { 
            get { return boardParent; }
            set { boardParent = value; }
        }
        /// <summary>
        /// Null when the shape is not directly on a Canvas; the selector and adorner code depends
        /// on it.
        /// </summary>
        public Canvas BoardDesignerParent { get { return Parent as Canvas; } }

        public Color StrokeColor
        {
            // A null or non-solid stroke reads as Transparent; setting always installs a new solid
            // brush.
            get { return (Stroke is SolidColorBrush) == false ? Colors.Transparent : ((System.Windows.Media.SolidColorBrush)Stroke).Color; }
            set { Stroke = new SolidColorBrush(value); InvalidateVisual(); }
        }
        public StrokeType StrokeType
        {
            get { return strokeType; }
            set 
            {
                strokeType = value;
                // The dash pattern comes from StrokeTypeCache for the chosen type and is wrapped
                // in a new DoubleCollection.
                StrokeDashArray = new DoubleCollection(StrokeTypeCache.Get(strokeType));
            }
        }
        double ITool.StrokeThickness { get => StrokeThickness; set => StrokeThickness = value; }
        
        public Nullable<Color> FillColor
        {
            // Never returns null: a missing or non-solid fill reads as Transparent, while setting
            // null clears Fill.
            get { return (Fill is SolidColorBrush) == false ? Colors.Transparent : ((SolidColorBrush)Fill).Color; }
            set { if(value != null) Fill = new SolidColorBrush((Color)value); else Fill = null; } 
        }
        
        int subBoardId;
        public int SubBoardId { get => subBoardId; set => subBoardId = value; }

        /// <summary>
        /// Clips to the layout slot only when ClipToBounds is set; otherwise returning null lets
        /// strokes draw past the bounds.
        /// </summary>
        protected override Geometry GetLayoutClip(System.Windows.Size layoutSlotSize)
        {
            if (ClipToBounds)
                return base.GetLayoutClip(layoutSlotSize);
            else
                return null;
        }
        
        /// <summary>
        /// Does nothing here; derived shapes may override it.
        /// </summary>
        public virtual void CloneFrom(ITool tool)
        {
        	
        }
	}
}
