using System.Drawing;
using System.Windows.Forms;

namespace DotNetProfilerGUI.ThreeState
{
    /// <summary>
    /// A tree view whose check boxes have three states: a parent shows checked when all its
    /// children are checked, unchecked when none is, and mixed otherwise. Checking a node checks
    /// all below it. The nodes are drawn here (DrawMode OwnerDrawAll).
    /// </summary>
    class ThreeStateTreeView : TreeView
    {
        /// <summary>
        /// Set while the view itself changes check boxes, so those changes are not taken as the
        /// user's.
        /// </summary>
        protected bool _skipCheckEvents;

        private const int CHECK_SIZE = 13;

        /// <summary>
        /// Gives the node's descendants the state the node is about to take.
        /// </summary>
        protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
        {
            base.OnBeforeCheck(e);
            if (e.Cancel || _skipCheckEvents)
            {
                return;
            }
            _skipCheckEvents = true;
            try
            {
                SetChildren(e.Node, !e.Node.Checked);
            }
            finally
            {
                _skipCheckEvents = false;
            }
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            if (!_skipCheckEvents)
            {
                RecomputeParents(e.Node.Parent, e.Node.Checked ? 1 : -1);
            }
            Invalidate();
        }

        private void SetChildren(TreeNode node, bool bChecked)
        {
            foreach (TreeNode child in node.Nodes)
            {
                child.Checked = bChecked;
                SetChildren(child, bChecked);
            }
        }

        /// <summary>
        /// After a child of node changed to nChildState (1 checked, -1 unchecked), sets node and
        /// its ancestors checked exactly when all their children are.
        /// </summary>
        protected void RecomputeParents(TreeNode node, int nChildState)
        {
            bool bSkip = _skipCheckEvents;
            _skipCheckEvents = true;
            try
            {
                for (; node != null; node = node.Parent)
                {
                    bool bAll = nChildState > 0;
                    foreach (TreeNode child in node.Nodes)
                    {
                        bAll = bAll && child.Checked;
                    }
                    node.Checked = bAll;
                    nChildState = bAll ? 1 : -1;
                }
            }
            finally
            {
                _skipCheckEvents = bSkip;
            }
        }

        /// <summary>
        /// Checked, unchecked, or, for a parent whose children differ, indeterminate.
        /// </summary>
        public CheckState GetCheckState(TreeNode node)
        {
            if (0 == node.Nodes.Count || node.Checked)
            {
                return node.Checked ? CheckState.Checked : CheckState.Unchecked;
            }
            foreach (TreeNode child in node.Nodes)
            {
                if (CheckState.Unchecked != GetCheckState(child))
                {
                    return CheckState.Indeterminate;
                }
            }
            return CheckState.Unchecked;
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            base.OnDrawNode(e);
            TreeNode node = e.Node;
            Rectangle text = node.Bounds;
            if (text.IsEmpty)
            {
                return;
            }
            int x = text.Left;
            if (null != ImageList && node.ImageIndex >= 0 && node.ImageIndex < ImageList.Images.Count)
            {
                x -= ImageList.ImageSize.Width + 3;
                e.Graphics.DrawImage(ImageList.Images[node.ImageIndex], x, text.Top + (text.Height - ImageList.ImageSize.Height) / 2);
            }
            if (CheckBoxes)
            {
                x -= CHECK_SIZE + 3;
                Rectangle box = new Rectangle(x, text.Top + (text.Height - CHECK_SIZE) / 2, CHECK_SIZE, CHECK_SIZE);
                switch (GetCheckState(node))
                {
                    case CheckState.Checked:
                        ControlPaint.DrawCheckBox(e.Graphics, box, ButtonState.Checked | ButtonState.Flat);
                        break;
                    case CheckState.Indeterminate:
                        ControlPaint.DrawMixedCheckBox(e.Graphics, box, ButtonState.Checked | ButtonState.Flat);
                        break;
                    default:
                        ControlPaint.DrawCheckBox(e.Graphics, box, ButtonState.Normal | ButtonState.Flat);
                        break;
                }
            }
            bool bSelected = (0 != (e.State & TreeNodeStates.Selected));
            Color back = bSelected ? SystemColors.Highlight : BackColor;
            Color fore = bSelected ? SystemColors.HighlightText : (node.ForeColor.IsEmpty ? ForeColor : node.ForeColor);
            using (SolidBrush brush = new SolidBrush(back))
            {
                e.Graphics.FillRectangle(brush, text);
            }
            TextRenderer.DrawText(e.Graphics, node.Text, node.NodeFont ?? Font, text, fore, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
        }
    }
}
