namespace NorriLia.Poco
{
	/// <summary>
	/// A choice of the sign-in and sign-out limits in the NewCourse form.
	/// </summary>
	public class TimeValue
	{
		public int Minutes { get; set; }
		public string Name { get; set; }
	}
}
