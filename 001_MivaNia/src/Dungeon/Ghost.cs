/*
 * Turns a fallen hero's data into a monster and restores such monsters from a save. The public
 * constructor gets a monster config from Ghost2Monster and passes the ids of equipped items that
 * are neither weapons nor shields to the Monster base. It then wears the hero's first armor piece.
 * RestoreGhost instead builds the instance with the private constructor and sets its fields
 * directly, rebuilding a config from saved stats and the shared ghost template.
 */
using System.Linq;
using MivaNia.Engine;
using MivaNia.Messages;
using TorvaRio.Math;
using System.Reflection;

namespace MivaNia.Dungeon
{
    using TorvaRio.Debug;

    public class Ghost: Monster
    {

        static ILogger _log; 
        /// <summary>
        /// Created on first use and named after the declaring type, Ghost.
        /// </summary>
        static ILogger log => _log ?? (_log = Dbg.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.Name));

        /// <summary>
        /// Only RestoreGhost uses this, and it sets all state itself.
        /// </summary>
        private Ghost() {}
        
        public Ghost(IGhostData data, Stage stage, string id, IntVec2 pos, int hp)
            : base(
                Ghost2Monster(data, stage, hp),
                stage, id, pos,
                data.Ihero.Iequipped_items.Where(item => !GameConfigHelper.IsWeaponOrShield(item.Iitem)).Select(item => item.Iitem.id).ToList())
        {
            // insert armor in clothing
            IEquippedItemConfig ghostArmor = data.Ihero.Iequipped_items.Where(item => GameConfigHelper.IsArmor(item.Iitem)).FirstOrDefault();
            // Only the first armor item is inserted. A hero without armor leaves Clothing
            // unchanged.
            if (ghostArmor != null) {
                Clothing.InsertInEmptySlot(new EquippedItem(ghostArmor.Iitem));
            }
        }

        public IPublicPlayerInfo GhostPlayerInfo()
        {
            return MonsterState.PlayerInfo;
        }

        public ITombstoneData GetTombstone()
        {
            return MonsterState.TombstoneData;
        }

        /// <summary>
        /// Sizes the Loot bag to exactly the number of ids, then fills it with one item per id,
        /// each looked up in the game config.
        /// </summary>
        protected override void InitLoot(Stage stage, string[] loot)
        {
            this.Loot.SetSize(loot.Length);
            foreach (string item in loot)
            {
                EquippedItem equippedItem = new EquippedItem(GameConfigHelper.FindItem(stage.GameConfig, item));
                this.Loot.InsertInEmptySlot(equippedItem);
            }
        }
        
        /// <summary>
        /// RestoreBase must run first to load the shared actor fields. The config then takes id,
        /// player info, tombstone, level, stats and HP from the save and every other field from the
        /// ghost template. MonsterState is restored last.
        /// </summary>
        public static Monster RestoreGhost(IGameConfig gameConfig, ISerializableActor src, Stage stage) {
            Ghost actor = new Ghost();
            
            Actor.RestoreBase(actor, gameConfig, src);

            // Simulating monsterConfig.
            MonsterConfig monster = new MonsterConfig();
            IMonsterConfig ghostCfg = GameConfigHelper.FindMonster(stage.GameConfig, "ghost");
            monster.id = src.Id;
            monster.player_info = (PublicPlayerInfo) src.IMonsterState.IPlayerInfo;
            monster.tombstone = (TombstoneData) src.IMonsterState.ITombstoneData;
            monster.mlevel = src.Level;
            monster.strength = src.Strength;
            monster.agility = src.Agility;
            monster.brains = src.Brains;
            monster.hp = src.HP;
            monster.armor = ghostCfg.armor;
            monster.movement = ghostCfg.movement;
            monster.temperament = ghostCfg.temperament;
            monster.roam = ghostCfg.roam;
            monster.focus = ghostCfg.focus;
            monster.speed = ghostCfg.speed;
            monster.courage = ghostCfg.courage;
            monster.spell = ghostCfg.spell;
            monster.gentype = ghostCfg.gentype;
            monster.genfrequency = ghostCfg.genfrequency;
            monster.genmax = ghostCfg.genmax;
            // ~ MonsterConfig
            
            actor.monsterConfig = monster;
            actor.stage = stage;
            actor.MonsterState = MonsterState.Restore(gameConfig, src.IMonsterState);

            return actor;
        }
        
        /// <summary>
        /// Stats come from the hero, scaled: strength and brains are halved with truncation, and
        /// agility is multiplied by 1.5 and truncated. For example, strength 7, agility 5 and
        /// brains 9 give 3, 7 and 4. The id is the hero id with "-ghost" appended.
        /// </summary>
        public static IMonsterConfig Ghost2Monster(IGhostData data, Stage stage, int hp)
        {
            MonsterConfig monster = new MonsterConfig();
            IMonsterConfig ghostCfg = GameConfigHelper.FindMonster(stage.GameConfig, "ghost");
            monster.id = data.Ihero.id + "-ghost";
            monster.player_info = (PublicPlayerInfo) data.Iplayer_info;
            monster.tombstone = (TombstoneData) data.Itombstone;
            monster.mlevel = data.Ihero.level;
            monster.strength = data.Ihero.strength/2;
            monster.agility = (int)(data.Ihero.agility*1.5f);
            monster.brains = data.Ihero.brains/2;
            monster.hp = hp;
            // The first two weapons or shields, in equipped order, fill weapon1 and then weapon2.
            // The loop stops once both are set, so any further ones are ignored.
            foreach (var item in data.Ihero.Iequipped_items) {
                if (GameConfigHelper.IsWeaponOrShield(item.Iitem)) {
                    if (monster.weapon1 == null) {
                        monster.weapon1 = item.Iitem.id;
                    } else if (monster.weapon2 == null) {
                        monster.weapon2 = item.Iitem.id;
                        break;
                    }
                }
            }
            monster.armor = ghostCfg.armor;
            monster.movement = ghostCfg.movement;
            monster.temperament = ghostCfg.temperament;
            monster.roam = ghostCfg.roam;
            monster.focus = ghostCfg.focus;
            monster.speed = ghostCfg.speed;
            monster.courage = ghostCfg.courage;
            monster.spell = ghostCfg.spell;
            monster.gentype = ghostCfg.gentype;
            monster.genfrequency = ghostCfg.genfrequency;
            monster.genmax = ghostCfg.genmax;
            return monster;
        }


    }
}
