/*
 * Sends analytics events to Omniata for the current player, adding player progress stats to events
 * sent through Track. Setup registers it with the game event dispatcher. The first player-data
 * update, or one with a new player id, calls Omniata's appDidLaunch with the environment's API
 * key, then sends the alias and device events. Events tracked before player data arrive wait in a
 * queue that Update drains one per frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaNia;
using MivaNia.Messages;
using MivaNia.Network;
using TorvaRio.Debug;
using OmniataSDK;
using UnityEngine;
using MivaNia.Util;
using System.Reflection;

[RequireComponent(typeof(Omniata))]
public class Tracking : UnitySingleton<Tracking>, MivaNia.Engine.IGameEventHandler
{
    static private TorvaRio.Debug.ILogger _log;
    /// <summary>
    /// The logger is created on first use and named after the declaring type.
    /// </summary>
    static private TorvaRio.Debug.ILogger log { get { return _log ?? (_log = Dbg.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name)); } }

    public enum OmniataApiKeys
    {
        DEV,
        STAGING,
        PRODUCTION
    }

    public OmniataApiKeys OmniataApiKey;

    private IPlayerData playerData;
    /// <summary>
    /// Events held until player data arrive, each stored as an event id with its parameter map.
    /// </summary>
    private Queue<Tuple<string, Dictionary<string, string>>> eventQueue = new Queue<Tuple<string, Dictionary<string, string>>>();

    /// <summary>
    /// Gives the Omniata API key for each environment, used at launch and in the alias event.
    /// </summary>
    private Dictionary<OmniataApiKeys, string> keys = new Dictionary<OmniataApiKeys, string> {
        {OmniataApiKeys.DEV, "<omniata-dev-api-key>"},
        {OmniataApiKeys.STAGING, "<omniata-staging-api-key>"},
        {OmniataApiKeys.PRODUCTION, "<omniata-production-api-key>"}
    };

    private bool initialized;

    private OmniataApiKeys GetOmniataApiKey()
    {
        // Prod maps to production, Beta to staging, and every other environment to dev.
        switch (GameAPI.Instance.Env)
        {
            case EnvType.Prod:
                return OmniataApiKeys.PRODUCTION;
            case EnvType.Beta:
                return OmniataApiKeys.STAGING;
            default:
                return OmniataApiKeys.DEV;
        }
    }

    public static int DungeonIndex(int areaIndex, int dungeonIndex)
    {
        // Packs area and dungeon into one comparable number: area 3, dungeon 7 gives 307. The
        // ordering holds while dungeon indices stay below 100.
        return areaIndex * 100 + dungeonIndex;
    }

    public Omniata.LogLevel logLevel = Omniata.LogLevel.Info;

    public void Setup(IMainFlow mainFlow, MivaNia.Engine.IGameEngine gameEngine, MivaNia.Engine.IDispatcher eventDispatcher)
    {
        eventDispatcher.Register(this);
    }

    public void HandleEvent(MivaNia.Engine.GamePlayerDataUpdatedEvent ev)
    {
        // Null on the first update, which forces the initialization below.
        var prevPlayerId = playerData != null ? playerData.id : null;
        playerData = ev.Player;
        initialized = true;

        // Initialization runs again only when the player changes, so later updates for the same id
        // only refresh playerData.
        if (prevPlayerId == null || ev.Player.id != prevPlayerId)
        {
            log.Info("Initialize Omniata.");
            var key = GetOmniataApiKey();
            Omniata.Instance.appDidLaunch(keys[key], playerData.id, "<omniata-org>", logLevel);
            Omniata.Instance.TrackOmAdvertiserID();
            // Outside the editor, the alias event ties the player id to the Android ids. Either id
            // is empty when not on Android or when its lookup throws.
            if (!Application.isEditor)
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("api_key", keys[key]);
                param.Add("uid", playerData.id);
                param.Add("om_google_aid", GetGoogleAdId());
                param.Add("om_android_id", GetAndroidId());
                Omniata.Instance.TrackOm("om_alias", param);
            }
            TrackDevice();
        }
    }

    private string GetAndroidId()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
                AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
                return secure.CallStatic<string>("getString", contentResolver, "android_id");
            }
            catch { }
        }
        // Returned when not on Android and after any exception from the Java calls.
        return string.Empty;
    }

    private string GetGoogleAdId()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaClass advertisingIdClient = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
                AndroidJavaObject info = advertisingIdClient.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
                return info.Call<string>("getId").ToString();

            }
            catch { }
        }
        return string.Empty;
    }
    public void TrackDevice()
    {
        // Goes through Track, so it is queued when called before player data exist.
        Track("device_info",
            "device_model", SystemInfo.deviceModel,
            "os", SystemInfo.operatingSystem,
            "platform", Application.isEditor ? "editor" : Application.platform.ToString().ToLowerInvariant(),
            "device_type", SystemInfo.deviceType.ToString().ToLowerInvariant(),
            "gfx_api", SystemInfo.graphicsDeviceType.ToString(),
            "gfx_mem", SystemInfo.graphicsMemorySize.ToString()
            );
    }

    void Update()
    {
        // Stats are added when a queued event is sent, not when it was tracked.
        if (initialized && playerData != null && eventQueue.Count > 0)
        {
            var evt = eventQueue.Dequeue();
            AddUserDataAndSend(evt.Item1, evt.Item2);
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause == false && initialized)
            TrackLoad();
    }

    public void TrackLoad()
    {
        if (!initialized) return;
        log.Info("Track load event.");
        Omniata.Instance.TrackOmLoad();
    }

    public void Track(string eventId, params string[] args)
    {
        if (args.Length > 2)
            log.Info("Track " + eventId + " " + args[0] + "=" + args[1] + " ...");
        else if (args.Length > 0)
            log.Info("Track " + eventId + " " + args[0] + "=" + args[1] + ".");
        else
            log.Info("Track " + eventId + ".");

        var dict = new Dictionary<string, string>();
        // Arguments are read as key/value pairs, so a trailing key without a value is dropped and
        // a repeated key keeps its last value. For example, ("a","1","b") gives {a:1}.
        for (int i = 0; i < args.Length - 1; i += 2)
            dict[args[i]] = args[i + 1];

        if (!initialized || playerData == null)
        {
            eventQueue.Enqueue(Tuple.Create(eventId, dict));
        }
        else
        {
            AddUserDataAndSend(eventId, dict);
        }
    }

    public void FTUE(string eventName)
    {
        var prefsKey = Main.CreatePlayerPrefsKey("FTUE" + eventName);
        // PlayerPrefs persists, so after the flag is stored later calls with the same name send
        // nothing, even after a restart.
        if (!PlayerPrefs.HasKey(prefsKey))
        { // Send event only for first time

            Track("ftue", "event", eventName);
            PlayerPrefs.SetInt(prefsKey, 1);
        }
    }

    private void AddUserDataAndSend(string eventId, Dictionary<string, string> dict)
    {
        // Player stats are written into the caller's dictionary, replacing any event parameters
        // that use the same keys.
        AddUserData(dict);
        Omniata.Instance.TrackOm(eventId, dict);
    }

    private void AddUserData(Dictionary<string, string> dict)
    {
        // Max needs at least one unlocked hero and throws on an empty sequence.
        var heroMaxLevel = playerData.Ihero_progress.Where(p => !p.locked).Select(p => p.level).Max();
        // Highest packed dungeon index: area 2 dungeon 5 and area 3 dungeon 1 give 301. With no
        // progress the result is 0.
        var dungeonCompleted = playerData.Iworld_progress.Any() ? playerData.Iworld_progress.Select(d => DungeonIndex(d.area, d.dungeon)).Max() : 0;

        dict["client_version"] = GameAPI.Instance.ClientVersion;
        dict["max_hero_level"] = heroMaxLevel.ToString();
        dict["max_dungeon_completed"] = dungeonCompleted.ToString();
        dict["player_gold"] = playerData.gold.ToString();
        dict["player_gems"] = playerData.gems.ToString();
        dict["player_crowns"] = playerData.crowns.ToString();
    }
}
