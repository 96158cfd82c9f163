using System;
using System.Drawing;
using System.Windows.Forms;
using ExclusionUtility.Properties;

namespace ExclusionUtility
{
    /// <summary>
    /// The window: the check-box tree filled by the controller on Load, OK saves the marks to
    /// the result route and closes, Cancel closes.
    /// </summary>
    public class MainForm : Form
    {
        private MainFormController m_controller;
        private ExclusionTreeView m_treeView;
        private ImageList m_imageList;
        private FlowLayoutPanel m_panelButtons;
        private Button m_buttonOk;
        private Button m_buttonCancel;

        public MainForm(MainFormController controller)
        {
            m_controller = controller;
            InitializeComponent();
            Text = Resources.MESSAGE_TITLE + " - " + controller.ModeType;
        }

        private void InitializeComponent()
        {
            m_imageList = new ImageList();
            m_treeView = new ExclusionTreeView();
            m_panelButtons = new FlowLayoutPanel();
            m_buttonOk = new Button();
            m_buttonCancel = new Button();
            // The image index is the EObjectPicture value, so this order must follow it.
            m_imageList.Images.Add(Resources.PROJECT_ICON);
            m_imageList.Images.Add(Resources.ASSEMBLY_ICON);
            m_imageList.Images.Add(Resources.MODULE_ICON);
            m_imageList.Images.Add(Resources.CLASS_ICON);
            m_imageList.Images.Add(Resources.FIELD_ICON);
            m_imageList.Images.Add(Resources.METHOD_ICON);
            m_imageList.Images.Add(Resources.PROPERTY_ICON);
            m_imageList.Images.Add(Resources.EVENT_ICON);
            m_treeView.Dock = DockStyle.Fill;
            m_treeView.ImageList = m_imageList;
            m_treeView.AfterCheck += new TreeViewEventHandler(treeView_AfterCheck);
            m_treeView.AfterExpand += new TreeViewEventHandler(treeView_AfterExpand);
            m_treeView.AfterCollapse += new TreeViewEventHandler(treeView_AfterExpand);
            m_buttonCancel.Text = "Cancel";
            m_buttonCancel.Click += new EventHandler(buttonCancel_Click);
            m_buttonOk.Text = "OK";
            m_buttonOk.Click += new EventHandler(buttonOk_Click);
            m_panelButtons.FlowDirection = FlowDirection.RightToLeft;
            m_panelButtons.Dock = DockStyle.Bottom;
            m_panelButtons.Height = 35;
            m_panelButtons.Controls.Add(m_buttonCancel);
            m_panelButtons.Controls.Add(m_buttonOk);
            AcceptButton = m_buttonOk;
            CancelButton = m_buttonCancel;
            ClientSize = new Size(600, 500);
            Controls.Add(m_treeView);
            Controls.Add(m_panelButtons);
            Icon = Resources.PROJECT_ICON;
            Load += new EventHandler(MainForm_Load);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            m_controller.FillTree(m_treeView);
        }

        private void treeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            m_controller.ItemChecked(e.Node);
        }

        private void treeView_AfterExpand(object sender, TreeViewEventArgs e)
        {
            m_controller.ItemExpanded(e.Node);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            m_controller.Save();
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
