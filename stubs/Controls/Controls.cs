// Stand-in for the host's data controls and designed-form base, which the example lays its form with.
using System;
using System.Windows.Forms;

namespace Zenrolor.Controls.Base
{
    public class MCForm : Form, IPurviewControl
    {
        public bool MCPurview { get; set; }
    }

    public class MCTextBox : TextBox, IBaseControl, IPurviewControl
    {
        public object MCValue { get { return Text; } set { Text = Convert.ToString(value); } }
        public bool MCEnabled { get { return Enabled; } set { Enabled = value; } }
        public object BindDataSource { get; set; }
        public string InitDataSource { get; set; }
        public string ActionDataSource { get; set; }
        public DbOptionTypes DbOptionType { get; set; }
        public bool IsValid { get { return !Required || Text.Trim().Length > 0; } }
        public bool Required { get; set; }
        public bool MCPurview { get; set; }
        public string DesignSource { get; set; }
        public string DataTable { get; set; }
        public string DataField { get; set; }
    }

    public class MCComboBox : ComboBox, IBaseControl, IPurviewControl
    {
        public object MCValue { get { return SelectedValue; } set { SelectedValue = value; } }
        public bool MCEnabled { get { return Enabled; } set { Enabled = value; } }
        public object BindDataSource { get { return DataSource; } set { DataSource = value; } }
        public string InitDataSource { get; set; }
        public string ActionDataSource { get; set; }
        public DbOptionTypes DbOptionType { get; set; }
        public bool IsValid { get { return true; } }
        public bool MCPurview { get; set; }
        public string DesignSource { get; set; }
        public string DataTable { get; set; }
        public string DataField { get; set; }
    }

    public class MCTreeView : TreeView, IBaseControl, IPurviewControl
    {
        public object MCValue { get { return null; } set { } }
        public bool MCEnabled { get { return Enabled; } set { Enabled = value; } }
        public object BindDataSource { get; set; }
        public string InitDataSource { get; set; }
        public string ActionDataSource { get; set; }
        public DbOptionTypes DbOptionType { get; set; }
        public bool IsValid { get { return true; } }
        public bool MCPurview { get; set; }
        public string DesignSource { get; set; }
        public string DataTable { get; set; }
        public string DataField { get; set; }
    }

    public class MCDataGridView : DataGridView, IBaseControl, IPurviewControl
    {
        public object MCValue { get { return null; } set { } }
        public bool MCEnabled { get { return Enabled; } set { Enabled = value; } }
        public object BindDataSource { get { return DataSource; } set { DataSource = value; } }
        public string InitDataSource { get; set; }
        public string ActionDataSource { get; set; }
        public DbOptionTypes DbOptionType { get; set; }
        public bool IsValid { get { return true; } }
        public bool MCPurview { get; set; }
        public string DesignSource { get; set; }
        public string DataTable { get; set; }
        public string DataField { get; set; }
    }

    public class MCDateTimePicker : DateTimePicker, IBaseControl, IPurviewControl
    {
        public object MCValue { get { return Value; } set { Value = Convert.ToDateTime(value); } }
        public bool MCEnabled { get { return Enabled; } set { Enabled = value; } }
        public object BindDataSource { get; set; }
        public string InitDataSource { get; set; }
        public string ActionDataSource { get; set; }
        public DbOptionTypes DbOptionType { get; set; }
        public bool IsValid { get { return true; } }
        public bool MCPurview { get; set; }
        public string DesignSource { get; set; }
        public string DataTable { get; set; }
        public string DataField { get; set; }
    }

    public class MCButton : Button, IBaseControl, IPurviewControl
    {
        public object MCValue { get { return null; } set { } }
        public bool MCEnabled { get { return Enabled; } set { Enabled = value; } }
        public object BindDataSource { get; set; }
        public string InitDataSource { get; set; }
        public string ActionDataSource { get; set; }
        public DbOptionTypes DbOptionType { get; set; }
        public bool IsValid { get { return true; } }
        public bool MCPurview { get; set; }
        public string DesignSource { get; set; }
        public string DataTable { get; set; }
        public string DataField { get; set; }
    }
}
