using TorvaRio.Debug;

using Facebook.Unity;

using MivaNia.Dungeon;
using MivaNia.Messages;
using MivaNia.MetaGame;
using MivaNia.Network;
using MivaNia.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

using Debug = UnityEngine.Debug;


namespace MivaNia {
	/// <summary>
	/// Main class.  This is the game context.
	/// </summary>
	public class Main : UnitySingleton<Main>, Engine.IGameEventHandler, IMainFlow, IServerConnectionObserver {
		const int maxFrames = 60;
		static TorvaRio.Debug.ILogger _log;

		static TorvaRio.Debug.ILogger log {
			get {
				if (_log == null) {
					_log = Dbg.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
				}
				return _log;
			}
		}

		IServerConnection serverConnection;
		ClientConfigCache configCache;
		Engine.Dispatcher eventDispatcher;
		Engine.IGameEngine gameEngine;
		IGameConfig gameConfig;

		public bool clearCaches;
		public bool enableDungeonStateSaving;

		public DungeonView dungeonView;
		public MetaGameUI metagameUI;
		public Tracking tracking;

		public bool alwaysDisplayStoryAnimation;
		public bool unlockAll;

		int nFrames = 0;
		float[] timeBuffer = new float[maxFrames];

		bool saveGameLoadedOnce = false;

		bool firstAuthDone = false;
		S2C_Auth cachedAuthResponse;
		
		void IServerConnectionObserver.OnAuthComplete (S2C_Auth authResponse)
        {
			if (authResponse.config != null)
            {
				gameConfig = authResponse.config;
				gameEngine.UpdateConfig (authResponse.config);
			}

			ClientTimeUtils.UpdateServerTimeDifference (authResponse.server_time);

			gameEngine.UpdatePlayer (authResponse.player);
			gameEngine.UpdateWorldMapData (authResponse.world_map);

			Tracking.Instance.Track ("auth");
			Tracking.Instance.FTUE ("garage_launch_game");
			RecapScreen.Instance.Hide ();
			ConnectingDialog.Instance.Hide ();

			if (enableDungeonStateSaving && !saveGameLoadedOnce)
            {
				saveGameLoadedOnce = true;
				var state = LoadSaveGame ();
				if (state != null)
                {
					gameEngine.UpdateSaveGame (state);
				}
			}

			bool animateStory = this.alwaysDisplayStoryAnimation ||
				!PlayerPrefs.HasKey (CreatePlayerPrefsKey ("story"));
			if (!animateStory)
            {
				gameEngine.SetStoryAnimationFinished ();
			}

			PushNotification.Instance.RefreshToken ();
			StartCoroutine (NotifyServerOfLocaleSelection ());

			this.cachedAuthResponse = authResponse;

			if (!firstAuthDone)
            {
				if (PlayerDataExtensions.FirstTimePlaying(gameEngine.PlayerData)
					|| PlayerDataExtensions.LoggedInToGooglePlayOrGameCenter(gameEngine.PlayerData))
                {
					StartSocialAuth();
				}
            }
			firstAuthDone = true;
        }

		public Engine.IGameEngine GameEngine { get { return gameEngine; } }
		public IGameConfig GameConfig { get { return gameConfig; } }


		// EVENTS -----------------------------------------------

		public void HandleEvent(Engine.GameLoadingEvent eventData) {
		}


		public void HandleEvent(Engine.GameStartEvent eventData) {
			metagameUI.Setup (this, gameEngine, eventDispatcher);
			dungeonView.Setup (this, gameEngine, eventDispatcher);
			tracking.Setup (this, gameEngine, eventDispatcher);
		}


		public void HandleEvent(Engine.StoryAnimationEvent ev) {
			StoryAnimationController.Instance.Show ();
			PlayerPrefs.SetInt (CreatePlayerPrefsKey ("story"), 1);
		}


		// CALLBACKS --------------------------------------------

		public void OnFacebookLoginComplete() {
			StartCoroutine(SendFacebookLogin());
		}


		// UNITY MESSAGES --------------------------------------

