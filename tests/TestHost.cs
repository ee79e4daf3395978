using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zenrolor.Action.Base;
using Zenrolor.Basic;
using Zenrolor.Example;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zenrolor.Tests
{
    /// <summary>
    /// Starts the example's host on a new data folder, shows its main window, and answers the
    /// dialogs that the actions open.
    /// </summary>
    public static class TestHost
    {
        public static readonly Action<Form> Yes = f => f.DialogResult = DialogResult.Yes;
        public static readonly Action<Form> No = f => f.DialogResult = DialogResult.No;

        /// <summary>
        /// Loads the example's settings from a new folder, as the example starts, with the role given.
        /// </summary>
        public static void Start(string roleID = "-99", string netType = "Network")
        {
            string folder = Path.Combine(Path.GetTempPath(), "zenrolor-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string settings = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Host.ini"));
            File.WriteAllText(Path.Combine(folder, "Host.ini"), settings.Replace("NetType=Network", "NetType=" + netType));
            Program.Start(Path.Combine(folder, "Host.ini"));
            UserInfo.Instance.RoleID = roleID;
        }

        /// <summary>
        /// The example's main window, shown with the page of that text selected.
        /// </summary>
        public static MainForm Show(string page = null)
        {
            MainForm form = new MainForm();
            form.Show();
            TabControl tabs = Find<TabControl>(form, "tabs");
            if (page != null) { tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().First(p => p.Text == page); }
            Application.DoEvents();
            return form;
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }

        public static DataTable Query(string sql, DataSourceFactory.MCDbType type = DataSourceFactory.MCDbType.LocalDb)
        {
            Codd.Session.DbHelper dbHelper = new DatabaseAction().NewDbHelper(type);
            dbHelper.CommandText = sql;
            return dbHelper.ToDataTable();
        }

        public static void Execute(string sql, DataSourceFactory.MCDbType type = DataSourceFactory.MCDbType.LocalDb)
        {
            Codd.Session.DbHelper dbHelper = new DatabaseAction().NewDbHelper(type);
            dbHelper.CommandText = sql;
            dbHelper.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs the work while a timer gives each modal dialog that opens the next answer (Cancel once
        /// they run out); returns "caption|text" of each dialog.
        /// </summary>
        public static List<string> Dialogs(System.Action work, params Action<Form>[] answers)
        {
            List<string> seen = new List<string>();
            Form last = null;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Form top = Application.OpenForms.Cast<Form>().ToList().LastOrDefault(f => f.Modal && f.Visible);
                if (top == null || top == last) { return; }
                last = top;
                FieldInfo text = top.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                seen.Add(top.Text + "|" + (text == null ? null : text.GetValue(top)));
                if (seen.Count <= answers.Length) { answers[seen.Count - 1](top); }
                else { top.DialogResult = DialogResult.Cancel; }
            };
            timer.Start();
            try { work(); }
            finally { timer.Dispose(); }
            return seen;
        }

        /// <summary>
        /// What the work writes to the log.
        /// </summary>
        public static string Log(System.Action work)
        {
            TextWriter error = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            try { work(); }
            finally { Console.SetError(error); }
            return log.ToString();
        }

        public static string Text(int n)
        {
            return new Action.Default.Test.TestAction().Language(n);
        }
    }
}
