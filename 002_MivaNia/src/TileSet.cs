using Dbg = TorvaRio.Debug.Dbg;
using UnityEngine;

[System.Serializable]
// This data is extracted from a texture split with TextureSplitter
// Represents a 'tileset' of 16x16 graphics for floors and walls
// The texture has to first be extracted in a directory where the file names are in the form: '64-tileset.png', etc.
// then all of the .png files are split with TextureSplitter, by opening a texture and pressing 'Save'
// That will save a TileSet asset for each texture, which can then be set to a TileLayer in the Editor
public class TileSet
{
	#region Editor fields
	// Array of extracted Sprites, accessed by name after that
	public Sprite[] sprites;
	// Names of the extracted sprites
	public string[] names;
	// Regex expression to recognise and extract names from files
	public string filenameRegex = @"^\d{1,3}-(.+)\.png";
	#endregion

	#region Logging
	private static TorvaRio.Debug.ILogger _log;
	/// <summary>
	/// Logger is created on first use and cached; the name comes from the declaring type, TileSet.
	/// </summary>
	private static TorvaRio.Debug.ILogger log
	{
		get
		{
			if (_log != null)
				return _log;
			var r = TorvaRio.Debug.Dbg.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
			_log = r;
			return r;
		}
	}
	#endregion

	// Gets a sprite by key taken from the file name
	public Sprite Get(string name)
	{
		// Linear search; names and sprites must stay the same length and in the same order.
		for (int i = 0; i < names.Length; i++)
		{
			if (names[i] == name)
				return sprites[i];
		}
		// Logs and returns null when the name is absent; TryGet does the same search without
		// logging.
		log.Error(string.Format("Could not find sprite: \"{0}\"", name));
		return null;
	}

	// Gets a sprite by key taken from the file name
	public bool TryGet(string name, out Sprite sprite)
	{
		sprite = null;
		for (int i = 0; i < names.Length; i++)
		{
			if (names[i] == name)
			{
				sprite = sprites[i];
				break;
			}
		}
		// Also returns false when the name matches but the stored sprite is null.
		return sprite != null;
	}

	public bool Contains(string name)
	{
		for (int i = 0; i < names.Length; i++)
		{
			if (names[i] == name)
				return true;
		}
		return false;
	}
}
