/*
 * Sent as GET api/Languages; the answer fills Response as Country items.
 */
using System.Collections.Generic;
using NorriLia.Poco;

namespace NorriLia.Net.Api
{
	public class GetLanguages
	{
		public List<Country> Response { get; set; }
	}
}
