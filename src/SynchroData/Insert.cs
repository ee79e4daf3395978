/*
 * Inserts one row per data source from the values of the form's bound controls, after the user
 * confirms and every bound control reports IsValid. For each source that has a design source and a
 * table, it collects the controls bound to that source whose option type allows modification,
 * leaving out ObjID. From these it builds a parameterised INSERT with one column and one parameter
 * per control. runtime.IsReturn is set when the user declines or validation fails, which the
 * caller can read.
 */
using System.Windows.Forms;
using Zenrolor.Codd.Session;
using Zenrolor.Action.Base;
using ICSharpCode.Core;

namespace Zenrolor.Action.Default.SynchroData
{
    public class Insert : DatabaseAction, IAction
    {
        public void Run(RuntimeParameter runtime)
        {
            if (MessageBox.Show(this.Language(3), this.Language(1), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                // Declining returns before RunIni, so no controls or sources are touched.
                runtime.IsReturn = true;
            }
            else
            {
                this.RunIni(runtime);

                // Validation covers every bound control on the form, not just one source, and
                // stops at the first control that is not valid.
                bool isValid = true;
                foreach (var control in this.GetAllDbMCControls())
                {
                    if (!control.BaseControl.IsValid)
                    {
                        isValid = false;
                        break;
                    }
                }

                if (!isValid)
                {
                    this.ShowMsg(this.Language(31));
                    runtime.IsReturn = true;
                }
                else
                {

                    this.ShowMsg(this.Language(0));
                    //循环所有data Source
                    foreach (DbMCSource item in this.GetAllDbMCSources())
                    {
                        if (string.IsNullOrWhiteSpace(item.DesignSource)
                            || string.IsNullOrWhiteSpace(item.DataTable))
                        {
                            continue;
                        }

                        string designSource = item.DesignSource;
                        string dataTable = item.DataTable;

                        // A source whose helper cannot be created is skipped, and the others still
                        // get their inserts.
                        DbHelper dbHelper = this.NewDbHelper(designSource);
                        if (dbHelper == null)
                        {
                            continue;
                        }
                        dbHelper.ClearParameter();
                        dbHelper.CommandType = System.Data.CommandType.Text;

                        var dbControls = this.GetAllDbMCControls();

                        System.Text.StringBuilder strSql = new System.Text.StringBuilder();
                        System.Text.StringBuilder valueSql = new System.Text.StringBuilder();
                        // On Oracle the table name is written without brackets, and parameters
                        // take a colon prefix instead of @.
                        if (dbHelper.DbSession.ProviderFactory.GetType().FullName.Contains("OracleClientFactory"))
                        {
                            strSql.Append("INSERT INTO ").Append(dataTable).Append(" (");
                        }
                        else
                        {
                            strSql.Append("INSERT INTO [").Append(dataTable).Append("] (");
                        }
                        valueSql.Append(") values (");
                        int index = 0;
                        foreach (DbMCControl dbControl in dbControls)
                        {
                            // Controls of another source, controls without a field, and the ObjID
                            // field are excluded, so the insert never supplies ObjID.
                            if (dbControl.DbMCSource == null || dbControl.DbMCSource.DbMCKey != item.DbMCKey || string.IsNullOrWhiteSpace(dbControl.DataField)
                                || dbControl.DataField.Equals("ObjID", System.StringComparison.CurrentCultureIgnoreCase))
                            {
                                continue;
                            }

                            if (this.DbOptionTypesIsModify(dbControl.BaseControl))
                            {
                                index++;
                                // The running index keeps parameter names unique. For example, the
                                // second column, Name, becomes @Name_Para2, or :Name_Para2 on
                                // Oracle.
                                string parameterName = "@" + dbControl.DataField + "_Para" + index.ToString();
                                if (dbHelper.DbSession.ProviderFactory.GetType().FullName.Contains("OracleClientFactory"))
                                {
                                    parameterName = ":" + dbControl.DataField + "_Para" + index.ToString();
                                }

                                strSql.Append(dbControl.DataField).Append(",");
                                valueSql.Append(parameterName).Append(",");
                                dbHelper.AddParameter(parameterName, dbControl.BaseControl.MCValue);
                            }
                        }

                        // These calls drop the trailing commas. When no column was added, they
                        // instead cut the opening parenthesis of each part, but that text is
                        // discarded by the check below.
                        strSql.Remove(strSql.Length - 1, 1);
                        valueSql.Remove(valueSql.Length - 1, 1).Append(")");

                        // A source with no insertable columns executes nothing and moves on to the
                        // next source.
                        if (index == 0)
                        {
                            continue;
                        }

                        dbHelper.CommandText = strSql.ToString() + valueSql.ToString();
                        dbHelper.ExecuteNonQuery();
                    }

                    this.ShowMsg(this.Language(4));
                }
            }
        }
    }
}
