/*
 * Shows the hero's combat stats in the weapons popup and previews how they would change during a
 * drag. RefreshStats builds base abilities from the hero. When a drag affects the weapons, it also
 * builds a modified set with items removed or added. Set then prints each stat coloured against
 * the base. The item overrides mark two-handed weapons so their slots show as double.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TorvaRio;
using MivaNia.Messages;

namespace MivaNia.Dungeon {
public class WeaponsPopup : InventoryPopup {
	public Text armorValue;
	public Text accuracyValue;
	public Text evasionValue;
	public Text meleeHurtValue;
	public Text rangedHurtValue;
	public Text magicValue;

	public Color defaultColor = Color.white;
	public Color increasedColor = Color.green;
	public Color decreasedColor = Color.red;

	public override void RefreshStats(Stage stage, bool animate) {
		Hero hero = stage.Hero;
		Abilities baseAbilities = new Abilities(stage.GameConfig, hero);
		// This stays null when no drag changes the loadout, and Set then shows the base value in
		// the default colour.
		Abilities modifiedAbilities = null;

		if (dragController.draggedItemContainer != null) {
			if (dragController.dragSource == ItemDragSource.Weapons) {
				ItemBagType bagType;
				int slotIndex;
				GetItemBagAndSlotIndex(dragSource, dragController.draggedItemContainer.Value.equippedItemSlot, out bagType, out slotIndex);
				// Dragging an equipped weapon out previews the stats without its slot.
				modifiedAbilities = baseAbilities.Without(bagType, slotIndex);
			} else if (dragController.dragSource == ItemDragSource.Inventory ||
				dragController.dragSource == ItemDragSource.TorchFound
			) {
				if (!String.IsNullOrEmpty(tentativeItemId)) {
					IItemConfig config = GameConfigHelper.FindItem(stage.GameConfig, tentativeItemId);

					// A two-handed item first removes every one of the popup's size slots whose
					// bag matches the drop slot's bag, then adds the item; a one-handed item
					// replaces only the drop slot.
					if (GameConfigHelper.IsTwoHandedWeapon(config)) {
						modifiedAbilities = baseAbilities;
						ItemBagType bagType;
						int slotIndex;
						GetItemBagAndSlotIndex(dragSource, tentativeSlotIndex, out bagType, out slotIndex);
						for (int slotI = 0; slotI < size; ++slotI) {
							ItemBagType bagType2;
							int slotIndex2;
							GetItemBagAndSlotIndex(dragSource, slotI, out bagType2, out slotIndex2);
							if (bagType2 == bagType) {
								modifiedAbilities = modifiedAbilities.Without(bagType2, slotIndex2);
							}
						}
						modifiedAbilities = modifiedAbilities.With(config);
					} else {
						ItemBagType bagType;
						int slotIndex;
						GetItemBagAndSlotIndex(dragSource, tentativeSlotIndex, out bagType, out slotIndex);
						modifiedAbilities = baseAbilities.Without(bagType, slotIndex).With(config);
					}
				}
			}
		}

		Set(armorValue, ab => ab.CalcArmor(), baseAbilities, modifiedAbilities, animate);
		Set(accuracyValue, ab => ab.CalcAccuracy(), baseAbilities, modifiedAbilities, animate);
		Set(evasionValue, ab => ab.CalcEvasion(), baseAbilities, modifiedAbilities, animate);
		Set(meleeHurtValue, ab => ab.CalcMeleeHurt(), baseAbilities, modifiedAbilities, animate);
		Set(rangedHurtValue, ab => ab.CalcRangedHurt(), baseAbilities, modifiedAbilities, animate);
		Set(magicValue, ab => ab.CalcMagic(), baseAbilities, modifiedAbilities, animate);
	}

	private void Set(Text textItem, Func<Abilities, int> f, Abilities abilities,
		Abilities modifiedAbilities, bool animate
	) {
		string oldText = textItem.text;

		string text;
		Color color;
		if (modifiedAbilities == null) {
			text = f(abilities).ToString();
			color = defaultColor;
		} else {
			int stat = f(abilities);
			int modifiedStat = f(modifiedAbilities);
			text = modifiedStat.ToString();
			// With base armor 5 and preview 3, the field shows 3 in decreasedColor; equal values
			// keep defaultColor.
			color = (modifiedStat < stat) ? decreasedColor : (modifiedStat > stat) ? increasedColor : defaultColor;
		}

		textItem.text = text;
		textItem.color = color;

		// Plop fires only when the shown text changed, so refreshing unchanged stats does not
		// replay the animation.
		if (animate && oldText != text) {
			Animator anim = textItem.GetComponent<Animator>();
			if (anim != null) {
				anim.SetTrigger("Plop");
			}
		}
	}

	public RectTransform bounds;

	protected override void CalculateHeight(int size) {
		// The height comes from the bounds rect and ignores the slot count passed in.
		calculatedHeight = bounds.rect.height;
	}

	protected override void ResetItem(int index, bool isLocked, Func<IItemConfig, bool> extraFilter) {
		// The double flag is cleared before the base reset, so an emptied slot stops showing as
		// two-handed.
		items[index].SetDouble(false);
		base.ResetItem(index, isLocked, extraFilter);
	}

	protected override void SetItem(int index, EquippedItem item, bool displayAmmo, int ammo, Func<IItemConfig, bool> extraFilter) {
		items[index].SetDouble(GameConfigHelper.IsTwoHandedWeapon(item.Config));
		base.SetItem(index, item, displayAmmo, ammo, extraFilter);
	}
}
}
