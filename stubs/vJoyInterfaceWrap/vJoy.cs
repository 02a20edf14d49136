// Stand-in for the vJoy driver and its .NET wrapper, which these machines lack: virtual joystick
// devices kept in memory for the whole process, with only the members that vJoySteering calls. On a
// real rig the driver's own vJoyInterfaceWrap.dll takes its place.
using System.Collections.Generic;

namespace vJoyInterfaceWrap
{
    public enum VjdStat
    {
        VJD_STAT_OWN,
        VJD_STAT_FREE
    }

    public enum HID_USAGES
    {
        HID_USAGE_X
    }

    public class vJoy
    {
        public struct JoystickState
        {
            public int AxisX;
            public int AxisY;
            public int AxisZ;
            public int AxisXRot;
            public int AxisYRot;
            public int AxisZRot;
            public int Slider;
            public int Dial;
            public uint bHats;
        }

        const long AxisMin = 0;
        const long AxisMax = 32767;

        // Held by the driver, not by one wrapper object: shared by every vJoy and every thread.
        static readonly object devicesLock = new object();
        static readonly HashSet<uint> owned = new HashSet<uint>();
        static readonly Dictionary<uint, JoystickState> states = new Dictionary<uint, JoystickState>();

        public bool vJoyEnabled()
        {
            return true;
        }

        public VjdStat GetVJDStatus(uint rID)
        {
            lock (devicesLock)
            {
                return owned.Contains(rID) ? VjdStat.VJD_STAT_OWN : VjdStat.VJD_STAT_FREE;
            }
        }

        public bool AcquireVJD(uint rID)
        {
            lock (devicesLock)
            {
                return owned.Add(rID);
            }
        }

        public void RelinquishVJD(uint rID)
        {
            lock (devicesLock)
            {
                owned.Remove(rID);
            }
        }

        public bool GetVJDAxisMin(uint rID, HID_USAGES axis, ref long min)
        {
            min = AxisMin;
            return true;
        }

        public bool GetVJDAxisMax(uint rID, HID_USAGES axis, ref long max)
        {
            max = AxisMax;
            return true;
        }

        public bool ResetVJD(uint rID)
        {
            JoystickState reset = new JoystickState();
            return UpdateVJD(rID, ref reset);
        }

        public bool UpdateVJD(uint rID, ref JoystickState state)
        {
            lock (devicesLock)
            {
                if (!owned.Contains(rID)) return false;
                states[rID] = state;
                return true;
            }
        }

        /// <summary>
        /// The state that the device holds now, as a game would read it.
        /// </summary>
        public static JoystickState Read(uint rID)
        {
            lock (devicesLock)
            {
                JoystickState state;
                states.TryGetValue(rID, out state);
                return state;
            }
        }
    }
}
