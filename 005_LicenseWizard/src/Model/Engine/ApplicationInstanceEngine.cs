/*
 * Keeps a single running copy of the application by means of a named system mutex, and lets a
 * second launch bring the first copy's window forward. FindInstance runs at startup, and when the
 * mutex is held elsewhere it broadcasts a registered window message. The first instance receives
 * that message through the WndProc hook, which Initialize arranges to install once the main window
 * has loaded.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

namespace LicenseWizard.Model.Engine
{
  //Prevent from second instance start

  internal class ApplicationInstanceEngine
  {
    /// <summary>
    /// Created already owned by the thread that first runs the static initializer; a second process
    /// opening the same name does not gain ownership.
    /// </summary>
    private static readonly Mutex mutex = new Mutex(true, "LicenseInstanceMX");

    [DllImport("user32")] public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

    [DllImport("user32")]
    public static extern int RegisterWindowMessage(string message);

    public static readonly int WM_SHOWME = RegisterWindowMessage("WM_SHOWAPP");
    public const int HWND_BROADCAST = 0xFFFF;

    public bool FindInstance()
    {
      // Yields true when the mutex cannot be taken at once, meaning another process holds it.
      bool noInstance = !mutex.WaitOne(TimeSpan.Zero, true);
      if (noInstance)
      {
        PostMessage((IntPtr)HWND_BROADCAST, WM_SHOWME, IntPtr.Zero, IntPtr.Zero);
      }

      return noInstance;
    }

    public void Initialize()
    {
     Application.Current.Activated += (sender, args) =>
     {
       if (Application.Current.MainWindow != null)
       {
          Application.Current.MainWindow.Loaded+=MainWndOnLoaded;
       }
     };

    }

    private void MainWndOnLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
      // The window's HwndSource exists once it has loaded, which is why the hook is installed from
      // Loaded.
      var source = PresentationSource.FromVisual(Application.Current.MainWindow) as HwndSource;
      if (source != null)
      {
        source.AddHook(WndProc);
      }
     
    }

    public void Release()
    {
      // Mutex ownership belongs to a thread, so this must run on the thread that owns it.
      mutex.ReleaseMutex();
    }

    private IntPtr WndProc(IntPtr mainWindowHandle, int messageNumber, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
      if (messageNumber == WM_SHOWME)
      {
        ShowInstance();
      }

      return IntPtr.Zero;
    }

    private void ShowInstance()
    {
      Window mainWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(wnd => wnd.IsVisible);
      if (mainWindow == null) return;
      if (mainWindow.WindowState == WindowState.Minimized)
      {
        mainWindow.WindowState = WindowState.Normal;
      }
      bool originalTopMost = mainWindow.Topmost;
      // Switching Topmost on and back brings the window to the front without leaving it
      // permanently topmost.
      mainWindow.Topmost = true;
      mainWindow.Topmost = originalTopMost;
    }
  }
}
