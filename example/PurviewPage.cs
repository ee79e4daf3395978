/*
 * Lays out the permission page: a role box and a row of permission buttons above a check-box tree.
 * Load runs three loading actions in one chain, and each change of role runs InitPurview with the
 * combo box as Sender.
 */
using System.Windows.Forms;
using Zenrolor.Action.Base;
using Zenrolor.Action.Default.Purview;
using Zenrolor.Controls.Base;

namespace Zenrolor.Example
{
    /// <summary>
    /// 权限管理: the roles, the tree of forms and buttons with the role's permissions ticked, and the
    /// default permissions.
    /// </summary>
    public class PurviewPage : UserControl
    {
        public PurviewPage()
        {
            MCComboBox cmbRole = new MCComboBox
            {
                Name = "cmbRole", DesignSource = "Local", DataTable = "BasRole", Width = 160,
                DisplayMember = "RoleName", ValueMember = "ObjID", DropDownStyle = ComboBoxStyle.DropDownList
            };
            MCTreeView tvPurview = new MCTreeView { Name = "tvPurview", DesignSource = "Local", DataTable = "BasRolePurview", CheckBoxes = true, Dock = DockStyle.Fill };
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            bar.Controls.Add(cmbRole);
            ActionChain.AddButton(bar, "btnSelectAll", "全选", () => new IAction[] { new SelectAllPurviewAction() });
            ActionChain.AddButton(bar, "btnClearSelect", "取消选择", () => new IAction[] { new ClearSelectAction() });
            ActionChain.AddButton(bar, "btnSaveDefault", "保存默认权限", () => new IAction[] { new SaveDefaultPurviewAction() });
            ActionChain.AddButton(bar, "btnSetDefault", "设置默认权限", () => new IAction[] { new SetDefaultPurviewAction() });
            // The tree is added before the bar because WinForms docks the last added control
            // first. The bar takes the top strip and the tree fills the rest; reversed, the tree
            // would fill the whole page under the bar.
            Controls.Add(tvPurview);
            Controls.Add(bar);

            cmbRole.SelectedIndexChanged += (sender, e) => ActionChain.Run(sender, null, new InitPurview());
            // The three actions share one RuntimeParameter and run in this order; any one that
            // sets IsReturn skips those after it.
            Load += (sender, e) => ActionChain.Run(this, null, new LoadFormPurview(), new LoadFunctionPurview(), new BindRole());
        }
    }
}
