/*
 * Drives the initials screen and the leaderboard service of a built Scene through typed commands
 * and Scene.Await, which turns each callback into a value. One test talks to a live
 * LeaderboardServer on a free loopback port. The others leave the service on its default address,
 * where requests fail, or switch the network off, so the answers come from the cached board of
 * ten.
 */
using System;
using System.Linq;
using LeaderboardServer;
using Trigger.Model;
using Xunit;

namespace Trigger.Tests
{
	// J13, J14: initials and the leaderboard service, online through the server stand-in and offline.
	public class LeaderboardTests
	{
		/// <summary>
		/// Presses each letter's button as many times as the absolute step count, Up when positive
		/// and Down when negative, so zero leaves that letter alone.
		/// </summary>
		static void Letters(Scene scene, int steps1, int steps2, int steps3)
		{
			foreach (var (letter, steps) in new[] { (1, steps1), (2, steps2), (3, steps3) }) {
				for (var i = 0; i < Math.Abs(steps); i++) {
					scene.Type($"send Letter{letter} ButtonEvent_{(steps > 0 ? "Up" : "Down")}");
				}
			}
		}

		[Fact]
		public void InitialsAreCheckedThenEntered()
		{
			using (var scene = new Scene()) {
				scene.Type("send MobileApp ButtonEvent_ResultInitials");
				Assert.True(scene.Animator.GetBool("DoInitials"));
				// From A, 18 ups give S and 4 give E, while 3 downs wrap past A to X, as the next
				// assertion confirms.
				Letters(scene, 18, 4, -3);
				Assert.Equal("SEX", string.Concat(scene.App.LetterViews.Select(l => l.GetCurrentLetter())));
				scene.Type("send MobileApp ButtonEvent_InitialsDone");
				Assert.True(scene.Animator.GetBool("DoInitialsInvalid"));
				Assert.DoesNotContain("submitting initials", scene.Output);
				// Two more ups move X to Z and leave the other letters as they are, so SEZ is
				// accepted and submitted.
				Letters(scene, 0, 0, 2);
				scene.Type("send MobileApp ButtonEvent_InitialsDone");
				Assert.True(scene.Animator.GetBool("DoInitialsDone"));
				Assert.Contains("submitting initials: SEZ", scene.Output);
			}
		}

		[Fact]
		public void ServerAnswersPostCheckInitialsAndBoard()
		{
			var port = Scene.FreePort();
			using (var scene = new Scene())
			using (new Server(port)) {
				var service = scene.Leaderboard;
				service.ServerUrl = $"http://127.0.0.1:{port}/";
				var first = scene.Await<string>(done => service.PostScore(500, done, error => throw new Exception(error)));
				var second = scene.Await<string>(done => service.PostScore(900, done, error => throw new Exception(error)));
				// The first post, 500, is behind 900, so its rank is 2.
				Assert.Equal(2, scene.Await<int>(done => service.CheckScore(first, 500, done)));
				scene.Await<bool>(done => service.EnterInitials(first, "ABC", 0, () => done(true)));
				var board = scene.Await<ScoreEntry[]>(service.GetLeaderboard);
				Assert.Equal(new[] { (null, 900, 1), ("ABC", 500, 2) }, board.Select(s => (s.Name, s.Score, s.Rank)));
				// an unknown id: the local rank on the board the server gave last
				Assert.Equal(1, scene.Await<int>(done => service.CheckScore(second + "0", 41300, done)));
			}
		}

		[Fact]
		public void OfflineRankInsertsIntoTheCachedBoardOfTen()
		{
			using (var scene = new Scene()) {
				var service = scene.Leaderboard;
				scene.Type("net off");
				// With the network off, the cached board gives the ranks: 45000 comes third and
				// 50000 first, and both stay on the board, as the top five show, while 100 ranks
				// 11th, past the ten.
				Assert.Equal(3, scene.Await<int>(done => service.CheckScore("id", 45000, done)));
				Assert.Equal(1, scene.Await<int>(done => service.CheckScore(null, 50000, done)));
				Assert.Equal(11, scene.Await<int>(done => service.CheckScore(null, 100, done)));
				var board = scene.Await<ScoreEntry[]>(service.GetLeaderboard);
				Assert.Equal(Enumerable.Range(1, 10), board.Select(s => s.Rank));
				Assert.Equal(new[] { 50000, 45600, 45400, 45000, 44400 }, board.Take(5).Select(s => s.Score));
				Assert.Equal("PPP", board[9].Name);
			}
		}

		[Fact]
		public void OfflineInitialsGoToTheirRankOnly()
		{
			using (var scene = new Scene()) {
				var service = scene.Leaderboard;
				foreach (var rank in new[] { 3, 0, 11 }) {
					// No server answers at the default address, so the cached board takes the
					// initials, and only rank 3 gets them: 0 and 11 add no NEW.
					scene.Await<bool>(done => service.EnterInitials(null, "NEW", rank, () => done(true)));
				}
				scene.Type("net off");
				var names = scene.Await<ScoreEntry[]>(service.GetLeaderboard).Select(s => s.Name);
				Assert.Equal(new[] { "MEK", "TAL", "NEW", "MPA" }, names.Take(4));
				Assert.Equal(1, names.Count(n => n == "NEW"));
			}
		}

		[Fact]
		public void FailingServerGivesTheCachedBoardAndThePostError()
		{
			using (var scene = new Scene()) {
				var service = scene.Leaderboard;
				var board = scene.Await<ScoreEntry[]>(service.GetLeaderboard);
				Assert.Equal(("MEK", 45600, 1), (board[0].Name, board[0].Score, board[0].Rank));
				Assert.Contains("Error: http://127.0.0.1:1/api/get_leaderboard => ", scene.Output);
				// The success callback throws, so this passes only if the error callback is called
				// with a nonempty message.
				Assert.NotEmpty(scene.Await<string>(done => service.PostScore(500, id => throw new Exception(id), done)));
				// 100 is below every cached entry and ranks 11.
				Assert.Equal(11, scene.Await<int>(done => service.CheckScore("7", 100, done)));
			}
		}
	}
}
