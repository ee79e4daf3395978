/*
 * Builds the main window: a tab control holding a page of tool buttons and three maintenance
 * pages. Each button click runs its own short chain through ActionChain with the button as Sender,
 * and one permission check runs over the whole form once it loads.
 */
using System.Windows.Forms;
using Zenrolor.Action.Base;
using Zenrolor.Action.Default.Purview;
using Zenrolor.Action.Default.SynchroData;
using Zenrolor.Action.Default.Test;
using Zenrolor.Action.Default.Tools;
using Zenrolor.Controls.Base;

namespace Zenrolor.Example
{
    /// <summary>
    /// The example's main window, the form FrmMain of BasForm: its permission buttons are enabled
    /// as the role's permissions say.
    /// </summary>
    public class MainForm : MCForm
    {
        public MainForm()
        {
            Name = "FrmMain";
            Text = "主窗口";
            MCPurview = true;
            ClientSize = new System.Drawing.Size(760, 480);

            FlowLayoutPanel tools = new FlowLayoutPanel { Dock = DockStyle.Fill };
            // The lambda is called on every click, so each click runs fresh action objects. Only
            // these first two buttons set MCPurview; the three sync buttons leave it false.
            ActionChain.AddButton(tools, "btnTest", "业务测试", () => new IAction[] { new TestAction() }).MCPurview = true;
            ActionChain.AddButton(tools, "btnCalculator", "计算器", () => new IAction[] { new CalCalculatorAction() }).MCPurview = true;
            ActionChain.AddButton(tools, "btnClassSync", "班组同步", () => new IAction[] { new ClassSynchronous() });
            ActionChain.AddButton(tools, "btnShiftSync", "班次同步", () => new IAction[] { new ShiftSynchronous() });
            ActionChain.AddButton(tools, "btnMaterialSync", "物料同步", () => new IAction[] { new MaterialSynchronous() });

            TabControl tabs = new TabControl { Name = "tabs", Dock = DockStyle.Fill };
            AddPage(tabs, "工具", tools);
            AddPage(tabs, "权限管理", new PurviewPage());
            AddPage(tabs, "班次维护", new ShiftPage());
            AddPage(tabs, "数据回放", new ReplayPage());
            Controls.Add(tabs);

            // Running on Load rather than in the constructor means every button and page above is
            // already inside the form when the check runs. The form itself is the Sender.
            Load += (sender, e) => ActionChain.Run(this, null, new CheckPurviewControl());
        }

        static void AddPage(TabControl tabs, string text, Control page)
        {
            page.Dock = DockStyle.Fill;
            TabPage tabPage = new TabPage(text);
            tabPage.Controls.Add(page);
            tabs.TabPages.Add(tabPage);
        }
    }
}
