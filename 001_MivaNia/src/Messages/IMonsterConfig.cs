/*
 * Defines one monster race: id, level, stats, armor and hp, movement, temperament and roam types,
 * behaviour numbers, two weapons and a spell, generation settings, player info, tombstone and an x
 * and y size.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IMonsterConfig
{
    string id {get;}
    int mlevel {get;}
    int strength {get;}
    int agility {get;}
    int brains {get;}
    int armor {get;}
    int hp {get;}
    MovementType movement {get;}
    Temperament temperament {get;}
    MonsterRoamType roam {get;}
    int focus {get;}
    int speed {get;}
    int courage {get;}
    string weapon1 {get;}
    string weapon2 {get;}
    string spell {get;}
    string gentype {get;}
    int genfrequency {get;}
    int genmax {get;}
    IPublicPlayerInfo Iplayer_info {get;}
    ITombstoneData Itombstone {get;}
    int size_x {get;}
    int size_y {get;}
}
}
