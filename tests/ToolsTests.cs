/*
 * Pins Gamma and CenterDeadzone with worked values, covering sign and snapping.
 */
using Xunit;

namespace vJoySteering.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void GammaKeepsTheSignAndSnapsNearZeroAndTheEnds()
        {
            Assert.Equal(-0.25, Tools.Gamma(-0.5, 2));
            // 0.00005 to the power 0.5 is about 0.007 yet snaps to zero, while 0.995 cubed and the
            // root of 0.985 snap to 1.
            Assert.Equal(0.0, Tools.Gamma(0.00005, 0.5));
            Assert.Equal(1.0, Tools.Gamma(0.995, 3));
            Assert.Equal(1.0, Tools.Gamma(0.985, 0.5));
            Assert.Equal(-1.0, Tools.Gamma(-0.985, 0.5));
        }

        [Fact]
        public void CenterDeadzoneZeroesTheBandSnapsTheEndsAndRescalesTheRest()
        {
            Assert.Equal(0.0, Tools.CenterDeadzone(0.05, 0.1));
            Assert.Equal(0.0, Tools.CenterDeadzone(-0.05, 0.1));
            Assert.Equal(1.0, Tools.CenterDeadzone(0.95, 0.1));
            Assert.Equal(-1.0, Tools.CenterDeadzone(-0.95, 0.1));
            // Compared to nine decimals, since the rescaled 0.25 is exact only up to rounding.
            Assert.Equal(0.25, Tools.CenterDeadzone(0.3, 0.1), 9);
            Assert.Equal(-0.25, Tools.CenterDeadzone(-0.3, 0.1), 9);
        }
    }
}
