using MivaNia.Engine;
using MivaNia.Messages;

namespace MivaNia.MetaGame
{
	/// <summary>
	/// First event of every garage visit; the flags and exit object are the ones GameEngine built
	/// the garage with.
	/// </summary>
	public class HeroGarageStartEvent : IGameEvent
	{
		public IHeroGarageEngine Engine { get; set; }
		public IGameConfig Config { get; set; }
		public bool DidReturnFromWorldMap { get; set; }
		public DungeonExitObject DungeonExitObject { get; set; }
		public bool FadeIn { get; set; }
	}

	public class HeroGarageExitEvent : IGameEvent
	{
		/// <summary>
		/// Null when the garage was left through Exit; GameEngine then opens the world map.
		/// </summary>
		public IWorldMapDungeon EnterDungeon { get; set; }
		public IHeroConfig SelectedHero { get; set; }
	}

	public abstract class HeroGarageItemEvent : IGameEvent
	{
		public IItemConfig Item { get; set; }
		public EquipSlotType SlotType { get; set; }
		public int SlotIndex { get; set; }
	}

	public class HeroGarageEquipEvent : HeroGarageItemEvent
	{
	}

	public class HeroGarageUnequipEvent : HeroGarageItemEvent
	{
	}

	public class HeroGarageSelectHeroEvent : IGameEvent
	{
		public IHeroConfig Hero { get; set; }
	}

	/// <summary>
	/// The selected hero's combat stats, as the dungeon computes them for the same traits and gear.
	/// </summary>
	public class HeroGarageStatsChangeEvent : IGameEvent
	{
		public int RangedHurt { get; set; }
		public int Magic { get; set; }
		public int Armor { get; set; }
		public int Accuracy { get; set; }
		public int Evasion { get; set; }
		public int MeleeHurt { get; set; }
	}
}
