using Seltaro.Error;
using Seltaro.UI.ViewModels;
using Xunit;

namespace Tests
{
    public class SeltaroTests
    {
        [Fact]
        public void TheModelReportsAndBindsTheConnectedDongle()
        {
            var model = new SelectDongleViewModel();
            bool? connected = null;
            bool selected = false;
            model.OnDeviceUpdated += isConnection => connected = isConnection;
            model.OnDeviceSelected += () => selected = true;

            // With no disks, Poll reports false and the bind command stays disabled.
            DongleTests.UseDisks();
            model.Poll();
            Assert.False(connected);
            Assert.False(model.BindDongleCommand.CanExecute(null));

            DongleTests.UseDisks(@"USBSTOR\DISK&VEN_KINGSTON&PROD_DT101&REV_1.00\0019E06B9C85F9A0&0 USB E");
            model.Poll();
            Assert.True(connected);
            var device = Assert.Single(model.Devices);
            // Execute binds Devices[0], here the only device, and raises OnDeviceSelected.
            model.BindDongleCommand.Execute(null);
            Assert.Same(device, model.SelectedDevice);
            Assert.True(selected);
        }

        [Fact]
        public void ErrorCodesReadAsText()
        {
            Assert.Equal("Could not mount volume", FirstRunError.ErrorCodeToString(FirstRunError.CouldNotMountVolume));
            Assert.StartsWith("Unable to connect to FreeOTFE driver", FirstRunError.ErrorCodeToString(101));
            // A code with no text gives a fixed fallback string.
            Assert.Equal("Invalid Error Code", FirstRunError.ErrorCodeToString(0));
        }
    }
}
