/*
 * Gives area and dungeon numbers and their sequence of IStageDescription stages.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IDungeonDescription
{
    int area {get;}
    int dungeon {get;}
    IEnumerable<IStageDescription> Istages {get;}
}
}
