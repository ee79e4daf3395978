/*
 * Ticks every node in the top two levels of the role-permission tree, after finding the tree
 * control with the same key and type check as the other permission actions; nothing is read from
 * or written to the database.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Zenrolor.Action.Base;
using Zenrolor.Codd.Session;
using ICSharpCode.Core;

namespace Zenrolor.Action.Default.Purview
{
    public class SelectAllPurviewAction : DatabaseAction, IAction
    {
        #region IAction Members

        public void Run(RuntimeParameter runtime)
        {
            this.RunIni(runtime);
            this.LogDebug("在树控件中勾选所有权限");

            DbMCControl mctree = this.GetDbMCControlByKey(Basic.DataSourceFactory.MCDbType.DB, "BasRolePurview").FirstOrDefault();
            if (mctree == null || !mctree.BaseControl.GetType().IsSubclassOf(typeof(TreeView)))
            {
                LogError("权限树初始化勾选 缺少权限树形控件...");
                return;
            }
            TreeView treeView = (TreeView)mctree.BaseControl;
            if (treeView != null)
            {
                // Each form node and the button nodes under it are ticked.
                foreach (TreeNode item in treeView.Nodes)
                {
                    item.Checked = true;
                    // Only direct children are visited, so nodes three or more levels deep keep
                    // their state, unlike the recursive walks used when saving or clearing.
                    foreach (TreeNode child in item.Nodes)
                    {
                        child.Checked = true;
                    }
                }
            }
        }
        #endregion
    }
}
