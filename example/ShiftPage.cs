/*
 * Builds a shift page: a read-only grid on the PptShift table of the Local source, and a bar of
 * fields and buttons bound to the same table. Most button chains end with Select so the grid
 * reloads. Selecting a grid row runs SelectRow, and Load runs IniForm.
 */
using System.Windows.Forms;
using Zenrolor.Action.Base;
using Zenrolor.Action.Default.SynchroData;
using Zenrolor.Controls.Base;

namespace Zenrolor.Example
{
    /// <summary>
    /// 班次维护: the shifts of PptShift in the local data source.
    /// </summary>
    public class ShiftPage : UserControl
    {
        public ShiftPage()
        {
            // FullRowSelect with MultiSelect off leaves at most one selected row for SelectRow.
            // With AllowUserToAddRows off, the grid shows no empty new row.
            MCDataGridView dgvShift = new MCDataGridView
            {
                Name = "dgvShift", DesignSource = "Local", DataTable = "PptShift", ActionDataSource = "PptShift", InitDataSource = "PptShift",
                Dock = DockStyle.Fill, SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false,
                ReadOnly = true, AllowUserToAddRows = false
            };
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            // The row key is bound to the table but never shown; its DbOptionType is
            // ModifyNoQuery, unlike the Modify name box.
            bar.Controls.Add(new MCTextBox { Name = "txtObjID", DesignSource = "Local", DataTable = "PptShift", DataField = "ObjID", DbOptionType = DbOptionTypes.ModifyNoQuery, Visible = false });
            bar.Controls.Add(new MCTextBox { Name = "SelectRowIndexControl", Visible = false });
            bar.Controls.Add(new Label { Text = "班次名称", AutoSize = true });
            bar.Controls.Add(new MCTextBox { Name = "txtShiftName", DesignSource = "Local", DataTable = "PptShift", DataField = "ShiftName", DbOptionType = DbOptionTypes.Modify, Required = true });
            bar.Controls.Add(new Label { Text = "使用标志", AutoSize = true });
            bar.Controls.Add(new MCTextBox { Name = "txtUseFlag", DesignSource = "Local", DataTable = "PptShift", DataField = "UseFlag", DbOptionType = DbOptionTypes.Hide });
            ActionChain.AddButton(bar, "btnSelect", "查询", () => new IAction[] { new Select() });
            // Select runs only when Insert leaves IsReturn unset, and the same holds after Update
            // and Delete. An action that stops the chain therefore also skips the reload.
            ActionChain.AddButton(bar, "btnInsert", "添加", () => new IAction[] { new Insert(), new Select() });
            ActionChain.AddButton(bar, "btnUpdate", "修改", () => new IAction[] { new Update(), new Select(), new LastTimeRow() });
            ActionChain.AddButton(bar, "btnDelete", "删除", () => new IAction[] { new Delete(), new Select() });
            ActionChain.AddButton(bar, "btnClear", "清空", () => new IAction[] { new ClearForm() });
            ActionChain.AddButton(bar, "btnFirstRow", "首行", () => new IAction[] { new FirstRow() });
            ActionChain.AddButton(bar, "btnPreRow", "上一行", () => new IAction[] { new PreRow() });
            ActionChain.AddButton(bar, "btnNextRow", "下一行", () => new IAction[] { new NextRow() });
            ActionChain.AddButton(bar, "btnLastRow", "末行", () => new IAction[] { new LastRow() });
            // As on the permission page, the grid is added before the bar so the bar docks on top
            // and the grid fills the rest.
            Controls.Add(dgvShift);
            Controls.Add(bar);

            dgvShift.SelectionChanged += (sender, e) => ActionChain.Run(sender, null, new SelectRow());
            Load += (sender, e) => ActionChain.Run(this, null, new IniForm());
        }
    }
}
