/*
 * Turns outgoing client messages into byte arrays, and incoming byte arrays back into server
 * message objects. A two-byte identifier at the front of every frame tells the types apart. Each
 * Pack overload writes its type's two id bytes, then lets that message class serialize its own
 * body into the same memory stream. Unpack reads the first two bytes, picks the S2C class
 * registered under that pair, and hands it a stream over the remaining bytes. A C2S type and the
 * S2C type of the same name use the identical pair, so a request and its reply carry the same
 * header.
 */
using System;
using System.IO;
using MivaNia.Messages;

namespace MivaNia.Network
{
	/// <summary>
	/// Holds no fields. Every method creates its own MemoryStream per call, so nothing is kept
	/// between calls.
	/// </summary>
	public static class WireProtocol
	{
		/// <summary>
		/// Every Pack overload builds the same frame layout. Byte 0 and byte 1 are the message id,
		/// followed by whatever the type's Serialize writes. The returned length is 2 plus the body
		/// length, so a 10-byte body yields a 12-byte frame.
		/// </summary>
		public static byte[] Pack(C2S_UnitySocialAuth message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			// The id is written before Serialize so it lands at offsets 0 and 1, exactly where
			// Unpack looks. Reordering these calls would put body bytes into the header, and the
			// receiver would then match the wrong type or throw.
			stream.WriteByte(217);
			stream.WriteByte(3);
			// The two WriteByte calls leave the stream at position 2, so the body follows the
			// header directly. This method adds no length prefix, so the frame ends where the body
			// ends.
			C2S_UnitySocialAuth.Serialize(stream, message);

				// ToArray copies only the bytes written, not the stream's spare capacity. It is
				// called inside the using block, before the stream is disposed.
				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_UnlockAchievement message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			// This pair shares its second byte 4 with C2S_ClaimGoldDrop (183, 4). A check on byte
			// 1 alone could not tell the two apart, which is why Unpack compares both bytes.
			stream.WriteByte(84);
			stream.WriteByte(4);
			C2S_UnlockAchievement.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_RefillEnergy message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(82);
			stream.WriteByte(5);
			C2S_RefillEnergy.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_SpeedUpHeroUpgrade message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(210);
			stream.WriteByte(135);
			C2S_SpeedUpHeroUpgrade.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_Cheat message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(225);
			stream.WriteByte(12);
			C2S_Cheat.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_Ping message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(154);
			stream.WriteByte(25);
			C2S_Ping.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_LocaleSelected message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(30);
			stream.WriteByte(252);
			C2S_LocaleSelected.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_StartCamping message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			// First byte 132 is also used by C2S_Revive (132, 60) and C2S_FacebookFriends (132,
			// 232). Only the second byte separates these three types.
			stream.WriteByte(132);
			stream.WriteByte(166);
			C2S_StartCamping.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_UpgradeHero message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(157);
			stream.WriteByte(175);
			C2S_UpgradeHero.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_UpdatePlayer message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			// C2S_UpdatePlayer and C2S_ConfirmHeroUpgrade both start with 198. Changing either
			// second byte to match the other would make the two types indistinguishable on
			// receipt.
			stream.WriteByte(198);
			stream.WriteByte(177);
			C2S_UpdatePlayer.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_ExitDungeon message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(201);
			stream.WriteByte(53);
			C2S_ExitDungeon.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_ClaimGoldDrop message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(183);
			stream.WriteByte(4);
			C2S_ClaimGoldDrop.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_PushTokens message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(164);
			stream.WriteByte(187);
			C2S_PushTokens.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_Revive message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(132);
			stream.WriteByte(60);
			C2S_Revive.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_CheckEnergyRefill message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			// Second byte 191 also appears in C2S_PurchaseLives (35, 191). The key is the pair as
			// a whole, not either byte on its own.
			stream.WriteByte(38);
			stream.WriteByte(191);
			C2S_CheckEnergyRefill.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_Error message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(206);
			stream.WriteByte(65);
			C2S_Error.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_ChangeName message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(105);
			stream.WriteByte(194);
			C2S_ChangeName.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_UnlockHero message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(160);
			stream.WriteByte(197);
			C2S_UnlockHero.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_ConfirmHeroUpgrade message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(198);
			stream.WriteByte(73);
			C2S_ConfirmHeroUpgrade.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_L10N message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(238);
			stream.WriteByte(202);
			C2S_L10N.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_BuyCoinsWithGems message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(100);
			stream.WriteByte(77);
			C2S_BuyCoinsWithGems.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_Auth message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(246);
			stream.WriteByte(79);
			C2S_Auth.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_ClearRecapEvents message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(40);
			stream.WriteByte(82);
			C2S_ClearRecapEvents.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_ResetProgress message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(55);
			stream.WriteByte(213);
			C2S_ResetProgress.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_StopCamping message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(152);
			stream.WriteByte(216);
			C2S_StopCamping.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_GhostKilled message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(5);
			stream.WriteByte(101);
			C2S_GhostKilled.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_ExitHeroGarage message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(175);
			stream.WriteByte(102);
			C2S_ExitHeroGarage.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_FacebookFriends message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(132);
			stream.WriteByte(232);
			C2S_FacebookFriends.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_DungeonLeaderboards message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(212);
			stream.WriteByte(233);
			C2S_DungeonLeaderboards.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_FriendProgress message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(102);
			stream.WriteByte(210);
			C2S_FriendProgress.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_EnterDungeon message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(202);
			stream.WriteByte(105);
			C2S_EnterDungeon.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_PurchaseLives message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(35);
			stream.WriteByte(191);
			C2S_PurchaseLives.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_FacebookLogin message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			stream.WriteByte(227);
			stream.WriteByte(124);
			C2S_FacebookLogin.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		public static byte[] Pack(C2S_DonateEnergy message)
		{
			using (MemoryStream stream = new MemoryStream())
			{
			// A new message type needs both a Pack overload with an unused pair and a matching
			// branch in Unpack. Without the branch, frames carrying that pair reach the final
			// throw.
			stream.WriteByte(27);
			stream.WriteByte(126);
			C2S_DonateEnergy.Serialize(stream, message);

				return stream.ToArray();
			}
		}

		/// <summary>
		/// Returns the deserialized message as object, so callers must test or cast it to the
		/// concrete S2C type. A null array throws NullReferenceException at the first comparison,
		/// and an empty array throws IndexOutOfRangeException there. A 1-byte array also ends in
		/// IndexOutOfRangeException, either in a later comparison or while building the error
		/// message. Checks run top to bottom and the first matching pair returns. The 34 pairs are
		/// all distinct, so their order does not change which type is chosen.
		/// </summary>
		public static object Unpack(byte[] bytes)
		{
			// The && short-circuits, so bytes[1] is read only once bytes[0] matches. For a 1-byte
			// array whose first byte is not 217, the out-of-range read therefore happens further
			// down rather than here.
			if (bytes[0] == 217 && bytes[1] == 3)
			{
				// This constructor wraps the same array starting at index 2 without copying it, so
				// the stream's position 0 corresponds to bytes[2]. With a 2-byte input the count
				// is 0, and Deserialize receives an empty stream.
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					// Returning from inside the using block still disposes the stream before
					// control leaves. Deserialize must therefore finish all its reading before it
					// returns.
					return S2C_UnitySocialAuth.Deserialize(stream);
				}
			}
			if (bytes[0] == 84 && bytes[1] == 4)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_UnlockAchievement.Deserialize(stream);
				}
			}
			if (bytes[0] == 82 && bytes[1] == 5)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_RefillEnergy.Deserialize(stream);
				}
			}
			if (bytes[0] == 210 && bytes[1] == 135)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_SpeedUpHeroUpgrade.Deserialize(stream);
				}
			}
			if (bytes[0] == 225 && bytes[1] == 12)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_Cheat.Deserialize(stream);
				}
			}
			if (bytes[0] == 154 && bytes[1] == 25)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_Ping.Deserialize(stream);
				}
			}
			if (bytes[0] == 30 && bytes[1] == 252)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_LocaleSelected.Deserialize(stream);
				}
			}
			// This is one of three branches with first byte 132, alongside (132, 60) and (132,
			// 232). The comparison on bytes[1] is what separates them.
			if (bytes[0] == 132 && bytes[1] == 166)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_StartCamping.Deserialize(stream);
				}
			}
			if (bytes[0] == 157 && bytes[1] == 175)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_UpgradeHero.Deserialize(stream);
				}
			}
			if (bytes[0] == 198 && bytes[1] == 177)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_UpdatePlayer.Deserialize(stream);
				}
			}
			if (bytes[0] == 201 && bytes[1] == 53)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_ExitDungeon.Deserialize(stream);
				}
			}
			if (bytes[0] == 183 && bytes[1] == 4)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_ClaimGoldDrop.Deserialize(stream);
				}
			}
			if (bytes[0] == 164 && bytes[1] == 187)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_PushTokens.Deserialize(stream);
				}
			}
			if (bytes[0] == 132 && bytes[1] == 60)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_Revive.Deserialize(stream);
				}
			}
			// Second byte 191 is shared with the S2C_PurchaseLives branch (35, 191) further down.
			// That branch is reached only when byte 0 is 35.
			if (bytes[0] == 38 && bytes[1] == 191)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_CheckEnergyRefill.Deserialize(stream);
				}
			}
			if (bytes[0] == 206 && bytes[1] == 65)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_Error.Deserialize(stream);
				}
			}
			if (bytes[0] == 105 && bytes[1] == 194)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_ChangeName.Deserialize(stream);
				}
			}
			if (bytes[0] == 160 && bytes[1] == 197)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_UnlockHero.Deserialize(stream);
				}
			}
			// This branch shares first byte 198 with the S2C_UpdatePlayer branch above. A frame
			// starting 198 then 177 returns there, so only 198 then 73 reaches this point.
			if (bytes[0] == 198 && bytes[1] == 73)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_ConfirmHeroUpgrade.Deserialize(stream);
				}
			}
			if (bytes[0] == 238 && bytes[1] == 202)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_L10N.Deserialize(stream);
				}
			}
			if (bytes[0] == 100 && bytes[1] == 77)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_BuyCoinsWithGems.Deserialize(stream);
				}
			}
			if (bytes[0] == 246 && bytes[1] == 79)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_Auth.Deserialize(stream);
				}
			}
			if (bytes[0] == 40 && bytes[1] == 82)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_ClearRecapEvents.Deserialize(stream);
				}
			}
			if (bytes[0] == 55 && bytes[1] == 213)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_ResetProgress.Deserialize(stream);
				}
			}
			if (bytes[0] == 152 && bytes[1] == 216)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_StopCamping.Deserialize(stream);
				}
			}
			if (bytes[0] == 5 && bytes[1] == 101)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_GhostKilled.Deserialize(stream);
				}
			}
			if (bytes[0] == 175 && bytes[1] == 102)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_ExitHeroGarage.Deserialize(stream);
				}
			}
			if (bytes[0] == 132 && bytes[1] == 232)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_FacebookFriends.Deserialize(stream);
				}
			}
			if (bytes[0] == 212 && bytes[1] == 233)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_DungeonLeaderboards.Deserialize(stream);
				}
			}
			if (bytes[0] == 102 && bytes[1] == 210)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_FriendProgress.Deserialize(stream);
				}
			}
			if (bytes[0] == 202 && bytes[1] == 105)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_EnterDungeon.Deserialize(stream);
				}
			}
			if (bytes[0] == 35 && bytes[1] == 191)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_PurchaseLives.Deserialize(stream);
				}
			}
			if (bytes[0] == 227 && bytes[1] == 124)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					return S2C_FacebookLogin.Deserialize(stream);
				}
			}
			if (bytes[0] == 27 && bytes[1] == 126)
			{
				using (MemoryStream stream = new MemoryStream(bytes, 2, bytes.Length - 2))
				{
					// This is the last registered pair. A frame whose pair matches none of the
					// branches above falls through to the throw below.
					return S2C_DonateEnergy.Deserialize(stream);
				}
			}

			// The message shows the two header bytes as lowercase two-digit hex joined together,
			// so bytes 1 and 255 give "01ff". No other bytes of the frame are included. The thrown
			// type is the base Exception, so callers cannot catch it more narrowly than that. For
			// a 1-byte input, reading bytes[1] here raises IndexOutOfRangeException instead.
			throw new Exception("Invalid message id bytes: " + bytes[0].ToString("x2") + bytes[1].ToString("x2"));
		}
	}
}
