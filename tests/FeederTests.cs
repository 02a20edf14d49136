/*
 * Drives VJoyFeeder against the in-memory pads and vJoy devices. Each test plugs pads, starts a
 * feeder, polls Output or device 1's AxisX for the expected value, and stops the feeder in finally
 * so the device is freed for the next test.
 */
using System;
using System.Diagnostics;
using System.Threading;
using SharpDX.XInput;
using vJoyInterfaceWrap;
using Xunit;

// The stand-ins' devices and pads are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace vJoySteering.Tests
{
    public class FeederTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this empties every pad slot before each
        /// one.
        /// </summary>
        public FeederTests()
        {
            foreach (UserIndex slot in Enum.GetValues(typeof(UserIndex))) Controller.Unplug(slot);
        }

        /// <summary>
        /// Polls every millisecond for up to five seconds and returns false on timeout, so
        /// Assert.True fails instead of the test hanging.
        /// </summary>
        static bool WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 5000) return false;
                Thread.Sleep(1);
            }
            return true;
        }

        [Fact]
        public void FeedsThePadThroughDeadzoneGammaAndLockLimit()
        {
            Controller.Plug(UserIndex.One, 16384);
            VJoyFeeder feeder = new VJoyFeeder(new Config { SteeringGamma = 2, SteeringLockLimit = 0.5 });
            feeder.Start();
            try
            {
                // 16384 of 32768 is 0.5, squared by gamma 2 to 0.25 and halved by the lock limit
                // to 0.125, which is expected to land on AxisX 18431 in the device's 0 to 32767
                // range.
                Assert.True(WaitFor(() => feeder.Output == 0.125 && vJoy.Read(1).AxisX == 18431));
            }
            finally
            {
                feeder.Stop();
            }
        }

        [Fact]
        public void FollowsTheChosenControllerAndKeepsItForValuesOutsideOneToFour()
        {
            Controller.Plug(UserIndex.One, 16384);
            Controller.Plug(UserIndex.Two, -32768);
            Config config = new Config();
            VJoyFeeder feeder = new VJoyFeeder(config);
            feeder.Start();
            try
            {
                Assert.True(WaitFor(() => feeder.Output == 0.5));
                // Config is changed while the feeder runs, so the feeder is expected to pick up
                // the new choice live.
                config.Controller = 2;
                Assert.True(WaitFor(() => feeder.Output == -1.0));
                // 9 is outside one to four, so the feeder stays on pad Two: 8192 reads 0.25, and
                // unplugging it keeps the last value rather than centring.
                config.Controller = 9;
                Controller.Plug(UserIndex.Two, 8192);
                Assert.True(WaitFor(() => feeder.Output == 0.25));
                Controller.Unplug(UserIndex.Two);
                Thread.Sleep(50);
                Assert.Equal(0.25, feeder.Output);
            }
            finally
            {
                feeder.Stop();
            }
        }

        static void AssertSweeps(bool left, bool right, double low, double high)
        {
            VJoyFeeder feeder = new VJoyFeeder(new Config()) { setupModeLeft = left, setupModeRight = right };
            feeder.Start();
            try
            {
                bool seenLow = false, seenHigh = false;
                Assert.True(WaitFor(() =>
                {
                    double output = feeder.Output;
                    Assert.InRange(output, low, high);
                    // Every sample must stay inside the side's range, and the wait ends only once
                    // outputs within 0.1 of both ends have been seen.
                    seenLow |= output < low + 0.1;
                    seenHigh |= output > high - 0.1;
                    return seenLow && seenHigh;
                }));
            }
            finally
            {
                feeder.Stop();
            }
        }

        [Fact]
        public void SetupModeSweepsOneSideAndRightWinsOverLeft()
        {
            Controller.Plug(UserIndex.One, 16384);
            AssertSweeps(true, false, -1.0, 0.0);
            AssertSweeps(false, true, 0.0, 1.0);
            AssertSweeps(true, true, 0.0, 1.0);
        }

        [Fact]
        public void StopCentresAndFreesTheDeviceStartTakesItAgainAndASecondFeederIsRefused()
        {
            Controller.Plug(UserIndex.One, 16384);
            Config config = new Config { SteeringGamma = 2, SteeringLockLimit = 0.5 };
            VJoyFeeder feeder = new VJoyFeeder(config);
            feeder.Start();
            try
            {
                Assert.True(WaitFor(() => vJoy.Read(1).AxisX == 18431));
                // The first feeder still owns device 1, so a second Start is refused with this
                // exact message.
                Exception refused = Assert.Throws<Exception>(() => new VJoyFeeder(config).Start());
                Assert.Equal("Failed to acquire vJoy device number 1", refused.Message);
                Controller.Plug(UserIndex.One, -16384);
                Assert.True(WaitFor(() => vJoy.Read(1).AxisX == 14336));

                feeder.Stop();
                // Stop leaves the axis at centre, 16383, and frees the device so a later Start can
                // take it again.
                Assert.Equal(16383, vJoy.Read(1).AxisX);
                Assert.Equal(VjdStat.VJD_STAT_FREE, new vJoy().GetVJDStatus(1));

                feeder.Start();
                Assert.True(WaitFor(() => vJoy.Read(1).AxisX == 14336));
            }
            finally
            {
                feeder.Stop();
            }
        }
    }
}
