/*
 * Holds one snapshot of a monster's AI state as 26 numbered protobuf fields and converts it to and
 * from the protobuf wire format. Serialize writes the fields in ascending number order using
 * hard-coded key bytes. It requires five position sub-messages and back-patches the length prefix
 * of each nested message, so it needs a seekable stream. Three reader methods each hold their own
 * copy of the same field loop and differ only in where they stop: at end of stream, at a varint
 * length prefix, or at a length the caller supplies. Every other overload creates or wraps an
 * instance and delegates to one of these. Reading merges into the target: nested objects are
 * updated in place, loot ids are appended, and absent fields keep their values.
 */
namespace MivaNia.Messages {
  /// <summary>
  /// Wire message for a saved monster AI state; field numbers follow ISerializableMonsterState.
  /// </summary>
  [global::System.Serializable]
  public class SerializableMonsterState : ISerializableMonsterState
  {
    /// <summary>
    /// A wire key is field number times eight plus the wire type (0 for varint, 2 for
    /// length-delimited), so field 1 as a varint is 8 and field 2 as a message is 18. The readers
    /// match fields 1 to 15 by those raw key bytes rather than by these constants. Serialize
    /// hard-codes every key byte, so changing any constant here leaves the written bytes unchanged.
    /// </summary>
    public const int ActionStateFieldID = 1;
    public const int LastHeroSeenPositionFieldID = 2;
    public const int TicksSinceLastSeenHeroFieldID = 3;
    public const int LastAttackedByActorIdFieldID = 4;
    public const int TicksSinceUnderAttackFieldID = 5;
    public const int LastAttackedFromPositionFieldID = 6;
    public const int AttackTargetActorIdFieldID = 7;
    public const int AttackTargetLastSeenPositionFieldID = 8;
    public const int FleeTargetActorIdFieldID = 9;
    public const int FleeTargetItemIdFieldID = 10;
    public const int FleePositionFieldID = 11;
    public const int TicksSinceActionStateChangedFieldID = 12;
    public const int TicksSincePerformedAttackFieldID = 13;
    public const int TicksSinceUnderAttackFromHeroFieldID = 14;
    public const int KeepStateTicksFieldID = 15;
    /// <summary>
    /// Constants from here to 26 are the case labels of the second switch in each reader, so
    /// changing one changes what is read but not what Serialize writes.
    /// </summary>
    public const int RoamTargetFieldID = 16;
    public const int RoamTankDirFieldID = 17;
    public const int PickUpTargetItemIdFieldID = 18;
    public const int TicksSinceRanOutOfAmmoFieldID = 19;
    public const int LootItemsFieldID = 20;
    public const int PlayerInfoFieldID = 21;
    public const int TombstoneDataFieldID = 22;
    public const int AttackBlindTargetDirFieldID = 23;
    public const int AttackBlindDidTargetActorFieldID = 24;
    public const int TicksSinceLastGenerationFieldID = 25;
    public const int GeneratedByFieldID = 26;

    /// <summary>
    /// Leaves all five required positions and LootItems null. A fresh instance must have every
    /// position set before Serialize. Otherwise Serialize throws at field 2, after it has already
    /// written the two bytes of field 1.
    /// </summary>
    public SerializableMonsterState() {}

