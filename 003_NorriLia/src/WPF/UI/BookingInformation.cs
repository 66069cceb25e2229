/*
 * Plain holder for one booking: a date, a half-hour slot number, a level number and a stop flag
 * (false on construction), with Start derived from the date and slot.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NorriLia.WPF.UI
{
    public class BookingInformation
    {
        private int _levelNumber;

        public int LevelNumber
        {
            get { return _levelNumber; }
            set { _levelNumber = value; }
        }
        private bool _stop;

        public BookingInformation()
        {
            Stop = false;
        }
        public bool Stop
        {
            get { return _stop; }
            set { _stop = value; }
        }
        DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }
        int halfHour;

        public int HalfHour
        {
            get { return halfHour; }
            set { halfHour = value; }
        }

        public DateTime Start
        {
            get
            {
                // Midnight of Date plus (HalfHour - 1) half-hours; e.g. HalfHour 4 gives ((4 - 1)
                // / 2.0) * 60 = 90 minutes, so 01:30, and HalfHour 0 gives -30 minutes, i.e. 23:30
                // the previous day.
                return new DateTime(Date.Year, Date.Month, Date.Day).AddMinutes(((HalfHour-1) / 2.0) * 60.0);
            }
        }
    }
}
