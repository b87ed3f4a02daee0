using System.Linq;
using MivaNia.Messages;

namespace MivaNia.Util
{
    public static class ItemConfigExtensions
    {
        /// <summary>
        /// True for the shop's coin packs (shop_coin_items of the current config), whose gold
        /// field holds their price in gems.
        /// </summary>
        public static bool IsGemPriced(this IItemConfig item)
        {
            var config = UnitySingleton<Main>.Instance.GameConfig;
            return config != null && config.Ishop_coin_items.Any(c => c.id == item.id);
        }
    }
}
