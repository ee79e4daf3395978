/*
 * Checks, in the permission tree, the permissions held by the role selected in the role list. It
 * needs both the "BasRole" list control and the "BasRolePurview" tree. It loads the role's
 * BasRolePurview rows, clears every check in the tree, and then checks each node whose Name equals
 * a row's PurviewType followed by its PurviewID. That name scheme matches the one LoadFormPurview
 * and LoadFunctionPurview give their nodes, so the tree must be built by them first.
 */
using System.Linq;
using System.Windows.Forms;
using Zenrolor.Action.Base;
using Zenrolor.Basic;
using Zenrolor.Codd.Session;
using Zenrolor.Controls.Base;

namespace Zenrolor.Action.Default.Purview
{
    /// <summary>
    /// 窗体键:权限初始化
    /// </summary>
    public class InitPurview : DatabaseAction, IAction
    {
        /// <summary>
        /// 初始化权限树，勾选已有权限
        /// </summary>
        /// <param name="runtime"></param>
        public void Run(RuntimeParameter runtime)
        {
            RunIni(runtime);
            LogDebug("在树控件中初始化勾选已有权限");

            DbMCControl dbcR = GetDbMCControlByKey(DataSourceFactory.MCDbType.Manage, "BasRole").FirstOrDefault();
            DbMCControl dbcP = GetDbMCControlByKey(DataSourceFactory.MCDbType.Manage, "BasRolePurview").FirstOrDefault();
            if (dbcR == null || !dbcR.BaseControl.GetType().IsSubclassOf(typeof(ListControl)))
            {
                LogError("权限树初始化勾选 缺少角色组合框控件...");
                return;
            }
            if (dbcP == null || !dbcP.BaseControl.GetType().IsSubclassOf(typeof(TreeView)))
            {
                LogError("权限树初始化勾选 缺少权限树形控件...");
                return;
            }

            ListControl combobox = dbcR.BaseControl as ListControl;
            TreeView tree = dbcP.BaseControl as TreeView;

            // With no selection the role ID is an empty string, which is still sent as the query
            // parameter.
            string roleID = combobox.SelectedValue == null ? string.Empty : combobox.SelectedValue.ToString();

            DbHelper dbHelper = NewDbHelper(dbcP.DesignSource);
            if (dbHelper == null) { return; }

            dbHelper.ClearParameter();
            dbHelper.CommandType = System.Data.CommandType.Text;
            dbHelper.CommandText = "SELECT * FROM BasRolePurview WHERE RoleID=@RoleID;";
            dbHelper.AddParameter("@RoleID", roleID);
            System.Data.DataTable dt = dbHelper.ToDataTable();

            if (dt == null)
            {
                LogError("权限树初始化勾选 角色的权限信息加载失败...");
                return;
            }
            // Checks are cleared before the loop so that the permissions of a previously shown
            // role do not stay checked.
            ClearTreeNodes(tree.Nodes);
            foreach (System.Data.DataRow r in dt.Rows)
            {
                // The key is built by plain concatenation with no separator, the same way node
                // names are built when the tree is loaded.
                CheckTreeNode(tree.Nodes, r["PurviewType"].ToString() + r["PurviewID"].ToString());
            }
        }

        /// <summary>
        /// 清空树菜单
        /// </summary>
        /// <param name="tnc"></param>
        private void ClearTreeNodes(TreeNodeCollection tnc)
        {
            // Recurses into every level, so nested nodes at any depth are unchecked.
            foreach (System.Windows.Forms.TreeNode n in tnc)
            {
                n.Checked = false;
                if (n.Nodes != null) { ClearTreeNodes(n.Nodes); }
            }
        }

        /// <summary>
        /// 勾选子菜单
        /// </summary>
        /// <param name="tnc"></param>
        /// <param name="NodeName"></param>
        private void CheckTreeNode(TreeNodeCollection tnc, string NodeName)
        {
            // Each form node and the function nodes under it are compared.
            foreach (System.Windows.Forms.TreeNode n in tnc)
            {
                // A node is checked only when it is still unchecked; roots and their direct
                // children are compared, and deeper levels are not.
                if (n.Nodes != null && n.Nodes.Count > 0)
                {
                    foreach (System.Windows.Forms.TreeNode c in n.Nodes)
                    {
                        if (c.Name == NodeName && c.Checked == false) { c.Checked = true; }
                    }
                }
                if (n.Name == NodeName && n.Checked == false)
                {
                    n.Checked = true;
                }
            }
        }
    }
}
