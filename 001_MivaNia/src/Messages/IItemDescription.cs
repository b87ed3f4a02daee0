/*
 * Places an item id at a stage position with ammo, gold and a prop reward item id.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IItemDescription
{
    IStagePosition Iposition {get;}
    string item_id {get;}
    int ammo {get;}
    int gold {get;}
    string prop_reward_item_id {get;}
}
}
