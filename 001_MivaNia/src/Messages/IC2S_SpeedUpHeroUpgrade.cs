/*
 * Names a hero by string id with an integer gem amount.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_SpeedUpHeroUpgrade
{
    string hero_id {get;}
    int gems {get;}
}
}
