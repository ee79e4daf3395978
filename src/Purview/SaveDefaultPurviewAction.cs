/*
 * Writes the checked state of the role-permission tree to the BasDefaultPurview table, so that the
 * checked nodes become the default permission set. Run takes the first control returned for the
 * key "BasRolePurview" and opens a DbHelper on its design source. It then walks every node: a
 * checked node's APurview tag is inserted if absent, and an unchecked one is deleted. The one
 * DbHelper is shared by every statement, so each statement clears its parameters before adding new
 * ones. A failure on a single node is logged and skipped, and a message is shown once the walk
 * ends.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.Text;
using Zenrolor.Action.Base;
using Zenrolor.Codd.Session;
using ICSharpCode.Core;

namespace Zenrolor.Action.Default.Purview
{
    public class SaveDefaultPurviewAction : DatabaseAction, IAction
    {
        #region IAction Members

        public void Run(RuntimeParameter runtime)
        {
            this.RunIni(runtime);
            this.LogDebug("把当前选中的权限保存为默认权限");

            DbMCControl mctree = this.GetDbMCControlByKey(Basic.DataSourceFactory.MCDbType.DB, "BasRolePurview").FirstOrDefault();
            // Only a type derived from TreeView passes, because IsSubclassOf returns false for
            // TreeView itself.
            if (mctree == null || !mctree.BaseControl.GetType().IsSubclassOf(typeof(TreeView)))
            {
                LogError("保存角色权限 缺少权限树形控件...");
                return;
            }
            TreeView treeView = (TreeView)mctree.BaseControl;

            if (treeView != null)
            {
                var dbhelper = this.NewDbHelper(mctree.DesignSource);
                if (dbhelper == null) return;
                save(dbhelper, treeView.Nodes);
                this.ShowMsg(this.Language(10));
            }
        }
        #endregion
        /// <summary>
        /// Depth-first, parent before children, so nodes at every depth are stored; a node whose
        /// Tag is not an APurview arrives as null and is skipped by insert and delete.
        /// </summary>
        private void save(DbHelper dbhelper, TreeNodeCollection tnc)
        {
            foreach (TreeNode tn in tnc)
            {
                //存储权限
                if (tn.Checked) insert(dbhelper, tn.Tag as APurview);
                else delete(dbhelper, tn.Tag as APurview);

                if (tn.Nodes != null)
                    save(dbhelper, tn.Nodes);
            }
        }
        private void insert(DbHelper dbhelper, APurview aPurview)
        {
            if (aPurview == null) return;
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // The IF NOT EXISTS guard turns a repeated save of a pair already stored into a
                // no-op instead of a duplicate row.
                sbSql.AppendLine(@"IF NOT EXISTS(SELECT * FROM BasDefaultPurview WHERE PurviewID=@PurviewID AND PurviewType=@PurviewType)");
                sbSql.AppendLine(@"INSERT INTO BasDefaultPurview(PurviewID,PurviewType)");
                sbSql.AppendLine(@"VALUES(@PurviewID,@PurviewType)");

                dbhelper.ClearParameter();
                dbhelper.CommandType = CommandType.Text;
                dbhelper.CommandText = sbSql.ToString();
                // int.Parse throws on a non-numeric ObjID; the catch below logs it and skips only
                // this node, and the walk goes on.
                dbhelper.AddParameter("@PurviewID", int.Parse(aPurview.ObjID));
                dbhelper.AddParameter("@PurviewType", aPurview.PurviewType);

                dbhelper.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ICSharpCode.Core.LoggingService.Error("保存默认权限失败-insert:" + ex.Message, ex);
            }
        }
        private void delete(DbHelper dbhelper, APurview aPurview)
        {
            if (aPurview == null) return;
            try
            {
                dbhelper.ClearParameter();
                dbhelper.CommandType = CommandType.Text;
                // Deleting a pair that is not stored affects no rows, so every unchecked node can
                // be deleted without checking first.
                dbhelper.CommandText = "DELETE FROM BasDefaultPurview WHERE PurviewID=@PurviewID AND PurviewType=@PurviewType";
                dbhelper.AddParameter("@PurviewID", int.Parse(aPurview.ObjID));
                dbhelper.AddParameter("@PurviewType", aPurview.PurviewType);
                dbhelper.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ICSharpCode.Core.LoggingService.Error("保存默认权限失败-delete:" + ex.Message, ex);
            }
        }
    }
}
