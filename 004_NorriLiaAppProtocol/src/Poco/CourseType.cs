namespace NorriLia.Poco
{
	/// <summary>
	/// A choice of Course.Type in the NewCourse form.
	/// </summary>
	public class CourseType
	{
		/// <summary>
		/// FREE, PAYPAL or CODE.
		/// </summary>
		public string Type { get; set; }
		public string Name { get; set; }
	}
}
