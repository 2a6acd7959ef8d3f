/*
 * LeaderboardService reads the leaderboard and score ranks from a server. It keeps the last good
 * leaderboard JSON in memory and under the PlayerPrefs key "leaderboard", seeded from the bundled
 * OfflineLeaderboard text. Each public method starts a coroutine and reports through callbacks.
 * When the device is offline, a score has no server id, or a request fails, the service falls back
 * to the cached copy: CalculateLocalRank inserts the score into the local top ten, and
 * EnterLocalInitials later names that slot. For this reason, EnterInitials should get the same id
 * and the rank CheckScore returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Trigger.Model;
using UnityEngine;

namespace Trigger.Service
{
	public class LeaderboardService : Service<LeaderboardService>
	{
		public TextAsset OfflineLeaderboard;

		public string ServerUrl = "http://leaderboard.example/";

		string _cachedLeaderboard;

		/// <summary>
		/// The three lists are parallel: entry i of each describes the same seeded score, and
		/// _scoreIds is filled in as posts succeed.
		/// </summary>
		readonly List<string> _initials = new List<string> { "MEK", "TAL", "ZOO", "MPA", "CAM", "BLT", "TAC", "PPP", "TRE", "QIZ" };
		readonly List<int> _scores = new List<int> { 45600, 45400, 44400, 43800, 43600, 43000, 42500, 42200, 41500, 41200 };
		readonly List<string> _scoreIds = new List<string> { null, null, null, null, null, null, null, null, null, null };

		public LeaderboardService()
		{
		}

		protected override void InitService()
		{
			// OfflineLeaderboard must be assigned, because its text is read even when a saved copy
			// exists.
			_cachedLeaderboard = PlayerPrefs.GetString("leaderboard", OfflineLeaderboard.text);
		}

		public void GetLeaderboard(Action<ScoreEntry[]> completionHandler)
		{
			StartCoroutine(Coroutine_GetLeaderboard(completionHandler));
		}

		IEnumerator Coroutine_GetLeaderboard(Action<ScoreEntry[]> completionHandler)
		{
			// Every path through this coroutine calls completionHandler once, with server scores
			// on success and cached scores otherwise.
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				var scores = new Json(_cachedLeaderboard).ToArray<Json>("scores").Select(j => new ScoreEntry(j)).ToArray();
				completionHandler(scores);
				yield break;
			}
			var www = new WWW(ServerUrl + "api/get_leaderboard");
			yield return www;
			if (string.IsNullOrEmpty(www.error)) {
				var json = new Json(www.text);
				Debug.Log(www.url + " => " + www.text);
				if (json.ToBoolean("success")) {
					// Only a response with success true replaces the cache, so a failed fetch
					// never overwrites it.
					_cachedLeaderboard = www.text;
					PlayerPrefs.SetString("leaderboard", _cachedLeaderboard);
					var scores = json.ToArray<Json>("scores").Select(j => new ScoreEntry(j)).ToArray();
					completionHandler(scores);
				} else {
					Debug.LogError(www.url + " => success is false");
					var scores = new Json(_cachedLeaderboard).ToArray<Json>("scores").Select(j => new ScoreEntry(j)).ToArray();
					completionHandler(scores);
				}
			} else {
				Debug.LogError(www.url + " => " + www.error);
				var scores = new Json(_cachedLeaderboard).ToArray<Json>("scores").Select(j => new ScoreEntry(j)).ToArray();
				completionHandler(scores);
			}
		}

		public void CheckScore(string scoreId, int score, Action<int> completionHandler)
		{
			StartCoroutine(Coroutine_CheckScore(scoreId, score, completionHandler));
		}

		IEnumerator Coroutine_CheckScore(string scoreId, int score, Action<int> completionHandler)
		{
			// Without a server id the rank is always computed locally, which also records the
			// score in the cached leaderboard.
			if (Application.internetReachability == NetworkReachability.NotReachable || string.IsNullOrEmpty(scoreId)) {
				var rank = CalculateLocalRank(score);
				completionHandler(rank);
				yield break;
			}
			var www = new WWW(ServerUrl + "api/check_score?score_id=" + WWW.EscapeURL(scoreId));
			yield return www;
			if (string.IsNullOrEmpty(www.error)) {
				var json = new Json(www.text);
				Debug.Log(www.url + " => " + www.text);
				if (json.ToBoolean("success")) {
					var rank = json.ToInt("rank");
					completionHandler(rank);
				} else {
					Debug.Log(www.url + " => success is false");
					var rank = CalculateLocalRank(score);
					completionHandler(rank);
				}
			} else {
				Debug.Log(www.url + " => " + www.error);
				var rank = CalculateLocalRank(score);
				completionHandler(rank);
			}
		}

		/// <summary>
		/// Writes the same {"scores": [{name, score, rank}]} shape that the readers in this class
		/// parse.
		/// </summary>
		string SerializeLeaderboard(IEnumerable<ScoreEntry> scores)
		{
			var json = new Json();
			var serializedScores = new List<Json>();
			foreach (var score in scores) {
				var s = new Json();
				s["name"] = score.Name;
				s["score"] = score.Score;
				s["rank"] = score.Rank;
				serializedScores.Add(s);
			}
			json["scores"] = serializedScores;
			return json.serialized;
		}

		/// <summary>
		/// Returns 1 to 10 for a place in the local top ten, or 11 for none. It relies on cached
		/// entries being sorted by descending score, with each Rank equal to position plus one.
		/// </summary>
		int CalculateLocalRank(int score)
		{
			var scores = new Json(_cachedLeaderboard).ToArray<Json>("scores").Select(j => new ScoreEntry(j)).ToList();
			var rank = 11;
			// Walking up from the bottom, each entry the score meets or beats overwrites rank, so
			// the last hit is the highest. With scores 500, 400 and 300, a score of 400 ends at
			// rank 2, above the equal entry.
			for (var i = scores.Count - 1; i >= 0; i--) {
				if (score >= scores[i].Score) {
					rank = scores[i].Rank;
				}
			}
			// A score below every entry keeps 11 and leaves the cache untouched, even when fewer
			// than ten entries exist.
			if (rank < 11) {
				// The new entry has no name until initials are entered. The list is trimmed back
				// to ten, and every later entry moves down one rank, so in the example 400 becomes
				// rank 3 and 300 rank 4.
				scores.Insert(rank - 1, new ScoreEntry(null, score, rank));
				if (scores.Count > 10) {
					scores.RemoveAt(scores.Count - 1);
				}
				for (var i = rank; i < scores.Count; i++) {
					scores[i] = new ScoreEntry(scores[i].Name, scores[i].Score, scores[i].Rank + 1);
				}
				_cachedLeaderboard = SerializeLeaderboard(scores);
				PlayerPrefs.SetString("leaderboard", _cachedLeaderboard);
				Debug.Log("LeaderboardService.CalculateLocalRank: updated local leaderboard: " + _cachedLeaderboard);
			}
			return rank;
		}

		void EnterLocalInitials(string initials, int rank)
		{
			var scores = new Json(_cachedLeaderboard).ToArray<Json>("scores").Select(j => new ScoreEntry(j)).ToList();
			// Ranks outside the cached list are ignored without any message.
			if (rank < 1 || rank > scores.Count) {
				return;
			}
			scores[rank - 1] = new ScoreEntry(initials, scores[rank - 1].Score, scores[rank - 1].Rank);
			_cachedLeaderboard = SerializeLeaderboard(scores);
			PlayerPrefs.SetString("leaderboard", _cachedLeaderboard);
			Debug.Log("LeaderboardService.EnterLocalInitials: updated local leaderboard: " + _cachedLeaderboard);
		}

		public void PostScore(int score, Action<string> successHandler, Action<string> errorHandler)
		{
			StartCoroutine(Coroutine_PostScore(score, successHandler, errorHandler));
		}

		IEnumerator Coroutine_PostScore(int score, Action<string> successHandler, Action<string> errorHandler)
		{
			// Derived only from the score and sent with it in the query string.
			var secret = (score * 123) % 456;
			var postData = new byte[] { 20, 20, 20, 20 };
			// Supplying post data makes WWW send a POST request.
			var www = new WWW(ServerUrl + "api/post_score?score=" + score + "&secret=" + secret, postData);
			yield return www;
			if (string.IsNullOrEmpty(www.error)) {
				var json = new Json(www.text);
				Debug.Log(www.url + " => " + www.text);
				if (json.ToBoolean("success")) {
					var scoreId = json.ToString("score_id");
					successHandler(scoreId);
				} else {
					// A false success flag and a transport error both go to errorHandler; only a
					// success passes the server's score id to successHandler.
					errorHandler("error parsing response");
				}
			} else {
				Debug.Log(www.url + " => " + www.error);
				errorHandler(www.error);
			}
		}

		public void EnterInitials(string scoreId, string initials, int rank, Action completionHandler)
		{
			StartCoroutine(Coroutine_EnterInitials(scoreId, initials, rank, completionHandler));
		}

		IEnumerator Coroutine_EnterInitials(string scoreId, string initials, int rank, Action completionHandler)
		{
			// An empty id means the rank came from CalculateLocalRank, so the initials go into the
			// cached leaderboard instead of to the server.
			if (string.IsNullOrEmpty(scoreId)) {
				EnterLocalInitials(initials, rank);
				completionHandler();
				yield break;
			}
			var postData = new byte[] { 20, 20, 20, 20 };
			var www = new WWW(ServerUrl + "api/enter_initials?score_id=" + WWW.EscapeURL(scoreId) + "&initials=" + WWW.EscapeURL(initials), postData);
			yield return www;
			if (string.IsNullOrEmpty(www.error)) {
				var json = new Json(www.text);
				Debug.Log(www.url + " => " + www.text);
				// completionHandler runs on every outcome, and server failures are only logged.
				if (json.ToBoolean("success")) {
					completionHandler();
				} else {
					Debug.Log(www.url + " => success is false");
					completionHandler();
				}
			} else {
				Debug.Log(www.url + " => " + www.error);
				completionHandler();
			}
		}

		void InitializeLeaderboard()
		{
			InitializeLeaderboard_PostScore(0);
		}

		/// <summary>
		/// Posts the seed scores one at a time, starting each post from the previous success
		/// callback. An error is logged and stops the chain.
		/// </summary>
		void InitializeLeaderboard_PostScore(int index)
		{
			PostScore(_scores[index], scoreId => {
				_scoreIds[index] = scoreId;
				if (index + 1 < _scores.Count) {
					InitializeLeaderboard_PostScore(index + 1);
				} else {
					InitializeLeaderboard_EnterInitials(0);
				}
			}, error => {
				Debug.LogError("post score error: " + error);
			});
		}

		void InitializeLeaderboard_EnterInitials(int index)
		{
			// The rank is index plus one, and the loop bound uses _scores.Count, so all three
			// lists must stay the same length.
			EnterInitials(_scoreIds[index], _initials[index], index + 1, () => {
				if (index + 1 < _scores.Count) {
					InitializeLeaderboard_EnterInitials(index + 1);
				} else {
					Debug.Log("initializing leaderboard done!");
				}
			});
		}
	}
}
