/*
 * Replaces the local PptShift table with the rows of the server's PptShift table. After RunIni,
 * Run refuses to work in stand-alone mode and checks that both the server helper and the local
 * helper exist. It then reads ObjID, ShiftName and UseFlag from the server. The local side
 * receives one transactional batch: truncate, IDENTITY_INSERT on so the server's ObjID values are
 * kept, and one parameterised insert per server row.
 */
using System;
using System.Text;
using System.Data;
using Zenrolor.Codd.Session;
using Zenrolor.Basic;
using Zenrolor.Action.Base;

namespace Zenrolor.Action.Default.SynchroData
{
    /// <summary>
    /// 班次数据同步
    /// 获取服务器数据库班次参数表数据，清空班次参数表，并将服务器的班次参数数据批量导入
    /// </summary>
    public class ShiftSynchronous : DatabaseAction, IAction
    {
        public void Run(RuntimeParameter runtime)
        {
            this.RunIni(runtime);

            if (this.NetType == Action.Base.BaseAction.NetTypes.Stand_Alone)
            {
                this.LogError("{班次维护} 此系统版本为单机版，不能进行数据同步...");
                this.ShowMsg(this.Language(32)); //此系统版本为单机版，不能进行数据同步...
                return;
            }

            DatabaseAction dbAction = new DatabaseAction();
            DataSourceItem sourceItem = dbAction.GetDataSourceItem(DataSourceFactory.MCDbType.LocalServer);//服务器数据库源
            DataSourceItem destItem = dbAction.GetDataSourceItem(DataSourceFactory.MCDbType.LocalDb);//当前操作数据库源

            DbHelper sourceDbHelper = dbAction.NewDbHelper(DataSourceFactory.MCDbType.LocalServer);
            if (sourceDbHelper == null)
            {
                dbAction.LogError("连接服务器数据库失败...");
                this.ShowMsg(this.Language(33));//连接服务器数据库失败...
                return;
            }

            DbHelper destDbHelper = dbAction.NewDbHelper(DataSourceFactory.MCDbType.LocalDb);
            if (destDbHelper == null)
            {
                dbAction.LogError("本地连接数据库失败...");
                this.ShowMsg(this.Language(34));//连接本地数据库失败...
                return;
            }

            StringBuilder strSql = new StringBuilder("select ObjID, ShiftName, UseFlag from dbo.PptShift");

            sourceDbHelper.CommandText = strSql.ToString();
            DataTable dt = sourceDbHelper.ToDataTable();
            // A failed read is reported with the connection-failure message, and the local table
            // is left as it was because nothing has been sent yet.
            if (dt == null)
            {
                dbAction.LogError("读取服务器班次数据失败...");
                this.ShowMsg(this.Language(33));//连接服务器数据库失败...
                return;
            }

            destDbHelper.ClearParameter();
            // The truncate and every insert share one transaction in a single command, so the
            // refill is sent as a whole.
            StringBuilder batchSql = new StringBuilder("set xact_abort on Begin tran " +
                                      "truncate table PptShift " +
                                      "set IDENTITY_INSERT PptShift on ");
            // Parameter names carry the row number, so all rows bind to one command. For example,
            // row 0 uses @ObjID0, @ShiftName0 and @UseFlag0. Every value is sent as its ToString
            // text.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                batchSql.AppendFormat("insert into PptShift (ObjID, ShiftName, UseFlag) values (@ObjID{0},@ShiftName{0},@UseFlag{0}) ", i);
                destDbHelper.AddParameter("@ObjID" + i.ToString(), dt.Rows[i]["ObjID"].ToString());
                destDbHelper.AddParameter("@ShiftName" + i.ToString(), dt.Rows[i]["ShiftName"].ToString());
                destDbHelper.AddParameter("@UseFlag" + i.ToString(), dt.Rows[i]["UseFlag"].ToString());
            }
            // XACT_ABORT rolls the whole batch back as soon as any statement fails. An empty server
            // table leaves the local table empty after commit.
            batchSql.Append(" set IDENTITY_INSERT PptShift OFF; if @@ERROR<>0 rollback tran else commit tran");

            destDbHelper.CommandType = CommandType.Text;
            destDbHelper.CommandText = batchSql.ToString();
            // The affected row count is not inspected, and the message below follows whenever this
            // call returns normally.
            destDbHelper.ExecuteNonQuery();

            this.ShowMsg(this.Language(20));
        }
    }
}
