using NorriLia.Poco;

namespace NorriLia.Net.Api
{
	/// <summary>
	/// Creates a course of the signed-in teacher; the answer's Course has its Id.
	/// </summary>
	public class PostCourse
	{
		public Course Course { get; set; }
	}
}
