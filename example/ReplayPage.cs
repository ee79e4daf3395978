/*
 * Builds a bar of start and end date and time pickers and one button that runs EquipReadDataSpeed
 * with "2" as its Parameters.
 */
using System.Windows.Forms;
using Zenrolor.Action.Base;
using Zenrolor.Action.Default.SynchroData;
using Zenrolor.Controls.Base;

namespace Zenrolor.Example
{
    /// <summary>
    /// 数据回放: sends a replay range and speed to the display equipment.
    /// </summary>
    public class ReplayPage : UserControl
    {
        public ReplayPage()
        {
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Fill };
            bar.Controls.Add(new Label { Text = "开始", AutoSize = true });
            // None of the four pickers has a data binding, so their Names alone tell them apart.
            bar.Controls.Add(new MCDateTimePicker { Name = "StartDate", Format = DateTimePickerFormat.Short, Width = 110 });
            bar.Controls.Add(new MCDateTimePicker { Name = "StartTime", Format = DateTimePickerFormat.Time, ShowUpDown = true, Width = 90 });
            bar.Controls.Add(new Label { Text = "结束", AutoSize = true });
            bar.Controls.Add(new MCDateTimePicker { Name = "EndDate", Format = DateTimePickerFormat.Short, Width = 110 });
            bar.Controls.Add(new MCDateTimePicker { Name = "EndTime", Format = DateTimePickerFormat.Time, ShowUpDown = true, Width = 90 });
            // The speed reaches the action as the string "2" in RuntimeParameter.Parameters, the
            // same 2 as in the button's text.
            ActionChain.AddButton(bar, "btnReplay", "2倍速回放", () => new IAction[] { new EquipReadDataSpeed() }, "2");
            Controls.Add(bar);
        }
    }
}
