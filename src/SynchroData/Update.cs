/*
 * Provides the data actions of a bound form: saving edited values, moving the selection in a grid,
 * loading controls' initial data and remembering the last selected row. Update writes controls
 * that are in a modify mode back to their tables by ObjID, one UPDATE per key control. It then
 * records the grid's selected row through LastActionRow, and LastTimeRow later reads that index
 * back. SelectRow copies the selected grid row into the edit controls that share the grid's data
 * source, while NextRow, PreRow, FirstRow and LastRow only change which row is selected. When the
 * sender is a grid, these navigation actions act on it alone; otherwise they act on every grid
 * control of the form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Zenrolor.Action.Base;
using Zenrolor.Basic;
using Zenrolor.Codd.Session;
using Zenrolor.Controls.Base;

namespace Zenrolor.Action.Default.SynchroData
{
    /// <summary>
    /// 窗体键:更新
    /// </summary>
    public class Update : DatabaseAction, IAction
    {
        public void Run(RuntimeParameter runtime)
        {
            // Nothing is validated or written unless the user answers Yes to the confirmation box,
            // whose text and caption come from Language(5) and Language(1).
            if (System.Windows.Forms.MessageBox.Show(
                Language(5), Language(1),
                System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Question
                ) == System.Windows.Forms.DialogResult.Yes)
            {
                RunIni(runtime);

                // 验证控件
                bool success = true;
                // Every bound control must report IsValid; the first invalid one stops the save
                // before any statement runs, and Language(31) is shown.
                foreach (DbMCControl dc in GetAllDbMCControls())
                {
                    if (dc.BaseControl.IsValid == false)
                    {
                        success = false; break;
                    }
                }
                if (success == false)
                {
                    ShowMsg(Language(31)); return;
                }

                // This message is shown before the updates start; Language(6) is shown after all
                // sources have been processed.
                ShowMsg(Language(0));
                foreach (DbMCSource dbs in GetAllDbMCSources())
                {
                    // A source without both a design source and a table name cannot form an UPDATE
                    // and is skipped.
                    if (string.IsNullOrWhiteSpace(dbs.DesignSource) || string.IsNullOrWhiteSpace(dbs.DataTable))
                    { continue; }
                    string DesignSource = dbs.DesignSource;
                    string TableName = dbs.DataTable;

                    DbHelper dbHelper = NewDbHelper(DesignSource);
                    // If no helper can be made for this design source, this source is skipped
                    // and the loop goes on to the others.
                    if (dbHelper == null)
                    {
                        continue;
                    }
                    List<DbMCControl> DbMCControls = GetAllDbMCControls();

                    DbMCControlDesignKeyConfig KeyConfig = new DbMCControlDesignKeyConfig();
                    // The key controls are those registered under the design source, table and
                    // "ObjID" key string; each of them that holds a value yields its own UPDATE
                    // statement.
                    List<DbMCControl> ModifyKeys = GetDbMCControlByKey(KeyConfig.ToString(DesignSource, TableName, "ObjID"));

                    foreach (DbMCControl dbc in ModifyKeys)
                    {
                        // Only key controls in Modify or ModifyNoQuery mode with a non-blank value
                        // are used, so a blank ObjID never reaches the WHERE clause.
                        if ((dbc.BaseControl.DbOptionType == DbOptionTypes.Modify || dbc.BaseControl.DbOptionType == DbOptionTypes.ModifyNoQuery)
                            && dbc.BaseControl.MCValue != null
                            && !string.IsNullOrWhiteSpace(dbc.BaseControl.MCValue.ToString()))
                        {
                            string ModifyObjIDValue = dbc.BaseControl.MCValue.ToString();

                            // Parameters are cleared for each key control so that values from the
                            // previous statement are not sent again.
                            dbHelper.ClearParameter();
                            dbHelper.CommandType = System.Data.CommandType.Text;
                            StringBuilder UpdateSQL = new StringBuilder();
                            // The provider type name decides the dialect: with the Oracle client
                            // factory the table name is written bare; otherwise it is wrapped in
                            // square brackets.
                            if (dbHelper.DbSession.ProviderFactory.GetType().FullName.Contains("OracleClientFactory"))
                            {
                                UpdateSQL.Append("UPDATE ").Append(TableName).Append(" SET ");
                            }
                            else
                            {
                                UpdateSQL.Append("UPDATE [").Append(TableName).Append("] SET ");
                            }
                            // Param_Num counts the SET fields; it makes each parameter name unique
                            // and later tells whether anything is to be written.
                            int Param_Num = 0;
                            foreach (DbMCControl fieldControl in DbMCControls)
                            {
                                // A field belongs to this statement when its control is bound to
                                // the same source key and has a DataField that is not ObjID
                                // (compared ignoring case), so the key itself never appears in
                                // SET.
                                if (fieldControl.DbMCSource != null && fieldControl.DbMCSource.DbMCKey == dbs.DbMCKey
                                    && !string.IsNullOrWhiteSpace(fieldControl.DataField)
                                    && !fieldControl.DataField.Equals("ObjID", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    // Only field controls in a modify mode are written.
                                    if (DbOptionTypesIsModify(fieldControl.BaseControl))
                                    {
                                        Param_Num++;
                                        // Example: fields RoleName and Remark give
                                        // "@RoleName_Para1" and "@Remark_Para2"; under Oracle the
                                        // prefix is ':' instead of '@'.
                                        string ParameterNameStr = "@" + fieldControl.DataField + "_Para" + Param_Num.ToString();
                                        if (dbHelper.DbSession.ProviderFactory.GetType().FullName.Contains("OracleClientFactory"))
                                        {
                                            ParameterNameStr = ":" + fieldControl.DataField + "_Para" + Param_Num.ToString();
                                        }
                                        UpdateSQL.Append(fieldControl.DataField).Append("=").Append(ParameterNameStr).Append(",");

                                        dbHelper.AddParameter(ParameterNameStr, fieldControl.BaseControl.MCValue);
                                    }
                                }
                            }

                            // Drops the trailing comma after the last assignment, so "UPDATE
                            // [BasRole] SET RoleName=@RoleName_Para1,Remark=@Remark_Para2" then
                            // gets " WHERE ObjID=@ObjID_Para".
                            UpdateSQL.Remove(UpdateSQL.Length - 1, 1);
                            string ObjIDParameterName = "@ObjID_Para";
                            if (dbHelper.DbSession.ProviderFactory.GetType().FullName.Contains("OracleClientFactory"))
                            {
                                ObjIDParameterName = ":ObjID_Para";
                            }
                            UpdateSQL.Append(" WHERE ObjID=").Append(ObjIDParameterName);
                            dbHelper.AddParameter(ObjIDParameterName, ModifyObjIDValue);

                            // With no field to set, the statement is not run and the next key
                            // control is taken.
                            if (Param_Num == 0)
                            { continue; }
                            dbHelper.CommandText = UpdateSQL.ToString();
                            dbHelper.ExecuteNonQuery();

                        }
                    }
                    // The object is built only for what its constructor does: it stores the
                    // selected row index of this source's grid for LastTimeRow.
                    new LastActionRow(runtime, dbs);
                }
                ShowMsg(Language(6));
            }
        }

    }

    /// <summary>
    /// 存储上一次选择的行数
    /// </summary>
    public class LastActionRow : DatabaseAction
    {
        /// <summary>
        /// 存储最后一次选的的行数
        /// </summary>
        /// <param name="runtime"></param>
        /// <param name="dbsource"></param>
        public LastActionRow(RuntimeParameter runtime, DbMCSource dbsource)
        {
            RunIni(runtime);

            // Each grid bound to the given source writes its index in turn, so when there are
            // several such grids, the last one in the list wins.
            List<DbMCControl> dbc = GetAllDbMCControls();
            foreach (DbMCControl c in dbc)
            {
                if (c.DbMCSource != null && c.DbMCSource.DbMCKey == dbsource.DbMCKey
                    && c.BaseControl as System.Windows.Forms.DataGridView != null)
                {
                    System.Windows.Forms.DataGridView dg = c.BaseControl as System.Windows.Forms.DataGridView;
                    if (dg.SelectedRows.Count > 0)
                    {
                        // Only the first entry of SelectedRows is stored.
                        this.Index = dg.SelectedRows[0].Index;
                    }
                    else
                    {
                        // With no row selected, the first row is stored.
                        this.Index = 0;
                    }
                }
            }
        }
        /// <summary>
        /// 读取最后一次选的的行数
        /// </summary>
        /// <param name="runtime"></param>
        public LastActionRow(RuntimeParameter runtime)
        {
            // This constructor only prepares the lookups so that Index can be read.
            RunIni(runtime);
        }

        /// <summary>
        /// The index lives as text in the control keyed "SelectRowIndexControl", not in this
        /// object, so it survives between separate LastActionRow instances; without that control,
        /// reads give 0 and writes are dropped.
        /// </summary>
        public int Index
        {
            get
            {
                int result = 0;
                IBaseControl baseControl = GetMCControlByKey("SelectRowIndexControl").FirstOrDefault();
                if (baseControl != null)
                {
                    // Text that is not a number leaves result at 0, e.g. "3" gives 3 and "x" gives
                    // 0.
                    int.TryParse(baseControl.MCValue.ToString(),out result);
                }
                return result;
            }
            private set
            {
                IBaseControl baseControl = GetMCControlByKey("SelectRowIndexControl").FirstOrDefault();
                if (baseControl != null)
                {
                    baseControl.MCValue = value.ToString();
                }
            }
        }
    }

    /// <summary>
    /// 窗体键:选择行（通用主方法）
    /// </summary>
    public class SelectRow : DatabaseAction, IAction
    {
        /// <summary>
        /// 选择行动作
        /// </summary>
        /// <param name="runtime"></param>
        public void Run(RuntimeParameter runtime)
        {
            RunIni(runtime);
            bool isFromDataGridView = false;
            List<DbMCControl> dbControls = GetAllDbMCControls();

            foreach (DbMCControl dbControl in dbControls)
            {
                // A grid sender takes priority; otherwise the current control is used when it is
                // itself a grid, and controls that are not grids are skipped.
                System.Windows.Forms.DataGridView dg = runtime.Sender as System.Windows.Forms.DataGridView;
                DbMCControl dg_db = null;
                if (dg != null)
                {
                    isFromDataGridView = true;
                }
                if (isFromDataGridView == false)
                {
                    if (dbControl.BaseControl is System.Windows.Forms.DataGridView)
                    {
                        dg_db = dbControl;
                        dg = dbControl.BaseControl as System.Windows.Forms.DataGridView;
                    }
                }
                if (dg == null)
                {
                    continue;
                }

                if (isFromDataGridView == true)
                {
                    // For a grid sender, its bound entry is looked up by reference so that its
                    // data source key is known.
                    foreach (DbMCControl dbc in dbControls)
                    {
                        if (dbc.BaseControl == dg)
                        {
                            dg_db = dbc;
                            break;
                        }
                    }
                }

                // Nothing is copied when the grid has no selected row or is not a bound control.
                if (dg.SelectedRows.Count == 0)
                { continue; }
                if (dg_db == null)
                { continue; }
                if (dg == null)
                { continue; }
                System.Windows.Forms.DataGridViewRow selectedRow = dg.SelectedRows[0];
                // Moves the grid's current cell onto the selected row, at the first of its cells
                // that is shown on screen.
                foreach (System.Windows.Forms.DataGridViewCell cell in selectedRow.Cells)
                {
                    if (cell.Displayed)
                    {
                        dg.CurrentCell = cell;
                        break;
                    }
                }

                List<DbMCControl> builderControls = GetAllDbMCControls();

                // Every other control bound to the grid's data source, in a modify mode and with a
                // DataField, receives the value of the selected row's cell in the column whose
                // DataPropertyName equals that DataField; controls with no such column keep their
                // value.
                foreach (DbMCControl editControl in builderControls)
                {
                    if (editControl.DbMCSource != null && editControl.DbMCSource.DbMCKey == dg_db.DbMCSource.DbMCKey
                        && editControl!=dbControl)
                    {
                        if (DbOptionTypesIsModify(editControl.BaseControl))//如果数据可编辑
                        {
                            if (!string.IsNullOrWhiteSpace(editControl.DataField))
                            {
                                // Any error while reading or assigning the cell value is
                                // swallowed, so the remaining controls are still filled.
                                try
                                {
                                    foreach (System.Windows.Forms.DataGridViewColumn col in dg.Columns)
                                    {
                                        if (col.DataPropertyName == editControl.DataField)
                                        {
                                            editControl.BaseControl.MCValue = selectedRow.Cells[col.Index].Value;
                                            break;
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
                // A grid sender is handled in a single pass; otherwise every grid in the control
                // list is processed.
                if (runtime.Sender is System.Windows.Forms.DataGridView)
                {
                    break;
                }

            }
        }
    }

    /// <summary>
    /// 窗体键:下一行
    /// </summary>
    public class NextRow : DatabaseAction, IAction
    {
        /// <summary>
        /// 下一行动作
        /// </summary>
        /// <param name="runtime"></param>
        public void Run(RuntimeParameter runtime)
        {
            RunIni(runtime);

            // As in the other navigation actions, a grid sender is handled once and then the loop
            // stops; otherwise each grid among the form's controls is moved.
            foreach (IBaseControl c in GetAllMCControls())
            {
                System.Windows.Forms.DataGridView dg = runtime.Sender as System.Windows.Forms.DataGridView;
                if (dg == null)
                {
                    if (c is System.Windows.Forms.DataGridView)
                    {
                        dg = c as System.Windows.Forms.DataGridView;
                    }
                }

                if (dg == null)
                {
                    continue;
                }

                int selectedindex = -1;
                // Every selected row is deselected, and selectedindex keeps the index of the last
                // one enumerated; with none selected it stays -1.
                foreach (System.Windows.Forms.DataGridViewRow row in dg.SelectedRows)
                {
                    row.Selected = false;
                    selectedindex = row.Index;
                }
                selectedindex++;
                // Example with 5 rows: if row 2 is selected, the index becomes 3, which is
                // selected. If row 4 is selected, the index becomes 5, which is out of range, so
                // row 4, the last, is selected again. With no selection the index becomes 0, the
                // first row.
                if (dg.Rows.Count > selectedindex)
                {

                    dg.Rows[selectedindex].Selected = true;
                }
                else if (dg.Rows.Count > 0)
                {
                    dg.Rows[dg.Rows.Count - 1].Selected = true;
                }

                if (runtime.Sender is System.Windows.Forms.DataGridView)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 窗体键:上一行
    /// </summary>
    public class PreRow : DatabaseAction, IAction
    {
        /// <summary>
        /// 上一行动作
        /// </summary>
        /// <param name="runtime"></param>
        public void Run(RuntimeParameter runtime)
        {
            RunIni(runtime);
            foreach (IBaseControl c in GetAllMCControls())
            {
                System.Windows.Forms.DataGridView dg = runtime.Sender as System.Windows.Forms.DataGridView;
                if (dg == null)
                {
                    if (c is System.Windows.Forms.DataGridView)
                    {
                        dg = c as System.Windows.Forms.DataGridView;
                    }
                }

                if (dg == null)
                {
                    continue;
                }

                // Starts at 0 rather than -1, so with no selected row the first row is selected.
                int selectedindex = 0;

                foreach (System.Windows.Forms.DataGridViewRow row in dg.SelectedRows)
                {
                    row.Selected = false;
                    selectedindex = row.Index;
                }

                // Example: with row 3 selected the selection moves to row 2; row 0 stays on row 0
                // instead of going negative.
                if (selectedindex > 0)
                {
                    selectedindex--;
                }

                // This bound check guards an empty grid, where Rows.Count is 0.
                if (dg.Rows.Count > selectedindex)
                {
                    dg.Rows[selectedindex].Selected = true;

                }
                if (runtime.Sender is System.Windows.Forms.DataGridView)
                {
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Loads each bound control's initial data. After SynchroTable and SynchroField run, every
    /// source with a design source and a table gets a helper. Each control bound to that source
    /// that names an InitDataSource is filled with that query's result through BindDataSource.
    /// </summary>
    public  class IniForm: DatabaseAction, IAction
    {
        public void Run(RuntimeParameter runtime)
        {
            RunIni(runtime);

            SynchroTable();
               
            SynchroField();

            foreach (DbMCSource dbs in GetAllDbMCSources())
            {
                if (string.IsNullOrWhiteSpace(dbs.DesignSource) || string.IsNullOrWhiteSpace(dbs.DataTable))
                { continue; }
                string DesignSource = dbs.DesignSource;

                DbHelper dbHelper = NewDbHelper(DesignSource);
                if (dbHelper == null)
                {
                    continue;
                }
                foreach (DbMCControl dbc in GetAllDbMCControls())
                {
                    if (dbc.DbMCSource!=null && dbc.DbMCSource.DbMCKey == dbs.DbMCKey //这个控件数据源是这张表
                        && !string.IsNullOrWhiteSpace(dbc.BaseControl.InitDataSource))//用户设置了初始化数据源
                    {
                        string DataSource = dbc.BaseControl.InitDataSource;
                        // A value not starting with "select" (ignoring case and outer spaces) is
                        // taken as a table name: "BasRole" becomes "SELECT * FROM [BasRole]", or
                        // is written without brackets under the Oracle client factory.
                        if (!DataSource.ToLower().Trim().StartsWith("select"))
                        {
                            if (dbHelper.DbSession.ProviderFactory.GetType().FullName.Contains("OracleClientFactory"))
                            {
                                DataSource = "SELECT * FROM " + DataSource + "";
                            }
                            else
                            {
                                DataSource = "SELECT * FROM [" + DataSource + "]";
                            }
                        }
                        // Parameters are cleared because the same helper is reused for every
                        // control of this source.
                        dbHelper.ClearParameter();
                        dbHelper.CommandType = System.Data.CommandType.Text;
                        dbHelper.CommandText = DataSource;

                        System.Data.DataTable LoadInitDt = dbHelper.ToDataTable();

                        dbc.BaseControl.BindDataSource = LoadInitDt;
                    }
                }


                
            }
        }

    }

    /// <summary>
    /// 窗体键:首行
    /// </summary>
    public class FirstRow : DatabaseAction, IAction
    {
        /// <summary>
        /// 首行动作
        /// </summary>
        /// <param name="runtime"></param>
        public void Run(RuntimeParameter runtime)
        {
            RunIni(runtime);
            // Uses the same grid choice as NextRow: the sender grid once, or else each grid
            // control.
            foreach (IBaseControl c in GetAllMCControls())
            {
                System.Windows.Forms.DataGridView dg = runtime.Sender as System.Windows.Forms.DataGridView;
                if (dg == null)
                {
                    if (c is System.Windows.Forms.DataGridView)
                    {
                        dg = c as System.Windows.Forms.DataGridView;
                    }
                }

                if (dg == null)
                {
                    continue;
                }

                // Row 0 is selected when the grid has rows; other rows that were selected are not
                // deselected here.
                if (dg.Rows.Count > 0)
                {
                    dg.Rows[0].Selected = true;
                }

                if (runtime.Sender is System.Windows.Forms.DataGridView)
                {
                    break;
                }

            }
        }
    }

    /// <summary>
    /// 窗体键:末行
    /// </summary>
    public class LastRow : DatabaseAction, IAction
    {
        /// <summary>
        /// 末行动作
        /// </summary>
        /// <param name="runtime"></param>
        public void Run(RuntimeParameter runtime)
        {
            RunIni(runtime);
            foreach (IBaseControl c in GetAllMCControls())
            {
                System.Windows.Forms.DataGridView dg = runtime.Sender as System.Windows.Forms.DataGridView;
                if (dg == null)
                {
                    if (c is System.Windows.Forms.DataGridView)
                    {
                        dg = c as System.Windows.Forms.DataGridView;
                    }
                }

                if (dg == null)
                {
                    continue;
                }

                // For a grid with 5 rows this selects index 4; an empty grid is left unchanged.
                if (dg.Rows.Count > 0)
                {
                    dg.Rows[dg.Rows.Count - 1].Selected = true;
                }

                if (runtime.Sender is System.Windows.Forms.DataGridView)
                {
                    break;
                }

            }
        }
    }

    /// <summary>
    /// 窗体键:定位上次操作行
    /// </summary>
    public class LastTimeRow : DatabaseAction, IAction
    {
        /// <summary>
        /// 上次操作行动作
        /// </summary>
        /// <param name="runtime"></param>
        public void Run(RuntimeParameter runtime)
        {
            RunIni(runtime);
            foreach (IBaseControl c in GetAllMCControls())
            {
                System.Windows.Forms.DataGridView dg = runtime.Sender as System.Windows.Forms.DataGridView;
                if (dg == null)
                {
                    if (c is System.Windows.Forms.DataGridView)
                    {
                        dg = c as System.Windows.Forms.DataGridView;
                    }
                }

                if (dg == null)
                {
                    continue;
                }

                if (dg.Rows.Count > 0)
                {
                    // Reads the index that Update stored through LastActionRow in the
                    // "SelectRowIndexControl" control.
                    LastActionRow la = new LastActionRow(runtime);
                    int lastIndex = la.Index;
                    // An index past the end falls back to row 0; e.g. a stored 7 with 5 rows
                    // selects the first row.
                    if (dg.Rows.Count > lastIndex)
                    {
                        dg.Rows[lastIndex].Selected = true;
                    }
                    else
                    {
                        dg.Rows[0].Selected = true;
                    }
                    
                }

                if (runtime.Sender is System.Windows.Forms.DataGridView)
                {
                    break;
                }

            }
        }
    }
}
