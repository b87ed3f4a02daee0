/*
 * Stage layout: map bytes with width and height, start and end positions, and the monsters and
 * items placed on it.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IStageDescription
{
    byte[] map {get;}
    int width {get;}
    int height {get;}
    IStagePosition Istart_pos {get;}
    IStagePosition Iend_pos {get;}
    IEnumerable<IMonsterDescription> Imonsters {get;}
    IEnumerable<IItemDescription> Iitems {get;}
}
}
