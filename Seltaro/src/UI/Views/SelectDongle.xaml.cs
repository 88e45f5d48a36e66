/*
 * Dialog that takes a SelectDongleViewModel as its DataContext and reacts to the model's events. A
 * device update switches the view between a progress bar and the device information group. A
 * device selection accepts the dialog with a true result, and pressing Enter runs the model's
 * BindDongleCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Seltaro.UI.ViewModels;

namespace Seltaro.UI.Views
{
    /// <summary>
    /// Interaction logic for SelectDongle.xaml
    /// </summary>
    public partial class SelectDongle : Window
    {
        public SelectDongle(SelectDongleViewModel model)
        {
            InitializeComponent();

            DataContext = model;
            // When isConnection is true, the device details are shown and the progress bar is
            // hidden. When it is false, the reverse happens.
            model.OnDeviceUpdated += isConnection =>
            {
                progressBar.Visibility = isConnection ? Visibility.Collapsed : Visibility.Visible;
                deviceInformationGroup.Visibility = isConnection ? Visibility.Visible : Visibility.Collapsed;
                InvalidateVisual();
            };
            model.OnDeviceSelected += () =>
            {
                OnOk(null, null);
            };

            var enterGesture = new KeyGesture(Key.Enter);
            var binding = new InputBinding(model.BindDongleCommand, enterGesture);
            InputBindings.Add(binding);
            InvalidateVisual();
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            // Once a result is set, later selection events or OK clicks return here, so
            // DialogResult is never set twice.
            if (DialogResult != null) return;
            DialogResult = true;
            Close();
        }
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
