/*
 * PickUpItemAction moves a stage item into a chosen slot of one of the actor's bags. It first
 * refuses pickups that conflict with equipped gear: a different ranged weapon in another slot, or
 * a two-handed weapon already held when a weapon is picked. Next it drops the displaced items at
 * the actor's position, with ammo following a dropped last ranged weapon. Then it equips the new
 * item, takes its ammo, removes it from the stage, and reports what remains underfoot.
 */
using System.Collections.Generic;
using System.Linq;
using MivaNia.Messages;

namespace MivaNia.Dungeon
{
    public class PickUpItemAction : ActionBase
    {
        private string itemId;
        private ItemBagType itemBag;
        private int slotIndex;

        public PickUpItemAction(string itemId, ItemBagType itemBag, int slotIndex)
        {
            this.itemId = itemId;
            this.itemBag = itemBag;
            this.slotIndex = slotIndex;
        }

        public override int EnergyCost { get { return Stage.GameConfig.Ivariables.energy_cost_pick_up_item; } }

        public override ActionResult Perform(List<EventBase> events)
        {
            Item item = Stage.GetItem(itemId);
            EquippedItemBag bag = Actor.ItemBags[this.itemBag];

            // A ranged weapon can join the bag only if every ranged weapon in the other slots has
            // the same config id.
            if (GameConfigHelper.IsRangedWeapon(item.Config))
            {
                for (int i = 0; i < bag.Size; i++)
                {
                    if (i != slotIndex && !bag.IsSlotEmpty(i))
                    {
                        var eq = bag.Get(i);
                        if (GameConfigHelper.IsRangedWeapon(eq.Config))
                        {
                            if (eq.Config.id != item.Config.id)
                            {
                                return Fail();
                            }
                        }
                    }
                }
            }

            // Any weapon is refused while another slot holds a two-handed weapon. The chosen slot
            // is excluded, because its content is replaced below.
            if (item.Config.itemclass == ItemClass.weapon)
            {
                for (int i = 0; i < bag.Size; i++)
                {
                    if (i != slotIndex && !bag.IsSlotEmpty(i) && GameConfigHelper.IsTwoHandedWeapon(bag.Get(i).Config))
                    {
                        return Fail();
                    }
                }
            }

            List<int> droppedItemSlotIndice = new List<int>();
            bool shouldDropAmmo = false;
            // A two-handed pickup clears every occupied slot in the bag, including slotIndex. Ammo
            // goes with them if any of them is ranged.
            if (GameConfigHelper.IsTwoHandedWeapon(item.Config))
            {
                for (int i = 0; i < bag.Size; i++)
                {
                    if (!bag.IsSlotEmpty(i))
                    {
                        droppedItemSlotIndice.Add(i);
                        if (GameConfigHelper.IsRangedWeapon(bag.Get(i).Config))
                        {
                            shouldDropAmmo = true;
                        }
                    }
                }
            }
            else
            {
                if (!bag.IsSlotEmpty(slotIndex))
                {
                    droppedItemSlotIndice.Add(slotIndex);
                    var equippedItem = bag.Get(slotIndex);
                    if (GameConfigHelper.IsRangedWeapon(equippedItem.Config))
                    {
                        // Ammo is dropped only when the replaced ranged weapon is the actor's only
                        // one, and only if the picked item's ItemId differs from the equipped Id.
                        if (Actor.GetRangedWeaponCount() <= 1)
                        {
                            if (item.ItemId != equippedItem.Id)
                            {
                                shouldDropAmmo = true;
                            }
                        }
                    }
                }
            }

            Item[] replacedItems = null;
            if (droppedItemSlotIndice.Count > 0)
            {
                replacedItems = new Item[droppedItemSlotIndice.Count];
                for (int i = 0; i < droppedItemSlotIndice.Count; i++)
                {
                    var equippedItem = bag.Get(droppedItemSlotIndice[i]);
                    int ammo = 0;
                    // RangedAmmo is zeroed on the first ranged weapon dropped, so any later ranged
                    // weapon in this loop carries 0.
                    if (shouldDropAmmo && GameConfigHelper.IsRangedWeapon(equippedItem.Config))
                    {
                        ammo = Actor.RangedAmmo;
                        Actor.RangedAmmo = 0;
                    }
                    // Displaced items land on the actor's own position, not on the picked item's
                    // tile.
                    replacedItems[i] = new Item(Stage.GameConfig.Ivariables,
                                            GameConfigHelper.FindItem(Stage.GameConfig, equippedItem.Id),
                                            Stage.GetNextItemId(), Actor.Position,
                                            ammo, 0, null, equippedItem.Ticks);
                    Stage.AddItem(replacedItems[i]);
                    bag.Delete(droppedItemSlotIndice[i]);

                    events.Add(new StageActorDroppedItemEvent
                    {
                        actor = Actor,
                        itemBag = this.itemBag,
                        slotIndex = droppedItemSlotIndice[i],
                        item = replacedItems[i],
                        reason = StageActorDroppedItemEvent.Reason.Replace
                    });
                }
            }

            // A new EquippedItem is made from the config, keeping the floor item's Ticks. Its ammo
            // is added to the actor's total, not to the slot.
            var eqItem = new EquippedItem(item.Config);
            eqItem.Ticks = item.Ticks;
            Actor.AddItem(eqItem, this.itemBag, slotIndex);
            Actor.AddAmmo(item.Ammo);

            // The picked item leaves the stage before the scan below, so it is not listed as still
            // pickable.
            Stage.RemoveItem(itemId);

            // The scan runs after the drops, so items just replaced at the actor's position can
            // show up here.
            Item[] pickableItems = Stage.GetItemsAtShape(Actor.Position, Actor.Shape, it => GameConfigHelper.IsItemEquippable(it.Config)).ToArray();
            if (pickableItems.Length > 0)
            {
                events.Add(new StageActorFoundItemsEvent
                {
                    actor = Actor,
                    pickableItems = pickableItems,
                    didPickUpAmmo = false
                });
            }

            // replacedItems stays null when nothing was displaced. The found-items event, if any,
            // comes before this pick-up event in the list.
            events.Add(new StageActorPickedUpItemEvent
            {
                actor = Actor,
                item = item,
                pickableItems = pickableItems,
                replacedItems = replacedItems
            });
            return Success();
        }

    }
}
