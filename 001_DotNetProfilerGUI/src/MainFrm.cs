/*
 * Runs the main profiler window: each toolbar button hands a profiler engine method to
 * ExecuteEngine, which runs it, reports any error other than a user cancel, and on success
 * BuildTree redraws the method tree. The shared SessionSettings singleton holds the session state,
 * and EnableControls reads it back after every DoLock and DoUnlock so that buttons, status text
 * and cursor match it. Search text is applied 500 ms after the last edit by timerSearch, or at
 * once on Enter, on a list pick or on the search button. Profiler events that arrive on other
 * threads are passed to the UI thread with BeginInvoke and then waited on with EndInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DotNetProfilerGUI.Properties;
using ClrProfilerManager.Kernel;

namespace DotNetProfilerGUI
{
    /// <summary>
    /// Главное окно приложения, реализующее механизм взаимодействия пользователя и
    /// инструмента.
    /// </summary>
    public class MainFrm : Form
    {
        private IContainer components;
        private ProfilerTreeView treeView;
        private ToolStripContainer toolContainer;
        private ToolStrip tbNew;
        private ToolStripButton btnNew;
        private ToolStripLabel labelSearch;
        private HistoryComboBox comboSearch;
        private ToolStripButton btnSearch;
        private ToolStripButton btnChecked;
        private ToolStripSeparator sprt1;
        private ToolStripButton btnStart;
        private ToolStripButton btnStop;
        private ToolStripButton btnPause;
        private ToolStripButton btnSnapshot;
        private ToolStripSeparator sprt2;
        private ToolStripButton btnRefresh;
        private ToolStripButton btnSave;
        private ToolStripSeparator sprt3;
        private StatusStrip statusBar;
        private ToolStripStatusLabel labelStatus;
        private ImageList imgListItemType;
        private System.Windows.Forms.Timer timerSearch;

        /// <summary>
        /// Created once in the constructor and used by every button handler, by the close handler
        /// and by the profiler event handlers.
        /// </summary>
        private ProfilerEngine profilerEngine = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides the layout, wires each button's Click handler, sets timerSearch to a 500 ms
        /// interval as the typing delay, and sets the image keys assembly, class and method at
        /// indices 0 to 2 of the tree's image list.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainFrm));
            this.toolContainer = new ToolStripContainer();
            this.statusBar = new StatusStrip();
            this.labelStatus = new ToolStripStatusLabel();
            this.imgListItemType = new ImageList(this.components);
            this.tbNew = new ToolStrip();
            this.btnNew = new ToolStripButton();
            this.sprt3 = new ToolStripSeparator();
            this.labelSearch = new ToolStripLabel();
            this.btnSearch = new ToolStripButton();
            this.btnChecked = new ToolStripButton();
            this.sprt1 = new ToolStripSeparator();
            this.btnStart = new ToolStripButton();
            this.btnStop = new ToolStripButton();
            this.btnPause = new ToolStripButton();
            this.btnSnapshot = new ToolStripButton();
            this.sprt2 = new ToolStripSeparator();
            this.btnRefresh = new ToolStripButton();
            this.btnSave = new ToolStripButton();
            this.timerSearch = new System.Windows.Forms.Timer(this.components);
            this.treeView = new ProfilerTreeView();
            this.comboSearch = new HistoryComboBox(this.components);
            this.toolContainer.BottomToolStripPanel.SuspendLayout();
            this.toolContainer.ContentPanel.SuspendLayout();
            this.toolContainer.TopToolStripPanel.SuspendLayout();
            this.toolContainer.SuspendLayout();
            this.statusBar.SuspendLayout();
            this.tbNew.SuspendLayout();
            this.SuspendLayout();
            //
            // toolContainer
            //
            this.toolContainer.BottomToolStripPanel.Controls.Add(this.statusBar);
            resources.ApplyResources(this.toolContainer.ContentPanel, "toolContainer.ContentPanel");
            this.toolContainer.ContentPanel.Controls.Add(this.treeView);
            resources.ApplyResources(this.toolContainer, "toolContainer");
            this.toolContainer.Name = "toolContainer";
            this.toolContainer.TopToolStripPanel.Controls.Add(this.tbNew);
            //
            // statusBar
            //
            resources.ApplyResources(this.statusBar, "statusBar");
            this.statusBar.Items.AddRange(new ToolStripItem[] {
                this.labelStatus});
            this.statusBar.Name = "statusBar";
            //
            // labelStatus
            //
            this.labelStatus.Name = "labelStatus";
            resources.ApplyResources(this.labelStatus, "labelStatus");
            //
            // imgListItemType
            //
            this.imgListItemType.ImageStream = ((ImageListStreamer)(resources.GetObject("imgListItemType.ImageStream")));
            this.imgListItemType.TransparentColor = Color.Transparent;
            this.imgListItemType.Images.SetKeyName(0, "assembly.bmp");
            this.imgListItemType.Images.SetKeyName(1, "class.bmp");
            this.imgListItemType.Images.SetKeyName(2, "method.bmp");
            //
            // tbNew
            //
            resources.ApplyResources(this.tbNew, "tbNew");
            this.tbNew.GripStyle = ToolStripGripStyle.Hidden;
            this.tbNew.Items.AddRange(new ToolStripItem[] {
                this.btnNew,
                this.sprt3,
                this.labelSearch,
                this.comboSearch,
                this.btnSearch,
                this.btnChecked,
                this.sprt1,
                this.btnStart,
                this.btnStop,
                this.btnPause,
                this.btnSnapshot,
                this.sprt2,
                this.btnRefresh,
                this.btnSave});
            this.tbNew.Name = "tbNew";
            //
            // btnNew
            //
            resources.ApplyResources(this.btnNew, "btnNew");
            this.btnNew.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnNew.Margin = new Padding(2);
            this.btnNew.Name = "btnNew";
            this.btnNew.Click += new EventHandler(this.btnNew_Click);
            //
            // sprt3
            //
            this.sprt3.Name = "sprt3";
            resources.ApplyResources(this.sprt3, "sprt3");
            //
            // labelSearch
            //
            this.labelSearch.Name = "labelSearch";
            resources.ApplyResources(this.labelSearch, "labelSearch");
            //
            // btnSearch
            //
            this.btnSearch.CheckOnClick = true;
            this.btnSearch.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnSearch, "btnSearch");
            this.btnSearch.Margin = new Padding(2);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
            //
            // btnChecked
            //
            this.btnChecked.CheckOnClick = true;
            this.btnChecked.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnChecked, "btnChecked");
            this.btnChecked.Margin = new Padding(2);
            this.btnChecked.Name = "btnChecked";
            this.btnChecked.Click += new EventHandler(this.btnChecked_Click);
            //
            // sprt1
            //
            this.sprt1.Name = "sprt1";
            resources.ApplyResources(this.sprt1, "sprt1");
            //
            // btnStart
            //
            this.btnStart.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnStart, "btnStart");
            this.btnStart.Margin = new Padding(2);
            this.btnStart.Name = "btnStart";
            this.btnStart.Click += new EventHandler(this.btnStart_Click);
            //
            // btnStop
            //
            this.btnStop.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnStop, "btnStop");
            this.btnStop.Margin = new Padding(2);
            this.btnStop.Name = "btnStop";
            this.btnStop.Click += new EventHandler(this.btnStop_Click);
            //
            // btnPause
            //
            this.btnPause.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnPause, "btnPause");
            this.btnPause.Margin = new Padding(2);
            this.btnPause.Name = "btnPause";
            this.btnPause.Click += new EventHandler(this.btnPause_Click);
            //
            // btnSnapshot
            //
            this.btnSnapshot.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnSnapshot, "btnSnapshot");
            this.btnSnapshot.Margin = new Padding(2);
            this.btnSnapshot.Name = "btnSnapshot";
            this.btnSnapshot.Click += new EventHandler(this.btnSnapshot_Click);
            //
            // sprt2
            //
            this.sprt2.Name = "sprt2";
            resources.ApplyResources(this.sprt2, "sprt2");
            //
            // btnRefresh
            //
            this.btnRefresh.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnRefresh, "btnRefresh");
            this.btnRefresh.Margin = new Padding(2);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Click += new EventHandler(this.btnRefresh_Click);
            //
            // btnSave
            //
            this.btnSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Margin = new Padding(2);
            this.btnSave.Name = "btnSave";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            //
            // timerSearch
            //
            this.timerSearch.Interval = 500;
            this.timerSearch.Tick += new EventHandler(this.timerSearch_Tick);
            //
            // treeView
            //
            this.treeView.CheckBoxes = true;
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.DrawMode = TreeViewDrawMode.OwnerDrawAll;
            this.treeView.ImageList = this.imgListItemType;
            this.treeView.Name = "treeView";
            //
            // comboSearch
            //
            resources.ApplyResources(this.comboSearch, "comboSearch");
            this.comboSearch.Name = "comboSearch";
            this.comboSearch.Padding = new Padding(0, 0, 5, 0);
            //
            // MainFrm
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.toolContainer);
            this.Name = "MainFrm";
            this.WindowState = FormWindowState.Maximized;
            this.Shown += new EventHandler(this.Form1_Shown);
            this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
            this.toolContainer.BottomToolStripPanel.ResumeLayout(false);
            this.toolContainer.BottomToolStripPanel.PerformLayout();
            this.toolContainer.ContentPanel.ResumeLayout(false);
            this.toolContainer.TopToolStripPanel.ResumeLayout(false);
            this.toolContainer.TopToolStripPanel.PerformLayout();
            this.toolContainer.ResumeLayout(false);
            this.toolContainer.PerformLayout();
            this.statusBar.ResumeLayout(false);
            this.statusBar.PerformLayout();
            this.tbNew.ResumeLayout(false);
            this.tbNew.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Конструктор главного окна.
        /// </summary>
        public MainFrm()
        {
            // Must come first, because the handler hookups below cast comboSearch.Control, and the
            // engine takes the treeView it creates.
            InitializeComponent();

            // Регистрируем обработчики на события в строке поиска.
            ((ComboBox)comboSearch.Control).KeyPress +=
                new KeyPressEventHandler(comboSearch_KeyPress);
            ((ComboBox)comboSearch.Control).SelectedIndexChanged +=
                new EventHandler(comboSearch_SelectedIndexChanged);
            ((ComboBox)comboSearch.Control).TextUpdate +=
                new EventHandler(comboSearch_TextUpdate);

            // In command-line mode Form1_Shown starts the session, so the new-session button and
            // its separator are taken off the toolbar.
            if ( Singleton<SessionSettings>.Instance.IsCmdLineMode ) {
                // Скроем кнопки, позволяющие создавать новый профилировочный
                // сеанс.
                tbNew.Items.Remove(btnNew);
                tbNew.Items.Remove(sprt3);
            }

            // Создаём движок инструмента.
            profilerEngine = new ProfilerEngine(treeView);

            // Регистрируем обработчики событий профилировщика.
            profilerEngine.RegisterHandlers(new HandleNewMethodPercentType(NewMethodPercentHandler),
                new HandleProfiledAppTerminationType(ProfiledAppTerminationHandler));

            // Установим доступность элементов управления.
            EnableControls();
        }

        /// <summary>
        /// Расставление на форме панели инструментов устанавливающих соответствие
        /// доступности текущему состоянию внутренних переменных.
        /// </summary>
        public void EnableControls() {
            // Each flag is read afresh from the settings, so calling this after any state change
            // is enough to keep the toolbar consistent.
            treeView.Enabled = Singleton<SessionSettings>.Instance.EnableTreeView();
            btnNew.Enabled = Singleton<SessionSettings>.Instance.EnableBtnNew();
            labelSearch.Enabled = Singleton<SessionSettings>.Instance.EnableSearchFiltering();
            comboSearch.Enabled = Singleton<SessionSettings>.Instance.EnableSearchFiltering();
            btnSearch.Enabled = Singleton<SessionSettings>.Instance.EnableSearchFiltering();
            btnChecked.Enabled = Singleton<SessionSettings>.Instance.EnableChecked();
            btnStart.Enabled = Singleton<SessionSettings>.Instance.EnableBtnStart();
            btnStop.Enabled = Singleton<SessionSettings>.Instance.EnableBtnStop();
            btnPause.Enabled = Singleton<SessionSettings>.Instance.EnableBtnPause();
            btnSnapshot.Enabled = Singleton<SessionSettings>.Instance.EnableBtnSnapshot();
            btnRefresh.Enabled = Singleton<SessionSettings>.Instance.EnableBtnRefresh();
            btnSave.Enabled = Singleton<SessionSettings>.Instance.EnableBtnSave();
            // The toggle state of btnSearch is reset from the settings here, overriding whatever
            // the click left it at.
            btnSearch.Checked = Singleton<SessionSettings>.Instance.CanSearchActive();
            btnChecked.Checked = Singleton<SessionSettings>.Instance.IsOnlyChecked;
            labelStatus.Text = Singleton<SessionSettings>.Instance.GetStatusText();

            comboSearch.Focus();

            // While the settings report a lock, such as during BuildTree or a save, the wait
            // cursor is shown.
            if ( Singleton<SessionSettings>.Instance.CanLocked() ) {
                Cursor.Current = Cursors.WaitCursor;
            } else {
                Cursor.Current = this.DefaultCursor;
            }

            // Обновляем главное окно.
            this.Refresh();
        }

        /// <summary>
        /// Only acts in command-line mode: it opens a new session as soon as the window appears and
        /// closes the window if that fails or is cancelled.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e) {
            if ( ! Singleton<SessionSettings>.Instance.IsCmdLineMode ) {
                return;
            }

            if ( ExecuteEngine(new EngineActionType(profilerEngine.NewSession)) ) {
                // Построение дерева методов.
                BuildTree();
            } else {
                Close();
            }
        }

        /// <summary>
        /// Each button handler below follows the same path: run the engine action, then rebuild the
        /// tree only if it returned without an exception.
        /// </summary>
        private void btnNew_Click(object sender, EventArgs e) {
            ExecuteEngineBuildTree(new EngineActionType(profilerEngine.NewSession));
        }

        private void btnStart_Click(object sender, EventArgs e) {
            ExecuteEngineBuildTree(new EngineActionType(profilerEngine.ComeIntoPlay));
        }

        private void btnStop_Click(object sender, EventArgs e) {
            ExecuteEngineBuildTree(new EngineActionType(profilerEngine.StopSession));
        }

        private void btnPause_Click(object sender, EventArgs e) {
            ExecuteEngineBuildTree(new EngineActionType(profilerEngine.PauseSession));
        }

        private void btnSnapshot_Click(object sender, EventArgs e) {
            ExecuteEngineBuildTree(new EngineActionType(profilerEngine.SnapshotSession));
        }

        private void btnRefresh_Click(object sender, EventArgs e) {
            ExecuteEngineBuildTree(new EngineActionType(profilerEngine.RefreshSession));
        }

        /// <summary>
        /// The save runs between DoLock and DoUnlock, with a blocking half-second pause on the UI
        /// thread after the locked state is drawn; its result is not checked and the tree is not
        /// rebuilt.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e) {
            // Заблокируем кнопку сохранения.
            Singleton<SessionSettings>.Instance.DoLock();
            EnableControls();
            Thread.Sleep(500);

            // Сохраняем сессию профилировщика в заданный файл.
            ExecuteEngine(new EngineActionType(profilerEngine.SaveSession));

            // Разблокируем кнопку сохранения.
            Singleton<SessionSettings>.Instance.DoUnlock();
            EnableControls();
        }

        /// <summary>
        /// Closing is cancelled whenever CloseApplication throws, including a user cancel.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e) {
            e.Cancel = !ExecuteEngine(new EngineActionType(profilerEngine.CloseApplication));
        }

        /// <summary>
        /// Stops the timer first so a pending tick cannot apply the filter a second time, and saves
        /// the text to history even when clearing. With bUnCheck true the filter is cleared to
        /// null; otherwise a copy of the current text becomes the filter.
        /// </summary>
        private void SearchCurrentStringImmediately(bool bUnCheck) {
            // Без задержки устанавливаем отсев с учетом введенной строки.
            timerSearch.Stop();
            comboSearch.SaveStringToConfig();

            if ( bUnCheck ) {
                Singleton<SessionSettings>.Instance.SearchSubstr = null;
            } else {
                Singleton<SessionSettings>.Instance.SearchSubstr = String.Copy(comboSearch.Text);
            }

            BuildTree();
        }

        /// <summary>
        /// With empty text the button is only unchecked; the stored filter and the tree are left as
        /// they were.
        /// </summary>
        private void SearchImmediatelyWithControl(bool bUnCheck) {
            // Установим филтрацию по строке.
            if ( 0 == comboSearch.Text.Length ) {
                // Строка поиска пустая, производить отсев не нужно.
                btnSearch.Checked = false;
            } else {
                SearchCurrentStringImmediately(bUnCheck);
            }
        }

        /// <summary>
        /// CheckOnClick has already flipped the state before Click fires, so a button that was just
        /// unchecked gives bUnCheck true and clears the filter.
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e) {
            // Установим филтрацию по строке.
            SearchImmediatelyWithControl(!btnSearch.Checked);
        }

        /// <summary>
        /// Stores the new toggle state in the settings and rebuilds the tree from it.
        /// </summary>
        private void btnChecked_Click(object sender, EventArgs e) {
            Singleton<SessionSettings>.Instance.IsOnlyChecked = btnChecked.Checked;
            BuildTree();
        }

        private void comboSearch_KeyPress(object sender, KeyPressEventArgs e) {
            // Enter applies the typed text as the filter at once, without waiting for the timer.
            if ( (char)Keys.Return == e.KeyChar ) {
                // Если нажал "Ввод", то с учетом введенной строки выводим
                // отфильтрованный список методов.
                SearchImmediatelyWithControl(false);
            }
        }

        /// <summary>
        /// Restarting the timer on every edit means that typing "abc" quickly gives one tick, 500
        /// ms after the "c".
        /// </summary>
        private void comboSearch_TextUpdate(object sender, EventArgs e) {
            timerSearch.Stop();
            timerSearch.Start();
        }

        /// <summary>
        /// Picking an entry from the list applies it at once.
        /// </summary>
        private void comboSearch_SelectedIndexChanged(object sender, EventArgs e) {
            SearchCurrentStringImmediately(false);
        }

        /// <summary>
        /// The tick stops the timer itself inside SearchCurrentStringImmediately, so each pause in
        /// typing gives one search.
        /// </summary>
        private void timerSearch_Tick(object sender, EventArgs e) {
            SearchCurrentStringImmediately(false);
        }

        private void ExecuteEngineBuildTree(EngineActionType engineAction) {
            if ( ExecuteEngine(engineAction) ) {
                // Построение дерева методов.
                BuildTree();
            }
        }

        /// <summary>
        /// Returns true only when the action completes; a failure is told apart from a user cancel
        /// by comparing the exception message with IDS_CANCEL, and both return false.
        /// </summary>
        private bool ExecuteEngine(EngineActionType engineAction) {
            try {
                engineAction();
                return true;
            } catch (Exception ex) {
                // Действие, прерванное пользователем, ошибкой не считается.
                if ( Resources.IDS_CANCEL != ex.Message ) {
                    MessageBox.Show(ex.Message, Resources.IDS_ERROR_TITLE,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // Delegate equality compares target and method, so this matches when the
                    // failed action was NewSession, and the tree from the earlier session is
                    // cleared.
                    if ( engineAction == new EngineActionType(profilerEngine.NewSession) ) {
                        // Очистка дерева.
                        ClearTree();
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// The catch takes any Exception, so DoUnlock and the second EnableControls still run after
        /// a failed build.
        /// </summary>
        private void BuildTree() {
            // Заблокируем доступ к кнопкам.
            Singleton<SessionSettings>.Instance.DoLock();
            EnableControls();

            try {
                // Построение дерева методов.
                treeView.BuildTree(profilerEngine.GetProfilerManager);
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, Resources.IDS_ERROR_TITLE,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Разблокируем доступ к кнопкам.
            Singleton<SessionSettings>.Instance.DoUnlock();
            EnableControls();
        }

        /// <summary>
        /// Same lock, work and unlock pattern as BuildTree, but empties the tree instead.
        /// </summary>
        private void ClearTree() {
            // Заблокируем доступ к кнопкам.
            Singleton<SessionSettings>.Instance.DoLock();
            EnableControls();

            try {
                // Очистка дерева методов.
                treeView.ClearTree();
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, Resources.IDS_ERROR_TITLE,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Разблокируем доступ к кнопкам.
            Singleton<SessionSettings>.Instance.DoUnlock();
            EnableControls();
        }

        /// <summary>
        /// Обработчик на событие, регистрирующий изменение процента затраченного на
        /// выполнение данного метода, поступивший в виде потока ассинхронной передачи.
        /// </summary>
        public void NewMethodPercentHandler(Object sender, NewMethodPercentEventArgs e) {
            // Arguments are passed in the order BuildNewMethodPercent takes them: the profiler
            // manager, then the event data.
            Object[] args = new Object[] { profilerEngine.GetProfilerManager, e };

            // BeginInvoke runs the update on the UI thread, and EndInvoke blocks the calling
            // thread until it finishes.
            EndInvoke(BeginInvoke((BuildNewMethodPercentType)treeView.BuildNewMethodPercent, args));
        }

        /// <summary>
        /// Обработчик на событие, регистрирующий внезапно теминацию профилируемого процесса
        /// по причине завершения приложения, поступивший в виде потока ассинхронной
        /// передачи.
        /// </summary>
        private void ProfiledAppTerminationHandler(Object sender, ProfiledAppTerminationEventArgs e) {
            // A stop caused by the user needs no update; any other cause ends the session in the
            // settings and rebuilds the tree on the UI thread.
            if ( ETerminationCause.USER_CAUSE == e.TerminationCause ) {
                // Программа корректно завершена пользователем, обновлять профиро-
                // вочные данные не нужно.
                return;
            }

            // Профилируемое приложение внезапно завершилось,
            // нужно закрыть сессию.
            Singleton<SessionSettings>.Instance.DoTerminateSession();

            // Построение дерева методов.
            EndInvoke(BeginInvoke((BuildTreeType)BuildTree));
        }
    }
}
