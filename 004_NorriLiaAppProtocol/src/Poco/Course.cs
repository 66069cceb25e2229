namespace NorriLia.Poco
{
	/// <summary>
	/// A course as the web service keeps it. The service gives Id (a number in text form),
	/// TeacherId, TeacherUsername (the teacher's Skype handle) and PricePerLevel; the rest comes
	/// from the NewCourse form.
	/// </summary>
	public class Course
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public int CategoryId { get; set; }
		public int LanguageId { get; set; }
		public int AgeRangeId { get; set; }

		/// <summary>
		/// FREE, PAYPAL or CODE.
		/// </summary>
		public string Type { get; set; }

		/// <summary>
		/// Minutes of one lesson.
		/// </summary>
		public int Length { get; set; }
		public int LevelsCount { get; set; }
		public int MaxStudentsCount { get; set; }
		public bool HasTrialLevel { get; set; }
		public bool AutoApprove { get; set; }
		public bool IsActive { get; set; }
		public string Code { get; set; }
		public string Currency { get; set; }
		public decimal? FullPrice { get; set; }
		public decimal PricePerLevel { get; set; }
		public string PayPalFormAddress { get; set; }

		/// <summary>
		/// Minutes before a lesson after which it can no longer be booked (sign-in) or cancelled
		/// (sign-out).
		/// </summary>
		public int SignInTimeLimit { get; set; }
		public int SignOutTimeLimit { get; set; }

		public int TeacherId { get; set; }
		public string TeacherUsername { get; set; }
	}
}
