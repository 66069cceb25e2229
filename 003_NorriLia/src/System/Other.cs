/*
 * Extension helpers for a text format for path geometries, a week's Monday, an element's
 * device-pixel size and a 5 MB file-size check. The geometry and point helpers form a pair:
 * PathGeometryExts.ToStringEx writes the first figure as a start point followed by space-separated
 * L and B tokens, each point as x#y in invariant culture, and ParseGeometry reads that text back
 * through PointExts.ToPoint.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Globalization;
using System.IO;
using System.Windows.Interop;
using System.Windows.Threading;

namespace System
{
    public static class PathGeometryExts
    {
        public static string ToStringEx(this PathGeometry geometry)
        {
            StringBuilder builder = new StringBuilder();
            // Only the first figure is written, so any further figures are dropped; for a start at
            // (0,0) and a line to (1,2) the result is "0#0 L1#2".
            if (geometry.Figures.Count > 0)
            {
                builder.Append(geometry.Figures[0].StartPoint.ToStringEx());
                builder.Append(' ');
                foreach (var segment in geometry.Figures[0].Segments)
                {
                    if (segment is LineSegment)
                    {
                        var seg = segment as LineSegment;
                        builder.Append('L');
                        builder.Append(seg.Point.ToStringEx());
                        builder.Append(' ');
                    }
                    else if (segment is BezierSegment)
                    {
                        var seg = segment as BezierSegment;
                        // A Bezier token is written as B followed by its three points, each ending
                        // in '&', e.g. "B1#1&2#2&3#3&"; the trailing '&' leaves an empty fourth
                        // piece that the parser ignores.
                        builder.Append('B');
                        builder.Append(seg.Point1.ToStringEx());
                        builder.Append('&');
                        builder.Append(seg.Point2.ToStringEx());
                        builder.Append('&');
                        builder.Append(seg.Point3.ToStringEx());
                        builder.Append('&');
                        builder.Append(' ');
                    }
                }
            }
            // Trim removes the space left after the last token.
            return builder.ToString().Trim();
        }


        public static PathGeometry ParseGeometry(string str)
        {
            var s = str.Trim();

            var points = s.Split(' ');
            var geom = new PathGeometry();
            geom.Figures.Add(new PathFigure());
            // An empty string yields a single empty token, which ToPoint turns into (0,0), so
            // parsing "" gives one figure starting at the origin with no segments.
            geom.Figures[0].StartPoint = PointExts.ToPoint(points[0]);

            foreach (var point in points.Skip(1))
            {
                // Tokens that start with neither L nor B are skipped.
                if (point[0] == 'L')
                {
                    geom.Figures[0].Segments.Add(
                        new LineSegment() { Point = PointExts.ToPoint(string.Concat(point.Skip(1)))});
                }
                else if (point[0] == 'B')
                {
                    var newpoints = string.Concat(point.Skip(1)).Split('&');
                    geom.Figures[0].Segments.Add(
                        new BezierSegment
                        {
                            Point1 = PointExts.ToPoint(newpoints[0]),
                            Point2 = PointExts.ToPoint(newpoints[1]),
                            Point3 = PointExts.ToPoint(newpoints[2])
                        });
                }
            }
            return geom;
        }


    }


    public static class PointExts
    {
        public static string ToStringEx(this Point p)
        {
            return string.Format("{0}#{1}",
                p.X.ToString(CultureInfo.InvariantCulture),
                p.Y.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Any text that does not split into exactly two invariant-culture numbers gives (0,0)
        /// rather than an exception; "1.5#-2" gives (1.5, -2).
        /// </summary>
        public static Point ToPoint(string str)
        {
            var xy = str.Split('#');
            if (xy.Count()==2)
            {
                double x = 0.0, y = 0.0;
                if( double.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    return new Point(x, y);
                }
            }
            return new Point();
        }
    }






    public static class DateTimeExts
    {
        // The DateTime we're extending is implicitly provided as a parameter
        public static DateTime GetMonday(this DateTime now)
        {
            int dayOfWeek = (int)now.DayOfWeek;
            // DayOfWeek counts Sunday as 0, so it is moved to 7 to make Sunday the last day of the
            // week: Sunday gives -6 days, Wednesday (3) gives -2, Monday gives 0. The time of day
            // is kept.
            if (dayOfWeek == 0)
                dayOfWeek = 7;
            int deltaDays = 1 - dayOfWeek;
            return now.AddDays(deltaDays);
        }
    }




    public static class UIExtensions
    {
        public static Size GetElementPixelSize(this UIElement element) 
        {
            // The transform comes from the element's own presentation source, or from a temporary
            // HwndSource when the element is not shown, so the size is scaled by the display DPI:
            // at 1.5 scale, 100x40 becomes 150x60.
            Matrix transformToDevice;
            var source = PresentationSource.FromVisual(element);
            if (source != null)
                transformToDevice = source.CompositionTarget.TransformToDevice;
            else 
                using (var src = new HwndSource(new HwndSourceParameters()))
                    transformToDevice = src.CompositionTarget.TransformToDevice;
            // An element never measured has a zero DesiredSize, so it is measured with unlimited
            // space first.
            if(element.DesiredSize == new Size())
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return (Size)transformToDevice.Transform((Vector)element.DesiredSize);
        }
    }







    public static class FileHelper
    {
        public static bool IsInFileSizeLimit(string filename)
        {
            var fi = new FileInfo(filename);
            // The limit is 5,242,880 bytes and a file of exactly that size passes; FileInfo.Length
            // throws if the file does not exist.
            return fi.Length <= 5 * 1024 * 1024;
        }
    }
}
