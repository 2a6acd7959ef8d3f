// Stands in for the game's leaderboard server: a plain HTTP server on 127.0.0.1 that keeps scores in
// memory and answers the four calls Trigger's LeaderboardService makes, in the JSON it reads.
// Run: dotnet run --project stubs/LeaderboardServer PORT
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace LeaderboardServer
{
	public class Server : IDisposable
	{
		class Entry
		{
			public string Id;
			public int Score;
			public string Name;
		}

		readonly List<Entry> _entries = new List<Entry>();
		readonly HttpListener _listener = new HttpListener();

		public static void Main(string[] args)
		{
			new Server(int.Parse(args[0]));
			Console.WriteLine($"leaderboard server stand-in on http://127.0.0.1:{args[0]}/");
			Thread.Sleep(Timeout.Infinite);
		}

		public Server(int port)
		{
			_listener.Prefixes.Add($"http://127.0.0.1:{port}/");
			_listener.Start();
			Task.Run(Serve);
		}

		void Serve()
		{
			while (_listener.IsListening) {
				HttpListenerContext context;
				try {
					context = _listener.GetContext();
				} catch (HttpListenerException) {
					return;
				}
				var answer = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString);
				var body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
				Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.PathAndQuery} => {Encoding.UTF8.GetString(body)}");
				context.Response.StatusCode = answer == null ? 404 : 200;
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(body);
				context.Response.Close();
			}
		}

		object Answer(string path, NameValueCollection query)
		{
			lock (_entries) {
				var entry = _entries.FirstOrDefault(e => e.Id == query["score_id"]);
				switch (path) {
				case "/api/get_leaderboard":
					return new {
						success = true,
						scores = _entries.OrderByDescending(e => e.Score).Take(10).Select(e => new { name = e.Name, score = e.Score, rank = Rank(e) }),
					};
				case "/api/check_score":
					return entry == null ? new { success = false } : new { success = true, rank = Rank(entry) };
				case "/api/post_score":
					int score, secret;
					if (!int.TryParse(query["score"], out score) || !int.TryParse(query["secret"], out secret) || secret != (score * 123) % 456) {
						return new { success = false };
					}
					entry = new Entry { Id = (_entries.Count + 1).ToString(), Score = score };
					_entries.Add(entry);
					return new { success = true, score_id = entry.Id };
				case "/api/enter_initials":
					if (entry == null) {
						return new { success = false };
					}
					entry.Name = query["initials"];
					return new { success = true };
				default:
					return null;
				}
			}
		}

		int Rank(Entry entry)
		{
			return 1 + _entries.Count(e => e.Score > entry.Score);
		}

		public void Dispose()
		{
			_listener.Close();
		}
	}
}
