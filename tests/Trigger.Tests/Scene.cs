/*
 * Builds the example scene for a test, keeps what the console prints, and runs it by feeding Host
 * text commands, with helpers that wait whole frames for a condition or a callback. Player,
 * Language, the console and the server address are global, so tests run one at a time.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Trigger.Example;
using Trigger.Service;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Trigger.Tests
{
	// The scene as the example builds it, loaded and run one frame, with what it prints kept.
	public sealed class Scene : IDisposable
	{
		readonly TextWriter _console = Console.Out;
		readonly StringWriter _output = new StringWriter();

		public readonly MobileApp App;

		public Scene()
		{
			// Resets and redirects before the scene is built, so what building and loading print
			// is kept.
			Player.Reset();
			Language.Current = "en";
			Console.SetOut(_output);
			App = Host.BuildScene();
			// Set before Load, so requests go to loopback port 1, where the failing-server test
			// expects an error.
			Leaderboard.ServerUrl = "http://127.0.0.1:1/";
			Host.Load();
		}

		public string Output => _output.ToString();

		public Animator Animator => App.GetComponent<Animator>();

		public LeaderboardService Leaderboard => UnityEngine.Object.FindObjectOfType<LeaderboardService>();

		/// <summary>
		/// Splitting "banana" on "na" gives three parts, so the count is 2.
		/// </summary>
		public int Count(string text) => Output.Split(text).Length - 1;

		public void Type(params string[] lines)
		{
			foreach (var line in lines) {
				Host.Execute(line);
			}
		}

		public static string Event(int eventCode) => string.Format(CultureInfo.InvariantCulture,
			"send CallbackService HandleCallbackMessage {{\"type\":\"NativeIntrasonics.Event\",\"eventCode\":{0},\"epochTime\":{1}}}",
			eventCode, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0);

		// runs frames, five seconds at the most, until the condition holds
		public void WaitFor(Func<bool> condition)
		{
			// 100 waits of 0.05 s make up the five seconds, and the final assert fails the test if
			// the condition never held.
			for (var i = 0; i < 100 && !condition(); i++) {
				Type("wait 0.05");
			}
			Assert.True(condition());
		}

		public T Await<T>(Action<Action<T>> call)
		{
			var answered = false;
			var answer = default(T);
			// If the call answers at once, WaitFor returns without running a frame.
			call(a => { answer = a; answered = true; });
			WaitFor(() => answered);
			return answer;
		}

		public static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public void Dispose()
		{
			Console.SetOut(_console);
		}
	}
}