		void Awake()
        {
			Dbg.InitDummyLogger();
			DbgUnity.InitUnityProfiler();
			Application.targetFrameRate = maxFrames;
			Input.multiTouchEnabled = false;

			// "Lazy" FB setup.
			// This is to work around problems with the IAP flow.
			// When we just use OS purchase flow (iTunes, Google Play),
			// we're not given any opportunity to set up Facebook first
			// (instead, the app gets paused and then directly resumed after purchase).
			// The Facebook API gets reset during purchasing, so FB.Init gets called again later.
			// This messes up with the server connection.
			// See also OnApplicationPause()
			if (!FB.IsInitialized)
            {
				FB.Init(InitCallback);
			}

			if (clearCaches)
            {
				PlayerPrefs.DeleteAll();
			}


			dungeonView.OnDungeonExited += (exitEvent, exitResponse) => {
				if (gameEngine != null) {
					gameEngine.DungeonExited(exitEvent, exitResponse);
				}
			};
			
			var es = EventSystem.current;
			// not sure Screen.dpi is reliable on all devices...
			if (Screen.dpi <= 200)
            {
				es.pixelDragThreshold = Mathf.CeilToInt(0.5f * es.pixelDragThreshold);
            }
			else if (Screen.dpi <= 300)
			{
				es.pixelDragThreshold = Mathf.CeilToInt(0.7f * es.pixelDragThreshold);
			}
		}

		
		void LateUpdate () {
			float time = Time.realtimeSinceStartup;
			float dt = time - timeBuffer[nFrames % maxFrames];
			timeBuffer[nFrames % maxFrames] = time;
			nFrames++;
		}


		void OnApplicationPause(bool pauseStatus)
        {
			if (Application.isEditor)
				return;

			// "Lazy" FB setup. See Awake().
			if (!pauseStatus)
            {
				if (!FB.IsInitialized)
                {
					FB.Init(InitCallback);
				}
				// also re-auth google play
				if (gameEngine != null && gameEngine.PlayerData != null)
                {
					if (PlayerDataExtensions.LoggedInToGooglePlayOrGameCenter(gameEngine.PlayerData))
                    {
						StartSocialAuth();
					}
				}
			}
		}


		void InitCallback()
        {
			if (FB.IsLoggedIn)
			{
				OnFacebookLoginComplete();
			}
			// Otherwise don't do anything, because we'll rely on
			// the Login button on the title screen.
		}


		void OnApplicationFocus(bool focusStatus)
        {
		}

		
		// Use this for initialization
		void Start()
        {
			StartCoroutine(Loop());
			TitleScreen.Instance.OnDismiss += () =>
			{
				if (gameEngine != null) {
					gameEngine.SetTitleScreenFinished();
				}
			};
			StoryAnimationController.Instance.OnSkip += () =>
			{
				if (gameEngine != null) {
					gameEngine.SetStoryAnimationFinished();
				}
			};
			StoryAnimationController.Instance.OnFinished += () =>
			{
				if (gameEngine != null) {
					gameEngine.SetStoryAnimationFinished();
				}
			};
		}

		public void ShowOutOfSync()
        {
		}


