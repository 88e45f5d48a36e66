using System;
using Seltaro.UI.ViewModels;
using Seltaro.UI.Views;

namespace Seltaro
{
    static class Program
    {
        /// <summary>
        /// WPF windows need a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            new SelectDongle(new SelectDongleViewModel()).ShowDialog();
        }
    }
}
