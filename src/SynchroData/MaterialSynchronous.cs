/*
 * Rebuilds the local BasMaterial table from the server database in one transaction. Run stops in
 * stand-alone mode, or when the server helper or the local helper is null. Otherwise it sends a
 * single batch over the local connection that truncates BasMaterial. The batch then inserts the
 * distinct materials that the server's PmtRecipeWeight rows use for the current equipment code.
 * The server tables are named directly inside the SQL, so no rows pass through the program.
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
    /// 物料数据同步
    /// 获取服务器数据库物料参数表数据，清空物料参数表，并将服务器的物料参数数据批量导入
    /// </summary>
    public class MaterialSynchronous : DatabaseAction, IAction
    {
        public void Run(RuntimeParameter runtime)
        {
            if (this.NetType == Action.Base.BaseAction.NetTypes.Stand_Alone)
            {
                this.LogError("{物料维护} 此系统版本为单机版，不能进行数据同步...");
                this.ShowMsg(this.Language(32)); //此系统版本为单机版，不能进行数据同步...
                return;
            }

            DatabaseAction dbAction = new DatabaseAction();
            DataSourceItem sourceItem = dbAction.GetDataSourceItem(DataSourceFactory.MCDbType.LocalServer);//服务器数据库源
            DataSourceItem destItem = dbAction.GetDataSourceItem(DataSourceFactory.MCDbType.LocalDb);//当前操作数据库源

            // This helper only proves the server can be reached. The copy itself runs through the
            // local helper.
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

            //获取源服务器名称
            destDbHelper.ClearParameter();
            destDbHelper.CommandType = CommandType.Text;

            StringBuilder strSql = new StringBuilder();
            string endPoint = string.Empty;
            // When the two sources name different servers, the tables are reached by four-part
            // names. For example, server S2 and database D give [S2].[D].DBO.BasMaterial. On the
            // same server the prefix is empty, giving [D].DBO.BasMaterial.
            if (sourceItem.Server != destItem.Server)
            {
                endPoint = "["+sourceItem.Server+"].";
            }
            
            // The local BasMaterial is truncated first, then refilled from the server database's
            // BasMaterial joined with its recipe weights.
            strSql.AppendFormat("BEGIN TRAN"
                                    + @"
                                        truncate table   BasMaterial 
                                        insert into BasMaterial 
                                        (MaterialCode, MajorTypeID, MinorTypeID, RubCode, MaterialName, StaticClass
                                         , IsEqualMaterial, IsPutJar, ERPCode, Remark, DeleteFlag)
                                        select distinct PmtRecipeWeight.MaterialCode, MajorTypeID, MinorTypeID, RubCode, PmtRecipeWeight.MaterialName, StaticClass, IsEqualMaterial, IsPutJar, ERPCode, Remark, DeleteFlag
                                         from {0}[{1}].DBO.PmtRecipeWeight,{0}[{1}].DBO.BasMaterial where PmtRecipeWeight.RecipeEquipCode=@RecipeEquipCode
                                         and PmtRecipeWeight.MaterialCode=BasMaterial.MaterialCode
                                     IF @@ERROR<>0
		                                    ROLLBACK TRAN
	                                     ELSE
		                                    COMMIT TRAN",
                                        endPoint,
                                    sourceItem.Database);
            // The batch joins recipe weights to materials on MaterialCode and keeps only this
            // equipment's recipes. Materials used by no recipe of CurrEquipCode are therefore
            // absent locally after the run, and distinct collapses materials shared by several
            // recipes.
            destDbHelper.AddParameter("@RecipeEquipCode", this.CurrEquipCode);

            destDbHelper.CommandText = strSql.ToString();
            destDbHelper.ExecuteNonQuery();

            this.ShowMsg(this.Language(20));
        }
    }
}
