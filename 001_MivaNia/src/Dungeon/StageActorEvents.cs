/*
 * Plain event payloads for what actors do on the stage: picking up, finding, dropping and using
 * items, picking up ammo, taking and returning torches, monster state changes and speech. Each
 * class only holds public fields that whoever raises the event fills in.
 */
using MivaNia.Dungeon;
using MivaNia.Messages;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
	public class StageActorPickedUpItemEvent : ActionEvent
	{
		public Item item;
		public Item[] pickableItems;
		public Item[] replacedItems;
	}

	public class StageActorFoundItemsEvent : ActionEvent
	{
		public Item[] pickableItems;
		public bool didPickUpAmmo;
	}
  
	public class StageActorDroppedItemEvent : ActionEvent
	{
		public Item item;
		public ItemBagType itemBag;
		/// <summary>
		/// Bag slot the item left. ActionBase deletes that slot before adding the event, so the
		/// slot is already empty when handlers see it.
		/// </summary>
		public int slotIndex;
		public Reason reason;

		/// <summary>
		/// ActionBase's death handling always sets Death, for both weapon and loot drops.
		/// </summary>
		public enum Reason { Death, Attack, Drop, Replace }
	}

	public class StageActorUsedItemEvent : ActionEvent
	{
		public EquippedItem item;
		public Actor tgtActor;
	}

	public class StageActorUsedItemFromStageEvent : ActionEvent
	{
		public Item item;
		public Item[] pickableItems;
		public bool wasRemovedFromStage;
	}

	public class StageActorFailedToUseItemOnActorBecauseHealthFullEvent : ActionEvent
	{
		public Actor tgtActor;
		public IItemConfig itemCfg;
	}

	public class StageActorPickedUpAmmoEvent : ActionEvent
	{
		public string weaponId;
		public int amount;
		public AmmoType ammoType;
	}

	public class StageActorGrabbedTorchEvent : ActionEvent
	{
		public IntVec2 torchPos;
	}

	public class StageActorReturnedTorchEvent : ActionEvent
	{
		public IntVec2 torchPos;
	}

	public class StageMonsterChangedActionStateEvent : ActionEvent {}

	public class StageActorSpeechEvent : ActionEvent
	{
		/// <summary>
		/// The monster situation that prompted the speech.
		/// </summary>
		public enum Event { MonsterEnterRoamState, MonsterNoticeHero, MonsterAttackHero, MonsterHurtByHero, MonsterEnterFleeState };
		public Event speechEvent;
	}
}
