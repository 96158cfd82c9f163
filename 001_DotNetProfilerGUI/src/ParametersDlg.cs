/*
 * Lets the user pick two cut-off values for a profiling Session, a call count and a first-call
 * count, and shows the percent and number of methods the session then selects. The constructor
 * builds the controls, and InitializeControls reads the session maxima and the checkbox states
 * saved in the SessionSettings singleton, then runs a first recalculation. Trackbar scrolls
 * (batched by a 20 ms timer), validated text boxes, checkbox clicks and OK all end in
 * RecalculateValues, which calls SelectMethods and writes the pair back into both trackbars and
 * both text boxes so the four inputs agree.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using ClrProfilerManager.Kernel;
using DotNetProfilerGUI.Properties;

namespace DotNetProfilerGUI {
    internal sealed class ParametersDlg : Form {
        #region Private Members

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ParametersDlg));
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelMaxCalls = new System.Windows.Forms.Label();
            this.labelMaxFirsts = new System.Windows.Forms.Label();
            this.labelWholePercent = new System.Windows.Forms.Label();
            this.barMaxCalls = new System.Windows.Forms.TrackBar();
            this.barMaxFirsts = new System.Windows.Forms.TrackBar();
            this.labelWholePercentValue = new System.Windows.Forms.Label();
            this.labelSubTitle = new System.Windows.Forms.Label();
            this.labelMCLow = new System.Windows.Forms.Label();
            this.labelMCHight = new System.Windows.Forms.Label();
            this.labelMFLow = new System.Windows.Forms.Label();
            this.labelMFHight = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.timerRecalculate = new System.Windows.Forms.Timer(this.components);
            this.checkRecFirstCallCount = new DotNetProfilerGUI.UnCheckableBox();
            this.checkRecCallCount = new DotNetProfilerGUI.UnCheckableBox();
            this.textMaxFirsts = new DotNetProfilerGUI.DigitTextBox();
            this.textMaxCalls = new DotNetProfilerGUI.DigitTextBox();
            this.labelSelectedCount = new System.Windows.Forms.Label();
            this.labelSelectedCountValue = new System.Windows.Forms.Label();
            ((ISupportInitialize)(this.barMaxCalls)).BeginInit();
            ((ISupportInitialize)(this.barMaxFirsts)).BeginInit();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // labelMaxCalls
            // 
            resources.ApplyResources(this.labelMaxCalls, "labelMaxCalls");
            this.labelMaxCalls.Name = "labelMaxCalls";
            // 
            // labelMaxFirsts
            // 
            resources.ApplyResources(this.labelMaxFirsts, "labelMaxFirsts");
            this.labelMaxFirsts.Name = "labelMaxFirsts";
            // 
            // labelWholePercent
            // 
            resources.ApplyResources(this.labelWholePercent, "labelWholePercent");
            this.labelWholePercent.Name = "labelWholePercent";
            // 
            // barMaxCalls
            // 
            resources.ApplyResources(this.barMaxCalls, "barMaxCalls");
            this.barMaxCalls.LargeChange = 0;
            this.barMaxCalls.Maximum = 0;
            this.barMaxCalls.Name = "barMaxCalls";
            this.barMaxCalls.TickFrequency = 0;
            this.barMaxCalls.Scroll += new System.EventHandler(this.barMaxCalls_Scroll);
            // 
            // barMaxFirsts
            // 
            resources.ApplyResources(this.barMaxFirsts, "barMaxFirsts");
            this.barMaxFirsts.LargeChange = 0;
            this.barMaxFirsts.Maximum = 0;
            this.barMaxFirsts.Name = "barMaxFirsts";
            this.barMaxFirsts.TickFrequency = 0;
            this.barMaxFirsts.Scroll += new System.EventHandler(this.barMaxFirsts_Scroll);
            // 
            // labelWholePercentValue
            // 
            resources.ApplyResources(this.labelWholePercentValue, "labelWholePercentValue");
            this.labelWholePercentValue.Name = "labelWholePercentValue";
            // 
            // labelSubTitle
            // 
            resources.ApplyResources(this.labelSubTitle, "labelSubTitle");
            this.labelSubTitle.Name = "labelSubTitle";
            // 
            // labelMCLow
            // 
            resources.ApplyResources(this.labelMCLow, "labelMCLow");
            this.labelMCLow.Name = "labelMCLow";
            // 
            // labelMCHight
            // 
            resources.ApplyResources(this.labelMCHight, "labelMCHight");
            this.labelMCHight.Name = "labelMCHight";
            // 
            // labelMFLow
            // 
            resources.ApplyResources(this.labelMFLow, "labelMFLow");
            this.labelMFLow.Name = "labelMFLow";
            // 
            // labelMFHight
            // 
            resources.ApplyResources(this.labelMFHight, "labelMFHight");
            this.labelMFHight.Name = "labelMFHight";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // timerRecalculate
            // 
            this.timerRecalculate.Interval = 20;
            this.timerRecalculate.Tick += new System.EventHandler(this.timerRecalculate_Tick);
            // 
            // checkRecFirstCallCount
            // 
            resources.ApplyResources(this.checkRecFirstCallCount, "checkRecFirstCallCount");
            this.checkRecFirstCallCount.Checked = true;
            this.checkRecFirstCallCount.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkRecFirstCallCount.Name = "checkRecFirstCallCount";
            this.checkRecFirstCallCount.UseVisualStyleBackColor = true;
            this.checkRecFirstCallCount.Click += new System.EventHandler(this.checkRecFirstCallCount_Click);
            // 
            // checkRecCallCount
            // 
            resources.ApplyResources(this.checkRecCallCount, "checkRecCallCount");
            this.checkRecCallCount.Checked = true;
            this.checkRecCallCount.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkRecCallCount.Name = "checkRecCallCount";
            this.checkRecCallCount.UseVisualStyleBackColor = true;
            this.checkRecCallCount.Click += new System.EventHandler(this.checkRecCallCount_Click);
            // 
            // textMaxFirsts
            // 
            resources.ApplyResources(this.textMaxFirsts, "textMaxFirsts");
            this.textMaxFirsts.Name = "textMaxFirsts";
            this.textMaxFirsts.Validated += new System.EventHandler(this.textMaxFirsts_Validated);
            // 
            // textMaxCalls
            // 
            resources.ApplyResources(this.textMaxCalls, "textMaxCalls");
            this.textMaxCalls.Name = "textMaxCalls";
            this.textMaxCalls.Validated += new System.EventHandler(this.textMaxCalls_Validated);
            // 
            // labelSelectedCount
            // 
            resources.ApplyResources(this.labelSelectedCount, "labelSelectedCount");
            this.labelSelectedCount.Name = "labelSelectedCount";
            // 
            // labelSelectedCountValue
            // 
            resources.ApplyResources(this.labelSelectedCountValue, "labelSelectedCountValue");
            this.labelSelectedCountValue.Name = "labelSelectedCountValue";
            // 
            // ParametersDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkRecFirstCallCount);
            this.Controls.Add(this.checkRecCallCount);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelMFHight);
            this.Controls.Add(this.labelMCHight);
            this.Controls.Add(this.labelMFLow);
            this.Controls.Add(this.labelMCLow);
            this.Controls.Add(this.labelSubTitle);
            this.Controls.Add(this.textMaxFirsts);
            this.Controls.Add(this.textMaxCalls);
            this.Controls.Add(this.labelSelectedCountValue);
            this.Controls.Add(this.labelWholePercentValue);
            this.Controls.Add(this.barMaxFirsts);
            this.Controls.Add(this.barMaxCalls);
            this.Controls.Add(this.labelSelectedCount);
            this.Controls.Add(this.labelWholePercent);
            this.Controls.Add(this.labelMaxFirsts);
            this.Controls.Add(this.labelMaxCalls);
            this.Controls.Add(this.labelTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ParametersDlg";
            this.ShowInTaskbar = false;
            ((ISupportInitialize)(this.barMaxCalls)).EndInit();
            ((ISupportInitialize)(this.barMaxFirsts)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion

        #region ParametersDlg Constructor

        /// <summary>
        /// InitializeComponent has to run first because InitializeControls sets properties on the
        /// controls it creates, and currentSession must be assigned before InitializeControls reads
        /// from it.
        /// </summary>
        public ParametersDlg(Session curSession) {
            InitializeComponent();

            currentSession = curSession;
            InitializeControls();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes all dialog controls.
        /// </summary>
        private void InitializeControls() {
            int maxCallCount = currentSession.GetMaxCallCount();
            int maxFirstCount = currentSession.GetMaxFirstCallCount();

            // These ranges replace the designer's zero maxima. A TickFrequency equal to the
            // maximum leaves ticks only at the two ends, and LargeChange is an eighth of the range
            // by integer division: a maximum of 800 gives steps of 100, and one below 8 gives 0.
            barMaxCalls.Maximum = maxCallCount;
            barMaxCalls.TickFrequency = maxCallCount;
            barMaxCalls.LargeChange = maxCallCount / 8;

            barMaxFirsts.Maximum = maxFirstCount;
            barMaxFirsts.TickFrequency = maxFirstCount;
            barMaxFirsts.LargeChange = maxFirstCount / 8;

            labelMCHight.Text = Convert.ToString(maxCallCount);
            labelMFHight.Text = Convert.ToString(maxFirstCount);

            textMaxCalls.MaxValue = maxCallCount;
            textMaxFirsts.MaxValue = maxFirstCount;

            bool recommendedCallCount = Singleton<SessionSettings>.Instance.RecomendedCallCount;
            bool recommendedFirstCount = Singleton<SessionSettings>.Instance.RecomendedFirstCount;

            checkRecCallCount.Checked = recommendedCallCount;
            checkRecFirstCallCount.Checked = recommendedFirstCount;

            // The dialog starts from the session's current counts. Each count is replaced by its
            // recommended value when its own box is checked, independently of the other.
            int nCurCallCount = currentSession.GetCurrentCallCount();
            int nCurFirstCount = currentSession.GetCurrentFirstCallCount();
            if (recommendedCallCount) nCurCallCount = currentSession.GetRecommendedCallCount();
            if (recommendedFirstCount) nCurFirstCount = currentSession.GetRecommendedFirstCallCount();

            // Both values must lie between 0 and the maxima set above, because RecalculateValues
            // assigns them to TrackBar.Value, which throws ArgumentOutOfRangeException outside
            // Minimum..Maximum.
            RecalculateValues(nCurCallCount, nCurFirstCount);

            SetControlsEnableState();
        }

        /// <summary>
        /// Enables and disables controls corresponding to check-boxes states.
        /// </summary>
        private void SetControlsEnableState() {
            // A checked box means the recommended value is in use, so that count's trackbar, text
            // box and range labels are disabled; each box governs only its own count.
            bool recommendedCallCount = checkRecCallCount.Checked;
            bool recommendedFirstCount = checkRecFirstCallCount.Checked;

            barMaxCalls.Enabled = !recommendedCallCount;
            textMaxCalls.Enabled = !recommendedCallCount;
            labelMCLow.Enabled = !recommendedCallCount;
            labelMCHight.Enabled = !recommendedCallCount;

            barMaxFirsts.Enabled = !recommendedFirstCount;
            textMaxFirsts.Enabled = !recommendedFirstCount;
            labelMFLow.Enabled = !recommendedFirstCount;
            labelMFHight.Enabled = !recommendedFirstCount;

        }

        /// <summary>
        /// RecalculateValues writes the trackbars on every change, so they hold the latest pair,
        /// which is reapplied before the checkbox states are saved for the next opening.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e) {
            // recalculate values
            RecalculateValues(barMaxCalls.Value, barMaxFirsts.Value);
            // change settings
            Singleton<SessionSettings>.Instance.RecomendedCallCount = checkRecCallCount.Checked;
            Singleton<SessionSettings>.Instance.RecomendedFirstCount = checkRecFirstCallCount.Checked;
            // exit
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Scroll fires many times while the thumb is dragged. Starting the timer only when it is
        /// idle folds these into one recalculation per 20 ms, using the bar values current at the
        /// tick.
        /// </summary>
        private void barMaxCalls_Scroll(object sender, EventArgs e) {
            if (!timerRecalculate.Enabled) {
                timerRecalculate.Start();
            }
        }

        private void barMaxFirsts_Scroll(object sender, EventArgs e) {
            if (!timerRecalculate.Enabled) {
                timerRecalculate.Start();
            }
        }

        /// <summary>
        /// Stopping first makes the timer one-shot; the next Scroll restarts it.
        /// </summary>
        private void timerRecalculate_Tick(object sender, EventArgs e) {
            timerRecalculate.Stop();
            RecalculateValues(barMaxCalls.Value, barMaxFirsts.Value);
        }

        /// <summary>
        /// Setting TrackBar.Value from code does not raise Scroll, so writing the values back here
        /// does not restart the timer.
        /// </summary>
        private void RecalculateValues(int nCurCallCount, int nCurFirstCallCount) {
            // The cast drops any fractional part, so a result of 42.9 is shown as "42 %".
            int nWholePercent = (int)currentSession.SelectMethods(nCurCallCount, nCurFirstCallCount);
            labelWholePercentValue.Text = string.Format("{0} {1}", nWholePercent, PERCENT);
            int nSelected = currentSession.GetSelectedMethodCount();
            labelSelectedCountValue.Text = string.Format("{0}", nSelected);
            barMaxCalls.Value = nCurCallCount;
            barMaxFirsts.Value = nCurFirstCallCount;
            textMaxCalls.Text = Convert.ToString(nCurCallCount, 10);
            textMaxFirsts.Text = Convert.ToString(nCurFirstCallCount, 10);
        }

        /// <summary>
        /// Both boxes are parsed, so the box that did not change supplies its current value.
        /// </summary>
        private void textMaxCalls_Validated(object sender, EventArgs e) {
            RecalculateValues(Convert.ToInt32(textMaxCalls.Text), Convert.ToInt32(textMaxFirsts.Text));
        }

        private void textMaxFirsts_Validated(object sender, EventArgs e) {
            RecalculateValues(Convert.ToInt32(textMaxCalls.Text), Convert.ToInt32(textMaxFirsts.Text));
        }

        /// <summary>
        /// Only a checked box moves the call count to the recommended value, and the first-call
        /// count is kept from its trackbar. Unchecking keeps the current value and re-enables the
        /// manual controls.
        /// </summary>
        private void checkRecCallCount_Click(object sender, EventArgs e) {
            if (checkRecCallCount.Checked) {
                RecalculateValues(currentSession.GetRecommendedCallCount(), barMaxFirsts.Value);
            }
            SetControlsEnableState();
        }

        private void checkRecFirstCallCount_Click(object sender, EventArgs e) {
            if (checkRecFirstCallCount.Checked) {
                RecalculateValues(barMaxCalls.Value, currentSession.GetRecommendedFirstCallCount());
            }
            SetControlsEnableState();
        }
        #endregion

        #region Private Members
        private Label labelTitle;
        private Label labelMaxCalls;
        private Label labelMaxFirsts;
        private Label labelWholePercent;
        private TrackBar barMaxCalls;
        private TrackBar barMaxFirsts;
        private UnCheckableBox checkRecCallCount;
        private UnCheckableBox checkRecFirstCallCount;
        private Label labelWholePercentValue;
        private DigitTextBox textMaxCalls;
        private DigitTextBox textMaxFirsts;
        private Label labelSubTitle;
        private Label labelMCLow;
        private Label labelMCHight;
        private Label labelMFLow;
        private Label labelMFHight;
        private Timer timerRecalculate;
        private Button buttonOK;
        private Button buttonCancel;
        private Label labelSelectedCount;
        private Label labelSelectedCountValue;

        private Session currentSession;

        private const string PERCENT = "%";

        #endregion
    }
}
