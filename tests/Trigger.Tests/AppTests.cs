using System;
using Trigger.Service;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Trigger.Tests
{
	// J1-J4, J8-J11, J15, J16: the app as the example starts it and drives it.
	public class AppTests
	{
		[Fact]
		public void StartRegistersTheDecoderAndShowsTheHighScore()
		{
			using (var scene = new Scene()) {
				Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
				foreach (var callback in new[] { "Error", "Event", "Confidence" }) {
					Assert.Contains($"set{callback}Callback(CallbackService, HandleCallbackMessage, NativeIntrasonics.{callback})", scene.Output);
				}
				Assert.Equal(0, scene.Animator.GetInteger("LanguageMode"));
				Assert.Equal("0", scene.App.GameHighScoreLabel.text);
				Assert.Same(scene.App.ScreenCamera, scene.App.CardStack.GetComponent<Canvas>().worldCamera);
			}
		}

		[Fact]
		public void PermissionsStartListeningAndTheDecoderOnce()
		{
			using (var scene = new Scene()) {
				PlayerPrefs.SetInt("game1", 900);
				scene.Type("send MobileApp ButtonEvent_InstructContinue");
				Assert.True(scene.Animator.GetBool("DoPermission"));
				Assert.True(scene.Animator.GetBool("CanAccessMicrophone"));
				scene.Type("send MobileApp AnimEvent_RequestPermissions", "send MobileApp AnimEvent_RequestPermissions");
				Assert.True(scene.Animator.GetBool("DoListen"));
				Assert.Equal(0, PlayerPrefs.GetInt("game1"));
				Assert.Equal(1, scene.Count("startDecoder(" + scene.App.IntrasonicsToken.text + ")"));
				Assert.Contains("WebCamTexture.Play: Back Camera", scene.Output);
			}
		}

		[Fact]
		public void DecoderEventSyncsAndIdlesUntilTheNextStory()
		{
			using (var scene = new Scene()) {
				scene.Type(Scene.Event(164011), "wait 0.1");
				Assert.True(scene.Animator.GetBool("IsSync"));
				Assert.True(scene.Animator.GetBool("IsIdle"));
				Assert.Equal((int)Headsup.MANTA, scene.Animator.GetInteger("HeadsupMode"));
				Assert.Equal("3", scene.App.IdleMinutesLabel.text);
				Assert.Contains("event(Sync_Event, eventCode, 164011)", scene.Output);
				scene.Type(Scene.Event(999));
				Assert.Contains("Event Code Detected: 999", scene.Output);
			}
		}

		[Fact]
		public void DecoderErrorsAlertAndConfidenceSetsHearing()
		{
			using (var scene = new Scene()) {
				const string error = "send CallbackService HandleCallbackMessage {{\"type\":\"NativeIntrasonics.Error\",\"errorCode\":{0},\"epochTime\":0,\"description\":\"bad\"}}";
				scene.Type(string.Format(error, 123), string.Format(error, 7));
				Assert.Contains("showAlert(" + Service<StringService>.I.Get("require-update") + ", OK)", scene.Output);
				Assert.Contains("showAlert(Error 7: bad, OK)", scene.Output);
				Assert.Contains("event(Sync_Error, errorCode, 7)", scene.Output);
				scene.Type("send CallbackService HandleCallbackMessage {\"type\":\"NativeIntrasonics.Confidence\",\"confidence\":3}");
				Assert.True(scene.Animator.GetBool("IsHear"));
				scene.Type("send CallbackService HandleCallbackMessage {\"type\":\"NativeIntrasonics.Confidence\",\"confidence\":2}");
				Assert.False(scene.Animator.GetBool("IsHear"));
				scene.Type("send CallbackService HandleCallbackMessage {\"type\":\"Unknown\"}");
				Assert.Contains("Warning: CallbackService.HandleCallbackMessage: unknown message", scene.Output);
			}
		}

		[Fact]
		public void IdleTimerCountsDownToTheNextStory()
		{
			using (var scene = new Scene()) {
				var timer = scene.App.IdleTimer.GetComponent<Text>();
				scene.Type(Scene.Event(164011), "wait 0.5");
				Assert.Equal("2:00", timer.text);
				scene.Type("wait 1");
				Assert.Equal("1:59", timer.text);
			}
		}

		[Fact]
		public void FinishShowsTheResultAndStopsTheDecoder()
		{
			using (var scene = new Scene()) {
				PlayerPrefs.SetInt("HighScore", 12345);
				scene.Type(Scene.Event(164020), "key S", "wait 1.2");
				Assert.True(scene.Animator.GetBool("DoResult"));
				Assert.False(scene.Animator.GetBool("IsSync"));
				Assert.Contains("NativeIntrasonics.stopDecoder()", scene.Output);
				Assert.Equal("12,345", scene.App.GameHighScoreLabel.text);
			}
		}

		[Fact]
		public void DebugKeysResyncAndSkip()
		{
			using (var scene = new Scene()) {
				scene.Type(Scene.Event(164011), "key 2");
				Assert.True(scene.Animator.GetBool("IsResync"));
				Assert.False(scene.Animator.GetBool("IsSync"));
				Assert.Equal("0:11", scene.App.IdleTimer.GetComponent<Text>().text);
				scene.Type("key S", "wait 1.1");
				Assert.True(scene.Animator.GetBool("IsSync"));
				Assert.True(scene.Animator.GetBool("IsGame"));
				scene.Type("touch 6 0");
				Assert.Contains("showAlert(" + Service<StringService>.I.Get("require-update"), scene.Output);
			}
		}

		[Fact]
		public void LobbyKeySyncsIntoGameOne()
		{
			using (var scene = new Scene()) {
				scene.Type("key M");
				Assert.True(scene.Animator.GetBool("DoLobbySync"));
				Assert.True(scene.Animator.GetBool("IsGame"));
				Assert.Equal(1, scene.Animator.GetInteger("GameLevel"));
			}
		}

		[Fact]
		public void LanguageSwitchLocalizesEveryText()
		{
			using (var scene = new Scene()) {
				var play = GameObject.Find("home-play").GetComponent<Text>();
				Assert.Equal("PLAY", play.text);
				scene.Type("key L");
				Assert.Equal(1, scene.Animator.GetInteger("LanguageMode"));
				Assert.Equal("プレイ", play.text);
				scene.Type("send MobileApp ButtonEvent_InfoLanguage");
				Assert.Equal("en", Language.Current);
				Assert.Equal("PLAY", play.text);
			}
		}

		[Fact]
		public void HomeAndInfoButtonsNavigate()
		{
			using (var scene = new Scene()) {
				PlayerPrefs.SetInt("HighScore", 4200);
				scene.Type("send MobileApp ButtonEvent_HomePlay", "send MobileApp ButtonEvent_HomeInfo", "send MobileApp ButtonEvent_HomeBadge",
					"send MobileApp ButtonEvent_HomeToken", "send MobileApp ButtonEvent_Back", "send MobileApp ButtonEvent_ResultLeaderboard",
					"send MobileApp ButtonEvent_ZoomOff", "send MobileApp ButtonEvent_HomeLeaderboard");
				foreach (var trigger in new[] { "DoPlay", "DoInfo", "DoBadge", "DoToken", "DoBack", "DoLeaderboard" }) {
					Assert.True(scene.Animator.GetBool(trigger), trigger);
				}
				Assert.True(scene.Animator.GetBool("IsZoom"));
				Assert.Equal("4,200", scene.App.GameHighScoreLabel.text);
				scene.Type("net off", "send MobileApp ButtonEvent_HomeHowto");
				Assert.Contains("showAlert(" + Service<StringService>.I.Get("permission-internet"), scene.Output);
				Assert.DoesNotContain("PlayFullScreenMovie", scene.Output);
				scene.Type("net on", "send MobileApp ButtonEvent_HomeHowto", "send MobileApp ButtonEvent_InfoTerms", "send MobileApp ButtonEvent_SocialLink url-twitter");
				Assert.Contains("Handheld.PlayFullScreenMovie: https://trigger.example/howto.mp4", scene.Output);
				Assert.Contains("Application.OpenURL: https://trigger.example/terms", scene.Output);
				Assert.Contains("event(External_Link, url, https://twitter.com/trigger)", scene.Output);
				scene.Type(Scene.Event(164011), "send MobileApp ButtonEvent_SyncHome");
				Assert.False(scene.Animator.GetBool("IsSync"));
				Assert.Contains("NativeIntrasonics.stopDecoder()", scene.Output);
			}
		}

		[Fact]
		public void PauseStopsAndResumeStartsTheDecoderWhileDecoding()
		{
			using (var scene = new Scene()) {
				scene.Type("send MobileApp OnApplicationPause true");
				Assert.DoesNotContain("stopDecoder", scene.Output);
				scene.Type("send MobileApp AnimEvent_RequestPermissions", "send MobileApp OnApplicationPause true");
				Assert.Contains("OnApplicationPause: Decoder Stopped", scene.Output);
				scene.Type("send MobileApp OnApplicationPause false");
				Assert.Equal(2, scene.Count("startDecoder("));
			}
		}

		[Fact]
		public void VibrateAndHibernate()
		{
			using (var scene = new Scene()) {
				scene.Type("send MobileApp AnimEvent_Vibrate", "send MobileApp AnimEvent_Hibernate");
				Assert.Contains("Handheld.Vibrate", scene.Output);
				Assert.Contains("AudioSource.Play", scene.Output);
				Assert.DoesNotContain("enterIdle", scene.Output);
				scene.Type(Scene.Event(164011), "send MobileApp AnimEvent_Hibernate");
				Assert.Matches(@"NativeIdle\.enterIdle\(120\.\d+\)", scene.Output);
			}
		}
	}
}
