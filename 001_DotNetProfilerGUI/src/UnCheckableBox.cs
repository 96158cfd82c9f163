using System.Windows.Forms;

namespace DotNetProfilerGUI
{
    /// <summary>
    /// The check box of the parameters dialog; its Click handlers apply or release the
    /// recommended counts.
    /// </summary>
    class UnCheckableBox : CheckBox
    {
    }
}
