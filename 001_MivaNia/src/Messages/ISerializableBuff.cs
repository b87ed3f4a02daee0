/*
 * State of one buff: ticks left and total, spell id, stat changes, boolean effect flags and an int
 * Repulsiveness.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISerializableBuff
{
    int TicksLeft {get;}
    int TicksTotal {get;}
    string SpellId {get;}
    int Strength {get;}
    int Agility {get;}
    int Brains {get;}
    bool Confusion {get;}
    bool Poison {get;}
    bool Invisibility {get;}
    bool Supersize {get;}
    bool Freeze {get;}
    int Repulsiveness {get;}
    bool RevivalRage {get;}
}
}
