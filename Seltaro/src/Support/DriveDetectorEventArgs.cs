using System;

namespace Seltaro.Support
{
    /// <summary>
    /// Carries no data beyond EventArgs.
    /// </summary>
    public class DriveDetectorEventArgs : EventArgs
    {
    }
}
