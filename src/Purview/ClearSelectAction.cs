/*
 * Unchecks the permission tree found by the key "BasRolePurview", clearing the checks on the root
 * form nodes and on their direct children. Nodes deeper than two levels are left as they are,
 * unlike the recursive clear in InitPurview.
 */
using System.Linq;
using Zenrolor.Action.Base;
using Zenrolor.Controls.Base;
using Zenrolor.Basic;

namespace Zenrolor.Action.Default.Purview
{
    /// <summary>
    /// 窗体键:取消选择
    /// </summary>
    public class ClearSelectAction : DatabaseAction, IAction
    {
        /// <summary>
        /// 在树中取消选中角色拥有的权限
        /// </summary>
        /// <param name="runtime"></param>
        public void Run(RuntimeParameter runtime)
        {
            RunIni(runtime);
            LogDebug("在树控件中取消勾选所有权限");
            DbMCControl dbc = GetDbMCControlByKey(DataSourceFactory.MCDbType.Manage, "BasRolePurview").FirstOrDefault();
            // The tree must be a TreeView subclass; otherwise an error is logged and nothing is
            // changed.
            if (dbc == null || !dbc.BaseControl.GetType().IsSubclassOf(typeof(System.Windows.Forms.TreeView)))
            {
                LogError("权限树初始化勾选 缺少权限树形控件...");
                return;
            }
            System.Windows.Forms.TreeView tree = dbc.BaseControl as System.Windows.Forms.TreeView;

            if (tree != null)
            {
                // Each form node and the button nodes under it are unchecked.
                foreach (System.Windows.Forms.TreeNode node in tree.Nodes)
                {
                    node.Checked = false;
                    // Only one child level is visited because LoadFunctionPurview builds function
                    // nodes directly under each form node.
                    foreach (System.Windows.Forms.TreeNode child in node.Nodes)
                    {
                        child.Checked = false;
                    }
                }
            }
            
        }
    }
}
