/*
 * Full player record: identity, long creation and login times, currencies and lives, hero and
 * world progress, stats, social and location data, soul circles, achievements, shop and seen
 * items, and last device details. Most IS2C replies carry it as Iplayer.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IPlayerData
{
    string id {get;}
    string name {get;}
    long created_at {get;}
    long last_login_at {get;}
    int gold {get;}
    int gems {get;}
    int lives {get;}
    /// <summary>
    /// Declared as int, while created_at, last_login_at and last_energy_donation_at are long.
    /// </summary>
    int next_life_at {get;}
    IEnumerable<IHeroProgress> Ihero_progress {get;}
    IEnumerable<IWorldMapDungeon> Iworld_progress {get;}
    int ghost_at {get;}
    string last_selected_hero {get;}
    int crowns {get;}
    IPlayerStats Istats {get;}
    int completed_tutorials {get;}
    ISocialNetworkInfo Isocial {get;}
    IPlayerLocationData Ilocation {get;}
    long last_energy_donation_at {get;}
    int dungeons_before_next_chest {get;}
    IEnumerable<ISoulCircleData> Isoul_circles {get;}
    IEnumerable<string> Iunlocked_achievements {get;}
    IEnumerable<IShopItem> Ishop_items {get;}
    IEnumerable<string> Iseen_items {get;}
    string last_device_id {get;}
    string last_device_model {get;}
}
}
