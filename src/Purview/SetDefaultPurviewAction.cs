/*
 * Loads the saved default permissions from BasDefaultPurview and shows them as the checked state
 * of the role-permission tree. Run unticks every node, then for each row builds a node name from
 * PurviewType followed by PurviewID and ticks the node with that name in the top two levels. The
 * tree ends up showing only the stored pairs, provided its node names are formed from the same two
 * fields. Any exception is logged and sets runtime.IsReturn before returning.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Zenrolor.Action.Base;
using Zenrolor.Codd.Session;
using ICSharpCode.Core;
using System.Linq;

namespace Zenrolor.Action.Default.Purview
{
    public class SetDefaultPurviewAction : DatabaseAction, IAction
    {
        #region IAction Members

        public void Run(RuntimeParameter runtime)
        {
            this.RunIni(runtime);
            this.LogDebug("设置默认权限");
            DbMCControl mctree = this.GetDbMCControlByKey(Basic.DataSourceFactory.MCDbType.DB, "BasRolePurview").FirstOrDefault();
            if (mctree == null || !mctree.BaseControl.GetType().IsSubclassOf(typeof(TreeView)))
            {
                LogError("权限树初始化勾选 缺少权限树形控件...");
                return;
            }
            TreeView treeView = (TreeView)mctree.BaseControl;
            if (treeView != null)
            {
                try
                {
                    var dbhelper = this.NewDbHelper(mctree.DesignSource);
                    if (dbhelper == null) return;
                    dbhelper.ClearParameter();
                    dbhelper.CommandType = CommandType.Text;
                    dbhelper.CommandText = "SELECT * FROM BasDefaultPurview";
                    DataTable dt = dbhelper.ToDataTable();
                    if (dt == null)
                    {
                        LogError("默认权限为null...");
                        return;
                    }
                    // Clearing happens only after the query returns a table, so a failed or null
                    // read leaves the previous ticks in place.
                    ClearTreeNodes(treeView.Nodes);

                    foreach (DataRow item in dt.Rows)
                    {
                        // The two fields are joined with no separator: a row with PurviewType 2
                        // and PurviewID 15 looks for a node named "215".
                        CheckTreeNode(treeView.Nodes, item["PurviewType"].ToString() + item["PurviewID"].ToString());
                    }
                }
                catch (Exception ex)
                {
                    ICSharpCode.Core.LoggingService.Error("设置默认权限失败：" + ex.Message, ex);
                    // Only this exception path sets IsReturn; the missing-control, null-helper and
                    // null-table paths return without it.
                    runtime.IsReturn = true;
                    return;
                }
            }
        }
        /// <summary>
        /// Recurses through every depth, so no tick survives from before the defaults are applied.
        /// </summary>
        private void ClearTreeNodes(TreeNodeCollection tnc)
        {
            foreach (TreeNode item in tnc)
            {
                item.Checked = false;
                if (item.Nodes != null)
                    ClearTreeNodes(item.Nodes);
            }
        }

        /// <summary>
        /// Searches the root nodes and their direct children, the two levels that the tree has.
        /// </summary>
        private void CheckTreeNode(TreeNodeCollection tnc, string NodeName)
        {
            foreach (TreeNode item in tnc)
            {
                if (item.Nodes != null && item.Nodes.Count > 0)
                {
                    foreach (TreeNode tn in item.Nodes)
                    {
                        // A name that matches several nodes ticks all of them, since the loop does
                        // not stop at the first match.
                        if (tn.Name == NodeName && !tn.Checked)
                        {
                            tn.Checked = true;
                        }
                    }
                }
                // The parent is tested after its children, and its own tick does not change the
                // children's state here.
                if (item.Name == NodeName && !item.Checked)
                {
                    item.Checked = true;
                }
            }
        }
        #endregion
    }
}
