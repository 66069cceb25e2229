using System;
using System.Linq;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;

namespace NorriLia.Net
{
	/// <summary>
	/// Sends the requests of NorriLia.Net.Api to the web service at ApiUrl, signed in with HTTP
	/// basic auth as Username and Password. A request class names its own call: its first word is
	/// the HTTP method and the rest the resource, so GetCredit is GET api/Credit. A GET carries the
	/// request's values in the query string, the other methods carry the request as JSON. The
	/// service answers with JSON whose fields are copied into the request object, which then goes
	/// to ok; any other answer goes to error, its Content being the service's error word.
	/// </summary>
	public static class ApiCommunicator
	{
		private static readonly string[] methods = { "Get", "Post", "Put", "Delete" };

		// Calendar dates travel as wall-clock times, without a zone offset, so a day stays the
		// same day on the server whatever the time zones.
		private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
		{
			DateTimeZoneHandling = DateTimeZoneHandling.Unspecified
		};

		public static string ApiUrl { get; set; }

		public static string Username { get; set; }

		public static string Password { get; set; }

		/// <summary>
		/// Returns at once; ok or error runs later on a worker thread.
		/// </summary>
		public static void SendRequest<T>(T request, Action<T> ok, Action<IRestResponse> error = null) where T : class
		{
			var name = typeof(T).Name;
			var method = methods.First(i => name.StartsWith(i, StringComparison.Ordinal));

			var restRequest = new RestRequest("api/" + name.Substring(method.Length), (Method)Enum.Parse(typeof(Method), method, true));
			if (method == "Get")
			{
				restRequest.AddObject(request);
			}
			else
			{
				restRequest.AddParameter("application/json", JsonConvert.SerializeObject(request, jsonSettings), ParameterType.RequestBody);
			}

			var client = new RestClient(ApiUrl)
			{
				Authenticator = new HttpBasicAuthenticator(Username, Password)
			};

			client.ExecuteAsync(restRequest).ContinueWith(task =>
			{
				var response = task.Result;
				if (response.IsSuccessful)
				{
					JsonConvert.PopulateObject(response.Content, request, jsonSettings);
					ok(request);
				}
				else if (error != null)
				{
					error(response);
				}
			});
		}
	}
}
