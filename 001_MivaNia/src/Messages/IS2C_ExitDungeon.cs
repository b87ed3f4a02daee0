/*
 * Reply with player data, a received chest item id and its is-new flag.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_ExitDungeon
{
    IPlayerData Iplayer {get;}
    string received_chest_item {get;}
    bool received_chest_item_is_new {get;}
}
}
