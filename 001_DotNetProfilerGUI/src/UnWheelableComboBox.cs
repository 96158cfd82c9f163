using System.Collections.Specialized;
using System.Windows.Forms;
using DotNetProfilerGUI.Properties;

namespace DotNetProfilerGUI
{
    /// <summary>
    /// The search combo box of HistoryComboBox: the wheel does not change its text, and the
    /// strings searched for are kept in the user settings (SearchHistory).
    /// </summary>
    sealed class UnWheelableComboBox : ComboBox
    {
        public UnWheelableComboBox()
        {
            if (null != Settings.Default.SearchHistory)
            {
                foreach (string str in Settings.Default.SearchHistory)
                {
                    Items.Add(str);
                }
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            HandledMouseEventArgs he = e as HandledMouseEventArgs;
            if (null != he)
            {
                he.Handled = true;
            }
        }

        /// <summary>
        /// Puts the current text at the top of the history and saves it.
        /// </summary>
        public void SaveStringToConfig()
        {
            string str = Text;
            if (0 == str.Length)
            {
                return;
            }
            if (null == Settings.Default.SearchHistory)
            {
                Settings.Default.SearchHistory = new StringCollection();
            }
            Settings.Default.SearchHistory.Remove(str);
            Settings.Default.SearchHistory.Insert(0, str);
            Settings.Default.Save();

            if (!Items.Contains(str))
            {
                Items.Insert(0, str);
            }
        }
    }
}
