using System;

namespace NorriLia.Poco
{
	/// <summary>
	/// A user as the service shows him: a booking's student, a calendar's teacher or the signed-in
	/// account (SignedUp, and LicenseTo when a licence was bought).
	/// </summary>
	public class UserInfo
	{
		public int? UserId { get; set; }

		/// <summary>
		/// A TimeZoneInfo id.
		/// </summary>
		public string Timezone { get; set; }
		public DateTime SignedUp { get; set; }
		public DateTime? LicenseTo { get; set; }
	}
}
