using System;

namespace NorriLia.Net.Api
{
	/// <summary>
	/// Signs up; the only call sent without a known account.
	/// </summary>
	public class PostUser
	{
		public string Username { get; set; }
		public string Password { get; set; }
		public string Firstname { get; set; }
		public string Lastname { get; set; }
		public DateTime Birthdate { get; set; }
		public string ContactEmail { get; set; }
		public string PayPalEmail { get; set; }
		public int LanguageId1 { get; set; }
		public int? LanguageId2 { get; set; }
		public int CountryId { get; set; }
		public string Facebook { get; set; }
		public string GooglePlus { get; set; }
		public string Web { get; set; }
		public string Notes { get; set; }

		/// <summary>
		/// A TimeZoneInfo id, and its base offset in minutes.
		/// </summary>
		public string Timezone { get; set; }
		public string TimezoneHours { get; set; }
	}
}
