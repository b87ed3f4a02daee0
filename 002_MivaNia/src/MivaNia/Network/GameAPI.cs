/*
 * Keeps one WebSocket connection to a game server and carries request/reply messages over it,
 * together with request objects that callers create, start and wait on. A state machine advanced
 * in Update opens the socket, starts a worker coroutine, authenticates, and tears everything down
 * after a close, a timeout or a maintenance notice. Socket events may arrive off the main thread,
 * so they only set the state, a flag or a one-slot mailbox. A caller builds a request through a
 * factory method, which serializes the message, then yields on its Start; that queues it, and the
 * worker sends queued payloads one at a time, waits for the next binary reply, inflates it and
 * passes it to Success or Fail. After authentication a pinger coroutine keeps checking the link
 * and updates the client/server time difference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using MsgPack;
using TorvaRio.Debug;
using TorvaRio.Net;

using MivaNia;
using MivaNia.Util;
using MivaNia.Messages;
using MivaNia.MetaGame;
using MivaNia.Network;

using UnityEngine;
using WebSocketSharp;

namespace MivaNia.Network {
    /// <summary>
    /// Singleton host for the connection. Its coroutines (worker, auth loop, pinger and every
    /// request's Loop) all run on this MonoBehaviour, so destroying or deactivating its object
    /// stops them.
    /// </summary>
    public class GameAPI : UnitySingleton<GameAPI>, IServerConnection {
        /// <summary>
        /// Server address for each environment. connectURL picks one from Env, and Custom uses
        /// customServerAddress instead.
        /// </summary>
        const string DevURL = "ws://203.0.113.10/ws";
        const string BetaURL = "ws://203.0.113.11/ws";
        const string LocalURL = "ws://localhost:4000/ws";
        const string ProdURL = "ws://prod.game.example:8080/ws";
        
        // Config
        public EnvType Env = EnvType.Local;
        /// <summary>
        /// Version strings sent in the auth message. ClientVersion picks version_prod for Prod,
        /// version_beta for Beta and version for every other Env, unless a debug override is set.
        /// </summary>
        public string version = string.Empty;
        public string version_beta = string.Empty;
        public string version_prod = string.Empty;
        /// <summary>
        /// Used only when Env is Custom. StartConnect may replace it from DebugSettings.
        /// </summary>
        public string customServerAddress;

        // Constants
        internal static readonly byte[] API_SECRECT_KEY = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// PlayerPrefs key under which the generated device GUID is kept between runs.
        /// </summary>
        private const string ANDROID_ID_PREFS_KEY = "android_device_id";
        private static TorvaRio.Debug.ILogger _log;
        /// <summary>
        /// Created on first use and named after the declaring type found by reflection, which is
        /// GameAPI here.
        /// </summary>
        static TorvaRio.Debug.ILogger log {
            get { return _log ?? (_log = (Dbg.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name))); }
        }

        // Websocket
        private WebSocket webSocket;
        /// <summary>
        /// Set just before Connect so OnWebSocketOpen can log how long opening took.
        /// </summary>
        private DateTime connectStart;
        /// <summary>
        /// The request the worker last took from the queue. StopHandleRequests fails it when the
        /// worker is stopped.
        /// </summary>
        private IWebSocketRequest request;
        /// <summary>
        /// Guards mailbox, which the socket's message event writes and the worker coroutine reads
        /// and clears.
        /// </summary>
        private object mailMutex = new object();
        /// <summary>
        /// One-slot buffer for the latest binary reply, where null means nothing is waiting. A
        /// second message that arrives before the worker reads the first replaces it.
        /// </summary>
        private byte[] mailbox;

        // Coroutines
        private Coroutine worker;
        /// <summary>
        /// loop runs Authenticate and worker runs HandleRequests. Each is stopped before it is
        /// started again.
        /// </summary>
        private Coroutine loop;

        // States and the like
        public float RequestTimeoutSeconds = 5;
        /// <summary>
        /// Connection state. Socket event handlers may change it off the main thread, and Update
        /// acts on it each frame.
        /// </summary>
        private GameAPIState state;
        /// <summary>
        /// Used only for the retry delay in WaitAfterRequestFailed.
        /// </summary>
        private System.Random rand = new System.Random();
        /// <summary>
        /// Set by the message handler when the server sends the maintenance text, and consumed by
        /// Update on the main thread.
        /// </summary>
        bool showMaintenanceDialog = false;
        /// <summary>
        /// True while the maintenance dialog is showing. It holds the state machine in
        /// CONNECT_START until the dialog's callback clears it.
        /// </summary>
        bool maintenanceModeDialogOpen = false;
        /// <summary>
        /// Pending requests, locked on the queue itself. Only Queue adds to it; only the worker and
        /// cleanup remove from it.
        /// </summary>
        Queue<IWebSocketRequest> requests = new Queue<IWebSocketRequest>();

        // Others
        IServerConnectionObserver connectionObserver;
        /// <summary>
        /// Optional. When set, BuildAuthMessage sends the cached config's hash.
        /// </summary>
        IClientConfigCache cache;

        /// <summary>
        /// True only in CONNECTED_WORKING. The state machine enters that state before
        /// authentication finishes, so this is already true while the auth request is in flight.
        /// </summary>
        bool IServerConnection.IsConnected { get { return (state == GameAPIState.CONNECTED_WORKING); } }
        void IServerConnection.SetConfigCache(IClientConfigCache cache) {
            this.cache = cache;
        }

        void IServerConnection.SetObserver(IServerConnectionObserver obs) {
            this.connectionObserver = obs;
        }

        /// <summary>
        /// A non-empty ServerEnv in DebugSettings overrides Env; Enum.Parse matches the name
        /// ignoring case and throws if no member matches. A null ServerAddress keeps the current
        /// customServerAddress. The connection itself starts on the next Update.
        /// </summary>
        void IServerConnection.StartConnect() {
            if (!String.IsNullOrEmpty(UnitySingleton<DebugSettings>.Instance.ServerEnv)) {
                GameAPI.Instance.Env = (EnvType)Enum.Parse(typeof(EnvType), UnitySingleton<DebugSettings>.Instance.ServerEnv, ignoreCase: true);
                GameAPI.Instance.customServerAddress = UnitySingleton<DebugSettings>.Instance.ServerAddress ?? GameAPI.Instance.customServerAddress;
                log.Debug("Override connection settings, env = {0}, customServerAddress = {1}", GameAPI.Instance.Env, GameAPI.Instance.customServerAddress);
            }

            ChangeState(GameAPIState.CONNECT_START);
        }

        /// <summary>
        /// Drives the connection one step per frame on the main thread, so handlers running
        /// elsewhere only need to set state or flags. The normal path is CONNECT_START, then
        /// CONNECT_WAIT until the open event, then CONNECTED_WEBSOCKET_OPEN, then
        /// CONNECTED_WORKING. Any close leads through CLOSING to CLOSED.
        /// </summary>
        private void Update() {
            // A maintenance notice shows the dialog and moves to CLOSING, which the switch below
            // handles in this same frame. Closing the dialog returns to CONNECT_START to
            // reconnect.
            if (showMaintenanceDialog) {
                showMaintenanceDialog = false;
                maintenanceModeDialogOpen = true;
                MaintenanceModeDialog.Instance.Show(() => {
                    ChangeState(GameAPIState.CONNECT_START);
                    maintenanceModeDialogOpen = false;
                });
                ChangeState(GameAPIState.CLOSING);
            }

            switch (state) {
                case GameAPIState.CONNECT_START:
                    // Returning leaves Update entirely, so while the dialog is open the state
                    // stays CONNECT_START and no connection is attempted.
                    if (maintenanceModeDialogOpen) return;
                    // The state changes before connecting so the next frame does not start a
                    // second socket. The open event then moves it on.
                    ChangeState(GameAPIState.CONNECT_WAIT);
                    WebSocket_Connect();
                    break;
                case GameAPIState.CONNECT_WAIT:
                    break;
                case GameAPIState.CONNECTED_WEBSOCKET_OPEN:
                    // Order matters here. The worker must be running before requests arrive. The
                    // state must be CONNECTED_WORKING before StartAuthenticate, because Queue
                    // fails any request made in another state, and the auth request is queued as
                    // soon as its coroutine starts.
                    StartHandleRequests();
                    ChangeState(GameAPIState.CONNECTED_WORKING);
                    StartAuthenticate();
                    break;
                case GameAPIState.CLOSING:
                    // Cleanup fails pending requests and closes the socket before the state
                    // settles in CLOSED. It stays there until Queue or the maintenance dialog asks
                    // for CONNECT_START.
                    WebSocket_Cleanup();
                    ChangeState(GameAPIState.CLOSED);
                    break;
                case GameAPIState.CLOSED:
                    break;
            }
        }

        /// <summary>
        /// Every assignment to state in this class goes through here, so each transition is logged.
        /// </summary>
        private void ChangeState(GameAPIState newState) {
            log.Debug(string.Format("Change state {0} -> {1}", state, newState));
            state = newState;
        }

        private void WebSocket_Connect() {
            log.Debug("WebSocket connection starting! connectURL = " + connectURL);

            // Builds a fresh socket for each attempt; connectURL throws for an unknown Env.
            // Handlers are attached before Connect runs so the open event cannot be missed.
            webSocket = new WebSocket(connectURL);
            webSocket.Log.Level = LogLevel.Debug;
            webSocket.OnOpen += OnWebSocketOpen;
            webSocket.OnClose += OnWebSocketClose;
            webSocket.OnMessage += OnWebSocketMessage;
            webSocket.OnError += OnWebSocketError;

            connectStart = DateTime.Now;
            // ConnectAsync starts its work through a delegate's BeginInvoke, which .NET does not
            // support (Unity's Mono did); Connect on a pool thread raises the same events.
            System.Threading.Tasks.Task.Run(webSocket.Connect);
        }

        /// <summary>
        /// May run off the main thread. It only moves the state, and Update starts the worker and
        /// authentication on the next frame.
        /// </summary>
        void OnWebSocketOpen(object o, EventArgs ea) {
            log.Debug("OnWebSocketOpen socket open in " + (DateTime.Now - connectStart).TotalSeconds + " seconds");
            ChangeState(GameAPIState.CONNECTED_WEBSOCKET_OPEN);
        }

        /// <summary>
        /// Detaches the handlers and asks Update to clean up.
        /// </summary>
        void OnWebSocketClose(object o, CloseEventArgs ea) {
            log.Debug("OnWebSocketClose closed");
            WebSocket_Close();
        }

        void OnWebSocketError(object o, ErrorEventArgs ea) {
            log.Debug("OnWebSocketError Message=" + ea.Message);
            // this (unity-websocket), just lets us know. Actually, we're doing our own error handling elsewhere.
        }

        /// <summary>
        /// Text frames are only checked for the maintenance notice, and any other text is ignored.
        /// Binary frames are replies and go to the mailbox for the worker to pick up.
        /// </summary>
        private void OnWebSocketMessage(object o, MessageEventArgs ea) {
            if (ea.IsText) {
                if (String.Equals("maintenance_mode", ea.Data)) {
                    showMaintenanceDialog = true;
                }
            } else {
                log.Debug("OnWebSocketMessage data=" + ea.RawData.Length);
                lock (mailMutex) {
                    mailbox = ea.RawData;
                }
            }
        }

        /// <summary>
        /// Called from the socket's close event or from the worker on timeout. It only detaches
        /// handlers and requests CLOSING; the socket is closed later, in WebSocket_Cleanup on the
        /// main thread. A CLOSED state is left alone so a late close event does not start cleanup
        /// again.
        /// </summary>
        private void WebSocket_Close() {
            webSocket.OnOpen -= OnWebSocketOpen;
            webSocket.OnClose -= OnWebSocketClose;
            webSocket.OnMessage -= OnWebSocketMessage;
            webSocket.OnError -= OnWebSocketError;
            if (state != GameAPIState.CLOSED) {
                ChangeState(GameAPIState.CLOSING);
            }
        }

        /// <summary>
        /// Stops the worker first so it cannot send or read again. It then drops any unread reply
        /// so that reply is not paired with a later request, and fails every queued request so each
        /// caller's Loop ends instead of waiting.
        /// </summary>
        private void WebSocket_Cleanup() {
            StopHandleRequests();
            webSocket.Close();
            lock (mailMutex) {
                mailbox = null;
            }
            lock (requests) {
                foreach (var req in requests) {
                    req.Fail();
                }
                requests.Clear();
            }
        }

        /// <summary>
        /// Stopping any earlier worker first keeps this method from leaving two HandleRequests runs
        /// competing for the same mailbox.
        /// </summary>
        private void StartHandleRequests() {
            StopHandleRequests();
            worker = StartCoroutine(HandleRequests());
        }

        private void StopHandleRequests() {
            if (worker != null) {
                // Fails the request the worker last took, so a caller still waiting on it sees a
                // failure.
                if (request != null) request.Fail();
                StopCoroutine(worker);
            }
        }

        /// <summary>
        /// Sends one request at a time and waits for the next binary reply before taking another,
        /// so replies are matched to requests purely by order. It ends on its own once the socket
        /// is no longer open.
        /// </summary>
        IEnumerator HandleRequests() {
            // One inflater per worker run, reused for every reply on this connection.
            ZlibHelper zlibHelper = new ZlibHelper();

            while (webSocket.ReadyState == WebSocketState.Open) {
                request = TakeNextRequest();
                if (request != null) {
                    webSocket.Send(request.GetPayload());
                    var requestStart = DateTime.UtcNow;
                    // Polls once per frame. With the default RequestTimeoutSeconds of 5, a request
                    // still unanswered just over 5 s after sending is failed, the connection is
                    // closed and this coroutine ends. Update then cleans up, and a later Queue
                    // call reconnects.
                    while (MailboxEmpty()) {
                        if ((DateTime.UtcNow - requestStart).TotalSeconds > RequestTimeoutSeconds) {
                            request.Fail();
                            WebSocket_Close();
                            yield break;
                        }
                        yield return null;
                    }

                    // Takes and clears the reply in one locked step, so a reply arriving right
                    // afterwards is kept for the next request.
                    byte[] payload = null;
                    lock (mailMutex) {
                        payload = mailbox;
                        mailbox = null;
                    }

                    // Replies arrive compressed. An inflated result of zero bytes counts as a
                    // failure rather than being deserialized.
                    payload = zlibHelper.Inflate(payload);

                    if (payload.Length > 0)
                        request.Success(payload);
                    else
                        request.Fail();
                } else {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Returns null when nothing is queued. It uses the same lock as Queue and cleanup.
        /// </summary>
        private IWebSocketRequest TakeNextRequest() {
            IWebSocketRequest result = null;
            lock (requests) {
                result = (requests.Count > 0) ? requests.Dequeue() : null;
            }
            return result;
        }

        private bool MailboxEmpty() {
            lock (mailMutex) {
                return mailbox == null;
            }
        }

        /// <summary>
        /// Stops an earlier auth loop so a reconnect never runs two.
        /// </summary>
        private void StartAuthenticate() {
            if (loop != null) StopCoroutine(loop);
            loop = StartCoroutine(Authenticate());
        }

        /// <summary>
        /// Retries auth until the server replies with success. waitTime starts at 0.1, so the first
        /// failure waits min(0.2, 2) plus a jitter of 0.0 to 0.9, which is 0.2 to 1.1 s. The jitter
        /// stays in waitTime and is doubled on the next failure, while the cap holds the doubled
        /// part at 2. Later waits are therefore 2.0 to 2.9 s.
        /// </summary>
        IEnumerator Authenticate() {
            var waitTime = 0.1f;

            while (true) {
                // Built fresh on each attempt so the device id, client time and config hash are
                // current.
                GameAPIRequestAuth request = GameAPI.Instance.Auth(BuildAuthMessage());
                yield return request.Start();
                GameAPIResponse<S2C_Auth> response = request.Response;
                // Both the transport result (Ok) and the server's own success flag must be true. A
                // failed send and a rejected login both take the back-off path.
                if (request.Response.Ok && response.Value.success) {
                    S2C_Auth authResponse = request.Response.Value;
                    log.Debug("Auth response received.");
                    ChangeState(GameAPIState.CONNECTED_WORKING);

                    // connectionObserver is set through SetObserver. It receives the auth reply
                    // before the pinger starts.
                    connectionObserver.OnAuthComplete(authResponse);

                    // Started by name so that StopCoroutine with the same name first ends any
                    // pinger left from an earlier connection.
                    StopCoroutine("Pinger");
                    StartCoroutine("Pinger");

                    // ConnectingDialog, which Queue shows when a request fails while disconnected,
                    // is hidden here once auth succeeds.
                    ConnectingDialog.Instance.Hide();
                    yield break;
                } else {
                    waitTime = Math.Min(waitTime * 2, 2) + UnityEngine.Random.Range(0, 10) / 10f;
                    log.Warning("Auth request failed, retrying in {0} s.", waitTime);
                    yield return new WaitForSeconds(waitTime);
                }
            }
        }

        /// <summary>
        /// Pings every 10 to 19 s, because Next's upper bound is exclusive. It stops after the
        /// first failed ping and starts again only after the next successful auth.
        /// </summary>
        IEnumerator Pinger() {
            bool pingOk = false;
            do {
                yield return new WaitForSeconds(10 + new System.Random().Next(0, 10));
                GameAPIRequestPing request = GameAPI.Instance.Ping(new C2S_Ping { time = Environment.TickCount });
                yield return request.Start();
                GameAPIResponse<S2C_Ping> response = request.Response;
                if (response.Ok) {
                    S2C_Ping pong = response.Value;
                    // Both values are millisecond tick counts: the current one minus the time
                    // field in the reply. The server time goes to UpdateServerTimeDifference, and
                    // its result is only logged here.
                    var roundTrip = Environment.TickCount - response.Value.time;
                    var timeDiff = ClientTimeUtils.UpdateServerTimeDifference(pong.server_time);
                    log.Debug("Ping {0}ms, Client<>server time diff {1}s", roundTrip, timeDiff);
                } else {
                    log.Warning("Failed to ping server...");
                }
                pingOk = response.Ok;
            } while (pingOk);
            // Ping failed, probably means that connection has failed.
        }

        /// <summary>
        /// client_time is whole seconds since the Unix epoch in UTC; for example, 90.7 s after the
        /// epoch is sent as 90, because the cast truncates.
        /// </summary>
        private C2S_Auth BuildAuthMessage() {
            C2S_Auth authMsg = new C2S_Auth();
            var debugSettings = UnitySingleton<DebugSettings>.Instance;
            log.Debug("DeviceId = {0}", DeviceId);
            authMsg.version = ClientVersion;
            authMsg.device_id = DeviceId;
            authMsg.device_model = SystemInfo.deviceModel;
            // DebugSettings can override the device name here and the device id in DeviceId.
            // fake_recap_events is set only when the debug value exists.
            authMsg.device_name = debugSettings.CustomDeviceName ?? SystemInfo.deviceName;
            authMsg.client_time = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

            if (debugSettings.FakeRecapEvents.HasValue) {
                authMsg.fake_recap_events = debugSettings.FakeRecapEvents.Value;
            }

            // config_hash is sent only if a cache was set and that cache holds a config.
            if (cache != null) {
                IGameConfig cachedConfig = cache.GetCachedGameConfig();
                if (cachedConfig != null) {
                    authMsg.config_hash = cachedConfig.hash;
                }
            }
            return authMsg;
        }

        /// <summary>
        /// The GUID is generated and saved on first read even when a debug CustomDeviceId overrides
        /// what is returned, so the stored id stays the same across runs.
        /// </summary>
        public string DeviceId {
            get {
                if (!UnityEngine.PlayerPrefs.HasKey(ANDROID_ID_PREFS_KEY)) {
                    UnityEngine.PlayerPrefs.SetString(ANDROID_ID_PREFS_KEY, System.Guid.NewGuid().ToString());
                }
                return UnitySingleton<DebugSettings>.Instance.CustomDeviceId ?? UnityEngine.PlayerPrefs.GetString(ANDROID_ID_PREFS_KEY);
            }
        }

        /// <summary>
        /// Returns a wait of 1, 2 or 3 seconds, since Next(0, 3) yields 0 to 2. Callers yield it
        /// before retrying.
        /// </summary>
        public YieldInstruction WaitAfterRequestFailed() {
            return new WaitForSeconds(1 + rand.Next(0, 3));
        }

        /// <summary>
        /// Custom returns customServerAddress as it stands. Any Env value outside the five handled
        /// here throws, and that exception surfaces in WebSocket_Connect.
        /// </summary>
        protected string connectURL {
            get {
                if (Env == EnvType.Beta) {
                    return BetaURL;
                } else if (Env == EnvType.Dev) {
                    return DevURL;
                } else if (Env == EnvType.Local) {
                    return LocalURL;
                } else if (Env == EnvType.Prod) {
                    return ProdURL;
                } else if (Env == EnvType.Custom) {
                    return customServerAddress;
                } else {
                    throw new Exception("Connect URL for env " + Env + " is unknown!");
                }
            }
        }

        /// <summary>
        /// Read for every auth message, so a change to Env or to the version fields affects the
        /// next attempt.
        /// </summary>
        public string ClientVersion {
            get {
                if (!String.IsNullOrEmpty(UnitySingleton<DebugSettings>.Instance.ClientVersion))
                    return UnitySingleton<DebugSettings>.Instance.ClientVersion;

                if (Env == EnvType.Prod) {
                    return version_prod;
                } else if (Env == EnvType.Beta) {
                    return version_beta;
                } else {
                    return version;
                }
            }
        }


        /// <summary>
        /// Requests are accepted only once the connection is in a working state. Otherwise the
        /// request fails at once. The connecting dialog is shown for every request except ping and
        /// social auth, and a CLOSED connection is restarted. In CONNECT_WAIT or CLOSING the
        /// request just fails and nothing new is started.
        /// </summary>
        public void Queue(IWebSocketRequest request) {
            if (state == GameAPIState.CONNECTED_AUTH_DONE || state == GameAPIState.CONNECTED_WORKING) {
                lock (requests) {
                    requests.Enqueue(request);
                }
            } else {
                bool showConnectingDialog =
                    !((request is GameAPIRequestPing) || (request is GameAPIRequestUnitySocialAuth));

                if (showConnectingDialog) {
                    ConnectingDialog.Instance.Show();
                }

                request.Fail();

                if (state == GameAPIState.CLOSED) {
                    ChangeState(GameAPIState.CONNECT_START);
                }
            }
        }

        /* IWebSocketRequest Factory Methods */

        public GameAPIRequestUnitySocialAuth UnitySocialAuth(C2S_UnitySocialAuth requestData) {
            // Like every factory here, this only builds the request and serializes its message.
            // Nothing is sent until the caller runs Start on the result.
            var request = new GameAPIRequestUnitySocialAuth();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestUnlockAchievement UnlockAchievement(C2S_UnlockAchievement requestData) {
            var request = new GameAPIRequestUnlockAchievement();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestRefillEnergy RefillEnergy(C2S_RefillEnergy requestData) {
            var request = new GameAPIRequestRefillEnergy();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestSpeedUpHeroUpgrade SpeedUpHeroUpgrade(C2S_SpeedUpHeroUpgrade requestData) {
            var request = new GameAPIRequestSpeedUpHeroUpgrade();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestCheat Cheat(C2S_Cheat requestData) {
            var request = new GameAPIRequestCheat();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestPing Ping(C2S_Ping requestData) {
            var request = new GameAPIRequestPing();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestLocaleSelected LocaleSelected(C2S_LocaleSelected requestData) {
            var request = new GameAPIRequestLocaleSelected();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestStartCamping StartCamping(C2S_StartCamping requestData) {
            var request = new GameAPIRequestStartCamping();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestUpgradeHero UpgradeHero(C2S_UpgradeHero requestData) {
            var request = new GameAPIRequestUpgradeHero();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestUpdatePlayer UpdatePlayer(C2S_UpdatePlayer requestData) {
            var request = new GameAPIRequestUpdatePlayer();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestExitDungeon ExitDungeon(C2S_ExitDungeon requestData) {
            var request = new GameAPIRequestExitDungeon();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestClaimGoldDrop ClaimGoldDrop(C2S_ClaimGoldDrop requestData) {
            var request = new GameAPIRequestClaimGoldDrop();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestPushTokens PushTokens(C2S_PushTokens requestData) {
            var request = new GameAPIRequestPushTokens();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestRevive Revive(C2S_Revive requestData) {
            var request = new GameAPIRequestRevive();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestCheckEnergyRefill CheckEnergyRefill(C2S_CheckEnergyRefill requestData) {
            var request = new GameAPIRequestCheckEnergyRefill();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestError Error(C2S_Error requestData) {
            var request = new GameAPIRequestError();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestChangeName ChangeName(C2S_ChangeName requestData) {
            var request = new GameAPIRequestChangeName();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestUnlockHero UnlockHero(C2S_UnlockHero requestData) {
            var request = new GameAPIRequestUnlockHero();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestConfirmHeroUpgrade ConfirmHeroUpgrade(C2S_ConfirmHeroUpgrade requestData) {
            var request = new GameAPIRequestConfirmHeroUpgrade();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestL10N L10N(C2S_L10N requestData) {
            var request = new GameAPIRequestL10N();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestBuyCoinsWithGems BuyCoinsWithGems(C2S_BuyCoinsWithGems requestData) {
            var request = new GameAPIRequestBuyCoinsWithGems();
            request.Setup(requestData);
            return request;
        }

        /// <summary>
        /// Authenticate calls this with the output of BuildAuthMessage.
        /// </summary>
        public GameAPIRequestAuth Auth(C2S_Auth requestData) {
            var request = new GameAPIRequestAuth();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestClearRecapEvents ClearRecapEvents(C2S_ClearRecapEvents requestData) {
            var request = new GameAPIRequestClearRecapEvents();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestResetProgress ResetProgress(C2S_ResetProgress requestData) {
            var request = new GameAPIRequestResetProgress();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestStopCamping StopCamping(C2S_StopCamping requestData) {
            var request = new GameAPIRequestStopCamping();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestGhostKilled GhostKilled(C2S_GhostKilled requestData) {
            var request = new GameAPIRequestGhostKilled();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestExitHeroGarage ExitHeroGarage(C2S_ExitHeroGarage requestData) {
            var request = new GameAPIRequestExitHeroGarage();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestFacebookFriends FacebookFriends(C2S_FacebookFriends requestData) {
            var request = new GameAPIRequestFacebookFriends();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestDungeonLeaderboards DungeonLeaderboards(C2S_DungeonLeaderboards requestData) {
            var request = new GameAPIRequestDungeonLeaderboards();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestFriendProgress FriendProgress(C2S_FriendProgress requestData) {
            var request = new GameAPIRequestFriendProgress();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestEnterDungeon EnterDungeon(C2S_EnterDungeon requestData) {
            var request = new GameAPIRequestEnterDungeon();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestPurchaseLives PurchaseLives(C2S_PurchaseLives requestData) {
            var request = new GameAPIRequestPurchaseLives();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestFacebookLogin FacebookLogin(C2S_FacebookLogin requestData) {
            var request = new GameAPIRequestFacebookLogin();
            request.Setup(requestData);
            return request;
        }

        public GameAPIRequestDonateEnergy DonateEnergy(C2S_DonateEnergy requestData) {
            var request = new GameAPIRequestDonateEnergy();
            request.Setup(requestData);
            return request;
        }

    }

    /// <summary>
    /// Request wrapper. Setup serializes the message and Start runs Loop on GameAPI. The worker
    /// later calls GetPayload, then Success or Fail, which sets completed.
    /// </summary>
    public class GameAPIRequestUnlockAchievement : IWebSocketRequest {
        /// <summary>
        /// Public field that Response also exposes. Callers read Ok and Value after Start's
        /// coroutine finishes.
        /// </summary>
        public GameAPIResponse<S2C_UnlockAchievement> response = new GameAPIResponse<S2C_UnlockAchievement>();
        private byte[] postData = null;
        private bool completed = false;
        /// <summary>
        /// Set when the object is created, not when it is queued or sent.
        /// </summary>
        private DateTime started = DateTime.UtcNow;

        #region IWebSocketRequest implementation
        /// <summary>
        /// Null until Setup runs.
        /// </summary>
        byte[] IWebSocketRequest.GetPayload() { return postData; }
        void IWebSocketRequest.Fail() {
            response.Ok = false;
            completed = true;
        }
        /// <summary>
        /// bytes is the inflated reply from HandleRequests.
        /// </summary>
        void IWebSocketRequest.Success(byte[] bytes) {
            response.Value = Deserialize(bytes);
            response.Ok = true;
            completed = true;
        }
        #endregion

        public GameAPIResponse<S2C_UnlockAchievement> Response { get { return response; } }
        public DateTime StartedAt { get { return started; } }

        public void Setup(C2S_UnlockAchievement request) {
            postData = this.Serialize(request);
        }

        /// <summary>
        /// Returns a Coroutine the caller can yield on. It finishes once Success or Fail has run.
        /// </summary>
        public Coroutine Start() {
            return GameAPI.Instance.StartCoroutine(Loop());
        }

        #region protected methods
        protected S2C_UnlockAchievement Deserialize(byte[] bytes) {
            // WireProtocol.Unpack returns an object that is cast to the expected reply type. A
            // reply of any other type makes the cast throw.
            return (S2C_UnlockAchievement) WireProtocol.Unpack(bytes);
        }
        protected byte[] Serialize(C2S_UnlockAchievement message) {
            return WireProtocol.Pack(message);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Queue either enqueues this request or fails it at once. In the failed case completed is
        /// already true, so the loop ends without yielding.
        /// </summary>
        IEnumerator Loop() {
            GameAPI.Instance.Queue(this);
            while (!completed) {
                yield return null;
            }
            yield break;
        }
        #endregion

        /// <summary>
        /// Shows only the payload length, or null before Setup.
        /// </summary>
        public override string ToString() {
            return "[GameAPIRequestUnlockAchievement postDataLength=" + (postData == null ? "null" : postData.Length.ToString()) + "]";
        }
    }

    /// <summary>
    /// Same shape as GameAPIRequestUnlockAchievement, for the RefillEnergy messages.
    /// </summary>
    public class GameAPIRequestRefillEnergy : IWebSocketRequest {
        public GameAPIResponse<S2C_RefillEnergy> response = new GameAPIResponse<S2C_RefillEnergy>();
        private byte[] postData = null;
        private bool completed = false;
        private DateTime started = DateTime.UtcNow;

        #region IWebSocketRequest implementation
        byte[] IWebSocketRequest.GetPayload() { return postData; }
        void IWebSocketRequest.Fail() {
            response.Ok = false;
            completed = true;
        }
        void IWebSocketRequest.Success(byte[] bytes) {
            response.Value = Deserialize(bytes);
            response.Ok = true;
            completed = true;
        }
        #endregion

        public GameAPIResponse<S2C_RefillEnergy> Response { get { return response; } }
        public DateTime StartedAt { get { return started; } }

        public void Setup(C2S_RefillEnergy request) {
            postData = this.Serialize(request);
        }

        public Coroutine Start() {
            return GameAPI.Instance.StartCoroutine(Loop());
        }

        #region protected methods
        protected S2C_RefillEnergy Deserialize(byte[] bytes) {
            return (S2C_RefillEnergy) WireProtocol.Unpack(bytes);
        }
        protected byte[] Serialize(C2S_RefillEnergy message) {
            return WireProtocol.Pack(message);
        }
        #endregion

        #region private methods
        IEnumerator Loop() {
            GameAPI.Instance.Queue(this);
            while (!completed) {
                yield return null;
            }
            yield break;
        }
        #endregion

        public override string ToString() {
            return "[GameAPIRequestRefillEnergy postDataLength=" + (postData == null ? "null" : postData.Length.ToString()) + "]";
        }
    }

    /// <summary>
    /// Same shape as GameAPIRequestUnlockAchievement, for the SpeedUpHeroUpgrade messages.
    /// </summary>
    public class GameAPIRequestSpeedUpHeroUpgrade : IWebSocketRequest {
        public GameAPIResponse<S2C_SpeedUpHeroUpgrade> response = new GameAPIResponse<S2C_SpeedUpHeroUpgrade>();
        private byte[] postData = null;
        private bool completed = false;
        private DateTime started = DateTime.UtcNow;

        #region IWebSocketRequest implementation
        byte[] IWebSocketRequest.GetPayload() { return postData; }
        void IWebSocketRequest.Fail() {
            response.Ok = false;
            completed = true;
        }
        void IWebSocketRequest.Success(byte[] bytes) {
            response.Value = Deserialize(bytes);
            response.Ok = true;
            completed = true;
        }
        #endregion

        public GameAPIResponse<S2C_SpeedUpHeroUpgrade> Response { get { return response; } }
        public DateTime StartedAt { get { return started; } }

        public void Setup(C2S_SpeedUpHeroUpgrade request) {
            postData = this.Serialize(request);
        }

        public Coroutine Start() {
            return GameAPI.Instance.StartCoroutine(Loop());
        }

        #region protected methods
        protected S2C_SpeedUpHeroUpgrade Deserialize(byte[] bytes) {
            return (S2C_SpeedUpHeroUpgrade) WireProtocol.Unpack(bytes);
        }
        protected byte[] Serialize(C2S_SpeedUpHeroUpgrade message) {
            return WireProtocol.Pack(message);
        }
        #endregion

        #region private methods
        IEnumerator Loop() {
            GameAPI.Instance.Queue(this);
            while (!completed) {
                yield return null;
            }
            yield break;
        }
        #endregion

        public override string ToString() {
            return "[GameAPIRequestSpeedUpHeroUpgrade postDataLength=" + (postData == null ? "null" : postData.Length.ToString()) + "]";
        }
    }

    /// <summary>
    /// Same shape as GameAPIRequestUnlockAchievement, for the Cheat messages.
    /// </summary>
    public class GameAPIRequestCheat : IWebSocketRequest {
        public GameAPIResponse<S2C_Cheat> response = new GameAPIResponse<S2C_Cheat>();
        private byte[] postData = null;
        private bool completed = false;
        private DateTime started = DateTime.UtcNow;

        #region IWebSocketRequest implementation
        byte[] IWebSocketRequest.GetPayload() { return postData; }
        void IWebSocketRequest.Fail() {
            response.Ok = false;
            completed = true;
        }
        void IWebSocketRequest.Success(byte[] bytes) {
            response.Value = Deserialize(bytes);
            response.Ok = true;
            completed = true;
        }
        #endregion

        public GameAPIResponse<S2C_Cheat> Response { get { return response; } }
        public DateTime StartedAt { get { return started; } }

        public void Setup(C2S_Cheat request) {
            postData = this.Serialize(request);
        }

        public Coroutine Start() {
            return GameAPI.Instance.StartCoroutine(Loop());
        }

        #region protected methods
        protected S2C_Cheat Deserialize(byte[] bytes) {
            return (S2C_Cheat) WireProtocol.Unpack(bytes);
        }
        protected byte[] Serialize(C2S_Cheat message) {
            return WireProtocol.Pack(message);
        }
        #endregion

        #region private methods
        IEnumerator Loop() {
            GameAPI.Instance.Queue(this);
            while (!completed) {
                yield return null;
            }
            yield break;
        }
        #endregion

        public override string ToString() {
            return "[GameAPIRequestCheat postDataLength=" + (postData == null ? "null" : postData.Length.ToString()) + "]";
        }
    }

}
