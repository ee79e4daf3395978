/*
 * Two UI tests start the example host on a new data folder, open its main window and click a tool
 * button. The first catches the single modal dialog the test button opens and compares its caption
 * and text with language entries 1 and 30. The second puts a shell script named calc.exe first on
 * PATH, waits for it to create a marker file, then breaks PATH and expects the logged message.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zenrolor.Example;
using static Zenrolor.Tests.TestHost;

namespace Zenrolor.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void TestButtonShowsItsMessage()
        {
            Start();
            MainForm form = Show();
            var dialogs = Dialogs(() => Find<Button>(form, "btnTest").PerformClick(), f => f.DialogResult = DialogResult.OK);
            form.Close();
            Assert.Equal(new[] { Text(1) + "|" + Text(30) }, dialogs);
        }

        [Fact]
        public void CalculatorButtonStartsTheCalculatorOnThePath()
        {
            Start();
            string folder = Path.Combine(Path.GetTempPath(), "zenrolor-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string started = Path.Combine(folder, "started");
            File.WriteAllText(Path.Combine(folder, "calc.exe"), "#!/bin/sh\ntouch '" + started + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(folder, "calc.exe")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            MainForm form = Show();
            try
            {
                Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
                Find<Button>(form, "btnCalculator").PerformClick();
                // Polls up to 100 times at 50 ms, about five seconds, because the script runs in
                // its own process.
                for (int i = 0; i < 100 && !File.Exists(started); i++) { Thread.Sleep(50); }
                Assert.True(File.Exists(started));

                // This folder was never created, so no calc.exe can be found and the click must
                // take its failure path.
                Environment.SetEnvironmentVariable("PATH", Path.Combine(folder, "none"));
                string log = Log(() => Find<Button>(form, "btnCalculator").PerformClick());
                Assert.Contains("调用系统计算器失败", log);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                form.Close();
            }
        }
    }
}
