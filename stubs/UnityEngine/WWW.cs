// Stands in for the Unity engine: WWW, a real HTTP request, done when the coroutine that yields it resumes.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		readonly Task<(string text, string error)> _request;

		public readonly string url;

		public WWW(string url, byte[] postData = null)
		{
			this.url = url;
			_request = Request(url, postData);
		}

		static async Task<(string, string)> Request(string url, byte[] postData)
		{
			try {
				var response = postData == null ? await _client.GetAsync(url) : await _client.PostAsync(url, new ByteArrayContent(postData));
				var text = await response.Content.ReadAsStringAsync();
				return (text, response.IsSuccessStatusCode ? null : $"{(int)response.StatusCode} {response.ReasonPhrase}");
			} catch (Exception e) {
				return (string.Empty, e.Message);
			}
		}

		public bool isDone => _request.IsCompleted;
		public string text => _request.Result.text;
		public string error => _request.Result.error;

		public static string EscapeURL(string s) => Uri.EscapeDataString(s);
	}
}
