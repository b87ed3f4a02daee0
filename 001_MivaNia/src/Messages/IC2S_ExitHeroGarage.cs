/*
 * Holds a selected hero string and a sequence of IHeroEquipAction changes.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_ExitHeroGarage
{
    string selected_hero {get;}
    IEnumerable<IHeroEquipAction> Iactions {get;}
}
}
