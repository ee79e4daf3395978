// Stand-in for the host's data action base: data sources, and the data controls of the form that
// runs the action with their bindings.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Zenrolor.Basic;
using Zenrolor.Codd.Session;
using Zenrolor.Controls.Base;

namespace Zenrolor.Action.Base
{
    public class DatabaseAction : BaseAction
    {
        /// <summary>
        /// A helper on the named data source, or null after logging when the name is blank or
        /// unknown or its database cannot be opened.
        /// </summary>
        public DbHelper NewDbHelper(string designSource)
        {
            DataSourceItem item = string.IsNullOrWhiteSpace(designSource) ? null : DataSourceFactory.GetItem(designSource);
            if (item == null)
            {
                LogError("数据源不存在：" + designSource);
                return null;
            }
            try
            {
                return new DbHelper(item.Database);
            }
            catch (Exception e)
            {
                LogError("数据库打开失败：" + item.Database + " " + e.Message);
                return null;
            }
        }

        public DbHelper NewDbHelper(DataSourceFactory.MCDbType type)
        {
            return NewDbHelper(DataSourceFactory.NameOf(type));
        }

        public DataSourceItem GetDataSourceItem(DataSourceFactory.MCDbType type)
        {
            return DataSourceFactory.GetItem(DataSourceFactory.NameOf(type));
        }

        public List<IBaseControl> GetAllMCControls()
        {
            return Walk(GetThisOwer() as Control).OfType<IBaseControl>().ToList();
        }

        public List<IPurviewControl> GetAllMCPurviewControls()
        {
            return Walk(GetThisOwer() as Control).OfType<IPurviewControl>().ToList();
        }

        public List<IBaseControl> GetMCControlByKey(string key)
        {
            return GetAllMCControls().Where(c => ((Control)c).Name == key).ToList();
        }

        /// <summary>
        /// The controls of that key on every open form.
        /// </summary>
        public List<IBaseControl> GetAllFormMCControlByKey(string key)
        {
            return Application.OpenForms.Cast<Form>().ToList().SelectMany(Walk)
                .OfType<IBaseControl>().Where(c => ((Control)c).Name == key).ToList();
        }

        /// <summary>
        /// Every control bound to a design source and table, sharing one DbMCSource per source and table.
        /// </summary>
        public List<DbMCControl> GetAllDbMCControls()
        {
            Dictionary<string, DbMCSource> sources = new Dictionary<string, DbMCSource>();
            List<DbMCControl> controls = new List<DbMCControl>();
            foreach (IBaseControl c in GetAllMCControls())
            {
                if (string.IsNullOrWhiteSpace(c.DesignSource) || string.IsNullOrWhiteSpace(c.DataTable)) { continue; }
                DbMCSource source = new DbMCSource(c.DesignSource, c.DataTable);
                if (!sources.ContainsKey(source.DbMCKey)) { sources.Add(source.DbMCKey, source); }
                controls.Add(new DbMCControl(c, sources[source.DbMCKey]));
            }
            return controls;
        }

        public List<DbMCSource> GetAllDbMCSources()
        {
            return GetAllDbMCControls().Select(c => c.DbMCSource).Distinct().ToList();
        }

        public List<DbMCControl> GetDbMCControlByKey(string key)
        {
            return GetAllDbMCControls().Where(c => c.DbMCKey == key).ToList();
        }

        /// <summary>
        /// The controls bound to that table of the data source that the settings name for the type.
        /// </summary>
        public List<DbMCControl> GetDbMCControlByKey(DataSourceFactory.MCDbType type, string table)
        {
            string designSource = DataSourceFactory.NameOf(type);
            return GetAllDbMCControls().Where(c => c.DesignSource == designSource && c.DataTable == table).ToList();
        }

        public bool DbOptionTypesIsModify(IBaseControl control)
        {
            return control.DbOptionType == DbOptionTypes.Modify || control.DbOptionType == DbOptionTypes.ModifyNoQuery
                || control.DbOptionType == DbOptionTypes.Hide;
        }

        public bool DbOptionTypesIsQuery(IBaseControl control)
        {
            return control.DbOptionType == DbOptionTypes.Query || control.DbOptionType == DbOptionTypes.Modify;
        }

        /// <summary>
        /// Creates each table of the form's sources that its database lacks, with an ObjID key.
        /// </summary>
        public void SynchroTable()
        {
            foreach (DbMCSource source in GetAllDbMCSources())
            {
                DbHelper dbHelper = NewDbHelper(source.DesignSource);
                if (dbHelper == null) { continue; }
                dbHelper.CommandText = "CREATE TABLE IF NOT EXISTS [" + source.DataTable + "] (ObjID INTEGER PRIMARY KEY)";
                dbHelper.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds each bound field that its table lacks.
        /// </summary>
        public void SynchroField()
        {
            foreach (DbMCControl control in GetAllDbMCControls().Where(c => !string.IsNullOrWhiteSpace(c.DataField)))
            {
                DbHelper dbHelper = NewDbHelper(control.DesignSource);
                if (dbHelper == null) { continue; }
                dbHelper.CommandText = "SELECT * FROM [" + control.DataTable + "] WHERE 1=0";
                DataTable table = dbHelper.ToDataTable();
                if (table == null || table.Columns.Contains(control.DataField)) { continue; }
                dbHelper.CommandText = "ALTER TABLE [" + control.DataTable + "] ADD COLUMN [" + control.DataField + "] TEXT";
                dbHelper.ExecuteNonQuery();
            }
        }

        static IEnumerable<Control> Walk(Control parent)
        {
            if (parent == null) { yield break; }
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in Walk(child)) { yield return grandChild; }
            }
        }
    }

    /// <summary>
    /// A control with its binding: design source, table and field.
    /// </summary>
    public class DbMCControl
    {
        public DbMCControl(IBaseControl control, DbMCSource source)
        {
            BaseControl = control;
            DbMCSource = source;
            DbMCKey = new DbMCControlDesignKeyConfig().ToString(source.DesignSource, source.DataTable, control.DataField);
        }

        public IBaseControl BaseControl { get; }
        public DbMCSource DbMCSource { get; }
        public string DbMCKey { get; }
        public string DesignSource { get { return DbMCSource.DesignSource; } }
        public string DataTable { get { return DbMCSource.DataTable; } }
        public string DataField { get { return BaseControl.DataField; } }
    }

    /// <summary>
    /// A design source and table that controls are bound to.
    /// </summary>
    public class DbMCSource
    {
        public DbMCSource(string designSource, string dataTable)
        {
            DesignSource = designSource;
            DataTable = dataTable;
            DbMCKey = new DbMCControlDesignKeyConfig().ToString(designSource, dataTable, null);
        }

        public string DesignSource { get; }
        public string DataTable { get; }
        public string DbMCKey { get; }
    }

    public class DbMCControlDesignKeyConfig
    {
        public string ToString(string designSource, string dataTable, string dataField)
        {
            return designSource + "." + dataTable + "." + dataField;
        }
    }
}
