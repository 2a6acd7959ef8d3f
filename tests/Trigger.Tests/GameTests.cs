using System;
using LeaderboardServer;
using Trigger.Model;
using Trigger.Service;
using Trigger.Utils;
using Trigger.View;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Trigger.Tests
{
	// J5-J7: the games and the quiz as a user plays them, and the rules they rest on.
	public class GameTests
	{
		[Fact]
		public void GameOneScoresShotsAndKeepsTheBest()
		{
			using (var scene = new Scene()) {
				scene.Type("key M", "mouse down 300 400", "wait 0.5");
				Assert.Equal("100", scene.App.GameScoreLabel.text);
				Assert.Contains("ParticleSystem Bullet emits 1", scene.Output);
				var reticle = scene.App.ReticleView.GetComponent<RectTransform>().anchoredPosition;
				Assert.True(Vector2.Distance(reticle, new Vector2(300, 400)) < 5, reticle.ToString());
				scene.Type("mouse up 300 400", "key S", "wait 1.2");
				Assert.Equal("100", scene.App.ScoreScoreLabel.text);
				Assert.Equal(100, PlayerPrefs.GetInt("game1"));
				Assert.Contains("event(Game_Result, game, 1, score, 100)", scene.Output);
				Assert.True(scene.Animator.GetBool("IsIdle"));
				Assert.Equal((int)Headsup.QUIZ, scene.Animator.GetInteger("HeadsupMode"));
			}
		}

		[Fact]
		public void GameTwoScoresSwipesThenPostsAndTakesInitials()
		{
			var port = Scene.FreePort();
			using (var scene = new Scene())
			using (new Server(port)) {
				scene.Leaderboard.ServerUrl = $"http://127.0.0.1:{port}/";
				scene.Type(Scene.Event(164017), "key S", "wait 21.3", "mouse down 100 100", "mouse move 700 100", "mouse up 700 100", "wait 0");
				Assert.Contains("swipe successful", scene.Output);
				Assert.Equal("600", scene.App.GameScoreLabel.text);
				scene.Type("key S", "wait 1.2");
				scene.WaitFor(() => scene.App.ResultRankLabel.text != "...");
				Assert.Equal("1", scene.App.ResultRankLabel.text);
				Assert.Equal(600, PlayerPrefs.GetInt("HighScore"));
				scene.Type("send MobileApp ButtonEvent_ResultInitials", "send Letter1 ButtonEvent_Up", "send Letter3 ButtonEvent_Down", "send MobileApp ButtonEvent_InitialsDone");
				Assert.True(scene.Animator.GetBool("DoInitialsDone"));
				scene.WaitFor(() => scene.Output.Contains("LeaderboardService.EnterInitials succeeded"));
				var top = scene.Await<ScoreEntry[]>(scene.Leaderboard.GetLeaderboard)[0];
				Assert.Equal(("BAZ", 600, 1), (top.Name, top.Score, top.Rank));
			}
		}

		[Fact]
		public void QuizBindsCountsDownAndScoresTheRightAnswer()
		{
			using (var scene = new Scene()) {
				scene.Type(Scene.Event(164014), "key S", "wait 1.2");
				var quiz = scene.App.QuizView;
				Assert.Equal("Which colour was the manta?", quiz.QuestionLabel.text);
				Assert.Equal("Blue", quiz.AnswerLabels[1].text);
				Assert.True(quiz.QuestionImages[0].gameObject.activeSelf);
				Assert.False(quiz.QuestionImages[1].gameObject.activeSelf);
				scene.Type("send MobileApp ButtonEvent_QuizAnswer 1", "wait 0.1");
				Assert.False(quiz.AnswerButtons[1].interactable);
				Assert.Matches(":1[45]", quiz.TimerLabel.text);
				Assert.Equal(0, scene.Animator.GetInteger("QuizMode"));
				scene.Type("key S", "wait 1.2");
				Assert.Equal((int)Quizzes.CORRECT, scene.Animator.GetInteger("QuizMode"));
				Assert.Equal("5,000", scene.App.ResultScoreLabel.text);
				Assert.Equal(5000, PlayerPrefs.GetInt("quiz1"));
				Assert.Contains("event(Quiz_Result, quiz, 1, result, 1)", scene.Output);
			}
		}

		[Fact]
		public void CurrentEventIsTheLastStarted()
		{
			using (new Scene()) {
				var game = (Game)Service<StoryService>.I.Get("story-game-1");
				Assert.Null(game.GetCurrentEvent(game.Start - 1));
				Assert.Equal("hold fire", game.GetCurrentEvent(game.Start + 65).Note);
				Assert.Same(game.Events[2], game.GetCurrentEvent(game.Start + game.Duration + 100));
			}
		}

		[Fact]
		public void QuizTimerGivesWaitingRightNoAnswerOrWrong()
		{
			using (var scene = new Scene()) {
				var view = scene.App.QuizView;
				var quiz = (Quiz)Service<StoryService>.I.Get("story-quiz-1");
				var reveal = quiz.Start + quiz.Reveal;
				view.Bind(quiz);
				Assert.Equal(0, view.UpdateTimer(reveal - 1.5f));
				Assert.Equal(":02", view.TimerLabel.text);
				Assert.Equal(3, view.UpdateTimer(reveal));
				view.SelectAnswer(quiz.Correct);
				Assert.Equal(1, view.UpdateTimer(reveal));
				view.SelectAnswer(0);
				Assert.Equal(2, view.UpdateTimer(reveal));
				Assert.True(view.CorrectGroups[quiz.Correct].gameObject.activeSelf);
				Assert.True(view.IncorrectGroups[0].gameObject.activeSelf);
				Assert.True(view.AnswerButtons[0].interactable);
			}
		}

		[Fact]
		public void SwipeHitsOnlyWhenLongFastAndNinja()
		{
			using (var scene = new Scene()) {
				var swipe = scene.App.SwipeView;
				bool Swipe(float distance, float seconds, bool ninja)
				{
					swipe.StartSwipe(Vector2.zero, ninja);
					swipe.ContinueSwipe(Vector2.zero);
					scene.Type($"wait {seconds}");
					swipe.ContinueSwipe(new Vector2(distance, 0));
					scene.Type("wait 0");
					return swipe.StopSwipe();
				}
				Assert.True(Swipe(480, 0, true));
				Assert.Equal(Color.white, swipe.GetComponent<Image>().color);
				Assert.False(Swipe(479, 0, true));
				Assert.False(Swipe(600, 0.2f, true));
				Assert.False(Swipe(600, 0, false));
				Assert.Equal(Color.red, swipe.GetComponent<Image>().color);
			}
		}

		[Fact]
		public void ReticleSettlesOnItsTargetAndFadesWhenNotShooting()
		{
			using (var scene = new Scene()) {
				var reticle = scene.App.ReticleView;
				reticle.Bind(true, false, new Vector2(-200, 100));
				scene.Type("wait 0.05");
				var image = reticle.GetComponent<Image>();
				Assert.Equal(new Color(1, 0, 0, 1), image.color);
				scene.Type("wait 0.5");
				Assert.True(Vector2.Distance(reticle.GetComponent<RectTransform>().anchoredPosition, new Vector2(-200, 100)) < 1);
				reticle.Bind(false, true, Vector2.zero);
				scene.Type("wait 0");
				Assert.Equal(0, image.color.a);
			}
		}

		[Fact]
		public void RungeKuttaFollowsASpring()
		{
			float x = 1, v = 0;
			RungeKutta4.Integrate(ref x, ref v, 1.5f, (position, velocity) => -4 * position);
			Assert.Equal(Math.Cos(3), x, 4);
			Assert.Equal(-2 * Math.Sin(3), v, 4);
		}
	}
}
