/*
 * Sent as GET api/Countries; the answer fills Response.
 */
using System.Collections.Generic;
using NorriLia.Poco;

namespace NorriLia.Net.Api
{
	public class GetCountries
	{
		public List<Country> Response { get; set; }
	}
}
