/*
 * Soul circle definition for an area: left and right hero ids, seven numbered monster race and
 * count pairs held as fixed fields rather than a sequence, a boss and an unlock price.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISoulCircleConfig
{
    int area {get;}
    string hero_left {get;}
    string hero_right {get;}
    string monster1_race {get;}
    int monster1_count {get;}
    string monster2_race {get;}
    int monster2_count {get;}
    string monster3_race {get;}
    int monster3_count {get;}
    string monster4_race {get;}
    int monster4_count {get;}
    string monster5_race {get;}
    int monster5_count {get;}
    string monster6_race {get;}
    int monster6_count {get;}
    string monster7_race {get;}
    int monster7_count {get;}
    string boss {get;}
    int unlock_price {get;}
}
}
