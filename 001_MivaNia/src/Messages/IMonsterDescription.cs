/*
 * Places a monster race at a stage position with loot item ids and a drop_weapons flag.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IMonsterDescription
{
    IStagePosition Iposition {get;}
    string race_id {get;}
    IEnumerable<string> Iloot_items {get;}
    bool drop_weapons {get;}
}
}
