/*
 * Sent as DELETE api/BlockedHour; unblocks a teacher's half-hour.
 */
using System;

namespace NorriLia.Net.Api
{
	public class DeleteBlockedHour
	{
		public DateTime DateTime { get; set; }
		public int Halfhour { get; set; }
		public int TeacherId { get; set; }
	}
}
