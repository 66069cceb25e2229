using System.Collections.Generic;
using NorriLia.Poco;

namespace NorriLia.Net.Api
{
	/// <summary>
	/// Every course; the code of a CODE course is only shown to its teacher.
	/// </summary>
	public class GetCourses
	{
		public List<Course> Courses { get; set; }
	}
}
