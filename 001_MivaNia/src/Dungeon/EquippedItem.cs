/*
 * Holds an equipped item as its config id, its config entry and a tick counter. It is built either
 * from a config or by restoring a serialized item and looking its config up by id.
 */
using System.Linq;

using MivaNia.Messages;

namespace MivaNia.Dungeon
{
	public class EquippedItem : ISerializableEquippedItem
	{
		public string Id { get; private set; }
		public IItemConfig Config { get; private set; }
		public int Ticks { get; set; }

		public EquippedItem()
		{
			Id = null;
		}
	
		public EquippedItem(IItemConfig cfg)
		{
			Id = cfg.id;
			Config = cfg;
			Ticks = 0;
		}

		public static EquippedItem Restore(IGameConfig gameConfig, Messages.ISerializableEquippedItem src)
		{
			var item = new EquippedItem();
			item.Id = src.Id;
			item.Ticks = src.Ticks;
			// First throws if no config has the id.
			item.Config = gameConfig.Iitems.First(cfg => cfg.id == src.Id);
		    return item;
		}

		string Messages.ISerializableEquippedItem.Id { get { return this.Id; } }
		int Messages.ISerializableEquippedItem.Ticks { get { return this.Ticks; } }
	}
}
