using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ExclusionUtility
{
    /// <summary>
    /// The check-box tree. A type node that holds checked method bodies is drawn in another
    /// colour.
    /// </summary>
    public class ExclusionTreeView : TreeView
    {
        private Dictionary<TreeNode, int> m_markedBodies = new Dictionary<TreeNode, int>();

        public ExclusionTreeView()
        {
            CheckBoxes = true;
            ShowNodeToolTips = true;
        }

        /// <summary>
        /// Adds count (1 for a checked method, -1 for an unchecked one) to the method bodies
        /// marked under node; the node is marked while that number is above 0.
        /// </summary>
        public void MarkMethodBodyExclusion(TreeNode node, int count)
        {
            int marked;
            m_markedBodies.TryGetValue(node, out marked);
            marked += count;
            m_markedBodies[node] = marked;
            node.ForeColor = marked > 0 ? Color.Blue : Color.Empty;
        }
    }
}