		IEnumerator Loop()
        {
			ConnectingDialog.Instance.Show();
			
			// Only construct these here, or else during development
			// changes to scene persist between sessions after auto-compile!
			eventDispatcher = new Engine.Dispatcher();
			gameEngine = new Engine.GameEngine();
			if (!TitleScreen.Instance.Visible)
			{
				gameEngine.SetTitleScreenFinished();
			}
			configCache = new ClientConfigCache(gameEngine, eventDispatcher);

			eventDispatcher.Register(this);
			eventDispatcher.Register(Achievements.Instance);
			eventDispatcher.Register(L10N.Instance);
			eventDispatcher.Register(LocalNotifications.Instance);

			gameEngine.Start();

			configCache.Load();

			// Start connection
			serverConnection = GameAPI.Instance;
			serverConnection.SetConfigCache(configCache);
			serverConnection.SetObserver(this);
			serverConnection.StartConnect();
			while (!serverConnection.IsConnected)
            {
				yield return null;
            }

			if (!L10N.Instance.LocalizationsAvailable)
            {
				log.Debug("Waiting for localizations...");
				while (!L10N.Instance.LocalizationsAvailable)
                {
					yield return null;
				}
				log.Debug("Localizations received.");
			}

			// Need to force populate the events here!
			if (cachedAuthResponse != null)
            {
				if (!string.IsNullOrEmpty(cachedAuthResponse.version_upgrade_url))
                {
					VersionUpgradeDialog.Instance.Show(cachedAuthResponse.version_upgrade_url);
				}

				var events = cachedAuthResponse.recap_events;
				if (events != null && events.Count > 0)
                {
					RecapScreen.Instance.Show(events);
				}
			}

			// Event loop
			while (gameObject.activeSelf) {
				while (isPaused && (pauseExpirationTime == null || Time.time < pauseExpirationTime)) {
					yield return null;
				}
				Engine.IGameEvent ev = null;
				while ((ev = gameEngine.PollEvent()) == null) {
					yield return null;
				}

				if (!eventDispatcher.TryDispatch(ev)) {
					log.Warning("No handler found for event {0}", ev);
				}
			}
			gameEngine = null;
		}


		bool isPaused;
		float? pauseExpirationTime;

		public void Pause ()
        {
			this.isPaused = true;
			this.pauseExpirationTime = null;
		}
		public void PauseForSeconds (float t) {
			this.isPaused = true;
			this.pauseExpirationTime = Time.time + t;
		}
		public void Continue ()
        {
			this.isPaused = false;
		}


		// SAVE GAME ---------------------------------------

		public static string CreatePlayerPrefsKey(string keyBase) {
			return keyBase;
		}
		/// <summary>
		/// Returns the player prefs key that will be used for saving and loading the current dungeon state.
		/// </summary>
		/// <value>The save game key.</value>
		public static string SaveGameKey {
			get { return CreatePlayerPrefsKey("save"); }
		}
		
		public static string LocalSeenItemsKey {
			get { return CreatePlayerPrefsKey("seen"); }
		}


		// Returns the stored dungeon state,
		// or null if there's no stored state.
		ISerializableDungeon LoadSaveGame() {

			string saveGame = PlayerPrefs.GetString(SaveGameKey);
			if (string.IsNullOrEmpty(saveGame)) {
				return null;
			}

			byte[] decodedBytes = System.Convert.FromBase64String(saveGame);
			
			// hard max save game size, won't actually need this much!
			byte[] buffer = new byte[200000];
			
			var zstream = new FastZlib.ZStream();
			zstream.inflateInit();
			zstream.next_in = decodedBytes;
			zstream.next_in_index = 0;
			zstream.avail_in = decodedBytes.Length;
			zstream.next_out = buffer;
			zstream.next_out_index = 0;
			zstream.avail_out = buffer.Length;
			
			int inflateResult = zstream.inflate(FastZlib.JZlib.Z_FINISH);
			if (inflateResult == FastZlib.JZlib.Z_STREAM_END) {
				
				byte[] destinationBuffer = new byte[zstream.next_out_index];
				System.Array.Copy(buffer, destinationBuffer, destinationBuffer.Length);
				
				try {
					var state = new SerializableDungeon();
					using (var stream = new System.IO.MemoryStream(destinationBuffer)) {
						SerializableDungeon.Deserialize(stream, state);
					}
					log.Info("Found a stored dungeon state.");
					return state;
				} catch {
					log.Warning("Error while deserializing dungeon state.");
					return null;
				}

			} else {
				log.Warning("Error while decompressing dungeon state: " + inflateResult);
				return null;
			}
		}


		// SERVER STUFF ---------------------------------

		IEnumerator NotifyServerOfLocaleSelection () {
			while (!L10N.Instance.LocalizationsAvailable) {
				yield return null;
			}
			
			var request = GameAPI.Instance.LocaleSelected(new C2S_LocaleSelected() {
				locale = L10N.GetCurrentLocale()
			});
			yield return request.Start();
		}


