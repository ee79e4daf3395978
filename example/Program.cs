/*
 * Starts the host. It loads Host.ini from beside the executable, gives empty databases the schema
 * from Schema.sql, registers a mixer and a display as equipment, and starts the mixer and its
 * auto-save. It then shows the main window only after a login that does not stop the chain. Start
 * must finish before Main reads AllEquips, because Start is what puts "Mixer" there.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Zenrolor.Action.Base;
using Zenrolor.Action.Default.Purview;
using Zenrolor.Action.Default.SynchroData;
using Zenrolor.Basic;
using Zenrolor.Codd.Session;
using Zenrolor.Equip.Display;
using Zenrolor.Equips;

namespace Zenrolor.Example
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Host.ini"));
            Factory.Instance.AllEquips["Mixer"].Start();
            ActionChain.Run(null, null, new EquipAutoSaveData());

            // Called before any form is made, since visual styles apply only to controls created
            // after this call.
            Application.EnableVisualStyles();
            // When Login sets IsReturn, the program ends here and the main form is never made.
            if (ActionChain.Run(null, null, new Login()).IsReturn) { return; }
            Application.Run(new MainForm());
        }

        /// <summary>
        /// What the host does before any action: loads the settings, gives each database that has
        /// no tables the schema, and registers the equipment.
        /// </summary>
        public static void Start(string settingsFile)
        {
            HostSettings.Load(settingsFile);
            Directory.CreateDirectory(HostSettings.DataFolder);
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql"));
            foreach (DataSourceFactory.MCDbType type in Enum.GetValues(typeof(DataSourceFactory.MCDbType)))
            {
                DbHelper dbHelper = new DatabaseAction().NewDbHelper(type);
                dbHelper.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table'";
                // COUNT(*) on sqlite_master counts the database's tables, and any table at all
                // skips the schema. So when two types name the same source, the schema runs once:
                // the second type finds the tables the first one made.
                if (Convert.ToInt32(dbHelper.ToDataTable().Rows[0][0]) > 0) { continue; }
                dbHelper.CommandText = schema;
                dbHelper.ExecuteNonQuery();
            }

            BaseEquip mixer = new BaseEquip();
            EquipGroup group = new EquipGroup();
            // Temperature and Pressure are marked IsSave; Status leaves it unset.
            group.Data.Add("Temperature", new EquipData { KeyName = "Temperature", IsSave = true, Value = 105.5 });
            group.Data.Add("Pressure", new EquipData { KeyName = "Pressure", IsSave = true, Value = 0.62 });
            group.Data.Add("Status", new EquipData { KeyName = "Status", Value = "Run" });
            mixer.Group.Add("Main", group);
            Factory.Instance.AllEquips["Mixer"] = mixer;
            Factory.Instance.AllEquips["Display"] = new DisplayEquip();
        }
    }
}
