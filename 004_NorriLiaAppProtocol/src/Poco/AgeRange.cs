namespace NorriLia.Poco
{
	/// <summary>
	/// An age range a course is meant for; the NewCourse form lists them.
	/// </summary>
	public class AgeRange
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}
}