		IEnumerator SendFacebookLogin() {
            
			while (!serverConnection.IsConnected)
            {
				yield return null;
            }
            
			var playerInfoReq = FBGraph.PlayerInfoRequest.LoadPlayerInfo();
			while (!playerInfoReq.Completed) {
				yield return null;
			}
			if (playerInfoReq.Ok) {
				var req = GameAPI.Instance.FacebookLogin(new C2S_FacebookLogin() {
					id = playerInfoReq.Id,
					first_name = playerInfoReq.FirstName,
					last_name = playerInfoReq.LastName
				});
				yield return req.Start();
				var response = req.Response;
				if (response.Ok) {
					gameEngine.UpdatePlayer(response.Value.player);
					// Load the Facebook friends once we're logged in.
					StartCoroutine(LoadFBFriends());
				}
				else {
					yield return GameAPI.Instance.WaitAfterRequestFailed();
					StartCoroutine(SendFacebookLogin());
				}
			}
		}


		
		IEnumerator LoadFBFriends() {
            
			while (!serverConnection.IsConnected)
            {
				yield return null;
            }
            
			var friendRequest = FBGraph.QueryFriends ();
			while (!friendRequest.Completed) {
				yield return null;
			}
			if (friendRequest.Friends != null) {
				var friendList = friendRequest.Friends;
				var req = GameAPI.Instance.FacebookFriends (new C2S_FacebookFriends () {
					friends = friendList
				});
				yield return req.Start ();
				var response = req.Response;
				if (response.Ok) {
					gameEngine.UpdatePlayer (response.Value.player);
				}
			}
		}

		// "Game Center" / Google Play Games authentication and auxiliary data.
		// This is not to be confused with Facebook Connect, which goes through a different path.

		public bool SocialAuthDone { get { return socialAuthDone; } }
		Coroutine socialAuth; 
		
		bool socialAuthDone = false;
		
		public void StartSocialAuth()
        {
			// Don't do simultaneous social auths, just skip
			if (socialAuth == null)
            {
				socialAuth = StartCoroutine (SocialTrySendMessage ());
			}
		}

		IEnumerator SocialTrySendMessage()
        {
			#if UNITY_ANDROID
			socialAuthDone = false;
			var config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder ().Build ();
			GooglePlayGames.PlayGamesPlatform.InitializeInstance (config);
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
			GooglePlayGames.PlayGamesPlatform.Activate ();
			#endif

			C2S_UnitySocialAuth socialAuthMsg = null;

			bool authSucceeded = false;
			bool authCallbackDone = false;
			Social.localUser.Authenticate ((bool ok) => {
				authSucceeded = ok;
				authCallbackDone = true;
				Tracking.Instance.Track ("gamecenter");
			});
			while (!authCallbackDone)
            {
				yield return null;
            }

			if (!authSucceeded)
            {
				log.Debug ("Social.localUser.Authenticate failed!");
				socialAuth = null;
				yield break;
			}
			while (!Social.localUser.authenticated) {
				yield return null;
			}

			bool? friendsLoaded = null;
			Social.localUser.LoadFriends ((bool ok) => {
				friendsLoaded = ok;
			});
			while (friendsLoaded == null) {
				yield return null;
			}

			log.Debug ("Social: friendsLoaded={0}", friendsLoaded);
			List<string> friendIDs = new List<string> ();
			if (friendsLoaded.Value) {
				foreach (var friend in Social.localUser.friends) {
					friendIDs.Add (friend.id);
				}
			}

			socialAuthMsg = new C2S_UnitySocialAuth () {
				friends = friendIDs,
				id = Social.localUser.id,
				user_name = Social.localUser.userName
			};

			// Wait for garage login.
			while (!firstAuthDone)
            {
				yield return null;
            }

			do
            {
				var req = GameAPI.Instance.UnitySocialAuth (socialAuthMsg);
				yield return req.Start ();
				var res = req.Response;
				if (res.Ok) {
					log.Debug ("Social auth message sent");
					gameEngine.UpdatePlayer (res.Value.player);
					socialAuthMsg = null;
				} else {
					log.Debug ("Failed sending social auth message");
					yield return GameAPI.Instance.WaitAfterRequestFailed();
				}
			} while (socialAuthMsg != null);

			socialAuth = null;
			socialAuthDone = true;
		}
	}
}
