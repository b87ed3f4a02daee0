/*
 * Holds equipped items in a list of slots where null marks an empty slot, and converts to and from
 * the serializable bag form. Restore rebuilds the slots from serialized entries and turns any
 * entry with a null or empty Id into an empty slot. The serializable view replaces each null slot
 * with a new EquippedItem. Items, Any and InsertInEmptySlot scan only the first Size slots.
 */
using System.Collections.Generic;
using System.Linq;
using MivaNia.Messages;

namespace MivaNia.Dungeon
{
	public class EquippedItemBag : ISerializableEquippedItemBag
	{
		public EquippedItemBag(int size)
		{
			Size = size;
			Slots = new List<EquippedItem> ();
			while (Slots.Count < size)
			{
				Slots.Add (null);
			}
		}

		EquippedItemBag()
		{
		}

		public int Size { get; private set; }
		public List<EquippedItem> Slots { get; private set; }

		public static EquippedItemBag Restore(IGameConfig gameConfig, ISerializableEquippedItemBag src)
		{
			var equippedItemBag = new EquippedItemBag ();
			equippedItemBag.Size = src.Size;
			equippedItemBag.Slots = new List<EquippedItem> ();
			foreach (ISerializableEquippedItem sourceEquippedItem in src.ISlots)
			{
				if (string.IsNullOrEmpty (sourceEquippedItem.Id))
				{
					equippedItemBag.Slots.Add (null);
				}
				else
				{
					equippedItemBag.Slots.Add (EquippedItem.Restore(gameConfig, sourceEquippedItem));
				}
			}
			return equippedItemBag;
		}

		public void Insert(int index, EquippedItem item)
		{
			Slots [index] = item;
		}

		public int InsertInEmptySlot(EquippedItem item)
		{
			for (int i = 0; i < Size; ++i)
			{
				if (IsSlotEmpty (i))
				{
					Insert (i, item);
					return i;
				}
			}
			return -1;
		}

		public EquippedItem Get(int index)
		{
			return Slots [index];
		}

		public void Delete(int index)
		{
			Slots [index] = null;
		}

		/// <summary>
		/// Growing pads the list with nulls. Shrinking only lowers Size, so slots past it stay in
		/// the list with their items but are skipped by the scans.
		/// </summary>
		public void SetSize(int size)
		{
			Size = size;
			while (Slots.Count < size)
			{
				Slots.Add (null);
			}
		}

		public bool IsSlotEmpty(int index)
		{
			return Slots [index] == null;
		}

		/// <summary>
		/// Sums each item's configured slot count instead of counting occupied slots. For example,
		/// one item taking 2 slots in a bag of size 3 gives 2 &lt; 3, so there is still room.
		/// </summary>
		public bool HasRoom()
		{
			int count = Items.Select(item => item.Config.slots).Sum ();
			return count < Size;
		}

		public IEnumerable<EquippedItem> Items
		{
			get
			{
				for (int i = 0; i < Size; ++i)
				{
					if (!IsSlotEmpty (i))
						yield return Get (i);
				}
			}
		}

		public bool Any(System.Func<EquippedItem, bool> f)
		{
			for (int i = 0; i < Size; ++i)
			{
				if (!IsSlotEmpty (i) && f (Get (i)))
				{
					return true;
				}
			}
			return false;
		}

		#region ISerializableEquippedItemBag implementation

		int ISerializableEquippedItemBag.Size { get { return Size; } }

		IEnumerable<ISerializableEquippedItem> ISerializableEquippedItemBag.ISlots
		{
			get { return Slots.Select (e => (e as ISerializableEquippedItem) ?? new EquippedItem ()); }
		}

		#endregion
	}
}
