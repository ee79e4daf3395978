/*
 * Drives the permission page 权限管理 and its actions through the running form. ShowPage adds a live
 * role 2 and a deleted role 3, and gives role 2 the button permission B2 and the form permission
 * M1. Each test then reads the tree's ticks, the role list or the stored defaults. A tree node's
 * name joins a type letter and an ID, so B2 is PurviewType 'B' with PurviewID 2. Defaults builds
 * the same string with SQLite's || operator.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zenrolor.Action.Default.Purview;
using Zenrolor.Controls.Base;
using Zenrolor.Example;
using static Zenrolor.Tests.TestHost;

namespace Zenrolor.Tests
{
    public class PurviewPageTests
    {
        static MainForm ShowPage()
        {
            Start();
            Execute("INSERT INTO BasRole (ObjID, RoleName, DeleteFlag) VALUES (2, '班长', '0'), (3, '停用', '1');"
                + "INSERT INTO BasRolePurview (RoleID, PurviewID, PurviewType) VALUES (2, 2, 'B'), (2, 1, 'M');");
            return Show("权限管理");
        }

        /// <summary>
        /// Walks the tree depth first, each node before its children, so a ticked form M1 with
        /// ticked buttons B1 and B2 yields M1, B1, B2.
        /// </summary>
        static string[] Ticked(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => (n.Checked ? new[] { n.Name } : new string[0]).Concat(Ticked(n.Nodes))).ToArray();
        }

        /// <summary>
        /// Sets SelectedIndex to the position of the row whose ObjID matches; SQLite hands integer
        /// IDs back as long, hence the cast. An ID with no row makes FindIndex give -1, which
        /// clears the selection.
        /// </summary>
        static void Choose(ComboBox roles, long roleID)
        {
            roles.SelectedIndex = ((DataTable)roles.DataSource).Rows.Cast<DataRow>().ToList().FindIndex(r => (long)r["ObjID"] == roleID);
        }

        [Fact]
        public void PageListsTheLiveRolesAndTheTreeOfFormsAndButtons()
        {
            Start();
            // The role and the form with DeleteFlag '1' are expected to be left out of the list
            // and the tree, while 系统管理员 and 主窗口 are expected to be there already after Start.
            Execute("INSERT INTO BasRole (RoleName, DeleteFlag) VALUES ('班长', '0'), ('停用', '1');"
                + "INSERT INTO BasForm (FormName, FormText, FormType, DeleteFlag) VALUES ('FrmA', 'A窗体', 'M', '0'), ('FrmB', 'B窗体', 'M', '1');");
            using (MainForm form = Show("权限管理"))
            {
                DataTable roles = (DataTable)Find<ComboBox>(form, "cmbRole").DataSource;
                Assert.Equal(new[] { "系统管理员", "班长" }, roles.Rows.Cast<DataRow>().Select(r => r["RoleName"]));
                TreeView tree = Find<TreeView>(form, "tvPurview");
                Assert.Equal(new[] { "A窗体", "主窗口" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                // Running LoadFunctionPurview on the tree must leave the buttons under M1 exactly
                // once, as B1 then B2.
                ActionChain.Run(tree, null, new LoadFunctionPurview());
                Assert.Equal(new[] { "B1", "B2" }, tree.Nodes["M1"].Nodes.Cast<TreeNode>().Select(n => n.Name));
            }
        }

        [Fact]
        public void ChoosingARoleTicksExactlyItsPermissions()
        {
            using (MainForm form = ShowPage())
            {
                TreeView tree = Find<TreeView>(form, "tvPurview");
                ComboBox roles = Find<ComboBox>(form, "cmbRole");
                // Role 1 is expected to be chosen on opening, with B1 and B2 ticked; switching
                // roles back and forth must untick what the previous role had, not add to it.
                Assert.Equal(1L, roles.SelectedValue);
                Assert.Equal(new[] { "B1", "B2" }, Ticked(tree.Nodes));
                Choose(roles, 2);
                Assert.Equal(new[] { "M1", "B2" }, Ticked(tree.Nodes));
                Choose(roles, 1);
                Assert.Equal(new[] { "B1", "B2" }, Ticked(tree.Nodes));
                Choose(roles, 2);
                Assert.Equal(new[] { "M1", "B2" }, Ticked(tree.Nodes));
            }
        }

        [Fact]
        public void SelectAllAndClearTickAndUntickFormsWithTheirButtons()
        {
            using (MainForm form = ShowPage())
            {
                TreeView tree = Find<TreeView>(form, "tvPurview");
                Choose(Find<ComboBox>(form, "cmbRole"), 2);
                Find<Button>(form, "btnClearSelect").PerformClick();
                Assert.Empty(Ticked(tree.Nodes));
                Find<Button>(form, "btnSelectAll").PerformClick();
                Assert.Equal(new[] { "M1", "B1", "B2" }, Ticked(tree.Nodes));
                Find<Button>(form, "btnSaveDefault").PerformClick();
                // The saved defaults come back sorted by name, hence B1, B2, M1 against the tick
                // order M1, B1, B2.
                Assert.Equal(new[] { "B1", "B2", "M1" }, Defaults());
            }
        }

        [Fact]
        public void SaveDefaultKeepsExactlyTheTickedNodesOnce()
        {
            using (MainForm form = ShowPage())
            {
                TreeView tree = Find<TreeView>(form, "tvPurview");
                tree.Nodes["M1"].Checked = true;
                Find<Button>(form, "btnSaveDefault").PerformClick();
                // A second save must not add the rows again, and unticking B1 before a third save
                // must drop it, so saving replaces the stored set.
                Find<Button>(form, "btnSaveDefault").PerformClick();
                Assert.Equal(new[] { "B1", "B2", "M1" }, Defaults());

                tree.Nodes["M1"].Nodes["B1"].Checked = false;
                Find<Button>(form, "btnSaveDefault").PerformClick();
                Assert.Equal(new[] { "B2", "M1" }, Defaults());
            }
        }

        static string[] Defaults()
        {
            return Query("SELECT PurviewType || PurviewID AS Name FROM BasDefaultPurview ORDER BY Name").Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray();
        }

        [Fact]
        public void SetDefaultTicksExactlyTheStoredDefaults()
        {
            using (MainForm form = ShowPage())
            {
                Execute("INSERT INTO BasDefaultPurview (PurviewID, PurviewType) VALUES (2, 'B'), (1, 'M')");
                TreeView tree = Find<TreeView>(form, "tvPurview");
                // B1 is ticked by hand first, so the result shows that setting the defaults also
                // unticks nodes outside them.
                tree.Nodes["M1"].Nodes["B1"].Checked = true;
                Find<Button>(form, "btnSetDefault").PerformClick();
                Assert.Equal(new[] { "M1", "B2" }, Ticked(tree.Nodes));
            }
        }

        [Fact]
        public void ActionsOnAFormWithoutTreeOrComboLogAndReturn()
        {
            Start();
            string log = Log(() =>
            {
                using (MCForm form = new MCForm())
                {
                    // A bare MCForm holds neither the role combo box nor the tree; all four
                    // actions are expected to run, each logging its missing-control message, with
                    // no exception.
                    ActionChain.Run(form, null, new BindRole(), new InitPurview(), new LoadFormPurview(), new SaveDefaultPurviewAction());
                }
            });
            Assert.Contains("角色信息加载 缺少角色组合框控件...", log);
            Assert.Contains("权限树初始化勾选 缺少角色组合框控件...", log);
            Assert.Contains("窗体级权限加载 缺少权限树形控件...", log);
            Assert.Contains("保存角色权限 缺少权限树形控件...", log);
        }
    }
}
