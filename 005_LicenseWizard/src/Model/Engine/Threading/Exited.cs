using System.ComponentModel;

namespace LicenseWizard.Model.Engine.Threading
{
    /// <summary>
    /// Represents a method that will handle the Exited event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="args">The event arguments.</param>
    internal delegate void ExitedEventHandler(object sender, AsyncCompletedEventArgs args);
}
