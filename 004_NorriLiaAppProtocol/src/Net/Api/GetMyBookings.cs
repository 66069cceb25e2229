/*
 * Sent as GET api/MyBookings; the answer's bookings fill Response.
 */
using System.Collections.Generic;
using NorriLia.Poco;

namespace NorriLia.Net.Api
{
	public class GetMyBookings
	{
		public List<Booking> Response { get; set; }
	}
}
