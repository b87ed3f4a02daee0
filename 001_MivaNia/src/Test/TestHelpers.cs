/*
 * Helpers shared by the engine tests. Extension methods busy-poll an engine for its next event, or
 * for an event of an exact type, within a time limit. A factory returns a started engine, and a
 * builder creates a new player with starting progress for every configured hero.
 */
using System;
using System.Collections.Generic;
using MivaNia.Util;
using MivaNia.Messages;
using MivaNia.Engine;
using MivaNia.MetaGame;

namespace MivaNia.Test
{
    public static class TestHelpers
    {
        public static IGameEvent WaitNextEvent(this IGameEngine engine, int maxWaitSeconds = 1)
        {
            IGameEvent evt;

            DateTime maxTime = DateTime.UtcNow + TimeSpan.FromSeconds(maxWaitSeconds);

            // Spins without sleeping until PollEvent returns non-null, checking the clock on each
            // pass; a null poll means no event yet.
            while( (evt = engine.PollEvent()) == null )
            {
                if( DateTime.UtcNow >= maxTime ) {
                    throw new Exception("WaitNextEvent timed out!");
                }
            }

            return evt;
        }

        public static IGameEvent WaitUntilEvent(this IGameEngine engine, Type eventType, int maxWaitSeconds = 1)
        {
            IGameEvent retEvt;

            try
            {
                DateTime maxTime = DateTime.UtcNow + TimeSpan.FromSeconds(maxWaitSeconds);

                // Matches the exact runtime type, so subclasses of eventType don't count, and each
                // non-matching event is discarded. Every WaitNextEvent call gets the full limit,
                // so the overall deadline is checked only between events.
                while( (retEvt = engine.WaitNextEvent(maxWaitSeconds)).GetType() != eventType )
                {
                    if( DateTime.UtcNow >= maxTime ) {
                        throw new Exception(string.Format("WaitNextEvent timed out waiting for {0}", eventType.ToString()));
                    }
                }
            }
            catch(Exception e)
            {
                // Wraps either timeout with the awaited type, so a failing test names the event it
                // was waiting for.
                throw new Exception(string.Format("WaitUntilEvent {0} failed!", eventType), e);
            }

            return retEvt;
        }

        public static IGameEngine StartNewEngine()
        {
            IGameEngine engine = new GameEngine();

            // Both intro steps are marked finished before Start; the tests then see
            // GameLoadingEvent as the first event.
            engine.SetTitleScreenFinished();
            engine.SetStoryAnimationFinished();
            engine.Start();

            return engine;
        }

        public static PlayerData NewPlayer(IGameConfig config)
        {
            // Gold starts at 0, so any purchase fails until a test adds gold; every list starts
            // empty rather than null.
            PlayerData playerData = new PlayerData
            {
                id = "1",
                gems = 10,
                gold = 0,
                hero_progress = new List<HeroProgress>(),
                lives = 1,
                name = "New player",
                next_life_at = (int)TimeUtils.CurrentSecondsSinceEpoch,
                world_progress = new List<WorldMapDungeon>(),
                soul_circles = new List<SoulCircleData>(),
                unlocked_achievements = new List<string>(),
                seen_items = new List<string>(),
                stats = new PlayerStats(),
                shop_items = new List<ShopItem>()
            };

            foreach( IHeroConfig hero in config.Iheros )
            {
                // Each hero starts at level 1 with 0 xp, stats copied from its config and the
                // configured initial backpack size.
                HeroProgress progress = new HeroProgress
                {
                    id = hero.id,
                    backpack_size = config.Ivariables.initial_backpack,
                    equipped_items = new List<EquippedItemConfig>(),
                    brains = hero.brains,
                    last_stat_upgrade = 1,
                    level = 1,
                    strength = hero.strength,
                    agility = hero.agility,
                    xp = 0
                };

                playerData.hero_progress.Add(progress);
            }

            return playerData;
        }
    }
}
