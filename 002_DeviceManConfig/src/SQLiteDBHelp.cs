/*
 * Brings an existing SQLite device database up to the schema the program expects, using a file
 * path made by joining a folder and a file name. CheckedSQLiteDB_Column is the entry point. It
 * makes four checks in turn, each querying the schema or data for a marker, and runs the matching
 * upgrade only when the marker is absent, so an up-to-date database is only read. Every query and
 * upgrade opens its own pooled connection. The upgrades close it and rethrow on failure, so errors
 * reach the caller of the check.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace DeviceMan.Config
{
    public class SQLiteDBHelp
    {
        /// <summary>
        /// The folder is joined directly to the name with no separator added, which is why the
        /// default name starts with a backslash: "C:\Data" + "\Device.db3" gives
        /// "C:\Data\Device.db3".
        /// </summary>
        public string _dbPath="";//存储数据库路径文件夹
        public string _dbName = @"\Device.db3";//存储数据库名称

        public SQLiteDBHelp()
        {
        }

        public SQLiteDBHelp(string DbPath)
        {
            this.dbPath = DbPath;
        }
        /// <summary>
        /// With only a path, the default name is kept; this overload replaces both parts.
        /// </summary>
        public SQLiteDBHelp(string DbPath,string DbName)
        {
            this.dbPath = DbPath;
            this.dbName = DbName;
        }
        /// <summary>
        /// Virtual so a subclass can supply the path. The constructors assign through these
        /// properties, so an overriding setter runs even during construction.
        /// </summary>
        public  virtual string dbPath
        {
            get
            {
                return _dbPath;
            }
            set
            {
                _dbPath = value;
            }
        }
        
        public virtual string dbName
        {
            get
            {
                return _dbName;
            }
            set
            {
                _dbName = value;
            }
        }


        /// <summary>
        /// 检测数据库是否有PerAIRegCount字段,否则增加
        /// </summary>
        public void CheckedSQLiteDB_Column()
        {
            // The four steps run in this order, and each result gates only its own upgrade. Each
            // marker is looked for in one table only, so a step counts as done once that table
            // shows its marker.
            if (getSQLiteTableColumn().Tables[0].Rows.Count <= 0)
            {
                ///增加PerAIRegCount字段
                addSQLiteTableColumn();
            }
            // This step tests data, not schema: it inserts the Float row only when no DataType row
            // has Name equal to 'Float'.
            if (GetDataTypeByFloat().Tables[0].Rows.Count <= 0)
            {
                ///插入float数据类型
                InsertDataTypeByFloat();
            }
            if (GetDataTypeByFlag().Tables[0].Rows.Count <= 0)
            {
                ///增加Flag字段
                addSQLiteTableColumnFlag();
            }
            // Expr on StructItem stands for the whole last step, which also adds Expr to AIData
            // and AOData and the two access-level columns to ArrayItem.
            if (GetStructItemByExpr().Tables[0].Rows.Count <= 0)
            {
                //增加Expr字段和读写访问字段
                addSQLiteTableColumnFlagReadWrite();
            }
        }

        #region  修改数据库
        /// <summary>
        ///得到Device表结构详细
        /// </summary>
        /// <returns></returns>
        public DataSet getSQLiteTableColumn()
        {
            // FailIfMissing=false makes SQLite create an empty file when none exists; this query
            // then returns zero rows, and the ALTER that follows throws because there is no Device
            // table.
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath + dbName + ";Pooling=true;FailIfMissing=false"))
            {
                conn.Open();
                // LIKE matches the text anywhere in the stored CREATE statement, ignoring ASCII
                // case. ADD COLUMN rewrites that stored statement, so columns added by these
                // upgrades are found on later runs.
                string strSQL = "select * from sqlite_master where tbl_name='Device' and type='table' and sql like '%PerAIRegCount%'";
                SQLiteDataAdapter ada = new SQLiteDataAdapter(strSQL, conn);
                DataSet ds = new DataSet();
                ada.Fill(ds);
                conn.Close();
                return ds;
            }
        }
        /// <summary>
        /// 增加PerAIRegCount字段
        /// </summary>
        public int addSQLiteTableColumn()
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath + dbName + ";Pooling=true;FailIfMissing=false"))
            {
                try
                {
                    // Existing Device rows read the new column as 1 through its default.
                    string strSQL = "alter table Device add PerAIRegCount INTEGER default 1";
                    SQLiteCommand cmd = new SQLiteCommand(strSQL, conn);
                    conn.Open();

                    return cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // The using block still disposes the connection. The exception leaves through
                    // CheckedSQLiteDB_Column to its caller.
                    conn.Close();
                    throw ex;
                }
            }
        }
        /// <summary>
        /// 得到DataType中协议类型为：Float的数据详细
        /// </summary>
        public DataSet GetDataTypeByFloat()
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath + dbName + ";Pooling=true;FailIfMissing=false"))
            {
                conn.Open();
                string strSQL = "select * from DataType where Name='Float'";
                SQLiteDataAdapter ada = new SQLiteDataAdapter(strSQL, conn);
                DataSet ds = new DataSet();
                ada.Fill(ds);
                conn.Close();
                return ds;
            }
        }
        /// <summary>
        /// 插入float到数据表中
        /// </summary>
        public void InsertDataTypeByFloat()
        {
            string connStr = "Data Source=" + dbPath + dbName + ";Pooling=true;FailIfMissing=false";
            try
            {
                // This method uses the provider factory and a transaction, unlike the others. The
                // single insert is committed or rolled back as one unit.
                DbProviderFactory factory = SQLiteFactory.Instance;
                using (DbConnection conn = factory.CreateConnection())
                {
                    conn.ConnectionString = connStr;
                    conn.Open();
                    DbCommand cmd = conn.CreateCommand();
                    DbTransaction trans = conn.BeginTransaction();
                    try
                    {
                        string sql;
                        // The columns are named, so the insert works with and without Flag.
                        sql = string.Format("INSERT INTO DataType (Id, Name, CurrentType, EnumIntegerWidth, HexSize, VStringSize, BitStringWidth, SmartBitWidth) VALUES ('{0}','{1}','{2}',{3},{4},{5},{6},{7})", Guid.NewGuid().ToString(), "Float", "14", 8, 32768, 32, 8, 8);
                        cmd.CommandText = sql;
                        cmd.ExecuteNonQuery();
                        trans.Commit();
                    }
                    catch
                    {
                        // Failures roll back and pass on to the caller, as the ALTERs' errors do.
                        trans.Rollback();
                        throw;
                    }
                }
            }
            catch (Exception )
            {
                // The outer catch only rethrows, so errors from opening the connection or
                // beginning the transaction reach the caller unchanged.
                throw;
            }
        }
        /// <summary>
        /// 得到DataType中协议类型中是否有Flag字段
        /// </summary>
        public DataSet GetDataTypeByFlag()
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath + dbName + ";Pooling=true;FailIfMissing=false"))
            {
                conn.Open();
                // '%Flag%' matches any text in DataType's definition that contains Flag, in any
                // ASCII case, not only a column with that exact name.
                string strSQL = "select * from sqlite_master where tbl_name='DataType' and type='table' and sql like '%Flag%'";
                SQLiteDataAdapter ada = new SQLiteDataAdapter(strSQL, conn);
                DataSet ds = new DataSet();
                ada.Fill(ds);
                conn.Close();
                return ds;
            }
        }
        /// <summary>
        /// 增加Flag字段到数据协议表中
        /// </summary>
        public void addSQLiteTableColumnFlag()
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath + dbName + ";Pooling=true;FailIfMissing=false"))
            {
                try
                {
                    // Six tables get a Flag column defaulting to 0, with DataType first. Each
                    // ALTER runs on its own, outside any transaction, so statements that ran
                    // before a failing one stay applied, and a later run's check looks only at
                    // DataType.
                    string strSQL ="alter table DataType add Flag INTEGER default 0";
                    SQLiteCommand cmd = new SQLiteCommand(strSQL, conn);
                    conn.Open();

                     cmd.ExecuteNonQuery();
                     strSQL = "alter table DataItem add Flag INTEGER default 0";
                     cmd = new SQLiteCommand(strSQL, conn);
                     cmd.ExecuteNonQuery();
                     strSQL = "alter table EnumItem add Flag INTEGER default 0";
                     cmd = new SQLiteCommand(strSQL, conn);
                     cmd.ExecuteNonQuery();
                     strSQL = "alter table SmartBitItem add Flag INTEGER default 0";
                     cmd = new SQLiteCommand(strSQL, conn);
                     cmd.ExecuteNonQuery();
                     strSQL = "alter table StructItem add Flag INTEGER default 0";
                     cmd = new SQLiteCommand(strSQL, conn);
                     cmd.ExecuteNonQuery();
                    strSQL = "alter table ArrayItem add Flag INTEGER default 0";
                    cmd = new SQLiteCommand(strSQL, conn);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    conn.Close();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 得到StructItem表中是否有Expr字段
        /// </summary>
        public DataSet GetStructItemByExpr()
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath + dbName + ";Pooling=true;FailIfMissing=false"))
            {
                conn.Open();
                // Expr is tested only in StructItem's definition, and StructItem is also the first
                // table altered below.
                string strSQL = "select * from sqlite_master where tbl_name='StructItem' and type='table' and sql like '%Expr%'";
                SQLiteDataAdapter ada = new SQLiteDataAdapter(strSQL, conn);
                DataSet ds = new DataSet();
                ada.Fill(ds);
                conn.Close();
                return ds;
            }
        }
        /// <summary>
        /// 增加Expr字段和读写访问字段
        /// </summary>
        public void addSQLiteTableColumnFlagReadWrite()
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath + dbName + ";Pooling=true;FailIfMissing=false"))
            {
                try
                {
                    // Existing rows get NULL in the new Expr columns, and 0 in ArrayItem's
                    // ReadAccessLevel and WriteAccessLevel.
                    string strSQL ="alter table StructItem add Expr TEXT default NULL";
                    SQLiteCommand cmd = new SQLiteCommand(strSQL, conn);
                    conn.Open();

                    cmd.ExecuteNonQuery();

                    strSQL = "alter table AIData add Expr TEXT default NULL";
                    cmd = new SQLiteCommand(strSQL, conn);
                    cmd.ExecuteNonQuery();

                    strSQL = "alter table AOData add Expr TEXT default NULL";
                    cmd = new SQLiteCommand(strSQL, conn);
                    cmd.ExecuteNonQuery();
                    strSQL = "alter table ArrayItem add ReadAccessLevel INTEGER default 0";
                    cmd = new SQLiteCommand(strSQL, conn);
                    cmd.ExecuteNonQuery();
                    strSQL = "alter table ArrayItem add WriteAccessLevel INTEGER default 0";
                    cmd = new SQLiteCommand(strSQL, conn);
                    cmd.ExecuteNonQuery();
                    
                }
                catch (Exception ex)
                {
                    conn.Close();
                    throw ex;
                }
            }
        }
        #endregion
    }
}
