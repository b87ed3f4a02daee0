/*
 * Event types that GameEngine yields or queues. Each is a plain holder with settable properties
 * and a parameterless constructor.
 */
using MivaNia.Util;
using MivaNia.Messages;

namespace MivaNia.Engine
{
	public class GameEvent : IGameEvent
	{
		public GameEvent() { }
	}

	/// <summary>
	/// GameEngine yields this first, before waiting for config and player data.
	/// </summary>
	public class GameLoadingEvent : IGameEvent
	{
		public GameLoadingEvent() { }
	}

	/// <summary>
	/// Yielded once config and player data are both set, carrying the engine itself.
	/// </summary>
	public class GameStartEvent : IGameEvent
	{
		public IGameEngine Engine { get; set; }
		public IPlayerData Player { get; set; }
		public GameStartEvent() { }
	}

	public class GamePlayerDataUpdatedEvent : IGameEvent
	{
		public IPlayerData Player { get; set; }
		public GamePlayerDataUpdatedEvent() { }
	}

	public class GameConfigUpdatedEvent : IGameEvent
	{
		public IGameConfig Config { get; set; }
		public GameConfigUpdatedEvent() { }
	}

	public class GameWorldMapUpdated : IGameEvent
	{
		public IWorldMapData WorldMap { get; set; }
		public GameWorldMapUpdated() { }
	}

	public class StoryAnimationEvent : IGameEvent
	{
		public StoryAnimationEvent() { }
	}
}
