// Stand-in for SharpDX.XInput and the XInput pads behind it, which these machines lack: four pad
// slots kept in memory for the whole process, with only the members that vJoySteering calls, and
// Plug and Unplug in place of a hand on a pad. On a real rig the SharpDX.XInput package takes its
// place.
using System.Collections.Generic;

namespace SharpDX.XInput
{
    public enum UserIndex
    {
        One,
        Two,
        Three,
        Four
    }

    public struct Gamepad
    {
        public short LeftThumbX;
    }

    public struct State
    {
        public Gamepad Gamepad;
    }

    public class Controller
    {
        // The pads in the slots, shared by every Controller and every thread.
        static readonly object padsLock = new object();
        static readonly Dictionary<UserIndex, Gamepad> pads = new Dictionary<UserIndex, Gamepad>();

        readonly UserIndex userIndex;

        public Controller(UserIndex userIndex)
        {
            this.userIndex = userIndex;
        }

        public bool IsConnected
        {
            get
            {
                lock (padsLock)
                {
                    return pads.ContainsKey(userIndex);
                }
            }
        }

        /// <summary>
        /// The slot's pad as it stands now; an empty slot gives a centred stick.
        /// </summary>
        public State GetState()
        {
            State state = new State();
            lock (padsLock)
            {
                pads.TryGetValue(userIndex, out state.Gamepad);
            }
            return state;
        }

        /// <summary>
        /// Puts a pad in the slot, or moves the left stick of the pad already there.
        /// </summary>
        public static void Plug(UserIndex userIndex, short leftThumbX)
        {
            lock (padsLock)
            {
                pads[userIndex] = new Gamepad { LeftThumbX = leftThumbX };
            }
        }

        public static void Unplug(UserIndex userIndex)
        {
            lock (padsLock)
            {
                pads.Remove(userIndex);
            }
        }
    }
}
