/*
 * Gives area, dungeon and stage numbers plus a map string.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ICustomDungeonConfig
{
    int area {get;}
    int dungeon {get;}
    int stage {get;}
    string map {get;}
}
}
