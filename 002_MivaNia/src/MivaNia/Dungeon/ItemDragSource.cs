namespace MivaNia.Dungeon
{
	/// <summary>
	/// Where a dragged item comes from: a bag popup of the dock, the items-found dialog or the
	/// torch-found dialog. InventoryPopup.dragSource is serialized, so members are only ever
	/// appended.
	/// </summary>
	public enum ItemDragSource
	{
		None,
		Inventory,
		Spells,
		Weapons,
		ItemsFound,
		TorchFound,
	}
}
