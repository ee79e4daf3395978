/*
 * Adds function-level nodes under each form node of the permission tree. All non-deleted
 * BasFormFunction rows are read once. Then, for every root node, the children are cleared and
 * refilled with FunctionPurview nodes whose FormID equals the ObjID of the FormPurview in the
 * root's Tag. It therefore has to run after LoadFormPurview, which sets those Tags.
 */
using System;
using System.Linq;
using System.Data;
using Zenrolor.Action.Base;
using Zenrolor.Basic;
using Zenrolor.Codd.Session;
using Zenrolor.Controls.Base;

namespace Zenrolor.Action.Default.Purview
{
    /// <summary>
    /// 窗体键:构建窗体
    /// </summary>
    public class LoadFunctionPurview : DatabaseAction, IAction
    {
        /// <summary>
        /// 将系统控制级权限加载至树
        /// </summary>
        /// <param name="runtime"></param>
        public void Run(RuntimeParameter runtime)
        {
            RunIni(runtime);
            LogDebug("向树控件初始化加载控件级权限");
            DbMCControl dbc = GetDbMCControlByKey(DataSourceFactory.MCDbType.Manage, "BasRolePurview").FirstOrDefault();
            if (dbc == null || !dbc.BaseControl.GetType().IsSubclassOf(typeof(System.Windows.Forms.TreeView)))
            {
                LogError("控件级权限加载 缺少权限树形控件...");
                return;
            }
            //树
            System.Windows.Forms.TreeView tree = dbc.BaseControl as System.Windows.Forms.TreeView;

            DbHelper dbHelper = NewDbHelper(dbc.DesignSource);
            if (dbHelper == null) { return; }

            dbHelper.ClearParameter();
            dbHelper.CommandType = System.Data.CommandType.Text;
            dbHelper.CommandText = "SELECT * FROM BasFormFunction WHERE DeleteFlag='0' ORDER BY FunctionText;";
            DataTable dt = dbHelper.ToDataTable();
            if (dt == null)
            {
                LogError("控件级权限加载 信息加载失败...");
                return;
            }
            APurview purview;
            System.Windows.Forms.TreeNode node;
            foreach (System.Windows.Forms.TreeNode n in tree.Nodes)
            {
                // Clearing first means that running this again replaces the children instead of
                // duplicating them.
                n.Nodes.Clear();
                purview = n.Tag as FormPurview;
                // The filter is evaluated on the rows already in memory, so one database query
                // serves all forms; e.g. a root whose form ObjID is 12 gets the rows with FormID
                // '12'.
                foreach (DataRow r in dt.Select("FormID='" + purview.ObjID + "'"))
                {
                    purview = new FunctionPurview(r["ObjID"].ToString(), r["FunctionName"].ToString(), r["FunctionText"].ToString(), r["FunctionType"].ToString());
                    node = new System.Windows.Forms.TreeNode(purview.PurviewText);
                    node.Tag = purview;
                    node.Name = purview.PurviewType + purview.ObjID;
                    n.Nodes.Add(node);
                }
            }
        }
    }
}
