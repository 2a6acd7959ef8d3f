// The host's part: what the Unity player does for Trigger. It builds the scene the engine would load,
// loads it, then runs frames in real time, taking one typed line an input (see README.md).
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Trigger.Service;
using Trigger.View;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Trigger.Example
{
	/// <summary>
	/// Commands run their frames on the calling thread, so Execute returns only after its frames
	/// are done and piped input replays strictly in order. net and show change or print state
	/// without running a frame.
	/// </summary>
	public static class Host
	{
		/// <summary>
		/// Each frame first sleeps this long, 50 ms, which gives about 20 frames a second; the
		/// delta passed on is measured, not taken from this value.
		/// </summary>
		const float FrameTime = 0.05f;

		public static void Main()
		{
			BuildScene();
			Load();
			string line;
			// ReadLine gives null at the end of input, which ends the program. Blank lines are
			// skipped, and trimming keeps a leading space from producing an empty command word.
			while ((line = Console.ReadLine()) != null) {
				if (line.Trim().Length > 0) {
					Execute(line.Trim());
				}
			}
		}

		static TextAsset Asset(string name, string extension = ".json") =>
			new TextAsset(name, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name + extension)));

		/// <summary>
		/// The object is made with a RectTransform so the cast below holds. A null parent leaves it
		/// at the root, and it is 100 by 100 unless a size is given.
		/// </summary>
		static T Add<T>(string name, Component parent = null, float width = 100, float height = 100) where T : Component
		{
			var gameObject = new GameObject(name, typeof(RectTransform));
			gameObject.transform.SetParent(parent?.transform);
			((RectTransform)gameObject.transform).sizeDelta = new Vector2(width, height);
			return gameObject.AddComponent<T>();
		}

		static T[] Add<T>(string name, int count, Component parent) where T : Component =>
			Enumerable.Range(1, count).Select(i => Add<T>(name + i, parent)).ToArray();

		/// <summary>The scene the engine would load, its fields set as the editor sets them.</summary>
		public static MobileApp BuildScene()
		{
			// StringService and StoryService are fetched below with GetComponent and never added
			// here, so they must already be on this object once MobileApp is added.
			var app = new GameObject("MobileApp").AddComponent<MobileApp>();
			app.gameObject.AddComponent<AudioSource>();
			app.IntrasonicsToken = Asset("IntrasonicsToken", ".txt");
			app.GetComponent<StringService>().StringData = new[] { "strings", "strings-en", "strings-jp" }.Select(n => Asset(n)).ToArray();
			app.GetComponent<StoryService>().StoryData = new[] { "story-game-1", "story-quiz-1", "story-game-2", "story-finish" }.Select(n => Asset(n)).ToArray();
			var leaderboard = new GameObject("LeaderboardService").AddComponent<LeaderboardService>();
			leaderboard.OfflineLeaderboard = Asset("OfflineLeaderboard");
			leaderboard.ServerUrl = Environment.GetEnvironmentVariable("LEADERBOARD_URL") ?? "http://127.0.0.1:5080/";

			app.ScreenCamera = Add<Camera>("Main Camera");
			app.ReticleView = Add<ReticleView>("Reticle");
			app.SwipeView = Add<SwipeView>("Swipe");
			app.BulletEffect = Add<ParticleSystem>("Bullet");
			app.GameScoreLabel = Add<Text>("GameScoreLabel");
			app.GameHighScoreLabel = Add<Text>("GameHighScoreLabel");
			app.ScoreScoreLabel = Add<Text>("ScoreScoreLabel");
			app.ResultScoreLabel = Add<Text>("ResultScoreLabel");
			app.ResultRankLabel = Add<Text>("ResultRankLabel");
			app.IdleMinutesLabel = Add<Text>("IdleMinutesLabel");
			app.IdleTimer = Add<IdleTimer>("IdleTimer");

			var quiz = app.QuizView = Add<QuizView>("QuizView");
			quiz.TimerLabel = Add<Text>("TimerLabel", quiz);
			quiz.QuestionLabel = Add<Text>("QuestionLabel", quiz);
			quiz.AnswerLabels = Add<Text>("AnswerLabel", 3, quiz);
			quiz.AnswerButtons = Add<Button>("AnswerButton", 3, quiz);
			quiz.CorrectGroups = Add<Image>("CorrectGroup", 3, quiz).Select(i => i.transform).ToArray();
			quiz.IncorrectGroups = Add<Image>("IncorrectGroup", 3, quiz).Select(i => i.transform).ToArray();
			quiz.QuestionImages = Add<Image>("QuestionImage", 5, quiz);

			app.CardStack = Add<CardSelectView>("CardStack");
			// Card2 is added last, so it starts as the top card. CardSelectView finds the user
			// photo as the PhotoView's first child and picks tooltips by name prefix, so these
			// names and this order matter.
			foreach (var cardName in new[] { "Card1", "Card2" }) {
				var card = Add<Image>(cardName, app.CardStack, 600, 900);
				var photo = Add<PhotoView>(cardName + "Photo", card, 600, 900);
				Add<RawImage>(cardName + "UserPhoto", photo, 600, 900);
				Add<TooltipView>("PhotoTooltip", card);
				Add<TooltipView>("NameTooltip", card);
				// The PositionTooltip doubles as the photo's TurnOffOnDrag tooltip, which
				// CardSelectView fades in and out for the top card.
				photo.TurnOffOnDrag = Add<TooltipView>("PositionTooltip", card);
			}
			app.CameraWebCamView = Add<WebCamView>("WebCam", Add<Image>("CameraScreen", null, 1080, 1920));
			app.LetterViews = Add<LetterView>("Letter", 3, null);
			// Key is set after AddComponent, and TextLocalize reads it in Start, so it has to be
			// set before the first frame.
			foreach (var key in new[] { "home-play", "home-badge", "home-info" }) {
				Add<TextLocalize>(key).Key = key;
			}
			return app;
		}

		/// <summary>Loads the scene and runs its first frame.</summary>
		public static void Load()
		{
			Player.Load();
			Run(0);
		}

		/// <summary>One typed input: wait, key, touch, mouse, send, net or show.</summary>
		public static void Execute(string line)
		{
			// Splits into at most four words, and the last keeps the rest of the line with its
			// spaces. "send Card2Photo OnDrag 1 10 20 5 0" gives the argument "1 10 20 5 0". A
			// command that is missing a word throws out of Main.
			var words = line.Split(' ', 4);
			switch (words[0]) {
			case "wait":
				Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "key":
				// Down and up are each followed by a one-frame run, so the key goes down in one
				// frame and comes up in the next.
				Input.Key(words[1], false);
				Run(0);
				Input.Key(words[1], true);
				Run(0);
				break;
			case "touch":
				Input.touchCount = int.Parse(words[1]);
				Run(float.Parse(words[2], CultureInfo.InvariantCulture));
				Input.touchCount = 0;
				break;
			case "mouse":
				// Any state but "up" holds button 0, so both "down" and a move press it; X and Y
				// are parsed with the invariant culture.
				Input.Mouse(words[1] != "up", new Vector3(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture), 0));
				Run(0);
				break;
			case "send":
				Send(words[1], words[2], words.Length > 3 ? words[3] : null);
				break;
			case "net":
				Application.internetReachability = words[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
				break;
			case "show":
				Show();
				break;
			default:
				Console.WriteLine("unknown input: " + line);
				break;
			}
		}

		// frames in real time until that many seconds have passed; at least one
		static void Run(float seconds)
		{
			// Each pass sleeps, then runs a frame with the real time since the last one, until the
			// total reaches seconds. Run(0.12) gives frames near 0.05, 0.10 and 0.15 s, three in
			// all; Run(0) gives exactly one.
			var clock = Stopwatch.StartNew();
			var last = 0.0;
			do {
				Thread.Sleep((int)(FrameTime * 1000));
				var now = clock.Elapsed.TotalSeconds;
				// The first delta counts from the start of this Run, so time spent waiting for
				// input between commands never reaches the game.
				Player.Frame((float)(now - last));
				last = now;
			} while (last < seconds);
		}

		// Unity's SendMessage, with the typed argument turned into the method's parameter type;
		// pointer events ("ID X Y [DX DY]") reach only enabled components, as the event system sends them.
		static void Send(string objectName, string methodName, string argument)
		{
			var target = GameObject.Find(objectName);
			// Takes the first component, in GetComponents order, that has an instance method of
			// that name, public or not. A missing object gives an empty list and the message
			// below. GetMethod throws if the name is overloaded.
			var (receiver, method) = (target?.GetComponents<Component>() ?? new Component[0])
				.Select(c => (c, c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)))
				.FirstOrDefault(r => r.Item2 != null);
			if (method == null) {
				Console.WriteLine($"no {objectName} with {methodName}");
				return;
			}
			var parameterType = method.GetParameters().FirstOrDefault()?.ParameterType;
			object value = argument;
			if (parameterType == typeof(PointerEventData)) {
				// The cast assumes the receiver is a Behaviour. After ResolveCards only the top
				// card's PhotoView is enabled, so pointer events sent to the other card's photo
				// are refused here.
				if (!((Behaviour)receiver).enabled) {
					Console.WriteLine(objectName + " takes no input");
					return;
				}
				// Two zeros are appended so DX and DY default to 0: "1 10 20" gives pointer 1 at
				// (10, 20) with no delta.
				var n = argument.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).Concat(new[] { 0f, 0f }).ToArray();
				// The raycast result names the target directly, since no raycast can find it, and
				// the press camera comes from the first Canvas found.
				value = new PointerEventData(EventSystem.current) {
					pointerId = (int)n[0], position = new Vector2(n[1], n[2]), delta = new Vector2(n[3], n[4]),
					pressEventCamera = Object.FindObjectOfType<Canvas>().worldCamera,
					pointerCurrentRaycast = new RaycastResult { gameObject = target },
				};
			} else if (parameterType != null && parameterType != typeof(string)) {
				// Other types are parsed from the text, so "3" reaches an int parameter as 3. Text
				// that does not parse throws.
				value = Convert.ChangeType(argument, parameterType, CultureInfo.InvariantCulture);
			}
			target.SendMessage(methodName, value);
		}

		/// <summary>
		/// Prints a snapshot without running a frame: the animator parameters, every label, the
		/// card order, each photo's input state, place and texture, and each tooltip's alpha.
		/// </summary>
		static void Show()
		{
			foreach (var parameter in Object.FindObjectOfType<MobileApp>().GetComponent<Animator>().parameters) {
				Console.WriteLine($"  {parameter.Key} = {parameter.Value}");
			}
			foreach (var text in Object.FindObjectsOfType<Text>()) {
				Console.WriteLine($"  {text.name}: {text.text}");
			}
			var stack = Object.FindObjectOfType<CardSelectView>().transform;
			Console.WriteLine("  CardStack, top last: " + string.Join(", ", Enumerable.Range(0, stack.childCount).Select(i => stack.GetChild(i).name)));
			foreach (var photo in Object.FindObjectsOfType<PhotoView>()) {
				var texture = photo.transform.GetChild(0).GetComponent<RawImage>().texture;
				Console.WriteLine($"  {photo.name}: {(photo.enabled ? "takes input" : "no input")}, at {photo.transform.localPosition}, scale {photo.transform.localScale.x:F2}, photo {(texture == null ? "none" : texture.width + "x" + texture.height)}");
			}
			foreach (var tooltip in Object.FindObjectsOfType<TooltipView>()) {
				Console.WriteLine($"  {tooltip.transform.parent.name}/{tooltip.name}: alpha {tooltip.CanvasGroup.alpha:F2}");
			}
		}
	}
}
