/*
 * Initialises the action, writes a debug log line, and shows an OK message box with the Asterisk
 * icon, using language texts 30 and 1.
 */
using System;
using System.Windows.Forms;
using Zenrolor.Action.Base;

namespace Zenrolor.Action.Default.Test
{
    public class TestAction : DatabaseAction, IAction
    {
        public void Run(RuntimeParameter runtime)
        {
            this.RunIni(runtime);

            this.LogDebug("业务测试...");

            this.ShowMsg(this.Language(30), this.Language(1), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }
}
