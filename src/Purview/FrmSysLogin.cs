/*
 * Shows a login dialog that looks up the typed name and password in BasUser of the Manage source.
 * A match stores the user's RoleID in UserInfo and closes the dialog with OK. Any other close sets
 * IsReturn on the RuntimeParameter it was given, so a chain running with it stops once the current
 * action returns.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Zenrolor.Action.Base;
using Zenrolor.Basic;
using Zenrolor.Codd.Session;

namespace Zenrolor.Action.Default.Purview
{
    /// <summary>
    /// 系统登录窗体: checks the user name and password against BasUser of the Manage data source.
    /// </summary>
    public class FrmSysLogin : Form
    {
        private readonly DatabaseAction action;
        /// <summary>
        /// The caller's runtime; only OnFormClosed writes to it.
        /// </summary>
        private readonly RuntimeParameter runtime;
        private readonly TextBox txtUserName = new TextBox { Name = "txtUserName", Width = 160 };
        private readonly TextBox txtPassword = new TextBox { Name = "txtPassword", Width = 160, PasswordChar = '*' };

        public FrmSysLogin(DatabaseAction action, RuntimeParameter runtime)
        {
            this.action = action;
            this.runtime = runtime;
            Text = "系统登录";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(260, 110);
            Button btnOK = new Button { Name = "btnOK", Text = "登录" };
            // Its DialogResult of Cancel closes a modal dialog, and CancelButton maps Esc to it.
            // btnOK has no DialogResult, so only the click handler decides whether OK is reached.
            Button btnCancel = new Button { Name = "btnCancel", Text = "取消", DialogResult = DialogResult.Cancel };
            btnOK.Click += btnOK_Click;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(8) };
            panel.Controls.AddRange(new Control[] {
                new Label { Text = "用户名", Width = 60 }, txtUserName,
                new Label { Text = "密码", Width = 60 }, txtPassword, btnOK, btnCancel });
            Controls.Add(panel);
        }

        /// <summary>
        /// A user with that name and password sets the role and closes the dialog with OK.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            DbHelper dbHelper = action.NewDbHelper(DataSourceFactory.MCDbType.Manage);
            // With no helper, the handler returns silently and the dialog stays open.
            if (dbHelper == null) { return; }

            dbHelper.ClearParameter();
            dbHelper.CommandType = CommandType.Text;
            dbHelper.CommandText = "SELECT RoleID FROM BasUser WHERE UserName=@UserName AND Password=@Password AND DeleteFlag='0';";
            // The name is trimmed but the password is not, so spaces in a password count; only
            // rows with DeleteFlag '0' can match.
            dbHelper.AddParameter("@UserName", txtUserName.Text.Trim());
            dbHelper.AddParameter("@Password", txtPassword.Text);
            DataTable dt = dbHelper.ToDataTable();
            // On no match, the warning shows and the dialog stays open for another try. With
            // several matching rows, the first row's RoleID wins.
            if (dt == null || dt.Rows.Count == 0)
            {
                action.ShowMsg("用户名或密码错误", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            UserInfo.Instance.RoleID = dt.Rows[0]["RoleID"].ToString();
            // Setting DialogResult on a form shown with ShowDialog closes it, which leads to
            // OnFormClosed.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Closing without logging in stops the actions after Login.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Cancel, Esc and the window's close box all reach here without OK.
            if (DialogResult != DialogResult.OK) { runtime.IsReturn = true; }
            base.OnFormClosed(e);
        }
    }
}
