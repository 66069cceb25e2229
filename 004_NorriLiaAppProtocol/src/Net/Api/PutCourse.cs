using NorriLia.Poco;

namespace NorriLia.Net.Api
{
	/// <summary>
	/// Replaces the course of the same Id; only its teacher may.
	/// </summary>
	public class PutCourse
	{
		public Course Course { get; set; }
	}
}
