/*
 * Runs a worker thread that reads the left stick X of the XInput pad chosen in Config, shapes it
 * with Tools and writes it to the X axis of vJoy device 1 every SLEEPTIME milliseconds. Start
 * acquires the device and launches the thread under _lock. Stop clears _running and joins, and the
 * thread then recenters the axes and releases the device. The thread rereads the Config shared
 * with the UI on each pass, and the UI reads Output while the thread writes it.
 */
using System;
using System.Threading;
using vJoyInterfaceWrap;
using SharpDX.XInput;

namespace vJoySteering
{
    class VJoyFeeder
    {
        /// <summary>
        /// Sleep per pass in milliseconds. It also sets the setup-mode sine step of 0.2 / SLEEPTIME
        /// radians, which is 0.04 at 5.
        /// </summary>
        public static int SLEEPTIME = 5;

        private Thread _thread;
        private readonly object _lock;
        private bool _running;

        Config config;

        readonly vJoy joystick;
        vJoy.JoystickState joystickState;
        readonly uint joystickIndex;

        double vJoyMax;
        double vJoyCenter;
        double vJoyMin;

        Controller[] controllers;

        private double output;
        
        public bool setupModeLeft;
        public bool setupModeRight;
        
        public VJoyFeeder(Config config)
        {
            this.config = config;
            _lock = new object();
            controllers = new Controller[4];
            controllers[0] = new Controller(UserIndex.One);
            controllers[1] = new Controller(UserIndex.Two);
            controllers[2] = new Controller(UserIndex.Three);
            controllers[3] = new Controller(UserIndex.Four);
            output = 0.0;
            joystickIndex = 1;
            joystick = new vJoy();
        }

        public double Output
        {
            get { return output; }
        }

        public Config Config
        {
            get { return config; }
            set { config = value; }
        }

        private void ResetJoystickState()
        {
            joystickState.AxisX = (int)vJoyCenter;
            joystickState.AxisY = (int)vJoyCenter;
            joystickState.AxisZ = (int)vJoyCenter;
            joystickState.AxisXRot = (int)vJoyCenter;
            joystickState.AxisYRot = (int)vJoyCenter;
            joystickState.AxisZRot = (int)vJoyCenter;
            joystickState.Slider = (int)vJoyMin;
            joystickState.Dial = (int)vJoyMin;
            joystickState.bHats = 36001;
        }

        public void Start()
        {
            lock (_lock)
            {
                if (!_running)
                {
                    try
                    {
                        _running = true;
                        if (!joystick.vJoyEnabled()) throw new Exception("vJoy is not enabled!");
                        VjdStat stat = joystick.GetVJDStatus(joystickIndex);
                        // Start fails when the status is OWN, or when it is FREE and AcquireVJD
                        // returns false. Any other status goes on without acquiring.
                        if ((stat == VjdStat.VJD_STAT_OWN) || ((stat == VjdStat.VJD_STAT_FREE) && (!joystick.AcquireVJD(joystickIndex))))
                        {
                            _running = false;
                            throw new Exception("Failed to acquire vJoy device number " + joystickIndex);
                        }
                        long valueMin = 0, valueMax = 0;
                        joystick.GetVJDAxisMin(joystickIndex, HID_USAGES.HID_USAGE_X, ref valueMin);
                        joystick.GetVJDAxisMax(joystickIndex, HID_USAGES.HID_USAGE_X, ref valueMax);
                        vJoyMin = valueMin;
                        vJoyMax = valueMax;
                        // Center is the midpoint of the X axis range, so a range of 0 to 32767
                        // gives 16383.5.
                        vJoyCenter = vJoyMin + ((vJoyMax - vJoyMin) / 2.0);

                        // The device is reset and sent centered axes before the thread starts, so
                        // output begins from neutral.
                        joystick.ResetVJD(joystickIndex);
                        ResetJoystickState();
                        joystick.UpdateVJD(joystickIndex, ref joystickState);
                        _thread = new Thread(Run);
                        _thread.Start();
                    }
                    catch (Exception e)
                    {
                        _running = false;
                        throw e;
                    }
                }
            }
        }

        public void Stop()
        {
            // Run checks _running under the lock on each pass. Join waits for that pass to finish
            // and for the device to be released.
            if (!_running) return;
            if (_thread == null) return;
            _running = false;
            _thread.Join();
        }

        private void Run()
        {
            State state;
            Controller controller = null;
            double sineAngle = 0.0;
                
            while (true)
            {
                lock (_lock)
                {
                    if (!_running) break;
                }

                // An out-of-range Controller keeps the pad chosen before, and a disconnected pad
                // leaves output at its last value.
                if (config.Controller >= 1 && config.Controller <= 4)
                {
                    controller = controllers[config.Controller - 1];
                }

                if ((controller != null) && controller.IsConnected)
                {
                    state = controller.GetState();
                    // LeftThumbX spans -32768 to 32767, so this yields -1 to just under 1. The
                    // value then passes through deadzone, gamma and lock limit, in that order.
                    output = state.Gamepad.LeftThumbX / 32768.0;
                    output = Tools.CenterDeadzone(output, config.SteeringDeadzone);
                    output = Tools.Gamma(output, config.SteeringGamma);
                    output = output * config.SteeringLockLimit;
                }

                // Setup modes replace the stick with a sine sweep, left over -1..0 and right over
                // 0..1. Right wins when both are on.
                if (setupModeLeft)
                {
                    output = (Math.Sin(sineAngle) * 0.5) - 0.5;
                }
                if (setupModeRight)
                {
                    output = (Math.Sin(sineAngle) * 0.5) + 0.5;
                }
                sineAngle += 0.2 / SLEEPTIME;

                if (output > 1.0) output = 1.0;
                if (output < -1.0) output = -1.0;
                // Maps -1..1 onto 0..2*center. With center 16383.5, output 0 rounds to even as
                // 16384, and output 1 gives 32767.
                joystickState.AxisX = (int)Math.Round((output * (vJoyCenter)) + vJoyCenter);

                joystick.UpdateVJD(joystickIndex, ref joystickState);
                Thread.Sleep(SLEEPTIME);
            }
            ResetJoystickState();
            joystick.UpdateVJD(joystickIndex, ref joystickState);
            joystick.RelinquishVJD(joystickIndex);
        }
    }
}
