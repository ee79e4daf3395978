/*
 * Fills the role list control with every BasRole row whose DeleteFlag is '0'. The control is
 * looked up by the key "BasRole" in the manage database, and the query runs through a helper made
 * from that control's own design source.
 */
using System;
using System.Linq;
using System.Data;
using Zenrolor.Action.Base;
using Zenrolor.Controls.Base;
using Zenrolor.Basic;
using Zenrolor.Codd.Session;

namespace Zenrolor.Action.Default.Purview
{
    /// <summary>
    /// 窗体键:角色绑定
    /// </summary>
    public class BindRole : DatabaseAction, IAction
    {
        /// <summary>
        /// 绑定角色下拉列表
        /// </summary>
        /// <param name="runtime"></param>
        public void Run(RuntimeParameter runtime)
        {
            RunIni(runtime);
            LogDebug("初始化绑定角色下拉列表");
            DbMCControl dbc = GetDbMCControlByKey(DataSourceFactory.MCDbType.Manage, "BasRole").FirstOrDefault();
            // Only a subclass of ListControl can take the role table; anything else is logged and
            // the control is left unbound.
            if (dbc == null || !dbc.BaseControl.GetType().IsSubclassOf(typeof(System.Windows.Forms.ListControl)))
            {
                LogError("角色信息加载 缺少角色组合框控件...");
                return;
            }

            DbHelper dbHelper = NewDbHelper(dbc.DesignSource);
            if (dbHelper == null) { return; }

            dbHelper.ClearParameter();
            dbHelper.CommandType = System.Data.CommandType.Text;
            dbHelper.CommandText = "SELECT * FROM BasRole WHERE DeleteFlag='0';";
            dbc.BaseControl.BindDataSource = dbHelper.ToDataTable();
        }
    }
}
