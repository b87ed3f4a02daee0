/*
 * A hero's id, its strength, agility and brains, a HeroSkill and base level.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IHeroConfig
{
    string id {get;}
    int strength {get;}
    int agility {get;}
    int brains {get;}
    HeroSkill skill {get;}
    int base_level {get;}
}
}
