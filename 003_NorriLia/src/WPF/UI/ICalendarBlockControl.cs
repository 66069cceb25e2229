/*
 * Lets a calendar block control report and change its Column and Row.
 */
namespace NorriLia.WPF.UI
{
    public interface ICalendarBlockControl
    {
        int Column { get; set; }
        int Row { get; set; }
    }
}
