/*
 * Sent as GET api/Categories; the answer fills Categories.
 */
using System.Collections.Generic;
using NorriLia.Poco;

namespace NorriLia.Net.Api
{
	public class GetCategories
	{
		public List<Category> Categories { get; set; }
	}
}
