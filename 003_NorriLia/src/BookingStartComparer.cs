/*
 * Treats two bookings as equal when their Start values match, so a hash set or Distinct using it
 * keeps one booking per start.
 */
using System.Collections.Generic;
using NorriLia.Poco;

namespace NorriLia
{
    class BookingStartComparer : IEqualityComparer<Booking>
    {
        public bool Equals(Booking a, Booking b)
        {
            return a.Start == b.Start;
        }
        public int GetHashCode(Booking booking)
        {
            return booking.Start.GetHashCode();
        }
    }
}
