/*
 * Rebuilds the root level of the permission tree, found by the key "BasRolePurview", from every
 * non-deleted BasForm row ordered by FormText. Each row becomes a FormPurview held in the node's
 * Tag, shown by its PurviewText and named by PurviewType plus ObjID. LoadFunctionPurview later
 * reads these Tags to add function nodes, and InitPurview matches these Names.
 */
using System;
using System.Data;
using System.Linq;
using Zenrolor.Action.Base;
using Zenrolor.Basic;
using Zenrolor.Codd.Session;
using Zenrolor.Controls.Base;

namespace Zenrolor.Action.Default.Purview
{
    /// <summary>
    /// 窗体键:构建窗体
    /// </summary>
    public class LoadFormPurview : DatabaseAction, IAction
    {
        /// <summary>
        /// 将所有窗体加载至权限树
        /// </summary>
        /// <param name="runtime"></param>
        public void Run(RuntimeParameter runtime)
        {
            RunIni(runtime);
            LogDebug("向树控件初始化加载窗体级权限...");
            DbMCControl dbc = GetDbMCControlByKey(DataSourceFactory.MCDbType.Manage, "BasRolePurview").FirstOrDefault();
            if (dbc == null || !dbc.BaseControl.GetType().IsSubclassOf(typeof(System.Windows.Forms.TreeView)))
            {
                LogError("窗体级权限加载 缺少权限树形控件...");
                return;
            }
            //树
            System.Windows.Forms.TreeView tree = dbc.BaseControl as System.Windows.Forms.TreeView;

            DbHelper dbHelper = NewDbHelper(dbc.DesignSource);
            if (dbHelper == null) { return; }

            dbHelper.ClearParameter();
            dbHelper.CommandType = System.Data.CommandType.Text;
            dbHelper.CommandText = "SELECT * FROM BasForm WHERE DeleteFlag='0' ORDER BY FormText;";
            DataTable dt = dbHelper.ToDataTable();
            // If the query gives no table, the existing tree is left untouched, since the tree is
            // cleared only after this check.
            if (dt == null)
            {
                LogError("窗体级权限加载 信息加载失败...");
                return;
            }
            //清空树
            tree.Nodes.Clear();

            //创建节点
            APurview purview;
            System.Windows.Forms.TreeNode node;
            foreach (DataRow r in dt.Rows)
            {
                purview = new FormPurview(r["ObjID"].ToString(), r["FormName"].ToString(), r["FormText"].ToString(), r["FormType"].ToString());
                node = new System.Windows.Forms.TreeNode(purview.PurviewText);
                // This Name is the lookup key that InitPurview compares against PurviewType plus
                // PurviewID from BasRolePurview.
                node.Name = purview.PurviewType + purview.ObjID;
                node.Tag = purview;
                tree.Nodes.Add(node);
            }
        }
    }
}
