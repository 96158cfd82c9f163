/*
 * Runs virtual dongle activation on a worker thread: EngineMethod unpacks ActivationParams and
 * returns the uint code from VirtualDongleEngine.Activate as the thread result, while registered
 * window messages are ignored.
 */
using System;

namespace LicenseWizard.Model.Engine.Threading
{
    internal class VDActivationThreadEngine : ThreadEngineBase
    {
        protected override void RegisteredMessageHandler( IntPtr wParam, IntPtr lParam )
        {
            // not relevant for activation 
        }

        protected override object EngineMethod( object parameters, IntPtr mainWindowHandle, uint messageNumber )
        {
            var templateInfo = parameters as ActivationParams;
            uint result = VirtualDongleEngine.Activate( templateInfo.TemplateRoute, templateInfo.SerialNumber, templateInfo.ServiceURL, templateInfo.ProxyAddress, templateInfo.ProxyLogin, templateInfo.ProxyPassword );
            return result;
        }
    }
}
