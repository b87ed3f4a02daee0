/*
 * Holds one item lying in the dungeon, with its position, ammo, hit points, gold, ticks and the
 * config it was made from. The public constructor builds a fresh item from config and spawn
 * values. Restore rebuilds an item from saved data and looks its config up again by ItemId. The
 * explicit ISerializableItem members expose the same values for saving, so a saved item passed
 * back to Restore keeps its fields.
 */
using TorvaRio.Debug;
using TorvaRio.Math;
using MivaNia.Messages;

namespace MivaNia.Dungeon
{
    public class Item : ISerializableItem
    {
        /// <summary>
        /// HP comes from the item config, not from a parameter, and HasGoneOff is not set here, so
        /// it starts false.
        /// </summary>
        public Item(IVariableConfig variables, IItemConfig itemConfig, string id, IntVec2 pos, int ammo, int gold, string propRewardItemId, int ticks)
        {
            Id = id;
            Position = pos;
            ItemId = itemConfig.id;
            Ammo = ammo;
            HP = itemConfig.hp;
            Weight = int.MaxValue;
            WeightForMonster = int.MaxValue;
            Gold = gold;
            PropRewardItemId = propRewardItemId;
            Ticks = ticks;

            // These assignments override the placeholder weights set above, so a new item always
            // starts with Weight 0 and WeightForMonster 3.
            Weight = 0;
            WeightForMonster = 3;

            Config = itemConfig;
        }

        private Item()
        {
        }

        public static Item Restore(IGameConfig gameConfig, ISerializableItem src)
        {
            Item result = new Item();
            result.Id = src.Id;
            result.Position = new IntVec2(src.IPosition.X, src.IPosition.Y);
            result.ItemId = src.ItemId;
            result.Ammo = src.Ammo;
            result.HP = src.HP;
            result.Weight = src.Weight;
            result.WeightForMonster = src.WeightForMonster;
            result.Gold = src.Gold;
            result.PropRewardItemId = src.PropRewardItemId;
            result.Ticks = src.Ticks;

            // Config is not saved with the item; it is found again from ItemId, so restoring
            // depends on that id still being present in the given game config.
            result.Config = GameConfigHelper.FindItem(gameConfig, result.ItemId);

            // New items start with this false; only saved data or the public setter can make it
            // true.
            result.HasGoneOff = src.HasGoneOff;
            return result;
        }

        public string Id { get; protected set; }
        public IntVec2 Position { get; protected set; }
        public string ItemId { get; protected set; }

        public int Ammo { get; protected set; }
        public int HP { get; protected set; } 
        public int Weight { get; protected set; } 
        public int WeightForMonster { get; protected set; } 
        public int Gold { get; protected set; }
        public int Ticks { get; protected set; }
        public bool HasGoneOff { get; set; }

        public string PropRewardItemId { get; protected set; }

        public IItemConfig Config { get; protected set; }

        /// <summary>
        /// No floor is applied: HP 2 taking 5 damage becomes -3.
        /// </summary>
        public void TakeDamage(int amount)
        {
            HP -= amount;
        }

        public void SetPosition(IntVec2 pos)
        {
            Position = pos;
        }

        public void SetAmmo(int n)
        {
            Ammo = n;
        }

        /// <summary>
        /// Adds without a cap, whereas SetAmmo replaces the count; a negative n lowers it.
        /// </summary>
        public void AddAmmo(int n)
        {
            Ammo += n;
        }

        /// <summary>
        /// Item ids for a lit torch and a burnt-out torch.
        /// </summary>
        public const string BurningTorchId = "torch1";
        public const string BurntOutTorchId = "torch2";

        #region ISerializableItem implementation

        string ISerializableItem.Id 
        { 
            get 
            { 
                return this.Id;
            } 
        }

        ISerializablePosition ISerializableItem.IPosition 
        { 
            get 
            { 
                // The position is converted to its serializable form on each read through this
                // cast.
                return (SerializablePosition)this.Position;
            } 
        }

        string ISerializableItem.ItemId 
        { 
            get 
            { 
                return this.ItemId; 
            } 
        }

        int ISerializableItem.Ammo 
        { 
            get 
            { 
                return this.Ammo; 
            } 
        }

        int ISerializableItem.HP 
        { 
            get 
            { 
                return this.HP; 
            } 
        }

        int ISerializableItem.Weight 
        { 
            get 
            { 
                return this.Weight; 
            } 
        }

        int ISerializableItem.WeightForMonster 
        { 
            get 
            { 
                return this.WeightForMonster; 
            } 
        }

        int ISerializableItem.Gold 
        { 
            get 
            { 
                return this.Gold; 
            } 
        }
        int ISerializableItem.Ticks 
        { 
            get 
            { 
                return this.Ticks; 
            } 
        }
        bool ISerializableItem.HasGoneOff 
        { 
            get 
            { 
                return this.HasGoneOff; 
            } 
        }
        string ISerializableItem.PropRewardItemId 
        { 
            get 
            { 
                return this.PropRewardItemId; 
            } 
        }

        #endregion
    }
}
