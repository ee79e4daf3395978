/*
 * Starts the system calculator, calc.exe, after the usual RunIni. Any exception from the start is
 * logged with its message instead of being passed on to the caller.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using Zenrolor.Action.Base;

namespace Zenrolor.Action.Default.Tools
{
    public class CalCalculatorAction : DatabaseAction, IAction
    {
        public void Run(RuntimeParameter runtime)
        {
            this.RunIni(runtime);

            try
            {
                ProcessStartInfo processInfo = new ProcessStartInfo();
                processInfo.FileName = "calc.exe";
                System.Diagnostics.Process p = System.Diagnostics.Process.Start(processInfo);
                // Process.Start may return null, in which case there is nothing to dispose.
                // Disposing releases only this program's handle and leaves the calculator running.
                if (p != null) { p.Dispose(); }
            }
            catch (Exception e)
            {
                ICSharpCode.Core.LoggingService.Error("调用系统计算器失败：" + e.Message);
            }
        }
    }
}
