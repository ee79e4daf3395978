using System;
using System.Windows.Forms;
using Zenrolor.Action.Base;
using Zenrolor.Controls.Base;

namespace Zenrolor.Example
{
    /// <summary>
    /// The host's part: a control's event runs its list of actions in order, and stops once an
    /// action sets IsReturn.
    /// </summary>
    public static class ActionChain
    {
        public static RuntimeParameter Run(object sender, string parameters, params IAction[] actions)
        {
            RuntimeParameter runtime = new RuntimeParameter { Sender = sender, Parameters = parameters };
            foreach (IAction action in actions)
            {
                action.Run(runtime);
                if (runtime.IsReturn) { break; }
            }
            return runtime;
        }

        /// <summary>
        /// A button on the panel whose click runs the actions that the function makes.
        /// </summary>
        public static MCButton AddButton(Control panel, string name, string text, Func<IAction[]> actions, string parameters = null)
        {
            MCButton button = new MCButton { Name = name, Text = text, AutoSize = true };
            button.Click += (sender, e) => Run(sender, parameters, actions());
            panel.Controls.Add(button);
            return button;
        }
    }
}
