/*
 * Checks the login action and the enabling of buttons by a role's permissions. Start(roleID: null)
 * begins with no role set. Dialogs runs the code with one handler per dialog in order, and its
 * result is checked as caption|text strings.
 */
using System.Windows.Forms;
using Xunit;
using Zenrolor.Action.Default.Purview;
using Zenrolor.Basic;
using Zenrolor.Example;
using static Zenrolor.Tests.TestHost;

namespace Zenrolor.Tests
{
    public class PurviewTests
    {
        /// <summary>
        /// Builds a handler for the login dialog that fills both boxes and queues the OK click on
        /// the dialog's message loop.
        /// </summary>
        static System.Action<Form> LogIn(string userName, string password)
        {
            return f =>
            {
                Find<TextBox>(f, "txtUserName").Text = userName;
                Find<TextBox>(f, "txtPassword").Text = password;
                // Clicked after the timer's tick, so that the tick can answer the message it opens.
                f.BeginInvoke((MethodInvoker)Find<Button>(f, "btnOK").PerformClick);
            };
        }

        [Fact]
        public void LoginWithTheSchemasUserSetsItsRole()
        {
            Start(roleID: null);
            bool stopped = true;
            Dialogs(() => stopped = ActionChain.Run(null, null, new Login()).IsReturn, LogIn("admin", "admin"));
            Assert.False(stopped);
            Assert.Equal("1", UserInfo.Instance.RoleID);
        }

        [Fact]
        public void LoginRefusesAWrongPasswordAndStaysOpen()
        {
            Start(roleID: null);
            bool stopped = false;
            // The second handler closes the error message; three dialogs are expected, the last
            // again captioned 系统登录, and the chain must stop with no role set.
            var dialogs = Dialogs(() => stopped = ActionChain.Run(null, null, new Login()).IsReturn,
                LogIn("admin", "wrong"), f => f.DialogResult = DialogResult.OK);
            Assert.Equal(3, dialogs.Count);
            Assert.Equal("系统登录|用户名或密码错误", dialogs[1]);
            Assert.StartsWith("系统登录|", dialogs[2]);
            Assert.True(stopped);
            Assert.Null(UserInfo.Instance.RoleID);
        }

        [Fact]
        public void CheckPurviewControlEnablesOnlyTheRolesButtons()
        {
            Start(roleID: "2");
            // Role 2 holds only the button permission B2: btnTest is expected disabled while
            // btnCalculator and btnClassSync stay enabled.
            Execute("INSERT INTO BasRolePurview (RoleID, PurviewID, PurviewType) VALUES (2, 2, 'B')");
            MainForm form = Show();
            Assert.False(Find<Button>(form, "btnTest").Enabled);
            Assert.True(Find<Button>(form, "btnCalculator").Enabled);
            Assert.True(Find<Button>(form, "btnClassSync").Enabled);
            form.Close();

            // With role -99, btnTest is expected enabled as well, though no permission row was
            // added for that role.
            UserInfo.Instance.RoleID = "-99";
            form = Show();
            Assert.True(Find<Button>(form, "btnTest").Enabled);
            Assert.True(Find<Button>(form, "btnCalculator").Enabled);
            form.Close();
        }
    }
}
