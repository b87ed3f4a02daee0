// Stand-in for the Master Audio plug-in (DarkTonic.MasterAudio): every call is accepted and nothing is played.
using System;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : UnityEngine.MonoBehaviour
	{
		public class Playlist { }

		/// <summary>False: nothing was played.</summary>
		public static bool PlaySoundAndForget(string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0, string variationName = null) { return false; }

		/// <summary>Null, as Master Audio answers when the sound could not be played.</summary>
		public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false) { return null; }

		public static void FireCustomEvent(string customEventName, UnityEngine.Vector3 eventOrigin, bool logDupe = true) { }
		public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime, Action completionCallback = null, bool willStopAfterFade = false, bool willResetVolumeAfterFade = false) { }
		public static void FadeBusToVolume(string busName, float newVolume, float fadeTime, Action completionCallback = null, bool willStopAfterFade = false, bool willResetVolumeAfterFade = false) { }
		public static void ChangeVariationPitch(string sType, bool changeAllVariations, string variationName, float pitch) { }
		public static void FadeOutAllOfSound(string sType, float fadeTime) { }
		public static void StopAllOfSound(string sType) { }

		/// <summary>Null: no playlist is loaded.</summary>
		public static Playlist GrabPlaylist(string playlistName, bool logErrorIfNotFound = true) { return null; }
	}

	public class PlaySoundResult
	{
		public SoundGroupVariation ActingVariation { get; set; }
	}

	public class SoundGroupVariation : UnityEngine.MonoBehaviour
	{
		public void FadeOutNow() { }
		public void FadeOutNow(float fadeTime) { }
	}

	public class EventSounds : UnityEngine.MonoBehaviour { }

	/// <summary>Any name answers with a controller of that name, which plays nothing.</summary>
	public class PlaylistController : UnityEngine.MonoBehaviour
	{
		static readonly System.Collections.Generic.Dictionary<string, PlaylistController> instances = new System.Collections.Generic.Dictionary<string, PlaylistController>();

		public static PlaylistController InstanceByName(string playlistControllerName, bool errorIfNotFound = true)
		{
			PlaylistController pc;
			// The errorIfNotFound argument is ignored: Master Audio gives null for a name with no
			// controller, while here the first call for a name creates a controller without any
			// GameObject and later calls for that name get the same one.
			if (!instances.TryGetValue(playlistControllerName, out pc)) instances[playlistControllerName] = pc = new PlaylistController();
			return pc;
		}

		public void FadeToVolume(float targetVolume, float fadeTime, Action callback = null) { }
		public void ChangePlaylist(string playlistName, bool playFirstClip = true) { }
		public void PlayRandomSong() { }
		public void RestartPlaylist() { }
	}
}
