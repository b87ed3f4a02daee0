/*
 * Checks that GameConfig and VariableConfig survive a write and read back, and that input cut
 * short is refused. Config fills a config read from zero bytes with TestGameConfig's sections, and
 * Bytes writes any config out so tests can compare results byte for byte.
 */
using System.IO;
using System.Linq;
using NUnit.Framework;
using MivaNia.Messages;

namespace MivaNia.Test
{
	[TestFixture]
	public class MessageSerializationTests
	{
		/// <summary>TestGameConfig's sections in a config whose unset lists are empty, as the wire gives them.</summary>
		static GameConfig Config()
		{
			GameConfig config = GameConfig.Deserialize(new byte[0]);
			config.variables = VariableConfig.Deserialize(new byte[0]);
			config.variables.resale_value = TestGameConfig.vars().resale_value;
			config.variables.max_lives = TestGameConfig.vars().max_lives;
			config.heros.AddRange(TestGameConfig.heros());
			config.items.AddRange(TestGameConfig.items());
			config.levels.AddRange(TestGameConfig.levels());
			return config;
		}

		static byte[] Bytes(IGameConfig config)
		{
			MemoryStream stream = new MemoryStream();
			GameConfig.Serialize(stream, config);
			return stream.ToArray();
		}

		[Test]
		public void GameConfigRoundTrips()
		{
			GameConfig config = Config();
			// The non-ASCII character checks that strings keep their encoding across the round
			// trip.
			config.hash = "héllo-hash";
			byte[] bytes = Bytes(config);

			GameConfig copy = GameConfig.Deserialize(bytes);

			Assert.AreEqual("héllo-hash", copy.hash);
			CollectionAssert.AreEqual(config.heros.Select(h => h.id), copy.heros.Select(h => h.id));
			CollectionAssert.AreEqual(config.items.Select(i => i.itemclass), copy.items.Select(i => i.itemclass));
			CollectionAssert.AreEqual(config.items.Select(i => i.gold), copy.items.Select(i => i.gold));
			Assert.AreEqual(0.5f, copy.variables.resale_value);
			Assert.AreEqual(5, copy.variables.max_lives);
			// Writing the copy must give the same bytes again, so nothing was dropped, added or
			// reordered on the way.
			CollectionAssert.AreEqual(bytes, Bytes(copy));
		}

		[Test]
		public void UnsetListsOfAFreshVariableConfigAreLeftOut()
		{
			MemoryStream stream = new MemoryStream();
			VariableConfig.Serialize(stream, TestGameConfig.vars());

			VariableConfig copy = VariableConfig.Deserialize(stream.ToArray());

			Assert.AreEqual(5, copy.max_lives);
			CollectionAssert.IsEmpty(copy.prop_health);
		}

		[Test]
		public void TruncatedGameConfigFails()
		{
			byte[] bytes = Bytes(Config());
			// Dropping just the last byte leaves the final field incomplete, so reading runs off
			// the end of the stream.
			byte[] cut = bytes.Take(bytes.Length - 1).ToArray();

			Assert.Throws<EndOfStreamException>(() => GameConfig.Deserialize(cut));
		}
	}
}
