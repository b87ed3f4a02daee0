/*
 * Item bag kinds. Abilities.Without uses them to choose which bag a slot index refers to.
 */
namespace MivaNia.Dungeon
{
    public enum ItemBagType
    {
        Items,
        Spells,
        Weapons,
        Clothing,
        Loot
    }
}
