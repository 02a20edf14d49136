/*
 * Checks that a Config written to a temp file reads back with every field intact, and that a file
 * which does not parse makes CreateFromFile throw.
 */
using System;
using System.IO;
using Xunit;

namespace vJoySteering.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void WriteThenCreateFromFileGivesBackEveryField()
        {
            string file = Path.GetTempFileName();
            try
            {
                // Each double here is an exact binary fraction, so exact equality after the round
                // trip is a fair check.
                new Config { Controller = 3, SteeringGamma = 2.5, SteeringLockLimit = 0.75, SteeringDeadzone = 0.125, ShowOutput = false }.Write(file);
                Config read = Config.CreateFromFile(file);
                Assert.Equal(3, read.Controller);
                Assert.Equal(2.5, read.SteeringGamma);
                Assert.Equal(0.75, read.SteeringLockLimit);
                Assert.Equal(0.125, read.SteeringDeadzone);
                Assert.False(read.ShowOutput);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AnUnreadableFileThrowsForTheWindowToFallBackToDefaults()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "not a config");
                // ThrowsAny accepts any exception type, because the test only needs CreateFromFile
                // to fail rather than return a Config.
                Assert.ThrowsAny<Exception>(() => Config.CreateFromFile(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
