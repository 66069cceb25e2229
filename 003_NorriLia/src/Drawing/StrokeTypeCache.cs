/*
 * Maps each StrokeType value to a fixed array of doubles, filled once in the static constructor
 * and handed out by Get.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace NorriLia.Drawing
{
    public static class StrokeTypeCache
    {
        private static Dictionary<StrokeType, double[]> types;

        static StrokeTypeCache()
        {
            types = new Dictionary<StrokeType, double[]>();
            types.Add(StrokeType.Solid, new double[] { });
            types.Add(StrokeType.Dotted, new double[] { 1 });
            types.Add(StrokeType.Dashed, new double[] { 2, 1 });
            types.Add(StrokeType.DashDot, new double[] { 2, 1, 1, 1 });
            types.Add(StrokeType.DashDotDot, new double[] { 2, 1, 1, 1, 1, 1});
        }

        public static double[] Get(StrokeType type)
        {
            // Returns the stored array itself, not a copy, so a caller that changes it changes it
            // for every later caller; a missing type throws KeyNotFoundException.
            return types[type];
        }
    }
}
