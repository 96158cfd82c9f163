using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DotNetProfilerGUI.Properties;

namespace DotNetProfilerGUI.Wizard
{
    /// <summary>
    /// A wizard control: shows its Pages one at a time with Back, Next, Finish and Cancel below
    /// them. Finish and Cancel close the form that holds it with OK or Cancel.
    /// </summary>
    public class Wizard : UserControl
    {
        public class BeforeSwitchPagesEventArgs : CancelEventArgs
        {
            public BeforeSwitchPagesEventArgs(int nOldIndex, int nNewIndex)
            {
                OldIndex = nOldIndex;
                NewIndex = nNewIndex;
            }

            public int OldIndex { get; private set; }

            public int NewIndex { get; private set; }
        }

        public class AfterSwitchPagesEventArgs : EventArgs
        {
            public AfterSwitchPagesEventArgs(int nOldIndex, int nNewIndex)
            {
                OldIndex = nOldIndex;
                NewIndex = nNewIndex;
            }

            public int OldIndex { get; private set; }

            public int NewIndex { get; private set; }
        }

        public delegate void BeforeSwitchPagesEventHandler(object sender, BeforeSwitchPagesEventArgs e);

        public delegate void AfterSwitchPagesEventHandler(object sender, AfterSwitchPagesEventArgs e);

        public event BeforeSwitchPagesEventHandler BeforeSwitchPages;
        public event AfterSwitchPagesEventHandler AfterSwitchPages;
        public event EventHandler Finish;
        public event EventHandler Help;
        public event CancelEventHandler Cancel;

        private readonly List<WizardPage> pages = new List<WizardPage>();
        private readonly Panel panelButtons = new Panel();
        private readonly Button buttonBack = new Button();
        private readonly Button buttonNext = new Button();
        private readonly Button buttonFinish = new Button();
        private readonly Button buttonCancel = new Button();
        private int nSelectedIndex = -1;

        public Wizard()
        {
            buttonBack.Text = "< Назад";
            buttonNext.Text = "Далее >";
            buttonFinish.Text = Resources.IDS_WIZARD_FINISH;
            buttonCancel.Text = Resources.IDS_WIZARD_CANCEL;
            Button[] buttons = { buttonBack, buttonNext, buttonFinish, buttonCancel };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Size = new Size(80, 24);
                buttons[i].Anchor = AnchorStyles.Top | AnchorStyles.Right;
                panelButtons.Controls.Add(buttons[i]);
            }
            buttonBack.Click += delegate { SwitchTo(nSelectedIndex - 1); };
            buttonNext.Click += delegate { SwitchTo(nSelectedIndex + 1); };
            buttonFinish.Click += new EventHandler(buttonFinish_Click);
            buttonCancel.Click += new EventHandler(buttonCancel_Click);
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Height = 40;
            panelButtons.Resize += delegate { PlaceButtons(); };
            Controls.Add(panelButtons);
        }

        public List<WizardPage> Pages
        {
            get { return pages; }
        }

        public Image HeaderImage { get; set; }

        public Image WelcomeImage { get; set; }

        public WizardPage SelectedPage
        {
            get { return (nSelectedIndex >= 0 && nSelectedIndex < pages.Count) ? pages[nSelectedIndex] : null; }
        }

        /// <summary>
        /// Shows page nIndex of Pages; the handlers of BeforeSwitchPages may refuse.
        /// </summary>
        public void SwitchTo(int nIndex)
        {
            if (nIndex < 0 || nIndex >= pages.Count)
            {
                return;
            }
            int nOld = nSelectedIndex;
            if (nOld >= 0 && null != BeforeSwitchPages)
            {
                BeforeSwitchPagesEventArgs be = new BeforeSwitchPagesEventArgs(nOld, nIndex);
                BeforeSwitchPages(this, be);
                if (be.Cancel)
                {
                    return;
                }
            }
            nSelectedIndex = nIndex;
            WizardPage page = pages[nIndex];
            page.Dock = DockStyle.Fill;
            page.BringToFront();
            foreach (Control control in Controls)
            {
                if (control is WizardPage)
                {
                    control.Visible = (control == page);
                }
            }
            buttonBack.Enabled = nIndex > 0;
            buttonNext.Enabled = nIndex < pages.Count - 1;
            buttonFinish.Enabled = (WizardPageStyle.Finish == page.Style) || (nIndex == pages.Count - 1);
            if (nOld >= 0 && null != AfterSwitchPages)
            {
                AfterSwitchPages(this, new AfterSwitchPagesEventArgs(nOld, nIndex));
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SwitchTo(0);
        }

        private void PlaceButtons()
        {
            int x = panelButtons.ClientSize.Width - 8;
            foreach (Button button in new Button[] { buttonCancel, buttonFinish, buttonNext, buttonBack })
            {
                x -= button.Width + 6;
                button.Location = new Point(x, (panelButtons.Height - button.Height) / 2);
            }
        }

        private void buttonFinish_Click(object sender, EventArgs e)
        {
            if (null != Finish)
            {
                Finish(this, EventArgs.Empty);
            }
            if (null != ParentForm)
            {
                ParentForm.DialogResult = DialogResult.OK;
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            CancelEventArgs ce = new CancelEventArgs();
            if (null != Cancel)
            {
                Cancel(this, ce);
            }
            if (!ce.Cancel && null != ParentForm)
            {
                ParentForm.DialogResult = DialogResult.Cancel;
            }
        }
    }
}
