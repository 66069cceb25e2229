/*
 * A polyline shape built on one open path figure that starts at (0,0) and grows one line segment
 * at a time. FixLastPointAndAddNew fixes the current end point and starts a new one, and
 * MoveLastEndPoint drags the open end. Points can also be added or removed at the end. All of
 * these work on the first figure of the geometry. Saving writes the geometry as a string
 * attribute, and loading parses it back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Linq;
using NorriLia.Drawing.IO;
using System.Xml.Linq;
using NorriLia.Drawing;

namespace NorriLia.Tools
{
    [Tool(Tool.MultiLine)]
    public class MultiLine : PointShape, IVersionedLoadSave
    {
        /// <summary>
        /// Counts the segments of the first figure only; the constructor creates that figure, so it
        /// exists from the start.
        /// </summary>
        public int SegmentsCount
        {
            get
            {
                return geometry.Figures[0].Segments.Count();
            }
        }

        public MultiLine()
        {
            Stroke = Brushes.Black;
            StrokeThickness = 1;
            StrokeLineJoin = PenLineJoin.Round;

            var start = new Point(0, 0);

            var segments = new List<PathSegment>(3);

            // The closed flag is false, so the last point is not joined back to the start.
            var fig = new PathFigure(start, segments, false);
            geometry.Figures.Add(fig);

            // This leaves one segment ending at (0,0), so MoveLastEndPoint works right after
            // construction.
            FixLastPointAndAddNew();
        }

        protected override Geometry DefiningGeometry
        {
            get { return geometry;  }
        }

        /// <summary>
        /// Repeats the last end point as a new segment, so the previous point stays where it is and
        /// the new copy is the one that moves. With a last point of (10,5), a second segment to
        /// (10,5) is added and (10,5) is returned. With no segments, one ending at (0,0) is added.
        /// </summary>
        public Point FixLastPointAndAddNew()
        {
            if (geometry.Figures[0].Segments.Count() != 0)
            {
                Point p = (geometry.Figures[0].Segments.Last() as LineSegment).Point;
                geometry.Figures[0].Segments.Add(new LineSegment(p, true));
                return p;
            }
            else
            {
                geometry.Figures[0].Segments.Add(new LineSegment());
                return new Point();
            }
        }

        public void AddLastPoint(Point p)
        {
            geometry.Figures[0].Segments.Add(new LineSegment(p, true));
        }

        public void RemoveLastPoint()
        {
            // Removing from an empty figure does nothing.
            if(geometry.Figures[0].Segments.Count() > 0)
            {
                geometry.Figures[0].Segments.RemoveAt(geometry.Figures[0].Segments.Count()-1);
            }            
        }

        /// <summary>
        /// Needs at least one segment, and the last one must be a LineSegment.
        /// </summary>
        public void MoveLastEndPoint(Point pos)
        {
            (geometry.Figures[0].Segments.Last() as LineSegment).Point = pos;
        }

        XElement _SaveV1()
        {
            XElement el = new XElement(Tool.MultiLine.ToString());
            this.SerializeStandardParams(el);
            el.Add(new XAttribute("data", geometry.ToStringEx()));
            return el;
        }
        void _LoadV1(XElement element, Board parent)
        {
            this.DeserializeStandardParams(element);
            // The "data" attribute must be present, and the parsed result replaces the base
            // ContainedGeometry.
            base.ContainedGeometry = PathGeometryExts.ParseGeometry(element.Attribute("data").Value);
        }
        XElement IVersionedLoadSave._SaveV1()
        {
            return _SaveV1();
        }

        void IVersionedLoadSave._LoadV1(XElement element, Board parent)
        {
            _LoadV1(element, parent);
        }
    }
}
