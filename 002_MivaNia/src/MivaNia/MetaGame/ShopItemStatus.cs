namespace MivaNia.MetaGame
{
    /// <summary>
    /// How a shelf slot shows its item: priced (affordable or not), or greyed out.
    /// </summary>
    public enum ShopItemStatus
    {
        Available,
        CantAfford,
        Highlevel,
        ChestLocked,
    }
}
