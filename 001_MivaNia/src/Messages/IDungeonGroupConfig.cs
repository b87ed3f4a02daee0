/*
 * Four ints: an area, a group, a dungeons value and crowns.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IDungeonGroupConfig
{
    int area {get;}
    int group {get;}
    int dungeons {get;}
    int crowns {get;}
}
}
