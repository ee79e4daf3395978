/*
 * Deletes database rows by the ObjID values shown on the form, after the user confirms. For each
 * data source that has a design source and a table, it opens a helper and finds the controls bound
 * to that source's ObjID column. For each such control with a non-blank value and an option type
 * that allows modification, it runs one parameterised DELETE and shows a message.
 */
using System.Windows.Forms;
using Zenrolor.Codd.Session;
using Zenrolor.Action.Base;
using ICSharpCode.Core;

namespace Zenrolor.Action.Default.SynchroData
{
    public class Delete : DatabaseAction, IAction
    {
        public void Run(RuntimeParameter runtime)
        {
            // The question comes before RunIni, so declining returns before any initialisation or
            // database access.
            if (MessageBox.Show(this.Language(7), this.Language(1), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            this.RunIni(runtime);

            this.ShowMsg(this.Language(0));
            foreach (DbMCSource item in this.GetAllDbMCSources())
            {
                if (string.IsNullOrWhiteSpace(item.DesignSource)
                    || string.IsNullOrWhiteSpace(item.DataTable))
                {
                    continue;
                }

                string designSource = item.DesignSource;
                string dataTable = item.DataTable;

                DbHelper dbHelper = this.NewDbHelper(designSource);
                // A source whose helper cannot be created is skipped silently, and the remaining
                // sources are still processed.
                if (dbHelper == null)
                {
                    continue;
                }
                dbHelper.ClearParameter();
                dbHelper.CommandType = System.Data.CommandType.Text;

                DbMCControlDesignKeyConfig config = new DbMCControlDesignKeyConfig();
                // The lookup key combines the source, the table and the fixed field name ObjID, so
                // only controls bound to that key column drive the delete.
                var dbMCControls = this.GetDbMCControlByKey(config.ToString(designSource, dataTable, "ObjID"));
                foreach (var control in dbMCControls)
                {
                    if (control.BaseControl.MCValue == null || string.IsNullOrWhiteSpace(control.BaseControl.MCValue.ToString()))
                    {
                        continue;
                    }
                    if (this.DbOptionTypesIsModify(control.BaseControl))
                    {
                        string objID = control.BaseControl.MCValue.ToString();

                        string parameterName = "@ObjID";
                        string strSql = "DELETE FROM [" + dataTable + "] WHERE ObjID=" + parameterName;
                        // The provider factory's type name picks the dialect. On Oracle the result
                        // is DELETE FROM T WHERE ObjID=:ObjID, with no brackets and a colon
                        // parameter. Elsewhere it is DELETE FROM [T] WHERE ObjID=@ObjID.
                        if (dbHelper.DbSession.ProviderFactory.GetType().FullName.Contains("OracleClientFactory"))
                        {
                            parameterName = ":ObjID";
                            strSql = "DELETE FROM " + dataTable + " WHERE ObjID=" + parameterName;
                        }

                        // Parameters are cleared before every delete, so each command carries only
                        // the current control's ObjID.
                        dbHelper.ClearParameter();
                        dbHelper.CommandText = strSql;
                        dbHelper.AddParameter(parameterName, objID);
                        dbHelper.ExecuteNonQuery();

                        this.ShowMsg(this.Language(8));
                    }
                }
            }
        }
    }
}
