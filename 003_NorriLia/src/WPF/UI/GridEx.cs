/*
 * A Grid that draws light gray 1-unit lines at the start edge of every row and column definition,
 * beneath its child elements.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace NorriLia.WPF.UI
{
	internal class GridEx : Grid
	{
		protected override void OnRender(DrawingContext dc)
		{
			base.OnRender(dc);

			var rows = this.RowDefinitions.ToList();
			var cols = this.ColumnDefinitions.ToList();

			var pen = new Pen(Brushes.LightGray, 1.0);

			// Offset is each definition's leading edge, so the first line sits at 0 and no line
			// closes the right or bottom edge.
			foreach (var col in cols)
				dc.DrawLine(pen, new System.Windows.Point(col.Offset, 0.0), new System.Windows.Point(col.Offset, this.ActualHeight));

			foreach (var row in rows)
				dc.DrawLine(pen, new System.Windows.Point(0.0, row.Offset), new System.Windows.Point(this.ActualWidth, row.Offset));
		}
	}
}
