using System.IO;
using System.Linq;
using NUnit.Framework;
using MivaNia.Messages;

namespace MivaNia.Test
{
	[TestFixture]
	public class MessageSerializationTests
	{
		static byte[] Bytes(IGameConfig config)
		{
			MemoryStream stream = new MemoryStream();
			GameConfig.Serialize(stream, config);
			return stream.ToArray();
		}

		[Test]
		public void GameConfigRoundTrips()
		{
			GameConfig config = TestGameConfig.Get();
			config.hash = "héllo-hash";
			byte[] bytes = Bytes(config);

			GameConfig copy = GameConfig.Deserialize(bytes);

			Assert.AreEqual("héllo-hash", copy.hash);
			CollectionAssert.AreEqual(config.heros.Select(h => h.id), copy.heros.Select(h => h.id));
			CollectionAssert.AreEqual(config.items.Select(i => i.itemclass), copy.items.Select(i => i.itemclass));
			CollectionAssert.AreEqual(config.items.Select(i => i.gold), copy.items.Select(i => i.gold));
			Assert.AreEqual(0.5f, copy.variables.resale_value);
			Assert.AreEqual(5, copy.variables.max_lives);
			CollectionAssert.AreEqual(bytes, Bytes(copy));
		}

		[Test]
		public void TruncatedGameConfigFails()
		{
			byte[] bytes = Bytes(TestGameConfig.Get());
			byte[] cut = bytes.Take(bytes.Length - 1).ToArray();

			Assert.Throws<EndOfStreamException>(() => GameConfig.Deserialize(cut));
		}
	}
}