    /// <summary>
    /// Scalars and positions are always written; null strings and nested messages are left out.
    /// </summary>
    public static void Serialize(global::System.IO.Stream stream, ISerializableMonsterState instance)
    {
      // Key 8 is field 1 as a varint; fields from 16 up take a two-byte key.
      stream.WriteByte(8);
      // The enum is converted to ulong and written as a varint under key 8. Each reader casts the
      // value straight back to MonsterActionState with no range check.
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.ActionState);
      // The check runs mid-stream, so when it throws, the field 1 bytes already written stay in
      // the stream. The caller must discard that partial output.
      if (instance.ILastHeroSeenPosition == null)
        throw new global::System.ArgumentNullException("ILastHeroSeenPosition", "Required by proto specification.");
      // 18 is field 2 with wire type 2. The tail position marks the byte that will hold the length
      // prefix, which is only known after the body is written.
      stream.WriteByte(18);
      var ILastHeroSeenPosition_tail_pos = stream.Position;
      // One byte is reserved on the assumption that the body is under 128 bytes, the most a single
      // varint byte can express.
      stream.WriteByte(0); //length prefix placeholder
      global::MivaNia.Messages.SerializablePosition.Serialize(stream, instance.ILastHeroSeenPosition);
      var ILastHeroSeenPosition_head_pos = stream.Position;
      // The minus one excludes the placeholder itself. For example, with tail at 10 and a body
      // ending at 31, the head is 31 and the length is 31 - 10 - 1 = 20.
      uint ILastHeroSeenPosition_length = (uint)(ILastHeroSeenPosition_head_pos - ILastHeroSeenPosition_tail_pos - 1);
      // A length below 128 fits the seven payload bits of one varint byte, so the placeholder can
      // be patched in place without moving the body.
      if (ILastHeroSeenPosition_length < 128)
      {
        // Setting Position requires a seekable stream. A stream that cannot seek throws
        // NotSupportedException here, or on the earlier Position read.
        stream.Position = ILastHeroSeenPosition_tail_pos;
        stream.WriteByte((byte)ILastHeroSeenPosition_length);
        // The stream must be returned to the end of the body, or the next key would overwrite
        // nested data.
        stream.Position = ILastHeroSeenPosition_head_pos;
      }
      else
      {
        // A longer prefix overwrites the body start, so the body is written again after it.
        stream.Position = ILastHeroSeenPosition_tail_pos;
        // For example, a 200-byte body needs the two varint bytes 0xC8 0x01. The prefix then
        // covers tail and tail+1, and the rewritten body runs from tail+2, ending one byte past
        // the first pass.
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, ILastHeroSeenPosition_length);
        // The second pass only lines up if SerializablePosition.Serialize emits identical bytes
        // for the same object, because the length was measured on the first pass.
        global::MivaNia.Messages.SerializablePosition.Serialize(stream, instance.ILastHeroSeenPosition);
      }
      // 24 is field 3 as a varint.
      stream.WriteByte(24);
      // In the default unchecked context, a negative int sign-extends to a 64-bit value and
      // becomes a ten-byte varint. For example, -1 becomes 0xFFFFFFFFFFFFFFFF, and the reader's
      // (int) cast of that value yields -1 again.
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TicksSinceLastSeenHero);
      // When the id is null, neither key nor value is written. A reader merging into an existing
      // instance then keeps whatever id that instance already held.
      if (instance.LastAttackedByActorId != null)
      {
        // 34 is field 4 with wire type 2; the string bytes follow their own length.
        stream.WriteByte(34);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.LastAttackedByActorId);
      }
      // 40 is field 5 as a varint.
      stream.WriteByte(40);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TicksSinceUnderAttack);
      // Second of the five required positions; it uses the same placeholder-and-patch sequence
      // under key 50, which is field 6.
      if (instance.ILastAttackedFromPosition == null)
        throw new global::System.ArgumentNullException("ILastAttackedFromPosition", "Required by proto specification.");
      stream.WriteByte(50);
      var ILastAttackedFromPosition_tail_pos = stream.Position;
      stream.WriteByte(0); //length prefix placeholder
      global::MivaNia.Messages.SerializablePosition.Serialize(stream, instance.ILastAttackedFromPosition);
      var ILastAttackedFromPosition_head_pos = stream.Position;
      uint ILastAttackedFromPosition_length = (uint)(ILastAttackedFromPosition_head_pos - ILastAttackedFromPosition_tail_pos - 1);
      if (ILastAttackedFromPosition_length < 128)
      {
        stream.Position = ILastAttackedFromPosition_tail_pos;
        stream.WriteByte((byte)ILastAttackedFromPosition_length);
        stream.Position = ILastAttackedFromPosition_head_pos;
      }
      else
      {
        // Same two-pass rewrite as above: the multi-byte prefix is written over the start of the
        // first body copy, and the body is written again after it.
        stream.Position = ILastAttackedFromPosition_tail_pos;
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, ILastAttackedFromPosition_length);
        global::MivaNia.Messages.SerializablePosition.Serialize(stream, instance.ILastAttackedFromPosition);
      }
      // 58 is field 7; the field is omitted when null.
      if (instance.AttackTargetActorId != null)
      {
        stream.WriteByte(58);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.AttackTargetActorId);
      }
      // Third required position, under key 66 (field 8 times eight plus two).
      if (instance.IAttackTargetLastSeenPosition == null)
        throw new global::System.ArgumentNullException("IAttackTargetLastSeenPosition", "Required by proto specification.");
      stream.WriteByte(66);
      var IAttackTargetLastSeenPosition_tail_pos = stream.Position;
      stream.WriteByte(0); //length prefix placeholder
      global::MivaNia.Messages.SerializablePosition.Serialize(stream, instance.IAttackTargetLastSeenPosition);
      var IAttackTargetLastSeenPosition_head_pos = stream.Position;
      uint IAttackTargetLastSeenPosition_length = (uint)(IAttackTargetLastSeenPosition_head_pos - IAttackTargetLastSeenPosition_tail_pos - 1);
      if (IAttackTargetLastSeenPosition_length < 128)
      {
        stream.Position = IAttackTargetLastSeenPosition_tail_pos;
        stream.WriteByte((byte)IAttackTargetLastSeenPosition_length);
        stream.Position = IAttackTargetLastSeenPosition_head_pos;
      }
      else
      {
        // Long-body branch for field 8, identical in effect to the one for field 2.
        stream.Position = IAttackTargetLastSeenPosition_tail_pos;
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, IAttackTargetLastSeenPosition_length);
        global::MivaNia.Messages.SerializablePosition.Serialize(stream, instance.IAttackTargetLastSeenPosition);
      }
      // 74 is field 9 and 82 below is field 10; both strings are written only when non-null.
      if (instance.FleeTargetActorId != null)
      {
        stream.WriteByte(74);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.FleeTargetActorId);
      }
      if (instance.FleeTargetItemId != null)
      {
        stream.WriteByte(82);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.FleeTargetItemId);
      }
      // Fourth required position, under key 90, which is field 11.
      if (instance.IFleePosition == null)
        throw new global::System.ArgumentNullException("IFleePosition", "Required by proto specification.");
      stream.WriteByte(90);
      var IFleePosition_tail_pos = stream.Position;
      stream.WriteByte(0); //length prefix placeholder
      global::MivaNia.Messages.SerializablePosition.Serialize(stream, instance.IFleePosition);
      var IFleePosition_head_pos = stream.Position;
      uint IFleePosition_length = (uint)(IFleePosition_head_pos - IFleePosition_tail_pos - 1);
      if (IFleePosition_length < 128)
      {
        stream.Position = IFleePosition_tail_pos;
        stream.WriteByte((byte)IFleePosition_length);
        stream.Position = IFleePosition_head_pos;
      }
      else
      {
        stream.Position = IFleePosition_tail_pos;
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, IFleePosition_length);
        global::MivaNia.Messages.SerializablePosition.Serialize(stream, instance.IFleePosition);
      }
      // Fields 12 to 15 are single-byte varint keys: 12*8 = 96, 13*8 = 104, 14*8 = 112 and 15*8 =
      // 120. Field 15 is the last one whose key fits one byte.
      stream.WriteByte(96);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TicksSinceActionStateChanged);
      stream.WriteByte(104);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TicksSincePerformedAttack);
      stream.WriteByte(112);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TicksSinceUnderAttackFromHero);
      stream.WriteByte(120);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.KeepStateTicks);
      // RoamTarget is the fifth required position and the only required one with a two-byte key. A
      // null here throws after fields 1 to 15 are already in the stream.
      if (instance.IRoamTarget == null)
        throw new global::System.ArgumentNullException("IRoamTarget", "Required by proto specification.");
      // 16*8+2 = 130, whose varint form is 0x82 0x01. The first byte carries the low seven bits
      // with the continuation bit set, and the second carries the remaining 1.
      stream.WriteByte(130); stream.WriteByte(1); //16
      var IRoamTarget_tail_pos = stream.Position;
      stream.WriteByte(0); //length prefix placeholder
      global::MivaNia.Messages.SerializablePosition.Serialize(stream, instance.IRoamTarget);
      var IRoamTarget_head_pos = stream.Position;
      uint IRoamTarget_length = (uint)(IRoamTarget_head_pos - IRoamTarget_tail_pos - 1);
      // Length is measured from the placeholder after the two key bytes, so the key width does not
      // change the arithmetic.
      if (IRoamTarget_length < 128)
      {
        stream.Position = IRoamTarget_tail_pos;
        stream.WriteByte((byte)IRoamTarget_length);
        stream.Position = IRoamTarget_head_pos;
      }
      else
      {
        stream.Position = IRoamTarget_tail_pos;
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, IRoamTarget_length);
        global::MivaNia.Messages.SerializablePosition.Serialize(stream, instance.IRoamTarget);
      }
      // 17*8+0 = 136, encoded as 0x88 0x01. For every key from 128 to 255, the first byte equals
      // the key and the second is 1.
      stream.WriteByte(136); stream.WriteByte(1); //17
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.RoamTankDir);
      // 146,1 is field 18 with wire type 2; the field is omitted when null.
      if (instance.PickUpTargetItemId != null)
      {
        stream.WriteByte(146); stream.WriteByte(1); //18
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.PickUpTargetItemId);
      }
      // 152,1 is field 19 as a varint. Negative values take the same ten-byte path as the other
      // int fields.
      stream.WriteByte(152); stream.WriteByte(1); //19
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TicksSinceRanOutOfAmmo);
      // A null list and an empty list both produce no bytes. Each reader always creates a list, so
      // after a round trip a null LootItems comes back as an empty list.
      if (instance.ILootItems != null)
      {
        // The list is enumerated directly. Changing it from inside this loop would make the List
        // enumerator throw InvalidOperationException.
        foreach (string i in instance.ILootItems)
        {
          // Each item gets its own key-and-string pair rather than one packed block. Three loot
          // ids produce three pairs, each starting with 162,1.
          stream.WriteByte(162); stream.WriteByte(1); //20
          global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, i);
        }
      }
      // PlayerInfo is optional, unlike the positions. When it is null, nothing is written, and a
      // reader merging into an existing instance keeps that instance's PlayerInfo.
      if (instance.IPlayerInfo != null)
      {
        stream.WriteByte(170); stream.WriteByte(1); //21
        // Same reserve-and-patch sequence as the positions, with PublicPlayerInfo.Serialize
        // producing the body.
        var IPlayerInfo_tail_pos = stream.Position;
        stream.WriteByte(0); //length prefix placeholder
        global::MivaNia.Messages.PublicPlayerInfo.Serialize(stream, instance.IPlayerInfo);
        var IPlayerInfo_head_pos = stream.Position;
        uint IPlayerInfo_length = (uint)(IPlayerInfo_head_pos - IPlayerInfo_tail_pos - 1);
        if (IPlayerInfo_length < 128)
        {
          stream.Position = IPlayerInfo_tail_pos;
          stream.WriteByte((byte)IPlayerInfo_length);
          stream.Position = IPlayerInfo_head_pos;
        }
        else
        {
          stream.Position = IPlayerInfo_tail_pos;
          global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, IPlayerInfo_length);
          // Second pass for a PlayerInfo body of 128 bytes or more; it relies on
          // PublicPlayerInfo.Serialize being repeatable.
          global::MivaNia.Messages.PublicPlayerInfo.Serialize(stream, instance.IPlayerInfo);
        }
      }
      // TombstoneData is optional like PlayerInfo: it is written as field 22 only when present.
      if (instance.ITombstoneData != null)
      {
        stream.WriteByte(178); stream.WriteByte(1); //22
        var ITombstoneData_tail_pos = stream.Position;
        stream.WriteByte(0); //length prefix placeholder
        global::MivaNia.Messages.TombstoneData.Serialize(stream, instance.ITombstoneData);
        var ITombstoneData_head_pos = stream.Position;
        uint ITombstoneData_length = (uint)(ITombstoneData_head_pos - ITombstoneData_tail_pos - 1);
        if (ITombstoneData_length < 128)
        {
          stream.Position = ITombstoneData_tail_pos;
          stream.WriteByte((byte)ITombstoneData_length);
          stream.Position = ITombstoneData_head_pos;
        }
        else
        {
          stream.Position = ITombstoneData_tail_pos;
          global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, ITombstoneData_length);
          global::MivaNia.Messages.TombstoneData.Serialize(stream, instance.ITombstoneData);
        }
      }
      // 184,1 is field 23 as a varint.
      stream.WriteByte(184); stream.WriteByte(1); //23
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.AttackBlindTargetDir);
      // 192,1 is field 24. The bool is written as a varint and read back with ReadBool.
      stream.WriteByte(192); stream.WriteByte(1); //24
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.AttackBlindDidTargetActor);
      // 200,1 is field 25 as a varint.
      stream.WriteByte(200); stream.WriteByte(1); //25
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TicksSinceLastGeneration);
      // GeneratedBy is the last field written. When it is null, the message simply ends after
      // field 25.
      if (instance.GeneratedBy != null)
      {
        stream.WriteByte(210); stream.WriteByte(1); //26
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteStringX(stream, instance.GeneratedBy);
      }
    }

    private MonsterActionState _ActionState;
    public MonsterActionState ActionState
    {
      get { return _ActionState; }
      set { _ActionState = value; }
    }
    private SerializablePosition _LastHeroSeenPosition;
    public SerializablePosition LastHeroSeenPosition
    {
      get { return _LastHeroSeenPosition; }
      set { _LastHeroSeenPosition = value; }
    }
    /// <summary>
    /// Returns the same object the concrete property holds, typed as the interface Serialize reads.
    /// It is null until LastHeroSeenPosition is set, which makes Serialize throw.
    /// </summary>
    public ISerializablePosition ILastHeroSeenPosition { get { return _LastHeroSeenPosition; } }
    private int _TicksSinceLastSeenHero;
    public int TicksSinceLastSeenHero
    {
      get { return _TicksSinceLastSeenHero; }
      set { _TicksSinceLastSeenHero = value; }
    }
    /// <summary>
    /// Optional string fields start as null, so a new instance writes none of them.
    /// </summary>
    private string _LastAttackedByActorId = null;
    public string LastAttackedByActorId
    {
      get { return _LastAttackedByActorId; }
      set { _LastAttackedByActorId = value; }
    }
    private int _TicksSinceUnderAttack;
    public int TicksSinceUnderAttack
    {
      get { return _TicksSinceUnderAttack; }
      set { _TicksSinceUnderAttack = value; }
    }
    private SerializablePosition _LastAttackedFromPosition;
    public SerializablePosition LastAttackedFromPosition
    {
      get { return _LastAttackedFromPosition; }
      set { _LastAttackedFromPosition = value; }
    }
    public ISerializablePosition ILastAttackedFromPosition { get { return _LastAttackedFromPosition; } }
    private string _AttackTargetActorId = null;
    public string AttackTargetActorId
    {
      get { return _AttackTargetActorId; }
      set { _AttackTargetActorId = value; }
    }
    private SerializablePosition _AttackTargetLastSeenPosition;
    public SerializablePosition AttackTargetLastSeenPosition
    {
      get { return _AttackTargetLastSeenPosition; }
      set { _AttackTargetLastSeenPosition = value; }
    }
    public ISerializablePosition IAttackTargetLastSeenPosition { get { return _AttackTargetLastSeenPosition; } }
    private string _FleeTargetActorId = null;
    public string FleeTargetActorId
    {
      get { return _FleeTargetActorId; }
      set { _FleeTargetActorId = value; }
    }
    private string _FleeTargetItemId = null;
    public string FleeTargetItemId
    {
      get { return _FleeTargetItemId; }
      set { _FleeTargetItemId = value; }
    }
    private SerializablePosition _FleePosition;
    public SerializablePosition FleePosition
    {
      get { return _FleePosition; }
      set { _FleePosition = value; }
    }
    public ISerializablePosition IFleePosition { get { return _FleePosition; } }
    private int _TicksSinceActionStateChanged;
    public int TicksSinceActionStateChanged
    {
      get { return _TicksSinceActionStateChanged; }
      set { _TicksSinceActionStateChanged = value; }
    }
    private int _TicksSincePerformedAttack;
    public int TicksSincePerformedAttack
    {
      get { return _TicksSincePerformedAttack; }
      set { _TicksSincePerformedAttack = value; }
    }
    private int _TicksSinceUnderAttackFromHero;
    public int TicksSinceUnderAttackFromHero
    {
      get { return _TicksSinceUnderAttackFromHero; }
      set { _TicksSinceUnderAttackFromHero = value; }
    }
    private int _KeepStateTicks;
    public int KeepStateTicks
    {
      get { return _KeepStateTicks; }
      set { _KeepStateTicks = value; }
    }
    private SerializablePosition _RoamTarget;
    public SerializablePosition RoamTarget
    {
      get { return _RoamTarget; }
      set { _RoamTarget = value; }
    }
    public ISerializablePosition IRoamTarget { get { return _RoamTarget; } }
    private int _RoamTankDir;
    public int RoamTankDir
    {
      get { return _RoamTankDir; }
      set { _RoamTankDir = value; }
    }
    private string _PickUpTargetItemId = null;
    public string PickUpTargetItemId
    {
      get { return _PickUpTargetItemId; }
      set { _PickUpTargetItemId = value; }
    }
    private int _TicksSinceRanOutOfAmmo;
    public int TicksSinceRanOutOfAmmo
    {
      get { return _TicksSinceRanOutOfAmmo; }
      set { _TicksSinceRanOutOfAmmo = value; }
    }
    /// <summary>
    /// Null after construction. Every reader replaces null with an empty list before parsing,
    /// because field 20 appends to it.
    /// </summary>
    private global::System.Collections.Generic.List<string> _LootItems;
    public global::System.Collections.Generic.List<string> LootItems
    {
      get { return _LootItems; }
      set { _LootItems = value; }
    }
    /// <summary>
    /// Exposes the live list rather than a copy, so Serialize sees whatever the list holds at the
    /// moment it runs. The value is null exactly when LootItems is null.
    /// </summary>
    public global::System.Collections.Generic.IEnumerable<string> ILootItems { get { return _LootItems; } }
    private PublicPlayerInfo _PlayerInfo;
    public PublicPlayerInfo PlayerInfo
    {
      get { return _PlayerInfo; }
      set { _PlayerInfo = value; }
    }
    /// <summary>
    /// Interface view of PlayerInfo used by Serialize; a null here makes Serialize skip field 21.
    /// </summary>
    public IPublicPlayerInfo IPlayerInfo { get { return _PlayerInfo; } }
    private global::MivaNia.Messages.TombstoneData _TombstoneData;
    public global::MivaNia.Messages.TombstoneData TombstoneData
    {
      get { return _TombstoneData; }
      set { _TombstoneData = value; }
    }
    /// <summary>
    /// Interface view of TombstoneData; a null here makes Serialize skip field 22.
    /// </summary>
    public ITombstoneData ITombstoneData { get { return _TombstoneData; } }
    private int _AttackBlindTargetDir;
    public int AttackBlindTargetDir
    {
      get { return _AttackBlindTargetDir; }
      set { _AttackBlindTargetDir = value; }
    }
    private bool _AttackBlindDidTargetActor;
    public bool AttackBlindDidTargetActor
    {
      get { return _AttackBlindDidTargetActor; }
      set { _AttackBlindDidTargetActor = value; }
    }
    private int _TicksSinceLastGeneration;
    public int TicksSinceLastGeneration
    {
      get { return _TicksSinceLastGeneration; }
      set { _TicksSinceLastGeneration = value; }
    }
    private string _GeneratedBy = null;
    public string GeneratedBy
    {
      get { return _GeneratedBy; }
      set { _GeneratedBy = value; }
    }

    /// <summary>
    /// Reads until the stream ends, so the stream must hold exactly this one message. Any trailing
    /// bytes would be parsed as more fields.
    /// </summary>
    public static SerializableMonsterState Deserialize(global::System.IO.Stream stream)
    {
      SerializableMonsterState result = new SerializableMonsterState();
      Deserialize(stream, result);
      return result;
    }

    /// <summary>
    /// For a message preceded by its varint byte length. This form can read one message out of a
    /// sequence and leaves the stream just after it.
    /// </summary>
    public static SerializableMonsterState DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      SerializableMonsterState result = new SerializableMonsterState();
      DeserializeLengthDelimited(stream, result);
      return result;
    }

    /// <summary>
    /// For callers that already know the body length from their own framing; no prefix is read.
    /// </summary>
    public static SerializableMonsterState DeserializeLength(global::System.IO.Stream stream, int length)
    {
      SerializableMonsterState result = new SerializableMonsterState();
      DeserializeLength(stream, length, result);
      return result;
    }

    /// <summary>
    /// Treats the whole buffer as one message. The MemoryStream is disposed once parsing finishes.
    /// </summary>
    public static SerializableMonsterState Deserialize(byte[] buffer)
    {
      SerializableMonsterState result = new SerializableMonsterState();
      using (global::System.IO.MemoryStream memoryStream = new global::System.IO.MemoryStream(buffer))
      {
        Deserialize(memoryStream, result);
      }
      return result;
    }

    /// <summary>
    /// Fills an existing instance. Fields absent from the buffer keep their previous values.
    /// </summary>
    public static SerializableMonsterState Deserialize(byte[] buffer, SerializableMonsterState instance)
    {
      // Uses the same end-of-stream reader as Deserialize(stream, instance), so every byte of the
      // buffer must belong to this message.
      using (global::System.IO.MemoryStream memoryStream = new global::System.IO.MemoryStream(buffer))
      {
        Deserialize(memoryStream, instance);
      }
      return instance;
    }

    /// <summary>
    /// End of stream is the only normal exit. Every field 20 adds one loot item id.
    /// </summary>
    public static SerializableMonsterState Deserialize(global::System.IO.Stream stream, SerializableMonsterState instance)
    {
      // The list is created only when missing. An instance that already holds loot ids keeps them,
      // and the ids in the stream are appended after them.
      if (instance.LootItems == null)
        instance.LootItems = new global::System.Collections.Generic.List<string>();
      while (true)
      {
        // ReadByte returns -1 only at end of stream. That is the loop's exit, so it is checked
        // before any dispatch.
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;

        // Fast path for one-byte keys that match both the field number and the expected wire type.
        // A mismatched byte such as 10 (field 1, length-delimited) misses every case here, reaches
        // ReadKey as field 1, and is skipped by the default branch.
        switch (keyByte)
        {
          case 8:
            // Any number is accepted. A value with no named MonsterActionState member still
            // becomes an enum value carrying that number.
            instance.ActionState = (MonsterActionState)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          // If the instance already has a position, it is updated in place rather than replaced.
          // Sub-fields absent from the new bytes keep their old values, which matches protobuf
          // merge behavior.
          case 18:
            if (instance.LastHeroSeenPosition == null)
              instance.LastHeroSeenPosition = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.LastHeroSeenPosition);
            continue;
          case 24:
            // The (int) cast keeps the low 32 bits. For example, 4294967297 (2^32 + 1) is stored
            // as 1, and a ten-byte negative varint returns to its negative value.
            instance.TicksSinceLastSeenHero = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 34:
            // A repeated string key overwrites the earlier one, so the last occurrence in the
            // stream wins.
            instance.LastAttackedByActorId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 40:
            instance.TicksSinceUnderAttack = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 50:
            if (instance.LastAttackedFromPosition == null)
              instance.LastAttackedFromPosition = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.LastAttackedFromPosition);
            continue;
          case 58:
            instance.AttackTargetActorId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 66:
            if (instance.AttackTargetLastSeenPosition == null)
              instance.AttackTargetLastSeenPosition = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.AttackTargetLastSeenPosition);
            continue;
          case 74:
            instance.FleeTargetActorId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 82:
            instance.FleeTargetItemId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 90:
            if (instance.FleePosition == null)
              instance.FleePosition = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.FleePosition);
            continue;
          case 96:
            instance.TicksSinceActionStateChanged = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 104:
            instance.TicksSincePerformedAttack = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 112:
            instance.TicksSinceUnderAttackFromHero = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 120:
            instance.KeepStateTicks = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
        }

        // Rebuilds the full key starting from the byte already read. For byte 130, ReadKey reads
        // the following 1 and yields field 16 with wire type 2.
        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
        switch (key.Field)
        {
          // Field number 0 is not allowed in protobuf. Seeing it usually means the reader has lost
          // sync with the field boundaries, so parsing stops with an exception.
          case 0:
            throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
          case RoamTargetFieldID:
            // The payload is parsed as a position only when the wire type says length-delimited.
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            if (instance.RoamTarget == null)
              instance.RoamTarget = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.RoamTarget);
            continue;
          case RoamTankDirFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            // Same low-32-bit cast as the one-byte int fields.
            instance.RoamTankDir = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case PickUpTargetItemIdFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            instance.PickUpTargetItemId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case TicksSinceRanOutOfAmmoFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.TicksSinceRanOutOfAmmo = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case LootItemsFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            // Each field 20 occurrence appends one string, so duplicates in the stream become
            // duplicate list entries.
            instance.LootItems.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
            continue;
          case PlayerInfoFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            // Merge rule as for positions: an existing PlayerInfo is updated in place, and a new
            // one is created only when none exists.
            if (instance.PlayerInfo == null)
              instance.PlayerInfo = global::MivaNia.Messages.PublicPlayerInfo.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.PublicPlayerInfo.DeserializeLengthDelimited(stream, instance.PlayerInfo);
            continue;
          case TombstoneDataFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            // An existing TombstoneData is updated in place, so data from an earlier parse can
            // survive into the result.
            if (instance.TombstoneData == null)
              instance.TombstoneData = global::MivaNia.Messages.TombstoneData.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.TombstoneData.DeserializeLengthDelimited(stream, instance.TombstoneData);
            continue;
          case AttackBlindTargetDirFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.AttackBlindTargetDir = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case AttackBlindDidTargetActorFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            // ReadBool reads the varint that Serialize wrote with WriteBool for field 24.
            instance.AttackBlindDidTargetActor = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case TicksSinceLastGenerationFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.TicksSinceLastGeneration = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case GeneratedByFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            instance.GeneratedBy = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          default:
            // SkipKey consumes the payload of fields this class does not know. Those fields are
            // discarded, so they are not written again if the instance is serialized later.
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            break;
        }
      }
      // Returns the same reference that was passed in, not a copy.
      return instance;
    }

    /// <summary>
    /// Needs a stream with a readable Position; the byte count follows the varint prefix.
    /// </summary>
    public static SerializableMonsterState DeserializeLengthDelimited(global::System.IO.Stream stream, SerializableMonsterState instance)
    {
      // Same list setup as the stream reader, so appending to LootItems is always safe inside this
      // loop.
      if (instance.LootItems == null)
        instance.LootItems = new global::System.Collections.Generic.List<string>();
      // The prefix is read first, so Position already points past it when the limit is computed.
      // For example, a prefix byte 20 read at position 7 leaves position 8, which gives a limit of
      // 28.
      long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while (true)
      {
        // Checked before every key. Landing exactly on the limit is the only normal exit.
        if (stream.Position >= limit)
        {
          if (stream.Position == limit)
            break;
          // Going past the limit means the last field's payload crossed the declared message end.
          throw new global::System.InvalidOperationException("Read past max limit");
        }

        // Unlike the end-of-stream reader, running out of bytes before the limit is an error here.
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();

        // Dispatch and merge rules match Deserialize(stream, instance) case for case.
        switch (keyByte)
        {
          case 8:
            instance.ActionState = (MonsterActionState)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 18:
            if (instance.LastHeroSeenPosition == null)
              instance.LastHeroSeenPosition = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.LastHeroSeenPosition);
            continue;
          case 24:
            instance.TicksSinceLastSeenHero = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 34:
            instance.LastAttackedByActorId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 40:
            instance.TicksSinceUnderAttack = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 50:
            if (instance.LastAttackedFromPosition == null)
              instance.LastAttackedFromPosition = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.LastAttackedFromPosition);
            continue;
          case 58:
            instance.AttackTargetActorId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 66:
            if (instance.AttackTargetLastSeenPosition == null)
              instance.AttackTargetLastSeenPosition = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.AttackTargetLastSeenPosition);
            continue;
          case 74:
            instance.FleeTargetActorId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 82:
            instance.FleeTargetItemId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 90:
            if (instance.FleePosition == null)
              instance.FleePosition = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.FleePosition);
            continue;
          case 96:
            instance.TicksSinceActionStateChanged = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 104:
            instance.TicksSincePerformedAttack = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 112:
            instance.TicksSinceUnderAttackFromHero = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 120:
            instance.KeepStateTicks = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
        }

        // Keys with two or more bytes, and one-byte keys with an unexpected wire type, are
        // resolved here exactly as in the stream reader.
        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
        switch (key.Field)
        {
          case 0:
            throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
          case RoamTargetFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            if (instance.RoamTarget == null)
              instance.RoamTarget = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.RoamTarget);
            continue;
          case RoamTankDirFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.RoamTankDir = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case PickUpTargetItemIdFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            instance.PickUpTargetItemId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case TicksSinceRanOutOfAmmoFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.TicksSinceRanOutOfAmmo = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case LootItemsFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            // Appends as in the stream reader. Reusing an instance across messages makes the loot
            // ids of both messages accumulate.
            instance.LootItems.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
            continue;
          case PlayerInfoFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            if (instance.PlayerInfo == null)
              instance.PlayerInfo = global::MivaNia.Messages.PublicPlayerInfo.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.PublicPlayerInfo.DeserializeLengthDelimited(stream, instance.PlayerInfo);
            continue;
          case TombstoneDataFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            if (instance.TombstoneData == null)
              instance.TombstoneData = global::MivaNia.Messages.TombstoneData.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.TombstoneData.DeserializeLengthDelimited(stream, instance.TombstoneData);
            continue;
          case AttackBlindTargetDirFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.AttackBlindTargetDir = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case AttackBlindDidTargetActorFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.AttackBlindDidTargetActor = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case TicksSinceLastGenerationFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.TicksSinceLastGeneration = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case GeneratedByFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            instance.GeneratedBy = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          default:
            // Unknown fields are skipped, but their bytes still count toward the limit, so a
            // well-formed unknown field cannot cause an overrun.
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            break;
        }
      }
      // On return, the stream sits exactly at the limit, ready for whatever follows this message.
      return instance;
    }

    /// <summary>
    /// Same as the length-delimited form, with the byte count supplied by the caller.
    /// </summary>
    public static SerializableMonsterState DeserializeLength(global::System.IO.Stream stream, int length, SerializableMonsterState instance)
    {
      if (instance.LootItems == null)
        instance.LootItems = new global::System.Collections.Generic.List<string>();
      // A length of 0 makes the loop exit at once, leaving only the list initialized. A negative
      // length puts the limit behind Position: for example, position 5 with length -1 gives a
      // limit of 4, which throws immediately.
      long limit = stream.Position + length;
      while (true)
      {
        if (stream.Position >= limit)
        {
          if (stream.Position == limit)
            break;
          throw new global::System.InvalidOperationException("Read past max limit");
        }

        // End of stream before the limit throws, just as in the length-delimited reader.
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();

        // Same fast path for the fifteen one-byte keys as in both other readers.
        switch (keyByte)
        {
          case 8:
            instance.ActionState = (MonsterActionState)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 18:
            if (instance.LastHeroSeenPosition == null)
              instance.LastHeroSeenPosition = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.LastHeroSeenPosition);
            continue;
          case 24:
            instance.TicksSinceLastSeenHero = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 34:
            instance.LastAttackedByActorId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 40:
            instance.TicksSinceUnderAttack = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 50:
            if (instance.LastAttackedFromPosition == null)
              instance.LastAttackedFromPosition = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.LastAttackedFromPosition);
            continue;
          case 58:
            instance.AttackTargetActorId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 66:
            if (instance.AttackTargetLastSeenPosition == null)
              instance.AttackTargetLastSeenPosition = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.AttackTargetLastSeenPosition);
            continue;
          case 74:
            instance.FleeTargetActorId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 82:
            instance.FleeTargetItemId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 90:
            if (instance.FleePosition == null)
              instance.FleePosition = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.FleePosition);
            continue;
          case 96:
            instance.TicksSinceActionStateChanged = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 104:
            instance.TicksSincePerformedAttack = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 112:
            instance.TicksSinceUnderAttackFromHero = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 120:
            instance.KeepStateTicks = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
        }

        // Slow path for keys the first switch did not match.
        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
        switch (key.Field)
        {
          case 0:
            throw new global::System.IO.InvalidDataException("Invalid field id: 0, something went wrong in the stream");
          case RoamTargetFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            if (instance.RoamTarget == null)
              instance.RoamTarget = global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.SerializablePosition.DeserializeLengthDelimited(stream, instance.RoamTarget);
            continue;
          case RoamTankDirFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.RoamTankDir = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case PickUpTargetItemIdFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            instance.PickUpTargetItemId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case TicksSinceRanOutOfAmmoFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.TicksSinceRanOutOfAmmo = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case LootItemsFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            // Each field 20 occurrence adds one entry, here as in the other two readers.
            instance.LootItems.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
            continue;
          case PlayerInfoFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            if (instance.PlayerInfo == null)
              instance.PlayerInfo = global::MivaNia.Messages.PublicPlayerInfo.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.PublicPlayerInfo.DeserializeLengthDelimited(stream, instance.PlayerInfo);
            continue;
          case TombstoneDataFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            if (instance.TombstoneData == null)
              instance.TombstoneData = global::MivaNia.Messages.TombstoneData.DeserializeLengthDelimited(stream);
            else
              global::MivaNia.Messages.TombstoneData.DeserializeLengthDelimited(stream, instance.TombstoneData);
            continue;
          case AttackBlindTargetDirFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.AttackBlindTargetDir = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case AttackBlindDidTargetActorFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.AttackBlindDidTargetActor = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case TicksSinceLastGenerationFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
              break;
            instance.TicksSinceLastGeneration = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case GeneratedByFieldID:
            if (key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
              break;
            instance.GeneratedBy = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          default:
            // Unknown fields are consumed and dropped, which keeps Position moving toward the
            // limit.
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            break;
        }
      }
      // Returns the caller's instance, with the stream positioned at the caller-given limit.
      return instance;
    }
  }
}
