/*
 * Empties the value of the form's bound controls by setting MCValue to null, but only for controls
 * that have a design source, a table and a field and whose option type is Hide. The control that
 * raised the action is skipped, so its own value survives the clearing.
 */
using System.Windows.Forms;
using Zenrolor.Codd.Session;
using Zenrolor.Action.Base;
using Zenrolor.Controls.Base;
using ICSharpCode.Core;

namespace Zenrolor.Action.Default.SynchroData
{
    public class ClearForm : DatabaseAction, IAction
    {
        public void Run(RuntimeParameter runtime)
        {
            this.RunIni(runtime);
            foreach (DbMCControl item in this.GetAllDbMCControls())
            {
                if (!string.IsNullOrWhiteSpace(item.DesignSource)
                    && !string.IsNullOrWhiteSpace(item.DataTable)
                    && !string.IsNullOrWhiteSpace(item.DataField))
                {
                    if (item.BaseControl.DbOptionType == DbOptionTypes.Hide
                        && item.BaseControl != runtime.Sender)
                    {
                        item.BaseControl.MCValue = null;
                    }
                }
            }
        }
    }
}
