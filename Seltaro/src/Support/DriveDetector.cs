/*
 * Declares the handler signature for drive detector events, taking a sender and
 * DriveDetectorEventArgs.
 */
using System.Windows.Forms;

namespace Seltaro.Support
{
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);
}
