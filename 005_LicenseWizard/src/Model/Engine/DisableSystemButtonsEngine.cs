/*
 * Grays out or re-enables the Close command in the main WPF window's system menu through user32
 * calls.
 */
using System;
using System.Windows.Interop;
using System.Windows;
using System.Runtime.InteropServices;

namespace LicenseWizard.Model.Engine
{
    internal class DisableSystemButtonsEngine
    {
        //lets disable close & .. buttons in main wizard window.
        private const int SC_CLOSE = 0xF060;
        /// <summary>
        /// MF_BYCOMMAND is zero, so the enable flags alone already address the menu item by its
        /// command identifier.
        /// </summary>
        private const int MF_GRAYED = 0x00000001;
        private const int MF_ENABLED = 0x00000000;
        private const int MF_BYCOMMAND = 0x00000000;

        private static HwndSource _mainWindowHandle = null;

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern int EnableMenuItem(IntPtr hMenu, int wIDEnableItem, int wEnable);

        public static void SetCloseButtonState(bool enabled)
        {
            // The window source is looked up once and cached in a static field; if the main window
            // has no source yet, the lookup is retried on the next call and the menu is left
            // untouched.
            if (_mainWindowHandle == null)
                _mainWindowHandle = (HwndSource.FromVisual(Application.Current.MainWindow) as HwndSource);

            if (_mainWindowHandle != null)
                EnableMenuItem(GetSystemMenu(_mainWindowHandle.Handle, false), SC_CLOSE,
                                   enabled ? MF_ENABLED : MF_GRAYED);
        }
    }
}
