/*
 * FreehandLine draws a freehand stroke as one open path figure built from cubic Bezier segments.
 * AddPoint buffers incoming points and turns every third point into a segment, returning those
 * three points so the caller can pass them on. Elsewhere, InjectPoints appends a segment from
 * three given points, and CloneFrom uses it to copy another line's segments. Saving writes each
 * segment's three control points as culture-invariant "x;y" attributes, and loading appends them
 * back in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using NorriLia.Drawing;
using NorriLia.Drawing.IO;
using System.Xml.Linq;
using System.Globalization;

namespace NorriLia.Tools
{
    [Tool(Tool.FreehandDrawing)]
    public class FreehandLine : PointShape, IVersionedLoadSave
    {
        public FreehandLine()
        {
            this.Stroke = Brushes.Black;
            this.StrokeThickness = 1;
            this.StrokeLineJoin = PenLineJoin.Round;

            // Every other member indexes Figures[0], so this single figure must exist before any
            // points are added; `false` leaves it open.
            Point start = new Point(0, 0);
            List<PathSegment> segments = new List<PathSegment>(3);
            PathFigure figure = new PathFigure(start, segments, false);
            geometry.Figures.Add(figure);
        }

        protected override System.Windows.Media.Geometry DefiningGeometry
        {
            get
            {
                return geometry;
            }
        }

        public List<BezierSegment> Segments
        {
            get
            {
                // Each segment is cast to BezierSegment, so a segment of any other type would
                // throw. The method builds a new list on every call.
                return geometry.Figures[0].Segments.Cast<BezierSegment>().ToList();
            }
        }

        private List<Point> lastPoints = new List<Point>();
        private DateTime lastPointsInsertedTime = DateTime.Now;

        /// <summary>
        /// Trace: adding A returns null, then B returns null, then C appends Bezier(A,B,C), returns
        /// [A,B,C] and empties the buffer. The next point starts a fresh triple, so consecutive
        /// segments never share buffered points.
        /// </summary>
        public List<Point> AddPoint(Point pos)
        {
            lastPoints.Add(pos);

            if (lastPoints.Count() < 3)
                return null;

            lastPointsInsertedTime = DateTime.Now;
            geometry.Figures[0].Segments.Add(new BezierSegment(lastPoints[0], lastPoints[1], lastPoints[2], true));

            List<Point> rtn = lastPoints.ToList();
            lastPoints.Clear();
            return rtn;
        }

        public void InjectPoints(List<Point> points)
        {
            // Only the first three entries are used; a list with fewer than three throws.
            geometry.Figures[0].Segments.Add(new BezierSegment(points[0], points[1], points[2], true));
        }

        #region IVersionedLoadSave Members

        XElement IVersionedLoadSave._SaveV1()
        {
            XElement element = new XElement(Tool.FreehandDrawing.ToString());
            IToolHelper.SerializeStandardParams(this, element);

            // OfType skips any non-Bezier segment here, unlike the Segments property.
            foreach (BezierSegment segment in geometry.Figures[0].Segments.OfType<BezierSegment>())
            {
                XElement sgmt = new XElement("sgmt");
                element.Add(sgmt);

                sgmt.Add(new XAttribute("p1", SerializePoint(segment.Point1)));
                sgmt.Add(new XAttribute("p2", SerializePoint(segment.Point2)));
                sgmt.Add(new XAttribute("p3", SerializePoint(segment.Point3)));
            }

            return element;
        }

        void IVersionedLoadSave._LoadV1(XElement element, Board parent)
        {
            IToolHelper.DeserializeStandardParams(this, element);

            foreach (var sgmt in element.Elements("sgmt"))
            {
                // A missing p1, p2 or p3 attribute makes Attribute return null, and reading its
                // Value then throws.
                geometry.Figures[0].Segments.Add(new BezierSegment(
                    DeserializePoint(sgmt.Attribute("p1").Value),
                    DeserializePoint(sgmt.Attribute("p2").Value),
                    DeserializePoint(sgmt.Attribute("p3").Value),
                    true));
            }
        }

        private string SerializePoint(Point p)
        {
            // The invariant culture keeps '.' as the decimal separator, so (1.5, 2) becomes
            // "1.5;2" and parses back the same on any machine.
            var x = p.X.ToString(CultureInfo.InvariantCulture);
            var y = p.Y.ToString(CultureInfo.InvariantCulture);
            return string.Format("{0};{1}", x, y);
        }

        private Point DeserializePoint(string p)
        {
            var pos = p.Split(';');
            return new Point(double.Parse(pos[0], CultureInfo.InvariantCulture), double.Parse(pos[1], CultureInfo.InvariantCulture));
        }

        #endregion

        public override void CloneFrom(ITool tool)
        {
            // Input that is not a FreehandLine is ignored. Segments are appended to any already
            // present, and stroke settings are not copied here.
            if (tool is FreehandLine)
            {
                FreehandLine fl = (tool as FreehandLine);

                foreach (var segment in fl.Segments)
                {
                    InjectPoints(new List<Point>() { segment.Point1, segment.Point2, segment.Point3 });
                }
            }
        }
    }
}
