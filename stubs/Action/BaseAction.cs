// Stand-in for the host's action base: the runtime of an action, settings, logging, texts and messages.
using System;
using System.IO;
using System.Windows.Forms;
using ICSharpCode.Core;
using Zenrolor.Basic;

namespace Zenrolor.Action.Base
{
    public interface IAction
    {
        void Run(RuntimeParameter runtime);
    }

    /// <summary>
    /// What the host hands an action: the control whose event runs it, the action's parameter, and
    /// IsReturn, which stops the actions after it.
    /// </summary>
    public class RuntimeParameter
    {
        public object Sender { get; set; }
        public string Parameters { get; set; }
        public bool IsReturn { get; set; }
    }

    public class BaseAction
    {
        public enum NetTypes { Stand_Alone, Network }

        RuntimeParameter runtime;

        public NetTypes NetType
        {
            get { return (NetTypes)Enum.Parse(typeof(NetTypes), HostSettings.Get("NetType")); }
        }

        public string CurrEquipCode
        {
            get { return HostSettings.Get("EquipCode"); }
        }

        public void RunIni(RuntimeParameter runtime)
        {
            this.runtime = runtime;
        }

        /// <summary>
        /// The sender when it is a form, else the sender control's form.
        /// </summary>
        public object GetThisOwer()
        {
            object sender = runtime == null ? null : runtime.Sender;
            return sender as Form ?? (sender is Control ? ((Control)sender).FindForm() : null);
        }

        public void LogDebug(string message) { LoggingService.Debug(message); }

        public void LogError(string message) { LoggingService.Error(message); }

        /// <summary>
        /// Text n of the plug-in's language file, the "n=text" lines of the .lang file beside the
        /// action's assembly.
        /// </summary>
        public string Language(int n)
        {
            string file = Path.ChangeExtension(new Uri(GetType().Assembly.CodeBase).LocalPath, ".lang");
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.StartsWith(n + "=")) { return line.Substring(line.IndexOf('=') + 1); }
            }
            return string.Empty;
        }

        /// <summary>
        /// The host's message line.
        /// </summary>
        public void ShowMsg(string text) { LoggingService.Info(text); }

        public DialogResult ShowMsg(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
