/*
 * Replaces the local PptClass table with the rows of the server's PptClass table. Run stops with a
 * logged error and a message in stand-alone mode, or when either the server helper or the local
 * helper comes back null. Otherwise it reads the server rows into a DataTable. It then sends one
 * batch to the local database that truncates the table, turns IDENTITY_INSERT on so the server's
 * ObjID values are kept, and inserts every row through numbered parameters.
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
	/// 班组数据同步
	/// 获取服务器数据库班组参数表数据，清空班组参数表，并将服务器的班组参数数据批量导入
	/// </summary>
	public class ClassSynchronous : DatabaseAction, IAction
	{
        public void Run(RuntimeParameter runtime)
        {
            this.RunIni(runtime);

            if (this.NetType == Action.Base.BaseAction.NetTypes.Stand_Alone)
            {
                this.LogError("{班组维护} 此系统版本为单机版，不能进行数据同步...");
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
                dbAction.LogError("连接本地数据库失败...");
                this.ShowMsg(this.Language(34));//连接本地数据库失败...
                return;
            }

            // Only the three columns that the insert below writes are read, and the dbo schema is
            // named explicitly on the server side.
            StringBuilder strSql = new StringBuilder("select ObjID, ClassName, UseFlag from dbo.PptClass");

            sourceDbHelper.CommandText = strSql.ToString();
            DataTable dt = sourceDbHelper.ToDataTable();
            // A null table is reported with the same message as a failed connection, and the local
            // table is left untouched because nothing has been sent to it yet.
            if (dt == null)
            {
                dbAction.LogError("读取服务器班组数据失败...");
                this.ShowMsg(this.Language(33));//连接服务器数据库失败...
                return;
            }

            destDbHelper.ClearParameter();
            // The truncate and all the inserts run inside one batch and one transaction on the
            // local connection, so the table is never refilled piecemeal.
            StringBuilder batchSql = new StringBuilder("set xact_abort on Begin tran " +
                                      "truncate table PptClass " +
                                      "set IDENTITY_INSERT PPTCLASS on ");
            // Each row gets its own parameter names, so the whole table binds to one command. For
            // example, row 2 uses @ObjID2, @ClassName2 and @UseFlag2. Every value is passed as its
            // ToString text.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                batchSql.AppendFormat("insert into PptClass (ObjID, ClassName, UseFlag) values (@ObjID{0},@ClassName{0},@UseFlag{0}) ", i);
                destDbHelper.AddParameter("@ObjID" + i.ToString(), dt.Rows[i]["ObjID"].ToString());
                destDbHelper.AddParameter("@ClassName" + i.ToString(), dt.Rows[i]["ClassName"].ToString());
                destDbHelper.AddParameter("@UseFlag" + i.ToString(), dt.Rows[i]["UseFlag"].ToString());
            }
            // XACT_ABORT rolls the whole batch back as soon as any statement fails. With zero server
            // rows the batch still truncates and commits an empty table.
            batchSql.Append(" set IDENTITY_INSERT PPTCLASS OFF; if @@ERROR<>0 rollback tran else commit tran");

            destDbHelper.CommandType = CommandType.Text;
            destDbHelper.CommandText = batchSql.ToString();
            // The row count returned here is not checked, and the message below follows whenever
            // the call returns without throwing.
            destDbHelper.ExecuteNonQuery();

            this.ShowMsg(this.Language(20));
        }
	}
}
