/*
 * Smoke effect: ticks left and total, covered tile positions, an int EffectBits and damage.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISerializableSmokeEffect
{
    int TicksLeft {get;}
    int TicksTotal {get;}
    IEnumerable<ISerializablePosition> ITiles {get;}
    int EffectBits {get;}
    int Damage {get;}
}
}
