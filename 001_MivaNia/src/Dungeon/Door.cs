/*
 * Holds a map door's position, its open, unlocked or locked state and a lock-pick counter, and
 * exposes them through ISerializableDoor for saving. Restore rebuilds a door from that saved form.
 */
using MivaNia.Messages;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
    using TorvaRio.Debug;

    public class Door : ISerializableDoor
    {
        public Door(IntVec2 pos, DoorState state, int pickCount = 0)
        {
            this.Position = pos;
            this.State = state;
            this.PickCount = pickCount;
        }

        public Door()
        {
        }

        public IntVec2 Position { get; protected set; }

        public DoorState State { get; protected set; }

        public int PickCount { get; protected set; }

        public static Door Restore(IGameConfig gameConfig, ISerializableDoor src)
        {
            Door door = new Door();
            door.Position = new IntVec2(src.IPosition.X, src.IPosition.Y);
            door.State = src.State;
            door.PickCount = src.PickCount;

            return door;
        }

        /// <summary>
        /// Lowers the remaining pick count by increment and clamps it at zero, so a pick that
        /// overshoots leaves 0 rather than a negative count.
        /// </summary>
        public void Pick(int increment)
        {
            this.PickCount -= increment;
            if (this.PickCount < 0)
            {
                this.PickCount = 0;
            }
        }

        public void Open()
        {
            this.State = DoorState.Open;
        }

        public void Unlock()
        {
            this.State = DoorState.Unlocked;
        }

        public void Close()
        {
            this.State = DoorState.Unlocked;
        }

        /// <summary>
        /// Converts the position to SerializablePosition for the serialized view.
        /// </summary>
        ISerializablePosition ISerializableDoor.IPosition => (SerializablePosition) this.Position;

        DoorState ISerializableDoor.State => this.State;

        int ISerializableDoor.PickCount => this.PickCount;
    }
}
