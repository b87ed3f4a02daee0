/*
 * Keeps the latest game config from update events and returns it through the interface; it
 * registers with the dispatcher on construction, so the cached value stays null until the first
 * update arrives.
 */
using MivaNia.Engine;
using MivaNia.Messages;
using Crutils;

namespace MivaNia {
    public class ClientConfigCache : IGameEventHandler, IClientConfigCache {
        private GameConfig cachedConfig;

        public ClientConfigCache(
            IGameEngine engine,
            IDispatcher dispatcher)
        {
            dispatcher.Register(this);
        }

        IGameConfig IClientConfigCache.GetCachedGameConfig() {
            return cachedConfig;
        }

        public void HandleEvent(GameConfigUpdatedEvent ev) {
            // The cast throws if the event carries a config that is not a GameConfig.
            var newCachedConfig = (GameConfig)ev.Config;
            if (ReferenceEquals(newCachedConfig, cachedConfig)) {
                return;
            }

            cachedConfig = newCachedConfig;
        }

        public void Load() {
        }
    }
}
