using System;
using UnityEngine;

namespace MivaNia.Dungeon
{
	/// <summary>
	/// The art of one area: the mist sprites of the visibility layers and the tile sheet with its
	/// lighting mask.
	/// </summary>
	[Serializable]
	public class AreaGraphicsSet
	{
		public Sprite mist;
		public Sprite mistDither0;
		public Sprite mistDither1;
		public Texture2D tileSheet;
		public Texture2D tileMask;
	}
}
