/*
 * Drives a Unity second-screen app whose timeline is anchored to event codes reported by a native
 * decoder, running idle, game, quiz and finish phases against that timeline. Decoder callbacks and
 * debug inputs set _zeroTime, and videoTime is always derived as the seconds elapsed since it.
 * EnterIdle asks StoryService for the next story after videoTime, and Update moves from idle into
 * that story when videoTime reaches its start. When the story ends, Update records its score in
 * PlayerPrefs and returns to idle. All phase flags live as Animator parameters, so each write here
 * also drives the screen transitions in the Animator controller.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using System.Collections.Generic;
using Trigger.Model;
using Trigger.Service;
using Trigger.View;
using Trigger.Native;

namespace Trigger {
    /// <summary>
    /// Central controller for the app. The required components are fetched with GetComponent in the
    /// handlers and animator properties below, so they must exist on the same GameObject.
    /// </summary>
    [RequireComponent(typeof(EventSystem))]
    [RequireComponent(typeof(StandaloneInputModule))]
    [RequireComponent(typeof(TouchInputModule))]
    [RequireComponent(typeof(AudioListener))]
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(StringService))]
    [RequireComponent(typeof(StoryService))]
    [RequireComponent(typeof(WebCamService))]
    public class MobileApp : MonoBehaviour {
        /// <summary>
        /// Its text is passed to NativeIntrasonics.StartDecoder each time the decoder is started or
        /// resumed.
        /// </summary>
        public TextAsset IntrasonicsToken;

        public Camera ScreenCamera;

        public ReticleView ReticleView;
		
		public SwipeView SwipeView;

        public Text GameScoreLabel;

        public Text GameHighScoreLabel;

        public Text ScoreScoreLabel;

        public Text ResultScoreLabel;

        public Text ResultRankLabel;

        /// <summary>
        /// Emits one particle toward each valid click that lands during a shoot event.
        /// </summary>
        public ParticleSystem BulletEffect;

        public Text IdleMinutesLabel;

        public QuizView QuizView;

        /// <summary>
        /// Fed videoTime and the upcoming story's start on every idle frame.
        /// </summary>
        public IdleTimer IdleTimer;

        /// <summary>
        /// Holds the user's badge cards; the photo, tooltip and editing handlers below all act on
        /// its top card.
        /// </summary>
        public CardSelectView CardStack;

        public WebCamView CameraWebCamView;

        /// <summary>
        /// Read in array order to build the initials string that is checked and submitted to the
        /// leaderboard.
        /// </summary>
        public LetterView[] LetterViews;

        protected void Awake() {
            // Keeps the screen awake so the app can keep following the timeline while nobody
            // touches the device.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        protected void Start() {
            // Error code 123 gets the localized "require-update" alert; any other code is logged
            // and shown with its number and description. Every error, whichever branch runs, is
            // also sent to Flurry as "Sync_Error".
            NativeIntrasonics.SetErrorCallback((errorCode, time, description) => {
                if (errorCode == 123) {
                    NativeShare.ShowAlert(
                        Service<StringService>.I.Get("require-update"),
                        Service<StringService>.I.Get("save-okay")
                    );
                } else {
                    Debug.LogError(string.Format("NativeIntrasonics.SetErrorCallback: {0}, {1}, {2}", errorCode, time, description));
                    NativeShare.ShowAlert(
                        string.Format("Error {0}: {1}", errorCode, description),
                        Service<StringService>.I.Get("save-okay")
                    );
                }

                NativeFlurry.Event(
                    "Sync_Error",
                    "errorCode", errorCode.ToString()
                );
            });
            NativeIntrasonics.SetEventCallback((eventCode, time) => {
                // Only codes with a known offset in Config.EventCodeTimes re-anchor the timeline;
                // unknown codes are just logged and counted.
                if (Config.EventCodeTimes.ContainsKey(eventCode)) {
                    if (IsQuiz) {
                        QuizView.Unbind();
                    }
                    var eventSeconds = Config.EventCodeTimes[eventCode];
                    // Back-dates the zero time by the code's offset. Example: a code mapped to 300
                    // s and heard at 12:00:00 gives zero time 11:55:00, so videoTime is about 300
                    // just after detection.
                    var newZeroTime = time - TimeSpan.FromSeconds(eventSeconds);

						SyncSession(newZeroTime);

						Debug.Log("Code Detected: " + eventCode);

						videoTime = (float)(DateTime.UtcNow - _zeroTime).TotalSeconds;
						Debug.Log("VideoTime: " + videoTime);

						// When a code arrives mid game or quiz, that phase is abandoned and
						// IsResync is set. Update later restores IsIdle and IsSync once videoTime
						// reaches the start of the next story.
						if (IsGame == true || IsQuiz == true)
						{
							IsResync = true;
                            IsSync = false;
							Debug.Log("Resyncing .....................");
							IsGame = false;
							IsQuiz = false;
						}
						EnterIdle();
                    } else {
                    Debug.Log("Event Code Detected: " + eventCode);
                }

                NativeFlurry.Event(
                    "Sync_Event",
                    "eventCode", eventCode.ToString()
                );
            });
            NativeIntrasonics.SetConfidenceCallback((confidence) => {
                // Treats a confidence of 3 or more as hearing the signal; lower values clear
                // IsHear.
                IsHear = confidence >= 3;
            });

            // HasToken is always reset to false at startup; no code in this class sets it true.
            HasToken = false;

            SetLanguageMode(Language.Current);
            RefreshLeaderboard();

            CardStack.SetScreenCamera(ScreenCamera);
        }

        /// <summary>
        /// Anchors the timeline to the lobby offset and jumps straight into game 1, skipping idle.
        /// It sets the same game-entry state that Update sets when a game begins normally.
        /// </summary>
        private void SyncForLobby(DateTime zeroTime) {
            SyncSession(zeroTime);

            DoLobbySync();

            // skip dummy story
            _activeStory = Service<StoryService>.I.Get("story-game-1");
            // These flags and values repeat the game-entry block in Update, so a lobby sync starts
            // from a zero score with the reticle and swipe hidden.
            IsIdle = false;
            IsGame = true;
            IsZoom = false;
            _gameScore = 0;
            GameLevel = 1;
            _updateReticle = false;
            _reticlePoint = Vector2.zero;
            ReticleView.Hide();
            SwipeView.Hide();
        }

        protected void OnApplicationPause(bool paused) {
            // Pauses and resumes the decoder only while _decoding is set. After
            // ButtonEvent_SyncHome or the finish phase clear it, returning to the app does not
            // restart decoding.
            if(paused && _decoding) {
                NativeIntrasonics.StopDecoder();
                Debug.Log("=======OnApplicationPause: Decoder Stopped ======");
            } else if(!paused && _decoding) {
                NativeIntrasonics.StartDecoder(IntrasonicsToken.text);
                Debug.Log("=======OnApplicationPause: Decoder Started ======");
            }
        }

        private void SetLanguageMode(string languageCode) {
            // Only "en" and "jp" are mapped; any other code leaves LanguageMode unchanged.
            switch(languageCode) {
                case "en":
                    LanguageMode = (int)Loc.EN; break;
                case "jp":
                    LanguageMode = (int)Loc.JP; break;
            }
        }

        private void ResetScore(){
        // Writes zero to every per-level key rather than deleting them. HasKey then stays true, so
        // the score code below subtracts 0 for a level that has not been played yet.
        PlayerPrefs.SetInt("game1", 0);
        PlayerPrefs.SetInt("game2", 0);
        PlayerPrefs.SetInt("quiz1", 0);
        PlayerPrefs.SetInt("quiz2", 0);
        PlayerPrefs.SetInt("quiz3", 0);
        PlayerPrefs.SetInt("quiz4", 0);
        PlayerPrefs.SetInt("quiz5", 0);
        }

        /// <summary>
        /// Clears all session state before a new listening session. It is called only after both
        /// camera and microphone permission are granted.
        /// </summary>
        private void ResetSession() {
            _activeStory = null;
            _sessionScore = 0;
            _gameScore = 0;
            _scoreId = null;
            _scoreRank = 0;

            ResetScore();

            IsHear = false;
            IsSync = false;
            IsIdle = false;
            IsGame = false;
            IsQuiz = false;
            RankedMode = (int)Ranked.NONE;

            // The _decoding guard keeps the decoder from being started twice when a session is
            // reset while it is already running.
            if(!_decoding) {
                _decoding = true;
                NativeIntrasonics.StartDecoder(IntrasonicsToken.text);
                Debug.Log("=======ResetSession: Decoder Started ======");
            }
        }

        /// <summary>
        /// Sets the zero time and marks the session as heard and synced. Callers then pick a story,
        /// either through EnterIdle or directly.
        /// </summary>
        private void SyncSession(DateTime zeroTime) {
            _zeroTime = zeroTime;
            IsHear = true;
            IsSync = true;
        }

        /// <summary>
        /// Debug counterpart of the resync path in the event callback: it re-anchors to the given
        /// code's offset and picks the next story. It leaves IsIdle and IsResync set with IsSync
        /// cleared, until Update reaches that story's start.
        /// </summary>
        private void ReSync(int eventCode){
            QuizView.Unbind();

            IsResync = true;
			Debug.Log("Resyncing .....................");
            IsGame = false;
            IsQuiz = false;
			IsIdle = true;
            // The code is looked up directly, so it must be a key in Config.EventCodeTimes.
            SyncSession(DateTime.UtcNow - TimeSpan.FromSeconds(Config.EventCodeTimes[eventCode]));

			videoTime = (float)(DateTime.UtcNow - _zeroTime).TotalSeconds;
			_activeStory = Service<StoryService>.I.GetNext(videoTime);

            IsSync = false;
        }

        protected void Update() {
            // Keyboard shortcuts for the editor. The multi-finger holds below set the same flags
            // on a device.
            bool debugSkip = Input.GetKeyDown(KeyCode.S);
            bool debugMode = Input.GetKeyDown(KeyCode.M);

            // debug zero time jump

            bool debugZero1 = Input.GetKeyUp("1");
            bool debugZero2 = Input.GetKeyUp("2");
            bool debugZero3 = Input.GetKeyUp("3");
            bool debugZero4 = Input.GetKeyUp("4");
            bool debugZero5 = Input.GetKeyUp("5");
            bool debugZeroT = Input.GetKeyUp(KeyCode.T);
            bool debugZeroR = Input.GetKeyUp(KeyCode.R);
            bool debugZero0 = Input.GetKeyUp("0");

            // Holding exactly four touches for 4 s accumulates frame time and then acts as the S
            // skip. Any other touch count resets the hold time, so the fingers must stay down
            // without a break.
            if (Input.touchCount == 4) {
                _debugTouchTime += Time.deltaTime;
            } else {
                _debugTouchTime = 0f;
            }
            // hold for 4 seconds
            if (_debugTouchTime >= 4f) {
                _debugTouchTime = 0f;
                debugSkip = true;
            }

            //language skip
            bool debugLang = Input.GetKeyDown(KeyCode.L);
            // A hold of five touches for 5 s toggles the language, the same as pressing L.
            if (Input.touchCount == 5) {
                _languageTouchTime += Time.deltaTime;
            } else{
                _languageTouchTime = 0f;
            }
            if (_languageTouchTime >= 5f) {
                _languageTouchTime = 0f;
                debugLang = true;
            }

            if(debugLang){
                ButtonEvent_InfoLanguage();
            }

            // quiz skip
            if (Input.touchCount == 3) {
                _quizTouchTime += Time.deltaTime;
            } else {
                _quizTouchTime = 0f;
            }
            if (_quizTouchTime >= 3f) {
                _quizTouchTime = 0f;
                debugZero2 = true;
            }
  
            // The alert is raised on every frame in which exactly six touches are down.
            if (Input.touchCount == 6){
                NativeShare.ShowAlert(
                        Service<StringService>.I.Get("require-update"),
                        Service<StringService>.I.Get("save-okay")
                    );
            }

            // Debug syncs are allowed only while not synced. S anchors to the offset of code
            // 164011 and enters idle; M performs a lobby sync.
            if(!IsSync) {
                if(debugSkip) {
                    SyncSession(DateTime.UtcNow - TimeSpan.FromSeconds(Config.EventCodeTimes[164011]));
                    EnterIdle();
                }
                if(debugMode) {
						SyncForLobby(DateTime.UtcNow - TimeSpan.FromSeconds(Config.LobbySyncVideoTime));          
                }
            }

            // Computed before the null check so that videoTime stays current even when no story
            // remains.
            videoTime = (float)(DateTime.UtcNow - _zeroTime).TotalSeconds;

        // debug zero skips forward

        if(_activeStory == null) {
            // With no active story there is nothing to enter, run or end, so the rest of the frame
            // is skipped.
            return;
        }

        if(debugSkip) {
            if(IsIdle) {
                // Shifts the zero time so that videoTime lands 1 s before the next phase boundary.
                // Example: a game with Start 100, Ready 10 and videoTime 40 shifts by 69 s, giving
                // videoTime 109, one second before play starts at 110.
                _zeroTime -= TimeSpan.FromSeconds(_activeStory.Start + (_activeStory is Game ? ((Game)_activeStory).Ready : 0) - videoTime - 1);
            } else if(IsGame) {
                // Jumps to 1 s before the active game ends, so its end-of-game scoring still runs
                // on the next boundary check.
                _zeroTime -= TimeSpan.FromSeconds(_activeStory.Start + _activeStory.Duration - videoTime - 1);
            } else if(IsQuiz) {
                _zeroTime -= TimeSpan.FromSeconds(_activeStory.Start + _activeStory.Duration - videoTime - 1);
            }
        }

        //IDLE Resync
        if(debugZero1){
            // Each key or gesture resyncs to a fixed event code. Several can fire in one frame,
            // and the last one processed wins.
            ReSync(164013);
        }

        //Quiz Resync
        if(debugZero2){
            ReSync(164014);
        }

        //Video 1 Resync
        if(debugZero3){
            ReSync(164015);
        }

        //Video 2 Resync
        if(debugZeroR){
            ReSync(164016);
        }

        //Video 3 Resync
        if(debugZero4){
            ReSync(164017);
        }
        //Video 4 Resync
        if(debugZero5){
            ReSync(164018);
        }
        //Video 5 Resync
        if(debugZeroT){
            ReSync(164019);
        }
         //Video 6 Resync
        if(debugZero0){
            ReSync(164020);
        }


        // Recomputed because the skip and resync branches above may have moved _zeroTime during
        // this frame.
        videoTime = (float)(DateTime.UtcNow - _zeroTime).TotalSeconds;

        if(IsIdle) {
            // The countdown in the log line goes negative once the story's start has passed but
            // has not yet been entered.
            IdleTimer.UpdateTimer(videoTime, _activeStory.Start);
            Debug.Log("Time until next event: " + (_activeStory.Start - videoTime));
        }

        var game = _activeStory as Game;
        if(game != null) {
         // handle potential resync
                if (IsResync == true && videoTime >= game.Start + game.Ready)
                {
                    IsIdle = true;
                    IsResync = false;
                    IsSync = true;
                }

            // A game is entered at Start + Ready, not at Start. Returning right away leaves input
            // handling to the next frame.
            if(IsIdle && videoTime >= game.Start + game.Ready) {
                IsIdle = false;
                IsGame = true;
                IsZoom = false;
                    _gameScore = 0;
                GameLevel = game.Level;
                _updateReticle = false;
                _reticlePoint = Vector2.zero;
                ReticleView.Hide();
                SwipeView.Hide();
                return;
            } else if(IsGame && videoTime >= game.Start + game.Duration) {
                IsGame = false;
                EnterIdle();

                ScoreScoreLabel.text = string.Format("{0:N0}", _gameScore);

                // wholistic scoring
                if (PlayerPrefs.HasKey("game" + game.Level.ToString()))
                    _sessionScore -= PlayerPrefs.GetInt("game" + game.Level.ToString());
                PlayerPrefs.SetInt("game" + game.Level.ToString(), _gameScore);
                _sessionScore += PlayerPrefs.GetInt("game" + game.Level.ToString());

                Debug.Log("session score: " + _sessionScore);

                NativeFlurry.Event(
                    "Game_Result",
                    "game", game.Level.ToString(),
                    "score", _gameScore.ToString()
                );
                // submit score at end of game 2
                if(game.Level == 2) {
                    Service<LeaderboardService>.I.PostScore(
                        _sessionScore,
                        scoreId => {
                            _scoreId = scoreId;
                            Debug.Log("score id: " + _scoreId);
                            Service<LeaderboardService>.I.CheckScore(_scoreId, _sessionScore, rank => {
                                _scoreRank = rank;
                                ResultRankLabel.text = string.Format("{0:N0}", rank);
                            });
                        },
                        error => {
                            ResultRankLabel.text = "POST ERROR";
                            RankedMode = (int)Ranked.FAIL;
                            Debug.LogError("LeaderboardService.PostScore returned error: " + error);
                        }
                    );
                    NativeFlurry.Event(
                        "Session_Result",
                        "score", _sessionScore.ToString()
                    );
                    // GetInt returns 0 for a missing "HighScore" key, so the first positive
                    // session score always sets it.
                    if (PlayerPrefs.GetInt("HighScore") < _sessionScore)
                    {
                        PlayerPrefs.SetInt("HighScore", _sessionScore);
                    }
                }
                ResultScoreLabel.text = string.Format("{0:N0}", _sessionScore);
                // Set after the post is issued; the rank or error text is written afterwards by
                // the leaderboard callbacks.
                ResultRankLabel.text = "...";
                return;
            } else if(IsGame) {
                var curEvent = game.GetCurrentEvent(videoTime);
                if(curEvent != null) {
                    bool shootColor = curEvent.Shoot;
						bool swipeArrow = curEvent.Swipe;

                    if(Input.GetMouseButtonDown(0)) {
                     // Clicks are ignored during the first 20 s after play starts. _updateReticle
                     // is also left unchanged during that time.
                     if (videoTime >= game.Start + game.Ready + 20f) { // protect intro
                        // ignore button presses on buttons
                        var eventData = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
                        // Raycasts through the UI so that a press on any Button is not counted as
                        // a shot or swipe.
                        var raycastResults = new List<RaycastResult>();
                        EventSystem.current.RaycastAll(eventData, raycastResults);
                        bool overButton = false;
                        foreach(var result in raycastResults) {
                            var rectButton = result.gameObject.GetComponent<Button>();
                            if(rectButton != null) {
                                overButton = true;
                                break;
                            }
                        }

                        if(!overButton) {
                            if(shootColor) {
                                // Places the target 5 units in front of Camera.main so that LookAt
                                // aims the bullet particle toward the touched point.
                                Vector3 mousePosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 5);
                                Vector3 objectPosition = Camera.main.ScreenToWorldPoint(mousePosition);
                                BulletEffect.transform.LookAt(objectPosition);
                                BulletEffect.Emit(1);
                            }
                            // Each valid click during a shoot event scores 100; clicks during
                            // other events score nothing.
                            if(shootColor) { _gameScore += 100; } // scoring
                            // Only level 2 uses swipes. The start point is converted through
                            // ScreenCamera, the same camera used for the reticle.
                            if (game.Level == 2)
                            { 
                                Vector3 screenPoint = ScreenCamera.ScreenToWorldPoint(Input.mousePosition);
                                SwipeView.StartSwipe(screenPoint, swipeArrow);
                            }
                        }

                        // Reticle tracking turns off after a click on a button and back on after a
                        // click anywhere else.
                        _updateReticle = !overButton;
                     }
                    }
                    if(_updateReticle) {
                        _reticlePoint = ScreenCamera.ScreenToWorldPoint(Input.mousePosition);
                    }
                    // The reticle is drawn as active only while the mouse button is held and
                    // tracking is on. Otherwise it keeps the last point.
                    ReticleView.Bind(Input.GetMouseButton(0) && _updateReticle, shootColor, _reticlePoint);

                    GameScoreLabel.text = string.Format("{0:N0}", _gameScore);
					
					// Check for swiping
					if (Input.GetMouseButton(0) && SwipeView.Swiping){
						Vector3 screenPoint = ScreenCamera.ScreenToWorldPoint(Input.mousePosition);
						SwipeView.ContinueSwipe(screenPoint);
					}
					
					// Check for end of swipe
					if (Input.GetMouseButtonUp(0) && SwipeView.Swiping)
					{
						// Each completed swipe that StopSwipe accepts adds 500. Swipes are tracked
						// only while the button stays down.
						if (SwipeView.StopSwipe()){
							Debug.Log("swipe successful");
							_gameScore += 500;
						}
					}
                }
            }
        }

        var quiz = _activeStory as Quiz;
        if(quiz != null) {

                // handle potential resync
                if (IsResync == true && videoTime >= quiz.Start)
                {
                    IsIdle = true;
                    IsResync = false;
                    IsSync = true;
                }
            
                if(IsIdle && videoTime >= quiz.Start) {
                    IsIdle = false;
                    IsQuiz = true;
                    QuizView.Bind(quiz);
                    return;
                } else if(IsQuiz && videoTime >= quiz.Start + quiz.Duration) {
                    IsQuiz = false;
                    QuizView.Unbind();
                    EnterIdle();

				// wholistic scoring
                if (PlayerPrefs.HasKey("quiz" + quiz.Image.ToString()))
                    _sessionScore -= PlayerPrefs.GetInt("quiz" + quiz.Image.ToString());
                if (QuizMode == (int)Quizzes.CORRECT)
                {
                    _sessionScore += 5000;
                    PlayerPrefs.SetInt("quiz" + quiz.Image.ToString(), 5000);
                }

                Debug.Log("session score: " + _sessionScore);
				
					ResultScoreLabel.text = string.Format("{0:N0}", _sessionScore);
					ResultRankLabel.text = "...";
				
					NativeFlurry.Event(
					"Quiz_Result",
					"quiz", quiz.Image.ToString(),
					"result", QuizMode.ToString()
					);
                    return;
                } else if(IsQuiz) {
                    // QuizMode is refreshed every quiz frame from the view, so scoring uses the
                    // answer state from the last frame before the quiz ends.
                    QuizMode = QuizView.UpdateTimer(videoTime);
                }
        }

        var finish = _activeStory as Finish;
        if(finish != null) {

                // handle potential resync
                if (IsResync == true && videoTime >= finish.Start)
                {
                    IsIdle = true;
                    IsResync = false;
                    IsSync = true;
                }

            if(IsIdle && videoTime >= finish.Start) {
                IsIdle = false;
                DoResult();

                IsHear = false;
                IsSync = false;
                _decoding = false;
                NativeIntrasonics.StopDecoder();
                RefreshLeaderboard();
                }
            }
        }

        /// <summary>
        /// Picks the first story after the current videoTime and sets the heads-up art and the
        /// minutes-until-start label. When no story is left, it only logs and still sets IsIdle.
        /// </summary>
        private void EnterIdle() {
            videoTime = (float)(DateTime.UtcNow - _zeroTime).TotalSeconds;
            _activeStory = Service<StoryService>.I.GetNext(videoTime);
            if(_activeStory != null) {

                // Story ids choose the heads-up mode: "story-quiz-1" gives QUIZ, "story-game-2"
                // gives COLOR, and every other story gives MANTA.
                if(_activeStory.Id.Equals("story-quiz-1")){
                    HeadsupMode = (int)Headsup.QUIZ;
                } else if (_activeStory.Id.Equals("story-game-2")){
                    HeadsupMode = (int)Headsup.COLOR;
                } else {
                    HeadsupMode = (int)Headsup.MANTA;
                }

                var eventSeconds = _activeStory.Start - videoTime;
                // Rounds up to whole minutes, so 61 s shows 2 and 60 s shows 1. A start already
                // passed by under a minute shows 0.
                var eventMinutes = Mathf.CeilToInt(eventSeconds / 60f);
                IdleMinutesLabel.text = $"{eventMinutes}";
                Debug.Log(string.Format("MobileApp.EnterIdle: {0} seconds until next story", eventSeconds));
            } else {
                Debug.Log("MobileApp.EnterIdle: infinity seconds until next story");
            }
            IsIdle = true;
        }

        /// <summary>
        /// Shows only the locally stored high score; nothing is read from the leaderboard service
        /// here.
        /// </summary>
        private void RefreshLeaderboard() {
            if (PlayerPrefs.HasKey("HighScore"))
            {
                GameHighScoreLabel.text = string.Format("{0:N0}", PlayerPrefs.GetInt("HighScore")) ;
            } else
            {
                GameHighScoreLabel.text = "0" ;
            }
        }

        public void ButtonEvent_Back() {
            DoBack();
        }

        public void ButtonEvent_HomePlay() {
            DoPlay();
            RefreshLeaderboard();
        }

        public void ButtonEvent_HomeHowto() {
            // The how-to video is streamed from a URL, so playback is refused while there is no
            // network at all.
            if(Application.internetReachability == NetworkReachability.NotReachable) {
                NativeShare.ShowAlert(
                    Service<StringService>.I.Get("permission-internet"),
                    Service<StringService>.I.Get("save-okay")
                );
            } else {
                var url = Service<StringService>.I.Get("url-howto");
                Handheld.PlayFullScreenMovie(url, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
                NativeFlurry.Event(
                    "Video_HowTo",
                    "url", url
                );
            }
        }

        public void ButtonEvent_HomeBadge() {
            DoBadge();
        }

        public void ButtonEvent_HomeInfo() {
            DoInfo();
        }

        public void ButtonEvent_HomeLeaderboard() {
            DoLeaderboard();
            RefreshLeaderboard();
            // Hides the token view whenever the leaderboard is opened.
            ShowToken = false;
        }

        public void ButtonEvent_HomeToken() {
            DoToken();
        }

        public void ButtonEvent_SocialLink(string urlKey) {
            var url = Service<StringService>.I.Get(urlKey);
            Application.OpenURL(url);
            NativeFlurry.Event(
                "External_Link",
                "url", url
            );
        }

        public void ButtonEvent_InfoTerms() {
            var url = Service<StringService>.I.Get("url-terms");
            Application.OpenURL(url);
            NativeFlurry.Event(
                "External_Link",
                "url", url
            );
        }

        public void ButtonEvent_InfoPrivacy() {
            var url = Service<StringService>.I.Get("url-privacy");
            Application.OpenURL(url);
            NativeFlurry.Event(
                "External_Link",
                "url", url
            );
        }

        public void ButtonEvent_InfoConsent() {
            NativeFlurry.Event("Consent_Popup");
        }

        public void ButtonEvent_InfoLanguage() {
            // Toggles between "en" and "jp"; any other current language is left unchanged. Every
            // TextLocalize found in the scene is then re-localized.
            switch(Language.Current) {
                case "en":
                    Language.Current = "jp"; break;
                case "jp":
                    Language.Current = "en"; break;
            }
            SetLanguageMode(Language.Current);
            foreach(var textLocalize in FindObjectsOfType<TextLocalize>()) {
                textLocalize.Localize();
            }
        }

        public void ButtonEvent_BadgeScroll() {
            DoCardSwap();
        }

        public void ButtonEvent_ConfirmCardTemplate() {
            DoConfirmCard();
        }

        public void ButtonEvent_BackToSelectCard() {
            DoBackToSelectCard();
        }

        public void ButtonEvent_DoChoosePhoto() {
            DoEditPhoto();
        }

        public void ButtonEvent_StartEdittingPhoto() {
            // With an empty card stack the editor opens; otherwise the photo goes straight to
            // positioning.
            if(CardStack.IsEmpty) {
                DoEditPhoto();
            } else {
                DoPositionPhoto();
            }
        }

        public void ButtonEvent_StopEdittingPhoto() {
            StopEditPhoto();
        }

        public void ButtonEvent_BadgeTakePhoto() {
            NativeCamera.RequestAccess(grantedCamera => {
                Debug.Log("AnimEvent_RequestPermissions: camera access granted: " + grantedCamera);
                CanAccessCamera = grantedCamera;

                // The status is read after the request returns. Restricted or denied access shows
                // the settings alert; any other status opens the camera.
                switch(NativeCamera.GetAuthorizationStatus()) {
                    case NativeCamera.AuthorizationStatus.Restricted:
                    case NativeCamera.AuthorizationStatus.Denied:
                        NativeShare.ShowAlert(
                            Service<StringService>.I.Get("permission-camera"),
                            Service<StringService>.I.Get("save-okay")
                        );
                        break;
                    default:

                        DoCamera();
                        break;
                }
            });
        }

        public void ButtonEvent_DoPositionPhoto() {
            DoPositionPhoto();
        }

        public void ButtonEvent_CameraShutter() {
            float rotation;
            // CopyTexture returns the frame and writes the rotation needed to display it, and both
            // go onto the top card.
            var texture = CameraWebCamView.CopyTexture(out rotation);
            CardStack.SetTopCardUserPhoto(texture, rotation);
            ButtonEvent_StartEdittingPhoto();
            AnimEvent_FadeInCardPositionToolTip();
            DoBack();
        }

        public void ButtonEvent_CameraFlip() {
            Service<WebCamService>.I.DoFront = !Service<WebCamService>.I.DoFront;
        }

        public void ButtonEvent_InstructContinue() {
            DoPermission();
            // Sets the access flags true before any request is made. AnimEvent_RequestPermissions
            // later overwrites them with the real results.
            CanAccessCamera = true;
            CanAccessMicrophone = true;
            CanAccessSettings = NativeCamera.CanOpenSettings();
        }

        public void AnimEvent_RequestPermissions() {
            // Asks for camera access, then microphone, then notifications, one after another.
            // Listening and a fresh session start only when both camera and microphone are
            // granted.
            NativeCamera.RequestAccess(grantedCamera => {
                Debug.Log("AnimEvent_RequestPermissions: camera access granted: " + grantedCamera);
                CanAccessCamera = grantedCamera;

                NativeMicrophone.RequestRecordPermission(grantedMicrophone => {
                    Debug.Log("AnimEvent_RequestPermissions: microphone access granted: " + grantedMicrophone);
                    CanAccessMicrophone = grantedMicrophone;

                    // request push notification permission
                    NativeNotify.RequestPermission();

                    if(CanAccessCamera && CanAccessMicrophone) {
                        // Switches to the rear camera before the session begins.
                        Service<WebCamService>.I.DoFront = false;
                        DoListen();
                        ResetSession();
                    }
                });
            });
        }

        public void ButtonEvent_PermissionSettings() {
            NativeCamera.OpenSettings();
        }

        public void ButtonEvent_SyncHome() {
            // Leaves the sync screen and stops decoding. Clearing _decoding also keeps
            // OnApplicationPause from restarting the decoder.
            DoBack();

            _decoding = false;
            NativeIntrasonics.StopDecoder();
            Debug.Log("=======ButtonEvent_SyncHome: Decoder Stopped ======");

            IsHear = false;
            IsSync = false;
        }

        public void ButtonEvent_ResultLeaderboard() {
            DoLeaderboard();
        }

        public void ButtonEvent_ResultInitials() {
            DoInitials();
        }

        public void ButtonEvent_InitialsDone() {
            string initials = string.Empty;
            // One letter is taken from each view in array order.
            foreach(var letterView in LetterViews) {
                initials += letterView.GetCurrentLetter();
            }
            // Invalid initials must match an entry exactly. A match shows the invalid state and
            // submits nothing.
            if(Config.InvalidInitials.Any(invalid => initials.Equals(invalid))) {
                DoInitialsInvalid();
                return;
            }
            DoInitialsDone();

            Debug.Log("submitting initials: " + initials);
            // Submits with the score id and rank saved by the level 2 post. The local high-score
            // label is refreshed only after the service reports success.
            Service<LeaderboardService>.I.EnterInitials(_scoreId, initials, _scoreRank, () => {
                Debug.Log("LeaderboardService.EnterInitials succeeded");
                RefreshLeaderboard();
            });
        }

        public void ButtonEvent_ZoomOff() {
            IsZoom = true;
        }

        public void ButtonEvent_ZoomOn() {
            IsZoom = false;
        }

        public void ButtonEvent_QuizAnswer(int index) {
            QuizView.SelectAnswer(index);
        }

        public void ButtonEvent_DoShare() {
            DoShare();
        }

        public void ButtonEvent_DisableEditting() {
            CardStack.DisableTopCardEditting(EditOption.ALL);
        }

        public void AnimEvent_Vibrate() {
            NativeNotify.ForceVibrate();
            GetComponent<AudioSource>().Play();
        }

        public void AnimEvent_Hibernate() {
            if(_activeStory != null) {
                // Computes the seconds until the upcoming story and passes them to NativeIdle.
                // This value is negative once that story's start has passed.
                var current = (float)(DateTime.UtcNow - _zeroTime).TotalSeconds;
                var nextStory = _activeStory.Start - current;
                Debug.Log(string.Format("MobileApp.AnimEvent_Hibernate: enter low power idle mode for {0} seconds", nextStory));
                NativeIdle.EnterIdle(nextStory);
            } else {
                Debug.Log("MobileApp.AnimEvent_Hibernate: no more stories so don't enter low power idle mode");
            }
        }

        public void AnimEvent_SwapCardOrder() {
            CardStack.SwapCardOrder();
        }

        public void AnimEvent_FinishedSwappingCards() {
            CardStack.ResolveCards();
        }

        public void AnimEvent_FadeInCardToolTips() {
            CardStack.EnableTopCardEditting(EditOption.ALL);
        }

        public void AnimEvent_FadeInCardPositionToolTip() {
            CardStack.ShowTopCardPositionTooltip();
        }

        public void AnimEvent_FadeOutCardPositionToolTip() {
            CardStack.HideTopCardPositionTooltip();
        }

        // animator transitions
        private void DoBack() {
            // The Do* methods fire Animator triggers; the Animator controller decides which screen
            // transition each trigger starts.
            GetComponent<Animator>().SetTrigger("DoBack");
        }

        private void DoPlay() {
            GetComponent<Animator>().SetTrigger("DoPlay");
        }

        private void DoInfo() {
            GetComponent<Animator>().SetTrigger("DoInfo");
        }

        private void DoPermission() {
            GetComponent<Animator>().SetTrigger("DoPermission");
        }

        private void DoListen() {
            GetComponent<Animator>().SetTrigger("DoListen");
        }

        private void DoBadge() {
            GetComponent<Animator>().SetTrigger("DoBadge");
        }

        private void DoCardSwap() {
            GetComponent<Animator>().SetTrigger("DoCardSwap");
        }

        private void DoConfirmCard() {
            GetComponent<Animator>().SetTrigger("DoConfirmCard");
        }

        private void DoBackToSelectCard() {
            GetComponent<Animator>().SetTrigger("DoBackToSelectCard");
        }

        private void DoEditPhoto() {
            GetComponent<Animator>().SetTrigger("DoEditPhoto");
        }

        private void StopEditPhoto() {
            GetComponent<Animator>().SetTrigger("StopEditPhoto");
        }

        private void DoCamera() {
            GetComponent<Animator>().SetTrigger("DoCamera");
        }

        private void DoPositionPhoto() {
            GetComponent<Animator>().SetTrigger("DoPositionPhoto");
        }

        private void DoShare() {
            GetComponent<Animator>().SetTrigger("DoShare");
        }

        // animator parameters
        private bool IsResync {
            // Each flag property reads and writes an Animator parameter on every access. Game
            // logic and screen transitions therefore share a single copy of the state.
            get { return GetComponent<Animator>().GetBool("IsResync"); }
            set { GetComponent<Animator>().SetBool("IsResync", value); }
        }

        private bool IsHear {
            get { return GetComponent<Animator>().GetBool("IsHear"); }
            set { GetComponent<Animator>().SetBool("IsHear", value); }
        }

        private bool IsSync {
            get { return GetComponent<Animator>().GetBool("IsSync"); }
            set { GetComponent<Animator>().SetBool("IsSync", value); }
        }

        private bool IsIdle {
            get { return GetComponent<Animator>().GetBool("IsIdle"); }
            set { GetComponent<Animator>().SetBool("IsIdle", value); }
        }

        private bool IsGame {
            get { return GetComponent<Animator>().GetBool("IsGame"); }
            set { GetComponent<Animator>().SetBool("IsGame", value); }
        }

        private bool IsZoom {
            get { return GetComponent<Animator>().GetBool("IsZoom"); }
            set { GetComponent<Animator>().SetBool("IsZoom", value); }
        }

        private bool IsQuiz {
            get { return GetComponent<Animator>().GetBool("IsQuiz"); }
            set { GetComponent<Animator>().SetBool("IsQuiz", value); }
        }

        private int QuizMode {
            // Holds the value returned by QuizView.UpdateTimer. The quiz end compares it with
            // Quizzes.CORRECT.
            get { return GetComponent<Animator>().GetInteger("QuizMode"); }
            set { GetComponent<Animator>().SetInteger("QuizMode", value); }
        }

        private bool CanAccessCamera {
            get { return GetComponent<Animator>().GetBool("CanAccessCamera"); }
            set { GetComponent<Animator>().SetBool("CanAccessCamera", value); }
        }

        private bool CanAccessMicrophone {
            get { return GetComponent<Animator>().GetBool("CanAccessMicrophone"); }
            set { GetComponent<Animator>().SetBool("CanAccessMicrophone", value); }
        }

        private bool CanAccessSettings {
            get { return GetComponent<Animator>().GetBool("CanAccessSettings"); }
            set { GetComponent<Animator>().SetBool("CanAccessSettings", value); }
        }

        private void DoResult() {
            GetComponent<Animator>().SetTrigger("DoResult");
        }

        private void DoLeaderboard() {
            GetComponent<Animator>().SetTrigger("DoLeaderboard");
        }

        private void DoInitials() {
            GetComponent<Animator>().SetTrigger("DoInitials");
        }

        private void DoInitialsDone() {
            GetComponent<Animator>().SetTrigger("DoInitialsDone");
        }

        private int HeadsupMode {
            get { return GetComponent<Animator>().GetInteger("HeadsupMode"); }
            set { GetComponent<Animator>().SetInteger("HeadsupMode", value); }
        }

        private int GameLevel {
            // Set from the active game's level on entry, or to 1 for a lobby sync.
            get { return GetComponent<Animator>().GetInteger("GameLevel"); }
            set { GetComponent<Animator>().SetInteger("GameLevel", value); }
        }

        private int RankedMode {
            // Set to NONE on session reset and to FAIL when the score post fails.
            get { return GetComponent<Animator>().GetInteger("RankedMode"); }
            set { GetComponent<Animator>().SetInteger("RankedMode", value); }
        }

        private bool HasToken {
            get { return GetComponent<Animator>().GetBool("HasToken"); }
            set { GetComponent<Animator>().SetBool("HasToken", value); }
        }

        private int LanguageMode {
            get { return GetComponent<Animator>().GetInteger("LanguageMode"); }
            set { GetComponent<Animator>().SetInteger("LanguageMode", value); }
        }

        private void DoToken() {
            GetComponent<Animator>().SetTrigger("DoToken");
        }

        private bool ShowToken {
            get { return GetComponent<Animator>().GetBool("ShowToken"); }
            set { GetComponent<Animator>().SetBool("ShowToken", value); }
        }

        private void DoInitialsInvalid() {
            GetComponent<Animator>().SetTrigger("DoInitialsInvalid");
        }

        private void DoLobbySync() {
            GetComponent<Animator>().SetTrigger("DoLobbySync");
        }

        // other private fields
        private Story _activeStory;
        
        /// <summary>
        /// Sum of the per-level values stored in PlayerPrefs during this session, kept in step by
        /// the subtract-then-add scoring.
        /// </summary>
        private int _sessionScore;
        private int _gameScore;

        /// <summary>
        /// Returned by the leaderboard post and used, together with _scoreRank, to submit initials.
        /// </summary>
        private string _scoreId;
        private int _scoreRank;

        /// <summary>
        /// True while a listening session wants the decoder running; read by OnApplicationPause.
        /// </summary>
        private bool _decoding;

        /// <summary>
        /// The instant at which videoTime is 0; every sync and debug jump moves it.
        /// </summary>
        private DateTime _zeroTime;

        private bool _updateReticle;

        private Vector2 _reticlePoint;
        
        private float videoTime;

        /// <summary>
        /// Frame-time totals for the four-, five- and three-finger holds; each resets when the
        /// touch count changes.
        /// </summary>
        private float _debugTouchTime; //det
        private float _languageTouchTime; //lang
        private float _quizTouchTime; //quiz
    }
}
