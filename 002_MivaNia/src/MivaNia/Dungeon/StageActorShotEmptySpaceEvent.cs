using MivaNia.Messages;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
	/// <summary>
	/// A shot at a tile with no actor on it; the ranged counterpart of
	/// StageActorAttackedEmptySpaceEvent.
	/// </summary>
	public class StageActorShotEmptySpaceEvent : ActionEvent
	{
		public AmmoType ammoType;
		public IntVec2 tgtPos;
	}
}
