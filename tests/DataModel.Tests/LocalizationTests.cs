/*
 * Checks a device's status text: a plain label in the Signature state, and for MarkingFinal a line
 * built from the dance name, heat number and mark count.
 */
using DataModel.Models;
using mobileControl.Model;
using Xunit;

namespace DataModel.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void DeviceStateTextsComeFromTheResources()
        {
            var device = new Device { DeviceState = DeviceStates.Signature };
            Assert.Equal("Signature", device.DeviceStateString);

            device.DeviceState = DeviceStates.MarkingFinal;
            device.Dance = new Dance { DanceName = "Samba" };
            device.Heat = 2;
            device.Marks = 3;
            Assert.Equal("Samba, heat 2, 3 marks", device.DeviceStateString);
        }
    }
}
