using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Seltaro.Dongle;

namespace Seltaro.UI.ViewModels
{
    public class SelectDongleViewModel : ObservableObject
    {
        private readonly RelayCommand _bindDongleCommand;
        private IList<DeviceInformation> _devices = new List<DeviceInformation>();
        private DeviceInformation _selectedDevice;

        public event Action<bool> OnDeviceUpdated;
        public event Action OnDeviceSelected;

        public SelectDongleViewModel()
        {
            // Enter binds the first connected dongle.
            _bindDongleCommand = new RelayCommand(() => SelectedDevice = Devices[0], () => Devices.Count > 0);
            // DispatcherTimer ticks on this thread's dispatcher, so Poll replaces Devices on the
            // UI thread.
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (sender, e) => Poll();
            timer.Start();
        }

        public ICommand BindDongleCommand => _bindDongleCommand;

        public IList<DeviceInformation> Devices
        {
            get => _devices;
            private set => SetProperty(ref _devices, value);
        }

        public DeviceInformation SelectedDevice
        {
            get => _selectedDevice;
            set
            {
                // Only a change to a non-null device raises OnDeviceSelected; choosing the same
                // device again raises nothing.
                if (SetProperty(ref _selectedDevice, value) && value != null)
                    OnDeviceSelected?.Invoke();
            }
        }

        internal void Poll()
        {
            Devices = Dongle.Dongle.GetConnectedDevices();
            // RelayCommand does not watch Devices, so CanExecute must be re-queried after each
            // poll.
            _bindDongleCommand.NotifyCanExecuteChanged();
            OnDeviceUpdated?.Invoke(Devices.Count > 0);
        }
    }
}
