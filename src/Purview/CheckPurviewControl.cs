/*
 * Enables or disables a form's permission-marked controls according to the current user's role. It
 * runs only when the sender is a form whose MCPurview flag is set. It reads every permission row
 * of the user's role, joined to its form function and form. Each marked control is then turned
 * off, and turned back on only if a row matches both the owning form's name and the control's
 * name, so controls with no matching row stay disabled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Zenrolor.Action.Base;
using Zenrolor.Controls.Base;
using Zenrolor.Basic;
using Zenrolor.Codd.Session;

namespace Zenrolor.Action.Default.Purview
{
    /// <summary>
    /// 窗体键:构建窗体
    /// </summary>
    public class CheckPurviewControl : DatabaseAction, IAction
    {
        /// <summary>
        /// 如果窗体存在权限控件，就进行权限验证
        /// </summary>
        /// <param name="runtime"></param>
        public void Run(RuntimeParameter runtime)
        {
            LogDebug("通用方法——窗体中权限控件的处理");
            if (runtime.Sender == null || !runtime.Sender.GetType().IsSubclassOf(typeof(System.Windows.Forms.Form))) { return; }

            if (!(runtime.Sender as IPurviewControl).MCPurview) { return; }
            // A role ID of "-99" bypasses the check, so every control keeps its current enabled
            // state.
            if (UserInfo.Instance.RoleID == "-99") { return; }
            RunIni(runtime);

            DbHelper dbHelper = NewDbHelper(DataSourceFactory.MCDbType.Manage);
            if (dbHelper == null) { return; }

            dbHelper.ClearParameter();
            dbHelper.CommandType = System.Data.CommandType.Text;
            string CheckSelect = "SELECT TA.ObjID, TA.PurviewID, TA.PurviewType,tb.formname,formtext,tc.functionname "
                             + "FROM BasRolePurview TA "
                             + "INNER JOIN BasFormFunction TC ON TA.PurviewID=TC.ObjID AND TA.PurviewType=TC.FunctionType "
                             + "left join BasForm TB "
                             + "on tc.formid=tb.objid "
                             + "WHERE TC.DeleteFlag='0' AND TC.DeleteFlag='0' AND TA.RoleID=@RoleID;";

            dbHelper.AddParameter("@RoleID", UserInfo.Instance.RoleID);
            dbHelper.CommandText = CheckSelect;
            DataTable dt = dbHelper.ToDataTable();

            string FormName = string.Empty;
            if (GetThisOwer() is System.Windows.Forms.Form) { FormName = (GetThisOwer() as System.Windows.Forms.Form).Name; }

            List<IPurviewControl> allPurviewControls = GetAllMCPurviewControls();
            foreach (IPurviewControl c in allPurviewControls)
            {
                // Forms themselves are skipped; a control is enabled only when a row has formname
                // equal to the owner's Name and functionname equal to the control's Name, e.g.
                // owner "FrmRole" and button "btnSave".
                if (c.MCPurview && !c.GetType().IsSubclassOf(typeof(System.Windows.Forms.Form)))
                {
                    (c as IBaseControl).MCEnabled = false;

                    if (dt.Select(string.Format("formname='{0}' AND functionname='{1}'", FormName, (c as System.Windows.Forms.Control).Name)).Length > 0)
                    { (c as IBaseControl).MCEnabled = true; }
                }
            }
        }
    }
}
