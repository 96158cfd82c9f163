/*
 * Runs a Windows Forms wizard that collects a profiling session's setup and writes it into the
 * SessionSettings singleton. The welcome page's two radio buttons swap the second page between a
 * page for assemblies, the start executable and arguments, and a page for choosing an existing IFP
 * file. When the form is built, it loads the user's last choices from Properties.Settings.
 * SetControlsEnableState keeps control visibility in step with the checkboxes. On Finish the input
 * is validated, SessionSettings is filled and the choices are saved back. Validation errors are
 * thrown as exceptions, which FormClosing shows in a message box while cancelling the close, so
 * the dialog stays open for correction.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Collections.Specialized;
using DotNetProfilerGUI.Wizard;
using ClrProfilerManager.Kernel;

namespace DotNetProfilerGUI
{
	internal sealed class SettingsWizard : Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private DotNetProfilerGUI.Wizard.Wizard sWizard;
		private System.Windows.Forms.Label labelWelcomeTitle;
		private System.Windows.Forms.RadioButton radioOpen;
		private System.Windows.Forms.RadioButton radioStart;
		private System.Windows.Forms.TextBox textArguments;
		private System.Windows.Forms.CheckBox checkBoxUseArguments;
		private System.Windows.Forms.ComboBox comboStartRoute;
		private System.Windows.Forms.Button buttonBrowseArgumentsFile;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Label labelStartRoute;
		private System.Windows.Forms.Label labelAssemblies;
		private System.Windows.Forms.Label labelSettingsTitle;
		private System.Windows.Forms.Label labelSelectFileTitle;
		private System.Windows.Forms.Label labelIFPFile;
		private System.Windows.Forms.Button buttonIFPBrowse;
		private System.Windows.Forms.TextBox textIFPFileRoute;
		private DotNetProfilerGUI.Wizard.WizardPageWelcome pageWelcome;
		private DotNetProfilerGUI.Wizard.WizardPageSettings pageSettings;
		private DotNetProfilerGUI.Wizard.WizardPageSelectFile pageSelectFile;
		private System.Windows.Forms.OpenFileDialog openAssemblyDialog;
		private System.Windows.Forms.Button buttonDelete;
		private System.Windows.Forms.ListView listAssemblies;
		private System.Windows.Forms.ColumnHeader OnlyHeader;
		private System.Windows.Forms.Label labelArguments;
		private System.Windows.Forms.TextBox textArgumentsFileRoute;
		private System.Windows.Forms.CheckBox checkBoxUseFromFile;
		private System.Windows.Forms.OpenFileDialog openArgumentsDialog;
		private System.Windows.Forms.OpenFileDialog openIFPDialog;
		private System.Windows.Forms.Button buttonOpenEXE;
		private System.Windows.Forms.OpenFileDialog openEXEDialog;
        /// <summary>
        /// Set by the wizard's Finish event and read in FormClosing, so validation and saving run
        /// only for a close that Finish started.
        /// </summary>
        private bool bFinishPressed;


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			
			base.Dispose( disposing );
		}

        #region Windows Form Designer generated code
        /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsWizard));
            this.openAssemblyDialog = new System.Windows.Forms.OpenFileDialog();
            this.openArgumentsDialog = new System.Windows.Forms.OpenFileDialog();
            this.openIFPDialog = new System.Windows.Forms.OpenFileDialog();
            this.openEXEDialog = new System.Windows.Forms.OpenFileDialog();
            this.sWizard = new DotNetProfilerGUI.Wizard.Wizard();
            this.pageSettings = new DotNetProfilerGUI.Wizard.WizardPageSettings();
            this.buttonOpenEXE = new System.Windows.Forms.Button();
            this.labelArguments = new System.Windows.Forms.Label();
            this.textArgumentsFileRoute = new System.Windows.Forms.TextBox();
            this.checkBoxUseFromFile = new System.Windows.Forms.CheckBox();
            this.listAssemblies = new System.Windows.Forms.ListView();
            this.OnlyHeader = new System.Windows.Forms.ColumnHeader();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.textArguments = new System.Windows.Forms.TextBox();
            this.checkBoxUseArguments = new System.Windows.Forms.CheckBox();
            this.comboStartRoute = new System.Windows.Forms.ComboBox();
            this.buttonBrowseArgumentsFile = new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.labelStartRoute = new System.Windows.Forms.Label();
            this.labelAssemblies = new System.Windows.Forms.Label();
            this.labelSettingsTitle = new System.Windows.Forms.Label();
            this.pageSelectFile = new DotNetProfilerGUI.Wizard.WizardPageSelectFile();
            this.buttonIFPBrowse = new System.Windows.Forms.Button();
            this.textIFPFileRoute = new System.Windows.Forms.TextBox();
            this.labelIFPFile = new System.Windows.Forms.Label();
            this.labelSelectFileTitle = new System.Windows.Forms.Label();
            this.pageWelcome = new DotNetProfilerGUI.Wizard.WizardPageWelcome();
            this.radioOpen = new System.Windows.Forms.RadioButton();
            this.radioStart = new System.Windows.Forms.RadioButton();
            this.labelWelcomeTitle = new System.Windows.Forms.Label();
            this.sWizard.SuspendLayout();
            this.pageSettings.SuspendLayout();
            this.pageSelectFile.SuspendLayout();
            this.pageWelcome.SuspendLayout();
            this.SuspendLayout();
            // 
            // openAssemblyDialog
            // 
            resources.ApplyResources(this.openAssemblyDialog, "openAssemblyDialog");
            this.openAssemblyDialog.Multiselect = true;
            // 
            // openArgumentsDialog
            // 
            this.openArgumentsDialog.DefaultExt = "txt";
            resources.ApplyResources(this.openArgumentsDialog, "openArgumentsDialog");
            // 
            // openIFPDialog
            // 
            this.openIFPDialog.DefaultExt = "ifp";
            resources.ApplyResources(this.openIFPDialog, "openIFPDialog");
            // 
            // openEXEDialog
            // 
            this.openEXEDialog.DefaultExt = "exe";
            resources.ApplyResources(this.openEXEDialog, "openEXEDialog");
            // 
            // sWizard
            // 
            this.sWizard.AccessibleDescription = null;
            this.sWizard.AccessibleName = null;
            resources.ApplyResources(this.sWizard, "sWizard");
            this.sWizard.BackgroundImage = null;
            this.sWizard.Controls.Add(this.pageSettings);
            this.sWizard.Controls.Add(this.pageSelectFile);
            this.sWizard.Controls.Add(this.pageWelcome);
            this.sWizard.Font = null;
            this.sWizard.HeaderImage = ((System.Drawing.Image)(resources.GetObject("sWizard.HeaderImage")));
            this.sWizard.Name = "sWizard";
            this.sWizard.Pages.AddRange(new DotNetProfilerGUI.Wizard.WizardPage[] {
            this.pageWelcome,
            this.pageSettings,
            this.pageSelectFile});
            this.sWizard.WelcomeImage = ((System.Drawing.Image)(resources.GetObject("sWizard.WelcomeImage")));
            this.sWizard.Finish += new System.EventHandler(this.sWizard_Finish);
            this.sWizard.Help += new System.EventHandler(this.sWizard_Help);
            this.sWizard.AfterSwitchPages += new DotNetProfilerGUI.Wizard.Wizard.AfterSwitchPagesEventHandler(this.sWizard_AfterSwitchPages);
            this.sWizard.BeforeSwitchPages += new DotNetProfilerGUI.Wizard.Wizard.BeforeSwitchPagesEventHandler(this.sWizard_BeforeSwitchPages);
            this.sWizard.Cancel += new System.ComponentModel.CancelEventHandler(this.sWizard_Cancel);
            // 
            // pageSettings
            // 
            this.pageSettings.AccessibleDescription = null;
            this.pageSettings.AccessibleName = null;
            resources.ApplyResources(this.pageSettings, "pageSettings");
            this.pageSettings.BackgroundImage = null;
            this.pageSettings.Controls.Add(this.buttonOpenEXE);
            this.pageSettings.Controls.Add(this.labelArguments);
            this.pageSettings.Controls.Add(this.textArgumentsFileRoute);
            this.pageSettings.Controls.Add(this.checkBoxUseFromFile);
            this.pageSettings.Controls.Add(this.listAssemblies);
            this.pageSettings.Controls.Add(this.buttonDelete);
            this.pageSettings.Controls.Add(this.textArguments);
            this.pageSettings.Controls.Add(this.checkBoxUseArguments);
            this.pageSettings.Controls.Add(this.comboStartRoute);
            this.pageSettings.Controls.Add(this.buttonBrowseArgumentsFile);
            this.pageSettings.Controls.Add(this.buttonAdd);
            this.pageSettings.Controls.Add(this.labelStartRoute);
            this.pageSettings.Controls.Add(this.labelAssemblies);
            this.pageSettings.Controls.Add(this.labelSettingsTitle);
            this.pageSettings.Description = "Please select an option from the available list.";
            this.pageSettings.Font = null;
            this.pageSettings.Name = "pageSettings";
            this.pageSettings.Style = DotNetProfilerGUI.Wizard.WizardPageStyle.Finish;
            this.pageSettings.Title = "Task Options";
            // 
            // buttonOpenEXE
            // 
            this.buttonOpenEXE.AccessibleDescription = null;
            this.buttonOpenEXE.AccessibleName = null;
            resources.ApplyResources(this.buttonOpenEXE, "buttonOpenEXE");
            this.buttonOpenEXE.BackgroundImage = null;
            this.buttonOpenEXE.Font = null;
            this.buttonOpenEXE.Name = "buttonOpenEXE";
            this.buttonOpenEXE.UseVisualStyleBackColor = true;
            this.buttonOpenEXE.Click += new System.EventHandler(this.buttonOpenEXE_Click);
            // 
            // labelArguments
            // 
            this.labelArguments.AccessibleDescription = null;
            this.labelArguments.AccessibleName = null;
            resources.ApplyResources(this.labelArguments, "labelArguments");
            this.labelArguments.Font = null;
            this.labelArguments.Name = "labelArguments";
            // 
            // textArgumentsFileRoute
            // 
            this.textArgumentsFileRoute.AccessibleDescription = null;
            this.textArgumentsFileRoute.AccessibleName = null;
            resources.ApplyResources(this.textArgumentsFileRoute, "textArgumentsFileRoute");
            this.textArgumentsFileRoute.BackgroundImage = null;
            this.textArgumentsFileRoute.Font = null;
            this.textArgumentsFileRoute.Name = "textArgumentsFileRoute";
            this.textArgumentsFileRoute.ReadOnly = true;
            // 
            // checkBoxUseFromFile
            // 
            this.checkBoxUseFromFile.AccessibleDescription = null;
            this.checkBoxUseFromFile.AccessibleName = null;
            resources.ApplyResources(this.checkBoxUseFromFile, "checkBoxUseFromFile");
            this.checkBoxUseFromFile.BackgroundImage = null;
            this.checkBoxUseFromFile.Font = null;
            this.checkBoxUseFromFile.Name = "checkBoxUseFromFile";
            this.checkBoxUseFromFile.UseVisualStyleBackColor = true;
            this.checkBoxUseFromFile.CheckedChanged += new System.EventHandler(this.checkBoxUseFromFile_CheckedChanged);
            // 
            // listAssemblies
            // 
            this.listAssemblies.AccessibleDescription = null;
            this.listAssemblies.AccessibleName = null;
            resources.ApplyResources(this.listAssemblies, "listAssemblies");
            this.listAssemblies.BackgroundImage = null;
            this.listAssemblies.CheckBoxes = true;
            this.listAssemblies.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.OnlyHeader});
            this.listAssemblies.Font = null;
            this.listAssemblies.FullRowSelect = true;
            this.listAssemblies.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listAssemblies.Name = "listAssemblies";
            this.listAssemblies.UseCompatibleStateImageBehavior = false;
            this.listAssemblies.View = System.Windows.Forms.View.Details;
            this.listAssemblies.SelectedIndexChanged += new System.EventHandler(this.listAssemblies_SelectedIndexChanged);
            // 
            // OnlyHeader
            // 
            resources.ApplyResources(this.OnlyHeader, "OnlyHeader");
            // 
            // buttonDelete
            // 
            this.buttonDelete.AccessibleDescription = null;
            this.buttonDelete.AccessibleName = null;
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.BackgroundImage = null;
            this.buttonDelete.Font = null;
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // textArguments
            // 
            this.textArguments.AccessibleDescription = null;
            this.textArguments.AccessibleName = null;
            resources.ApplyResources(this.textArguments, "textArguments");
            this.textArguments.BackgroundImage = null;
            this.textArguments.Font = null;
            this.textArguments.Name = "textArguments";
            // 
            // checkBoxUseArguments
            // 
            this.checkBoxUseArguments.AccessibleDescription = null;
            this.checkBoxUseArguments.AccessibleName = null;
            resources.ApplyResources(this.checkBoxUseArguments, "checkBoxUseArguments");
            this.checkBoxUseArguments.BackgroundImage = null;
            this.checkBoxUseArguments.Font = null;
            this.checkBoxUseArguments.Name = "checkBoxUseArguments";
            this.checkBoxUseArguments.UseVisualStyleBackColor = true;
            this.checkBoxUseArguments.CheckedChanged += new System.EventHandler(this.checkBoxUseArguments_CheckedChanged);
            // 
            // comboStartRoute
            // 
            this.comboStartRoute.AccessibleDescription = null;
            this.comboStartRoute.AccessibleName = null;
            resources.ApplyResources(this.comboStartRoute, "comboStartRoute");
            this.comboStartRoute.BackgroundImage = null;
            this.comboStartRoute.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboStartRoute.Font = null;
            this.comboStartRoute.Name = "comboStartRoute";
            // 
            // buttonBrowseArgumentsFile
            // 
            this.buttonBrowseArgumentsFile.AccessibleDescription = null;
            this.buttonBrowseArgumentsFile.AccessibleName = null;
            resources.ApplyResources(this.buttonBrowseArgumentsFile, "buttonBrowseArgumentsFile");
            this.buttonBrowseArgumentsFile.BackgroundImage = null;
            this.buttonBrowseArgumentsFile.Font = null;
            this.buttonBrowseArgumentsFile.Name = "buttonBrowseArgumentsFile";
            this.buttonBrowseArgumentsFile.UseVisualStyleBackColor = true;
            this.buttonBrowseArgumentsFile.Click += new System.EventHandler(this.buttonBrowseArgumentsFile_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.AccessibleDescription = null;
            this.buttonAdd.AccessibleName = null;
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.BackgroundImage = null;
            this.buttonAdd.Font = null;
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // labelStartRoute
            // 
            this.labelStartRoute.AccessibleDescription = null;
            this.labelStartRoute.AccessibleName = null;
            resources.ApplyResources(this.labelStartRoute, "labelStartRoute");
            this.labelStartRoute.Font = null;
            this.labelStartRoute.Name = "labelStartRoute";
            // 
            // labelAssemblies
            // 
            this.labelAssemblies.AccessibleDescription = null;
            this.labelAssemblies.AccessibleName = null;
            resources.ApplyResources(this.labelAssemblies, "labelAssemblies");
            this.labelAssemblies.Font = null;
            this.labelAssemblies.Name = "labelAssemblies";
            // 
            // labelSettingsTitle
            // 
            this.labelSettingsTitle.AccessibleDescription = null;
            this.labelSettingsTitle.AccessibleName = null;
            resources.ApplyResources(this.labelSettingsTitle, "labelSettingsTitle");
            this.labelSettingsTitle.Name = "labelSettingsTitle";
            // 
            // pageSelectFile
            // 
            this.pageSelectFile.AccessibleDescription = null;
            this.pageSelectFile.AccessibleName = null;
            resources.ApplyResources(this.pageSelectFile, "pageSelectFile");
            this.pageSelectFile.BackgroundImage = null;
            this.pageSelectFile.Controls.Add(this.buttonIFPBrowse);
            this.pageSelectFile.Controls.Add(this.textIFPFileRoute);
            this.pageSelectFile.Controls.Add(this.labelIFPFile);
            this.pageSelectFile.Controls.Add(this.labelSelectFileTitle);
            this.pageSelectFile.Description = "Thank you for using the Sample Wizard.\nPress OK to exit.";
            this.pageSelectFile.Font = null;
            this.pageSelectFile.Name = "pageSelectFile";
            this.pageSelectFile.Style = DotNetProfilerGUI.Wizard.WizardPageStyle.Finish;
            this.pageSelectFile.Title = "Sample Wizard has finished";
            // 
            // buttonIFPBrowse
            // 
            this.buttonIFPBrowse.AccessibleDescription = null;
            this.buttonIFPBrowse.AccessibleName = null;
            resources.ApplyResources(this.buttonIFPBrowse, "buttonIFPBrowse");
            this.buttonIFPBrowse.BackgroundImage = null;
            this.buttonIFPBrowse.Font = null;
            this.buttonIFPBrowse.Name = "buttonIFPBrowse";
            this.buttonIFPBrowse.UseVisualStyleBackColor = true;
            this.buttonIFPBrowse.Click += new System.EventHandler(this.buttonIFPBrowse_Click);
            // 
            // textIFPFileRoute
            // 
            this.textIFPFileRoute.AccessibleDescription = null;
            this.textIFPFileRoute.AccessibleName = null;
            resources.ApplyResources(this.textIFPFileRoute, "textIFPFileRoute");
            this.textIFPFileRoute.BackgroundImage = null;
            this.textIFPFileRoute.Font = null;
            this.textIFPFileRoute.Name = "textIFPFileRoute";
            this.textIFPFileRoute.ReadOnly = true;
            // 
            // labelIFPFile
            // 
            this.labelIFPFile.AccessibleDescription = null;
            this.labelIFPFile.AccessibleName = null;
            resources.ApplyResources(this.labelIFPFile, "labelIFPFile");
            this.labelIFPFile.Font = null;
            this.labelIFPFile.Name = "labelIFPFile";
            // 
            // labelSelectFileTitle
            // 
            this.labelSelectFileTitle.AccessibleDescription = null;
            this.labelSelectFileTitle.AccessibleName = null;
            resources.ApplyResources(this.labelSelectFileTitle, "labelSelectFileTitle");
            this.labelSelectFileTitle.Name = "labelSelectFileTitle";
            // 
            // pageWelcome
            // 
            this.pageWelcome.AccessibleDescription = null;
            this.pageWelcome.AccessibleName = null;
            resources.ApplyResources(this.pageWelcome, "pageWelcome");
            this.pageWelcome.BackgroundImage = null;
            this.pageWelcome.Controls.Add(this.radioOpen);
            this.pageWelcome.Controls.Add(this.radioStart);
            this.pageWelcome.Controls.Add(this.labelWelcomeTitle);
            this.pageWelcome.Description = "This wizard will guide you through the steps of performing a sample task.";
            this.pageWelcome.Font = null;
            this.pageWelcome.Name = "pageWelcome";
            this.pageWelcome.Style = DotNetProfilerGUI.Wizard.WizardPageStyle.Welcome;
            this.pageWelcome.Title = "Welcome to the Sample  Wizard";
            // 
            // radioOpen
            // 
            this.radioOpen.AccessibleDescription = null;
            this.radioOpen.AccessibleName = null;
            resources.ApplyResources(this.radioOpen, "radioOpen");
            this.radioOpen.BackgroundImage = null;
            this.radioOpen.Font = null;
            this.radioOpen.Name = "radioOpen";
            this.radioOpen.UseVisualStyleBackColor = true;
            this.radioOpen.CheckedChanged += new System.EventHandler(this.radioOpen_CheckedChanged);
            // 
            // radioStart
            // 
            this.radioStart.AccessibleDescription = null;
            this.radioStart.AccessibleName = null;
            resources.ApplyResources(this.radioStart, "radioStart");
            this.radioStart.BackgroundImage = null;
            this.radioStart.Checked = true;
            this.radioStart.Font = null;
            this.radioStart.Name = "radioStart";
            this.radioStart.TabStop = true;
            this.radioStart.UseVisualStyleBackColor = true;
            this.radioStart.CheckedChanged += new System.EventHandler(this.radioStart_CheckedChanged);
            // 
            // labelWelcomeTitle
            // 
            this.labelWelcomeTitle.AccessibleDescription = null;
            this.labelWelcomeTitle.AccessibleName = null;
            resources.ApplyResources(this.labelWelcomeTitle, "labelWelcomeTitle");
            this.labelWelcomeTitle.Name = "labelWelcomeTitle";
            // 
            // SettingsWizard
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.sWizard);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsWizard";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SettingsWizard_FormClosing);
            this.sWizard.ResumeLayout(false);
            this.pageSettings.ResumeLayout(false);
            this.pageSettings.PerformLayout();
            this.pageSelectFile.ResumeLayout(false);
            this.pageSelectFile.PerformLayout();
            this.pageWelcome.ResumeLayout(false);
            this.pageWelcome.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion

		public SettingsWizard()
		{
			InitializeComponent();
            
            // Fits the single headerless column to the item texts; the same call follows adds and
            // deletes so long file names stay visible.
            OnlyHeader.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);

            // Runs after InitializeComponent because it fills controls and dialogs created there.
            LoadUserDataFromConfig();

            // InitializeComponent registers all three pages; removing the IFP page leaves welcome
            // plus settings, with radioStart checked by default, and the radio handlers later swap
            // whichever page sits at index 1.
            sWizard.Pages.Remove(pageSelectFile);
		}

        private void sWizard_AfterSwitchPages(object sender, Wizard.Wizard.AfterSwitchPagesEventArgs e)
		{
            // Recentres the form after every page change.
            CenterToScreen();
		}

		private void sWizard_BeforeSwitchPages(object sender, Wizard.Wizard.BeforeSwitchPagesEventArgs e)
		{
		}

		private void sWizard_Cancel(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void sWizard_Finish(object sender, System.EventArgs e)
		{
            // Only records the press; the real work waits for FormClosing so a validation failure
            // can still cancel the close.
            bFinishPressed = true;
		}

		private void sWizard_Help(object sender, System.EventArgs e)
		{
		}

        private void radioStart_CheckedChanged(object sender, System.EventArgs e)
        {
            if (radioStart.Checked)
            {
                // Index 1 is the page after welcome; assigning replaces it rather than inserting,
                // so the page count stays at two.
                sWizard.Pages[1] = pageSettings;
            }
        }

        private void radioOpen_CheckedChanged(object sender, System.EventArgs e)
        {
            if (radioOpen.Checked)
            {
                sWizard.Pages[1] = pageSelectFile;
            }
        }

        private void FinalizeSettingsWizard()
        {
            // ReInitialize runs before any field below is written, so this run's values are the
            // ones left in the singleton.
            Singleton<SessionSettings>.Instance.ReInitialize();

            Singleton<SessionSettings>.Instance.IsFileOpened = radioOpen.Checked;

            if (radioStart.Checked)
            {
                // An empty list and a list with nothing checked give the same error; each throw
                // reaches FormClosing, which shows it and keeps the dialog open.
                if (0 == listAssemblies.Items.Count)
                {
                    throw new Exception(Properties.Resources.IDS_ER_NO_ONE_ASSEMBLY);
                }

                if (0 == listAssemblies.CheckedItems.Count)
                {
                    throw new Exception(Properties.Resources.IDS_ER_NO_ONE_ASSEMBLY);
                }

                // With the DropDownList style, Text is empty only when nothing is selected, so
                // this check also keeps the SelectedItem cast below from yielding null.
                if (0 == comboStartRoute.Text.Length)
                {
                    throw new Exception(Properties.Resources.IDS_ER_START_ROUTE_NOT_SELECTED);
                }

                foreach (ListViewItem item in listAssemblies.Items)
                {
                    if (item.Checked)
                    {
                        // Item Name holds the full path while Text holds only the file name, so
                        // the session receives full paths of the checked items.
                        Singleton<SessionSettings>.Instance.Assemblies.Add(item.Name);
                    }
                }

                Singleton<SessionSettings>.Instance.StartFileRoute =
                    string.Copy((comboStartRoute.SelectedItem as RouteStringPair).FullRoute);
                // The start executable's folder becomes the working directory; e.g.
                // C:\Tools\app.exe gives C:\Tools.
                Singleton<SessionSettings>.Instance.WorkingDirRoute = Path.GetDirectoryName(Singleton<SessionSettings>.Instance.StartFileRoute);
                Singleton<SessionSettings>.Instance.IsArgsUsed = checkBoxUseArguments.Checked;
                Singleton<SessionSettings>.Instance.IsFromFileUsed = checkBoxUseFromFile.Checked;
                // The argument text is copied whatever the checkbox states; IsArgsUsed and
                // IsFromFileUsed are stored alongside it.
                Singleton<SessionSettings>.Instance.CommandLineArgs = string.Copy(textArguments.Text);
            }
            else
            {
                // The IFP branch needs only a chosen file; assemblies and arguments are not
                // written in this case.
                if (0 == textIFPFileRoute.Text.Length)
                {
                    throw new Exception(Properties.Resources.IDS_ER_IFP_FILE_NOT_SELECTED);
                }

                Singleton<SessionSettings>.Instance.OpenIFPFileRoute = string.Copy(textIFPFileRoute.Text);
            }

            // Reached only after every check has passed, so a rejected Finish leaves the stored
            // user settings untouched.
            SaveUserDataToConfig();
        }

        private void SettingsWizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (bFinishPressed)
            {
                try
                {
                    FinalizeSettingsWizard();
                }
			    catch(Exception ex)
			    {
				    MessageBox.Show(ex.Message,
                        Properties.Resources.IDS_ERROR_TITLE,
					    MessageBoxButtons.OK,
					    MessageBoxIcon.Error);

                    // Cancelling the close keeps the wizard and its input on screen so the error
                    // can be fixed and Finish pressed again.
                    e.Cancel = true;
			    }
                
                // Cleared in both outcomes, so a later close by another route does not validate
                // again.
                bFinishPressed = false;
            }
        }

        private void buttonAdd_Click(object sender, System.EventArgs e)
        {
            DialogResult dlgResult = openAssemblyDialog.ShowDialog();

            if (DialogResult.OK == dlgResult)
            {
                foreach (string strRoute in openAssemblyDialog.FileNames)
                {
                    try
                    {
                        // Files picked in the dialog are added checked; an error on one file is
                        // shown and the loop moves on to the next.
                        AddNewAssembly(strRoute, /*bCheck*/ true);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message,
                        Properties.Resources.IDS_ERROR_TITLE,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    }
                }

                // Refreshes the Delete button and argument controls for the new list.
                SetControlsEnableState();
            }
        }

        private void DeleteAssemblyFromComboBox(string strRoute)
        {
            foreach (RouteStringPair item in comboStartRoute.Items)
            {
                if (item.FullRoute == strRoute)
                {
                    // Removes only the first pair whose FullRoute matches; the break stops
                    // enumerating right after the collection changes.
                    comboStartRoute.Items.Remove(item);
                    break;
                }
            }

            // Selects the last remaining entry; with none left, Count - 1 is -1, which clears the
            // selection.
            comboStartRoute.SelectedIndex = comboStartRoute.Items.Count - 1;
        }

        private void buttonDelete_Click(object sender, System.EventArgs e)
        {
            if (0 == listAssemblies.SelectedIndices.Count)
            {
                return;
            }

            foreach (ListViewItem item in listAssemblies.SelectedItems)
            {
                // The combo entry is matched by the item's Name, the full path it was added with.
                DeleteAssemblyFromComboBox(item.Name);
                listAssemblies.Items.Remove(item);
            }

            OnlyHeader.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);

            SetControlsEnableState();
        }

        private void AddNewAssembly(string strRoute, bool bCheck)
        {
            // The combo box gets an entry only when the list accepted the path, so duplicate or
            // rejected files never appear as start options.
            if (!AddAssemblyToListView(strRoute, bCheck))
            {
                return;
            }
            AddAssemblyToComboBox(strRoute);
        }

        private bool AddAssemblyToListView(string strRoute, bool bCheck)
        {
            try
            {
                // Find searches by the Name key, set below to the full path, so the same path
                // twice reports a duplicate, while different paths with the same file name are
                // both accepted.
                if (0 != listAssemblies.Items.Find(strRoute, true).Length)
                {
                    throw new Exception(string.Format(Properties.Resources.IDS_ER_DUPLICATE_ASSEMBLY,
                        strRoute));
                }

                // The check mark ends up following whether the file exists, and only existing
                // files are tested for managed code; a missing file is still listed, unchecked.
                bCheck = File.Exists(strRoute);

                if (bCheck && !ImageUtility.IsManaged(strRoute))
                {
                    throw new Exception(string.Format(Properties.Resources.IDS_ER_WRONG_MANAGED_ASSEMBLY, strRoute));
                }
            }
            catch (Exception ex)
            {
                // Errors are shown here and reported as false instead of thrown, so a loading loop
                // carries on with the next path.
                MessageBox.Show(ex.Message,
                    Properties.Resources.IDS_ERROR_TITLE,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                return false;
            }

            ListViewItem item = new ListViewItem();

            item.Name = strRoute;
            item.Text = Path.GetFileName(strRoute);
            item.Checked = bCheck;

            listAssemblies.Items.Add(item);

            OnlyHeader.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);

            return true;
        }

        private void AddAssemblyToComboBox(string strRoute)
        {
            // Only paths whose extension equals the resource's executable extension become start
            // options; string == makes this an exact, case-sensitive match.
            if (Properties.Resources.IDS_EXTENSION_EXE == Path.GetExtension(strRoute))
            {
                try
                {
                    if (!ImageUtility.IsPE(strRoute))
                    {
                        throw new Exception(string.Format(Properties.Resources.IDS_ER_WRONG_PE_ASSEMBLY, strRoute));
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message,
                        Properties.Resources.IDS_ERROR_TITLE,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                    return;
                }

                RouteStringPair pair = new RouteStringPair(strRoute);

                // Items.Add returns the new index, so the executable just added becomes the
                // selection.
                comboStartRoute.SelectedIndex = comboStartRoute.Items.Add(pair);
            }
        }

        private void LoadAssemblyRoutes()
        {
            StringCollection assemblies;
            bool bCheck;
            // In command-line mode the list comes from the session with every entry checked;
            // otherwise it comes from saved settings, unchecked unless marked.
            bool bIsCmdLineMode = Singleton<SessionSettings>.Instance.IsCmdLineMode;

            if (bIsCmdLineMode)
            {
                assemblies = Singleton<SessionSettings>.Instance.Assemblies;
                bCheck = true;
            }
            else
            {
                assemblies = Properties.Settings.Default.AssemblyRoutes;
                bCheck = false;
            }

            // Both controls are cleared first so a reload never duplicates entries.
            listAssemblies.Items.Clear();
            comboStartRoute.Items.Clear();

            if (null == assemblies)
            {
                return;
            }

            if (0 == assemblies.Count)
            {
                return;
            }

            foreach (string strRoute in assemblies)
            {
                // A trailing '*' is the saved marker for a checked entry; e.g. "C:\lib\a.dll*" is
                // added as C:\lib\a.dll with a check requested.
                if (strRoute.EndsWith("*"))
                {
                    AddNewAssembly(strRoute.TrimEnd('*'), true);
                }
                else
                {
                    AddNewAssembly(strRoute, bCheck);
                }
            }

            //Initialize choose dialog
            openAssemblyDialog.InitialDirectory = Path.GetDirectoryName(assemblies[assemblies.Count - 1].TrimEnd('*'));
            // Together with the line above, points the browse dialog at the last stored entry with
            // its '*' marker removed.
            openAssemblyDialog.FileName = Path.GetFileName(assemblies[assemblies.Count - 1].TrimEnd('*'));
        }

        private void LoadCommandLineArguments()
        {
            checkBoxUseArguments.Checked = Properties.Settings.Default.IsArgumentsUsed;
            checkBoxUseFromFile.Checked = Properties.Settings.Default.IsArgumentsFromFile;

            string strArgumentsFileRoute = Properties.Settings.Default.ArgumentsFileRoute;

            // With no stored arguments file, the stored text is shown only when file mode is off;
            // in file mode the text box stays empty.
            if (0 == strArgumentsFileRoute.Length)
            {
                if (!Properties.Settings.Default.IsArgumentsFromFile)
                {
                    textArguments.Text = Properties.Settings.Default.CommandLineArguments;
                }

                return;
            }

            openArgumentsDialog.InitialDirectory = Path.GetDirectoryName(strArgumentsFileRoute);
            openArgumentsDialog.FileName = Path.GetFileName(strArgumentsFileRoute);

            textArgumentsFileRoute.Text = strArgumentsFileRoute;

            if (Properties.Settings.Default.IsArgumentsFromFile)
            {
                // File mode shows the file's content, which is null if the file is gone.
                textArguments.Text = ReadArgumentsFileRoute(strArgumentsFileRoute);
            }
            else
            {
                textArguments.Text = Properties.Settings.Default.CommandLineArguments;
            }
        }

        private string ReadArgumentsFileRoute(string strArgumentsFileRoute)
        {
            // Returns null for a missing file and also for an empty one, where Read returns 0.
            if (!File.Exists(strArgumentsFileRoute))
            {
                return null;
            }

            using (FileStream fileStream = File.OpenRead(strArgumentsFileRoute))
            {
                // The buffer is sized to the whole file and decoded as UTF-8 in one go.
                byte[] arrbyContent = new byte[fileStream.Length];

                UTF8Encoding utf8 = new UTF8Encoding(true);

                if (fileStream.Read(arrbyContent, 0, arrbyContent.Length) > 0)
                {
                    return utf8.GetString(arrbyContent);
                }
            }

            return null;
        }

        private void LoadIFPFileRoute()
        {
            string strRoute = Properties.Settings.Default.IFPFileRoute;

            // An empty stored path leaves the dialog defaults and the text box as they are.
            if (0 == strRoute.Length)
            {
                return;
            }

            openIFPDialog.InitialDirectory = Path.GetDirectoryName(strRoute);
            openIFPDialog.FileName = Path.GetFileName(strRoute);

            textIFPFileRoute.Text = strRoute;
        }

        private void LoadSelectedExeFileRoute()
        {
            // Must run after LoadAssemblyRoutes, which fills the combo box; the match is on each
            // item's ToString text, and if nothing matches the selection made while loading stays.
            string strRoute = Properties.Settings.Default.SelectedExeFileRoute;

            foreach (object item in comboStartRoute.Items)
            {
                if (item.ToString() == strRoute)
                {
                    comboStartRoute.SelectedItem = item;
                    break;
                }
            }
        }

        private void LoadStartExeFileRoute()
        {
            string strRoute = Properties.Settings.Default.StartExeFileRoute;

            // Only seeds the executable browse dialog; no combo entry is created here.
            if (0 == strRoute.Length)
            {
                return;
            }

            openEXEDialog.InitialDirectory = Path.GetDirectoryName(strRoute);
            openEXEDialog.FileName = Path.GetFileName(strRoute);
        }
        
        private void LoadUserDataFromConfig()
        {
            LoadAssemblyRoutes();
            LoadCommandLineArguments();
            LoadIFPFileRoute();
            LoadSelectedExeFileRoute();
            LoadStartExeFileRoute();

            // Runs last so visibility reflects the checkbox states just loaded.
            SetControlsEnableState();
        }

        private void SaveAssemblyRoutes()
        {
            // A collection is created when the setting holds none, so Clear and Add below have
            // something to work on.
            if (null == Properties.Settings.Default.AssemblyRoutes)
            {
                Properties.Settings.Default.AssemblyRoutes = new StringCollection();
            }

            //Clear list
            Properties.Settings.Default.AssemblyRoutes.Clear();

            //Save list
            foreach (ListViewItem item in listAssemblies.Items)
            {
                if (item.Checked)
                {
                    // Checked entries get a trailing '*', which LoadAssemblyRoutes strips and
                    // turns back into a check mark.
                    Properties.Settings.Default.AssemblyRoutes.Add(item.Name + '*');
                }
                else
                {
                    Properties.Settings.Default.AssemblyRoutes.Add(item.Name);
                }
            }
        }

        private void SaveCommandLineArguments()
        {
            Properties.Settings.Default.IsArgumentsUsed = checkBoxUseArguments.Checked;
            Properties.Settings.Default.IsArgumentsFromFile = checkBoxUseFromFile.Checked;

            // With arguments off only the two flags are written; the stored file path and text
            // keep their earlier values.
            if (!checkBoxUseArguments.Checked)
            {
                return;
            }

            // Only the value for the active mode is updated; the other stored value is left as it
            // was.
            if (checkBoxUseFromFile.Checked)
            {
                Properties.Settings.Default.ArgumentsFileRoute = textArgumentsFileRoute.Text;
            }
            else
            {
                Properties.Settings.Default.CommandLineArguments = textArguments.Text;
            }
        }

        private void SaveIFPFileRoute()
        {
            Properties.Settings.Default.IFPFileRoute = textIFPFileRoute.Text;
        }

        private void SaveSelectedExeFileRoute()
        {
            // For a DropDownList combo, Text is the selected item's display text, which
            // LoadSelectedExeFileRoute compares against ToString.
            Properties.Settings.Default.SelectedExeFileRoute = comboStartRoute.Text;
        }

        private void SaveUserDataToConfig()
        {
            SaveAssemblyRoutes();
            SaveCommandLineArguments();
            SaveIFPFileRoute();
            SaveSelectedExeFileRoute();

            // This one Save persists everything, including StartExeFileRoute set earlier by the
            // executable browse button.
            Properties.Settings.Default.Save();
        }

        private void SetControlsEnableState()
        {
            bool bIsArgsUsed = this.checkBoxUseArguments.Checked;

            // Turning arguments off also unchecks from-file; if that changes the box, its
            // CheckedChanged handler reloads the stored text and calls this method again, and the
            // inner call finds both boxes off and changes nothing more.
            if (!bIsArgsUsed)
            {
                checkBoxUseFromFile.Checked = false;
            }

            bool bIsArgsFromFile = this.checkBoxUseFromFile.Checked;
            bool bIsCmdLineMode = Singleton<SessionSettings>.Instance.IsCmdLineMode;
            
            checkBoxUseFromFile.Visible = bIsArgsUsed;

            textArguments.Visible = bIsArgsUsed;
            // In file mode the text shows the file content and cannot be edited; typed arguments
            // are editable only when not reading from a file.
            textArguments.ReadOnly = bIsArgsUsed && bIsArgsFromFile;
            
            labelArguments.Visible = bIsArgsUsed;

            buttonBrowseArgumentsFile.Visible = bIsArgsUsed && bIsArgsFromFile;
            textArgumentsFileRoute.Visible = bIsArgsUsed && bIsArgsFromFile;

            // In command-line mode the list comes from the session, so Add and Delete are hidden.
            buttonAdd.Visible = !bIsCmdLineMode;
            buttonDelete.Visible = !bIsCmdLineMode;
            // Delete is usable only while at least one row is selected.
            buttonDelete.Enabled = !(0 == listAssemblies.SelectedItems.Count);
        }

        private void checkBoxUseArguments_CheckedChanged(object sender, System.EventArgs e)
        {
            SetControlsEnableState();
        }

        private void checkBoxUseFromFile_CheckedChanged(object sender, System.EventArgs e)
        {
            if (checkBoxUseFromFile.Checked)
            {
                // Switching file mode on loads the file only when a path is already known;
                // otherwise the current text stays until a file is browsed.
                if (0 != textArgumentsFileRoute.Text.Length)
                {
                    textArguments.Text = ReadArgumentsFileRoute(textArgumentsFileRoute.Text);
                }
            }
            else
            {
                // Switching file mode off restores the saved CommandLineArguments setting rather
                // than the text currently shown.
                textArguments.Text = Properties.Settings.Default.CommandLineArguments;
            }

            SetControlsEnableState();
        }

        private void buttonOpenEXE_Click(object sender, System.EventArgs e)
        {
            DialogResult dlgResult = openEXEDialog.ShowDialog();

            if (DialogResult.OK == dlgResult)
            {
                // The chosen executable becomes a start option, subject to the extension and PE
                // checks, without joining the assembly list; its path also seeds the dialog next
                // time.
                AddAssemblyToComboBox(openEXEDialog.FileName);
                Properties.Settings.Default.StartExeFileRoute = openEXEDialog.FileName;
            }
        }

        private void buttonBrowseArgumentsFile_Click(object sender, System.EventArgs e)
        {
            DialogResult dlgResult = openArgumentsDialog.ShowDialog();

            if (DialogResult.OK == dlgResult)
            {
                string strARgumentsFileRoute = openArgumentsDialog.FileName;

                textArgumentsFileRoute.Text = strARgumentsFileRoute;
                // Loaded at once so the text box shows the chosen file's arguments.
                textArguments.Text = ReadArgumentsFileRoute(strARgumentsFileRoute);
            }
        }

        private void buttonIFPBrowse_Click(object sender, System.EventArgs e)
        {
            DialogResult dlgResult = openIFPDialog.ShowDialog();

            if (DialogResult.OK == dlgResult)
            {
                textIFPFileRoute.Text = openIFPDialog.FileName;
            }
        }

        private void listAssemblies_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Keeps the Delete button's enabled state in step with the selection.
            SetControlsEnableState();
        }
    }
}
