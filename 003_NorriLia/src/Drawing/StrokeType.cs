/*
 * Names the line patterns a stroke can use; Solid is the zero default.
 */
namespace NorriLia.Drawing
{
	public enum StrokeType
	{
		Solid,
		Dotted,
		Dashed,
		DashDot,
		DashDotDot
	}
}
