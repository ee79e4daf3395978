/*
 * Logs equipment readings to the local database. Run works once per process: it opens a local
 * helper, builds a map from each saved data key to its Seq in PptVariable, and attaches ReadData
 * to the equipment with the smallest ReadHz. Each read event is flattened by DataValue into one
 * colon-separated string, ordered by those sequence numbers, and queued in memory. When 20 strings
 * are queued, they go to PptRunningData as one multi-row insert. The helper, the key map and the
 * queue are instance state shared by these methods, and RefreshKeyIndex must fill the map before
 * the first event arrives.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using Zenrolor.Action.Base;
using Zenrolor.Equips;
using Zenrolor.Codd.Session;
using Zenrolor.Basic;

namespace Zenrolor.Action.Default.SynchroData
{
    public class EquipAutoSaveData : DatabaseAction, IAction
    {
        /// <summary>
        /// This flag is static, so a second Run anywhere in the process returns at once. It is set
        /// before any database work, so even a Run that threw blocks later calls.
        /// </summary>
        static bool OnlyRun = false;

        /// <summary>
        /// The map is filled only while empty, with every IsSave key of all equipment set to 0,
        /// meaning "no sequence yet". Dictionary.Add throws if two saved data items share a
        /// KeyName.
        /// </summary>
        void RefreshKeyIndex(int ideep)
        {
            if (KeyIndex.Count == 0)
            {
                foreach (var equip in Zenrolor.Equips.Factory.Instance.AllEquips.Values)
                {
                    foreach (var group in equip.Group.Values)
                    {
                        foreach (var data in group.Data.Values)
                        {
                            if (data.IsSave)
                            {
                                KeyIndex.Add(data.KeyName, 0);
                            }
                        }
                    }
                }
            }

            ///如果没有变量名就增加变量名
            string strSql = "SELECT * FROM PptVariable";
            dbHelper.CommandType = CommandType.Text;
            dbHelper.CommandText = strSql;
            DataTable dt = dbHelper.ToDataTable();

            // PptVariable rows whose names are not in KeyIndex are ignored, so KeyMaxIndex is the
            // highest Seq among keys this program saves.
            foreach (DataRow row in dt.Rows)
            {
                string key = row["VariableName"].ToString();
                int seq = Convert.ToInt32(row["Seq"].ToString());
                if (KeyIndex.ContainsKey(key))
                {
                    KeyIndex[key] = seq;
                    if (seq > KeyMaxIndex)
                    {
                        KeyMaxIndex = seq;
                    }
                }
            }

            List<string> NoIndexKeys = new List<string>();
            foreach (var kv in KeyIndex)
            {
                if (kv.Value == 0)
                {
                    NoIndexKeys.Add(kv.Key);
                }
            }

            // Keys still at 0 are inserted as new variable names, and the method then calls itself
            // once with ideep 1 to read the table again. For example, with A at Seq 3 and B
            // unknown, the first pass inserts B and recurses. The second pass reads PptVariable
            // again and, because ideep is now 1, inserts nothing more even if B is still 0.
            if (ideep < 1 && NoIndexKeys.Count > 0)
            {
                foreach (string key in NoIndexKeys)
                {
                    dbHelper.ClearParameter();
                    dbHelper.CommandText = "INSERT INTO PptVariable (VariableName) VALUES (@VariableName)";
                    dbHelper.AddParameter("@VariableName", key);
                    if (dbHelper.DbSession.ProviderFactory.GetType().FullName.Contains("OracleClientFactory"))
                    {
                        dbHelper.CommandText = "INSERT INTO PptVariable (VariableName) VALUES (:VariableName)";
                        dbHelper.AddParameter("VariableName", key);
                    }
                    dbHelper.ExecuteNonQuery();
                }    
                ideep++;
                RefreshKeyIndex(ideep);//再次刷新
            }
        }

        /// <summary>
        /// 把数据排序
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private string DataValue(Dictionary<string, object> data)
        {
            // Each value goes into the slot given by its key's sequence number, so columns keep a
            // fixed position in the string. For example, with KeyMaxIndex 3, A=5 at Seq 1, B=null
            // and C="x:y" at Seq 3, the array is [null,"5",null,"x:y"] and the result is
            // ":5::xy:".
            string[] values = new string[KeyMaxIndex + 1];

            foreach (var kv in data)
            {
                int key_index = 0;
                // Null and DBNull values, keys missing from the map, and keys whose sequence is
                // still 0 all leave their slot empty.
                if (kv.Value != null && kv.Value != System.DBNull.Value)
                {
                    if (KeyIndex.TryGetValue(kv.Key, out key_index))
                    {
                        if (key_index > 0)
                        {
                                if (kv.Value is DataTable)
                                {
                                    // A DataTable value contributes only its TableName, not its
                                    // rows.
                                    values[key_index] = (kv.Value as DataTable).TableName;
                                }
                                else
                                {
                                    values[key_index] = kv.Value.ToString();
                                }
                        }
                    }
                }
            }

            string split = ":";
            System.Text.StringBuilder newData = new System.Text.StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(values[i]))
                {
                    newData.Append(string.Empty).Append(split);
                }
                else
                {
                    // Colons are removed from values because the colon separates slots. Every
                    // slot, including slot 0 and the last one, is followed by exactly one
                    // separator, so the string has KeyMaxIndex + 1 colons.
                    newData.Append(values[i].Replace(split, string.Empty)).Append(split);
                }
            }

            return newData.ToString();
        }

        /// <summary>
        /// This helper is created and opened once in Run, then reused by RefreshKeyIndex and by
        /// every batch insert in ReadData.
        /// </summary>
        DbHelper dbHelper = null;
        DateTime dt_lastSave = DateTime.Now;
        /// <summary>
        /// This is the highest known sequence number, which sets DataValue's array length at
        /// KeyMaxIndex + 1.
        /// </summary>
        int KeyMaxIndex = 0;
        Dictionary<string, int> KeyIndex = new Dictionary<string, int>();
        /// <summary>
        /// This queue holds formatted rows waiting for the next batch insert.
        /// </summary>
        List<RunningData> SaveRunningDataList = new List<RunningData>();

        void ReadData(object sender, Equips.ReadEventArgs e)
        {
            #region 时间控制

            dt_lastSave = DateTime.Now;

            #endregion

            #region 数据保存到数据库

            Dictionary<string, object> data = new Dictionary<string, object>();

            foreach (var item in e.Data)
            {
                data.Add(item.Key, item.Value);
            }

            string dataValue = DataValue(data);
            SaveRunningDataList.Add(new RunningData(dataValue));

            // The queue is copied and cleared before the insert, so the next event starts a fresh
            // batch. The 20 copied rows are not queued again if the insert throws.
            if (SaveRunningDataList.Count >= 20)
            {
                List<RunningData> datas = new List<RunningData>();
                foreach (RunningData item in SaveRunningDataList)
                {
                    datas.Add(item);
                }
                SaveRunningDataList.Clear();

                System.Text.StringBuilder strSql = new System.Text.StringBuilder("INSERT INTO PptRunningData(RecordTime,Data) VALUES ");
                dbHelper.ClearParameter();
                int rowCount = 0;
                for (int i = 0; i < datas.Count; i++)
                {
                    RunningData rd = datas[i];
                    // A row is skipped when its RecordTime equals the previous list entry's to the
                    // second. For example, three events within the same second yield one inserted
                    // row, because each is compared with its direct predecessor.
                    if (i > 0
                        && string.Format("{0:yyyyMMddHHmmss}", datas[i - 1].RecordTime) == string.Format("{0:yyyyMMddHHmmss}", rd.RecordTime))
                    {
                        continue;
                    }

                    // Parameter names use the list index i, so skipped rows leave gaps such as
                    // @Data0 followed by @Data3. rowCount only decides where commas go between
                    // value tuples.
                    string parameterRecordTime = "@RecordTime" + i.ToString();
                    string parameterData = "@Data" + i.ToString();
                    if (dbHelper.DbSession.ProviderFactory.GetType().FullName.Contains("OracleClientFactory"))
                    {
                        parameterRecordTime = ":RecordTime" + i.ToString();
                        parameterData = ":Data" + i.ToString();
                    }
                    if (rowCount > 0)
                    {
                        strSql.AppendLine(",");
                    }
                    strSql.Append(" (").Append(parameterRecordTime).Append(",").Append(parameterData).Append(")");
                    rowCount++;

                    dbHelper.AddParameter(parameterRecordTime, rd.RecordTime);
                    dbHelper.AddParameter(parameterData, rd.Data);
                }
                dbHelper.CommandText = strSql.ToString();
                dbHelper.ExecuteNonQuery();
            }
            #endregion
        }

        public void Run(RuntimeParameter runtime)
        {
            if (OnlyRun)
            {
                return;
            }
            OnlyRun = true;

            dbHelper = this.NewDbHelper(DataSourceFactory.MCDbType.LocalDb);
            dbHelper.OpenConnection(false);

            RefreshKeyIndex(0);

            // The equipment with the smallest ReadHz is picked, and on ties the first one found is
            // kept. With no equipment at all, no handler is attached and nothing is ever logged.
            BaseEquip fastEquip = null;
            foreach (var equip in Zenrolor.Equips.Factory.Instance.AllEquips.Values)
            {
                if (fastEquip == null)
                {
                    fastEquip = equip;
                }
                else
                {
                    if (equip.Main.ReadHz < fastEquip.Main.ReadHz)
                    {
                        fastEquip = equip;
                    }
                }
            }
            if (fastEquip != null)
            {
                fastEquip.EquipReadData += new BaseEquip.ReadDataHandler(this.ReadData);
            }
        }

        /// <summary>
        /// A queued reading is stamped with DateTime.Now at the time it is queued, which may be
        /// well before the batch containing it is written.
        /// </summary>
        class RunningData
        {
            public RunningData(string data)
            {
                this.RecordTime = DateTime.Now;
                this.Data = data;
            }

            public DateTime RecordTime { get; private set; }
            public string Data { get; private set; }

        }
    }
}
