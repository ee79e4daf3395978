/*
 * Fills each control that has an ActionDataSource with fresh query results. For every data source
 * with a design source and a table, each bound control of that source with an ActionDataSource
 * gets its own SELECT. The SELECT's WHERE part holds one equality per queryable control of the
 * same source that has a non-blank value. Grid controls keep their selected row position across
 * the rebind when possible, and the row count is logged after subtracting the number given in the
 * action's parameters.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Zenrolor.Action.Base;
using Zenrolor.Codd.Session;
using Zenrolor.Controls.Base;
using ICSharpCode.Core;

namespace Zenrolor.Action.Default.SynchroData
{
    public class Select : DatabaseAction, IAction
    {
        public void Run(RuntimeParameter runtime)
        {
            this.RunIni(runtime);
            this.ShowMsg(this.Language(0));

            int initCount = 0;
            if (!string.IsNullOrWhiteSpace(runtime.Parameters))
            {
                // initCount stays 0 when the parameters are blank or not an integer. It only
                // affects the logged count.
                Int32.TryParse(runtime.Parameters, out initCount);
            }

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

                DbHelper dbHelper = this.NewDbHelper(designSource);
                if (dbHelper == null)
                {
                    continue;
                }

                var dbControls = this.GetAllDbMCControls();
                foreach (var dbControl in dbControls)
                {
                    //只需要控制ActionDataSource查询组合控件
                    if (dbControl.DbMCSource == null || dbControl.DbMCSource.DbMCKey != item.DbMCKey || string.IsNullOrWhiteSpace(dbControl.BaseControl.ActionDataSource))
                    {
                        continue;
                    }

                    string sourceTable = dbControl.BaseControl.ActionDataSource;

                    // Text that already begins with "select " is used as written. A bare table
                    // name T becomes SELECT * FROM [T] WHERE 1=1 {0}, or the unbracketed form on
                    // Oracle, where {0} later takes the conditions.
                    if (!sourceTable.ToLower().Trim().StartsWith("select "))
                    {
                        if (dbHelper.DbSession.ProviderFactory.GetType().FullName.Contains("OracleClientFactory"))
                        {
                            sourceTable = "SELECT * FROM " + sourceTable + " WHERE 1=1 {0} ";
                        }
                        else
                        {
                            sourceTable = "SELECT * FROM [" + sourceTable + "] WHERE 1=1 {0} ";
                        }
                    }

                    StringBuilder wherePart = new StringBuilder();
                    wherePart.Append(" ");
                    // Parameters are cleared for each filled control, so one control's filter
                    // values never leak into the next query.
                    dbHelper.ClearParameter();
                    dbHelper.CommandType = System.Data.CommandType.Text;
                    int index = 0;

                    foreach (DbMCControl control in dbControls)
                    {
                        // Controls with a blank or null value add no condition, so empty fields do
                        // not narrow the result.
                        if (control.DbMCSource == null || control.DbMCSource.DbMCKey != item.DbMCKey
                            || string.IsNullOrWhiteSpace(control.DataField) || control.BaseControl.MCValue == null
                            || string.IsNullOrWhiteSpace(control.BaseControl.MCValue.ToString()))
                        {
                            continue;
                        }
                        if (this.DbOptionTypesIsQuery(control.BaseControl))
                        {
                            index++;
                            string parameterName = "@" + control.DataField + "_Para" + index.ToString();
                            // The column is qualified by the filtering control's own DataTable.
                            // For example, a control on table Mat, field Code, adds AND
                            // [Mat].[Code]=@Code_Para1, or Mat.Code=:Code_Para1 on Oracle.
                            string fieldName = "[" + control.DataTable + "].[" + control.DataField + "]";
                            if (dbHelper.DbSession.ProviderFactory.GetType().FullName.Contains("OracleClientFactory"))
                            {
                                parameterName = ":" + control.DataField + "_Para" + index.ToString();
                                fieldName = control.DataTable + "." + control.DataField;
                            }

                            wherePart.Append(" AND ").Append(fieldName).Append("=").Append(parameterName);
                            dbHelper.AddParameter(parameterName, control.BaseControl.MCValue);
                        }
                    }

                    // A custom SELECT whose lowered text has no " where " gets WHERE 1=1 appended,
                    // so the AND conditions have something to attach to.
                    if (index > 0 && sourceTable.ToLower().Trim().IndexOf(" where ") < 0)
                    {
                        sourceTable += " WHERE 1=1";
                    }
                    // When the text has no {0} placeholder, Format leaves the length unchanged,
                    // and the conditions are appended to the end instead. For example, "select *
                    // from T where A=1" becomes "select * from T where A=1  AND [T].[F]=@F_Para1".
                    string strSql = string.Format(sourceTable, wherePart.ToString());
                    if (strSql.Length == sourceTable.Length)
                    {
                        strSql = sourceTable + wherePart.ToString();
                    }
                    dbHelper.CommandText = strSql;
                    DataTable dt = dbHelper.ToDataTable();
                    int curRowIndex = 0;

                    DataGridView dgvControl = dbControl.BaseControl as DataGridView;
                    if (dgvControl != null)
                    {
                        // Every selected row is deselected before the rebind, and curRowIndex ends
                        // as the index of the last entry in SelectedRows, or 0 if none was
                        // selected.
                        foreach (DataGridViewRow selectRow in dgvControl.SelectedRows)
                        {
                            selectRow.Selected = false;
                            curRowIndex = selectRow.Index;
                        }
                    }

                    //显示查询数据，数据绑定
                    dbControl.BaseControl.BindDataSource = dt;
                    if (dgvControl != null)
                    {
                        // After binding, the remembered index is selected again if it still
                        // exists, otherwise the last row is selected. An empty grid ends with no
                        // selection.
                        if (dgvControl.Rows.Count > 0 && curRowIndex < dgvControl.Rows.Count)
                        {
                            dgvControl.Rows[curRowIndex].Selected = true;
                        }
                        else if (dgvControl.Rows.Count > 0)
                        {
                            dgvControl.Rows[dgvControl.Rows.Count - 1].Selected = true;
                        }
                    }
                    LoggingService.Info(string.Format(this.Language(2), dt.Rows.Count - initCount));
                }
            }
        }
    }
}
