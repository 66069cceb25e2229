/*
 * Identifies the tool kinds; numbering starts at 1, so a default zero Tool matches no member.
 */
namespace NorriLia
{
    public enum Tool
    {
        Selector = 1,
        Eraser,
        Rectangle,
        Ellipse,
        LineFP,
        FreehandDrawing,
        Bubble,
        Triangle,
        TextArea,
        Image,
        Equation,
        MultiLine
    }
}
