namespace MivaNia.MetaGame
{
    /// <summary>
    /// The shop's tabs, in the order of the tab buttons under Panel/Tabs and of the Shop's
    /// per-tab colour, image and border arrays.
    /// </summary>
    public enum ShopTab
    {
        Weapon,
        Clothing,
        Item,
        Magic,
        Gems,
    }
}
