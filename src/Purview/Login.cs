/*
 * Runs the system login by showing the FrmSysLogin dialog modally, passing this action and the
 * runtime parameters to it; Run returns only after the dialog is closed.
 */
using System;
using Zenrolor.Action.Base;
using Zenrolor.Basic;
using Zenrolor.Codd.Session;

namespace Zenrolor.Action.Default.Purview
{
    /// <summary>
    /// 窗体键:系统登录
    /// </summary>
    public class Login : DatabaseAction, IAction
    {
        /// <summary>
        /// 系统登录，通过Winform验证
        /// </summary>
        /// <param name="runtime"></param>
        public void Run(RuntimeParameter runtime)
        {
            RunIni(runtime);
            LogDebug("系统管理——执行通用系统登录");
            DbHelper dbHelper = NewDbHelper(DataSourceFactory.MCDbType.Manage);
            System.Windows.Forms.Form frm = new Action.Default.Purview.FrmSysLogin(this, runtime);
            frm.ShowDialog();
        }
    }

}
