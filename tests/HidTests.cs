/*
 * Checks that, with no vendor 0x12CF mouse attached, all seven listing columns stay empty,
 * SetFeature to an unknown path fails and GetFeature returns zeros.
 */
using Xunit;

namespace SPATHAMouseFirmwareUpdate.Tests
{
    public class HidTests
    {
        [Fact]
        public void WithoutAMouseNothingIsListedAndNothingIsSent()
        {
            var list = HIDFunction.ListForHidDevice();
            Assert.Equal(7, list.Length);
            Assert.All(list, column => Assert.Empty(column));

            Assert.False(Functions.SetFeature(new byte[] { 12, 196, 8, 0 }, "no such interface"));
            Assert.Equal(new byte[9], Functions.GetFeature(12, "no such interface", 9));
        }
    }
}
