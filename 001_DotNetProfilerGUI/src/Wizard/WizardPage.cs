using System.Windows.Forms;

namespace DotNetProfilerGUI.Wizard
{
    /// <summary>
    /// Welcome pages come first; a Finish page lets the wizard finish.
    /// </summary>
    public enum WizardPageStyle
    {
        Standard,
        Welcome,
        Finish
    }

    /// <summary>
    /// One page of the Wizard: a panel holding the page's controls.
    /// </summary>
    public class WizardPage : Panel
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public WizardPageStyle Style { get; set; }
    }

    public class WizardPageWelcome : WizardPage
    {
    }

    public class WizardPageSettings : WizardPage
    {
    }

    public class WizardPageSelectFile : WizardPage
    {
    }
}
