using System;
using System.Windows.Forms;

namespace ExclusionUtility
{
    /// <summary>
    /// The owner for a message box: the active form of this program, else its first open form.
    /// </summary>
    class ForegroundWindow : IWin32Window
    {
        private static readonly ForegroundWindow m_instance = new ForegroundWindow();

        public static ForegroundWindow Instance
        {
            get { return m_instance; }
        }

        public IntPtr Handle
        {
            get
            {
                Form form = Form.ActiveForm;
                if (form == null && Application.OpenForms.Count > 0)
                    form = Application.OpenForms[0];
                return form == null ? IntPtr.Zero : form.Handle;
            }
        }
    }
}
