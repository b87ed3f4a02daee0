using System.Collections.Generic;
using Dbg = TorvaRio.Debug.Dbg;
using UnityEngine;

[System.Serializable]
// The same thing as TileSet earlier, but uses a dictionary, accessed by sprite name
// Used by the new dungeon designer to share sprites amongst several CompositeDungeons
// Unity editor has an annoying bug, where deserialised scriptable objects to lose their dictionaries,
// so this class has to configure itself on first use at runtime
public class TileSet2
{
	#region Editor settings
	// Associations between IDs and Sprites
	public Sprite[] sprites;
	#endregion
	#region Fields
	// Runtime-initialised dictionary of names to Sprite
	[System.NonSerialized]
	Dictionary<string, Sprite> map;
	#endregion

	/// <summary>
	/// Built lazily on first lookup because the dictionary is not serialised.
	/// </summary>
	void Init()
	{
		// Only do this once
		if (map != null) return;

		map = new Dictionary<string, Sprite>();
		foreach (var sprite in sprites)
		{
			// Two sprites with the same name make Add throw.
			map.Add(sprite.name, sprite);
		}
	}

	// Gets a sprite by name
	public Sprite Get(string name)
	{
		Init();
		// Throws KeyNotFoundException for an unknown name; call Contains first when unsure.
		return map[name];
	}

	public bool Contains(string name)
	{
		Init();
		return map.ContainsKey(name);
	}
}
