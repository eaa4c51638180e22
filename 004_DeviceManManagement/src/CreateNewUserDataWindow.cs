/*
 * Moves user-defined data types between a device's SQLite database and separate template files,
 * and prunes types that no data item reaches. Export, import and slimming share one scheme. A
 * chosen DataType, plus every type reached through the ItemType of its StructItem and ArrayItem
 * rows, is gathered in objDatType. Those rows and their member rows get Flag 1, and then the Flag
 * 0 rows are deleted or the Flag 1 rows copied. Each button sets Import_Export before its worker
 * starts, and that field picks the database every helper opens. Workers run as delegate
 * BeginInvoke calls, and export ends on the UI thread through a polling timer.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Data;
using System.Drawing;
using System.IO;
using DevComponents.DotNetBar;

using NHibernate;

using DeviceMan.Config;
using DeviceMan.ORM.Device;
using System.Data.Common;
using DeviceMan.Management;
using DeviceMan.Management.Resource;

namespace DeviceMan.Management
{
    /// <summary>
    /// 创建用户类型模板文件
    /// </summary>
    public partial class CreateNewUserDataWindow : Form
    {
        /// <summary>
        /// Matches DelegateSyncFun. button1_Click starts it with BeginInvoke on a thread-pool
        /// thread, and GetResult calls EndInvoke to collect its bool. Delegate BeginInvoke and the
        /// remoting AsyncResult cast in GetResult need the .NET Framework; on .NET Core,
        /// BeginInvoke on a delegate throws PlatformNotSupportedException.
        /// </summary>
        private delegate bool AsyncMethodCaller();//代理类对象 
        /// <summary>
        /// Signature of the import and slimming workers. They are started with BeginInvoke and no
        /// callback, so each worker shows its own messages and hides the loading picture itself. No
        /// EndInvoke is called for them here, so an exception thrown inside such a worker does not
        /// reach the button handler that started it.
        /// </summary>
        private delegate void FlushClient(); 
        /// <summary>
        /// Wraps small UI steps, such as rebinding dataGridView1 or showing checkBox1, that workers
        /// hand to Control.Invoke. Invoke runs them on the thread that owns the control and waits
        /// until they finish.
        /// </summary>
        public delegate void ProcessDelegate();

        /// <summary>
        /// 构造初始化
        /// </summary>
        public CreateNewUserDataWindow()
        {
            // k, q and arrayC are static, so every instance of this window shares them. Resetting
            // them first makes the colour matching in BinddataGridView1AnddataGridView2 start from
            // a fresh scan position, instead of where an earlier window left off.
            ResetStaticValue();  //静态变量赋空
            ClearArrayValue();  //扫除集合
            InitializeComponent(); //组件初始化
            // This static switch turns off the cross-thread check for every control in the
            // process. The workers started from button1_Click, button2_Click and button3_Click
            // read grid cells and textBox1 and toggle pictureBox1 directly from thread-pool
            // threads. The check, on by default while a debugger is attached, would throw
            // InvalidOperationException for those calls.
            Control.CheckForIllegalCrossThreadCalls = false;
            // Without this, binding a list or DataTable would add a column for every property or
            // field. Turning it off keeps just the four designer columns in both grids: Cells[0]
            // is the check box, Cells[1] Id, Cells[2] Name and Cells[3] CurrentType. Every
            // index-based lookup below relies on that layout.
            dataGridView1.AutoGenerateColumns = false;
            dataGridView2.AutoGenerateColumns = false;
            // Must follow InitializeComponent, because it walks the columns the designer created;
            // before that call the grids do not exist.
            EnableButtonsAndDisableSorting(); //控件置首
            // The NHibernate context is captured once, and BindGVD1 queries through it. The SQLite
            // paths below instead read ApplicationContext.ActiveDevice again on every call.
            _CurrentCtx = ApplicationContext.ActiveDevice;
            new SelectLanguage11().SetLanguage(this, "CreateNewUserDataWindow", "Form", "", "");
            // Reads Language from section Base of DeviceMan.ini in the application folder. A value
            // that does not parse as an integer makes int.Parse throw, so the window fails to
            // construct. 0 selects the MainLoadingCN2 picture, and any other number selects
            // MainLoading2.
            int language = int.Parse(LanguageConfigIni.IniReadValue("Base", "Language").Trim());
            if (language == 0)
            {
                pictureBox1.Image = null;
                this.pictureBox1.Image = global::DeviceMan.Management.Properties.Resources.MainLoadingCN2;
            }
            else
            {
                pictureBox1.Image = null;
                this.pictureBox1.Image = global::DeviceMan.Management.Properties.Resources.MainLoading2;
            }
            // Minimum and maximum size are both set to 859 by 588, so the user cannot resize the
            // window. The Size assignment then applies that size at once.
            Size newSize = new Size(859, 588);
            this.MaximumSize = MinimumSize = newSize;
            this.Size = newSize;
        }

        #region  (CreateUserData绑定数据)
        /// <summary>
        /// CreateUserData窗体中DataGridView1绑定数据
        /// </summary>
        private void BindGVD1()
        {
            // These locals hide the fields objDatType and objStruct of the same names. Binding the
            // grid therefore leaves alone the dependency list that export, import and slimming
            // build in the field.
            ArrayList objDatType = new  ArrayList();  //数据类型集合
            ArrayList objStruct  = new  ArrayList();  //结构体集合
            // A session is opened per call and closed by the using block, after the query results
            // have been copied into the ArrayList.
            using (ISession session = _CurrentCtx.Factory.OpenSession())
            {
                // HQL over the mapped DataType entity, sorted by name ascending. Sorting is
                // disabled on the columns, so the grid keeps this order, which the search and the
                // F3 step walk row by row.
                IList<DataType> userDataTypes = session.CreateQuery("from DataType order by name asc")
                    .List<ORM.Device.DataType>();

                foreach (DataType obj in userDataTypes)
                {
                    // Keeps only the seven composite kinds (structure, enum, bit string, hex,
                    // visible string, array, smart bit) and skips all others. A CInt32 or CFloat
                    // type, for example, never appears in dataGridView1. These are the same seven
                    // codes dataGridView2 allows to be checked.
                    if (obj.CurrentType != DataType.TypeKind.CStructure && obj.CurrentType != DataType.TypeKind.CEnum && obj.CurrentType != DataType.TypeKind.CBitString && obj.CurrentType != DataType.TypeKind.CHex && obj.CurrentType != DataType.TypeKind.CVisibleString && obj.CurrentType != DataType.TypeKind.CArray && obj.CurrentType != DataType.TypeKind.CSmartBit)
                    {
                        continue;
                    }
                    objDatType.Add(obj);
                }
            }
            // Binds the DataType objects themselves, so the CurrentType column shows the enum
            // member name through ToString. dataGridView2 is bound to raw SQLite rows instead,
            // gets numeric codes, and turns them into names in its CellFormatting handler.
            dataGridView1.DataSource = objDatType;
        }
        #endregion
        #region  (创建新模板和更新模板的方法)

        /// <summary>
        /// 查找结构体
        /// </summary>
        public void SelectStructById(string id)
        {
            // Expands objDatType in place into the set of every type reached from its entries. The
            // for loop rereads objDatType.Count on each pass, so ids that GetStruct_ArrayById
            // appends while the loop runs are visited in the same pass. Example: start with [A],
            // where A has an array member of type B and B has a structure member of type C.
            // Visiting A appends B, visiting B appends C, visiting C appends nothing, and the
            // method returns with [A, B, C]. The duplicate checks stop reference cycles from
            // growing the list.
            while (true)
            {
                if (objDatType.Count > 0)
                {
                    // Starts at sti and walks every entry, not just the id passed in. A second
                    // call on the same list therefore repeats the lookups for entries already
                    // expanded.
                    for (int j = sti; j < objDatType.Count; j++)
                    {
                        GetStruct_ArrayById(objDatType[j].ID_Owner);
                    }
                    return;
                }
                // Only reached while objDatType is empty. The callers in this class add the
                // starting id to the list before calling, so they go straight to the loop above.
                GetStruct_ArrayById(id);
            }
        }

        /// <summary>
        /// 查找数据类型下的结构体和数组
        /// </summary>
        /// <param name="id"></param>
        public  void GetStruct_ArrayById(string id)
        {
            string connectionString = "";
            // Picks the database by Import_Export: 0 is the template in textBox1, 1 the exported
            // copy under DBManagement, and 2 the device's working Device.db3.tmp.
            if (Import_Export == 0)
            {
                connectionString = "" +
                    "Data Source=" + textBox1.Text + ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            }
            else
            {
                if (Import_Export == 1)
                {
                    connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath.Replace("Devices", "") + "\\" + "DBManagement\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
                }
                else
                {
                    connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3.tmp" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
                }                
            }
            // Reused for the StructItem query and then the ArrayItem query; each Fill produces a
            // new table that replaces it.
            DataTable dtAA = new DataTable();
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                // The table name is formatted in as a constant, while the owner id goes through a
                // parameter. DISTINCT returns each member type once even when several members
                // share it; a structure with three Int16 fields yields one row.
                string sql = "select distinct ItemType from {0} where Owner=@p0";
                sql = string.Format(sql, "StructItem");
                SQLiteDataAdapter sqlCommand = new SQLiteDataAdapter(sql, conn);
                sqlCommand.SelectCommand.Parameters.AddWithValue("@p0", id);
                DataSet ds = new DataSet();
                sqlCommand.Fill(ds);
                dtAA.Clear();
                dtAA = ds.Tables[0];
                if (dtAA.Rows.Count > 0)
                {
                    for (int i = 0; i < dtAA.Rows.Count; i++)
                    {
                        // Every member type is recorded, primitives and enums included, not only
                        // arrays and structures. Later flagging therefore also keeps the DataType
                        // rows of primitive member types.
                        ListItem objItem = new ListItem();
                        objItem.TBName = "DataType";
                        objItem.ID_Owner = dtAA.Rows[i][0].ToString();
                        bool isSign = false;
                        // Linear duplicate check on ID_Owner, which keeps SelectStructById's
                        // expanding loop finite. The cost grows with the square of the number of
                        // types reached.
                        foreach (ListItem listitem in objDatType)
                        {
                            if (listitem.ID_Owner == objItem.ID_Owner)
                            {
                                isSign = true;
                                break;
                            }
                        }
                        if (isSign == false)
                        {
                            objDatType.Add(objItem);
                        }

                        // Called even for ids already in the list. It only adds array or structure
                        // types, and skips any it finds already present.
                        SelectDataTypeById(objItem.ID_Owner);
                    }
                }
                conn.Close();
            }

            // Same expansion for arrays: the element types of the ArrayItem rows owned by id.
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                string sql = "select distinct ItemType from {0} where Owner=@p0";
                sql = string.Format(sql, "ArrayItem");
                SQLiteDataAdapter sqlCommand = new SQLiteDataAdapter(sql, conn);
                sqlCommand.SelectCommand.Parameters.AddWithValue("@p0", id);
                DataSet ds = new DataSet();
                sqlCommand.Fill(ds);
                dtAA.Clear();
                dtAA = ds.Tables[0];
                if (dtAA.Rows.Count > 0)
                {
                    for (int i = 0; i < dtAA.Rows.Count; i++)
                    {
                        ListItem objItem = new ListItem();
                        objItem.TBName = "DataType";
                        objItem.ID_Owner = dtAA.Rows[i][0].ToString();
                        bool isSign = false;
                        foreach (ListItem listitem in objDatType)
                        {
                            if (listitem.ID_Owner == objItem.ID_Owner)
                            {
                                isSign = true;
                                break;
                            }
                        }
                        if (isSign == false)
                        {
                            objDatType.Add(objItem);
                        }
                        SelectDataTypeById(objItem.ID_Owner);
                    }
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Looks up the DataType row with this Id in the database picked by Import_Export. It adds
        /// the id to objDatType when the row is an array or structure and the id is not already
        /// there. CurrentType is read by position as column 2, which relies on the column order Id,
        /// Name, CurrentType, the same order InsertDataType writes.
        /// </summary>
        public void SelectDataTypeById(string id)
        {
            string connectionString = "";
            if (Import_Export == 0)
            {
                connectionString = "" +
                    "Data Source=" + textBox1.Text + ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            }
            else
            {
                if (Import_Export == 1)
                {
                    connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath.Replace("Devices", "") + "\\" + "DBManagement\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
                }
                else
                {
                    connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3.tmp" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
                }
            }
            DataTable dtBB = new DataTable();
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                string sql = "select * from {0} where Id=@p0";
                sql = string.Format(sql, "DataType");
                SQLiteDataAdapter sqlCommand = new SQLiteDataAdapter(sql, conn);
                sqlCommand.SelectCommand.Parameters.AddWithValue("@p0", id);
                DataSet ds = new DataSet();
                sqlCommand.Fill(ds);
                dtBB.Clear();
                dtBB = ds.Tables[0];
                if (dtBB.Rows.Count > 0)
                {
                    for (int i = 0; i < dtBB.Rows.Count; i++)
                    {
                        // Codes 0 and 10 are CArray and CStructure in SetCurrentType's table. An
                        // enum (3) or hex (4) row fails this check and is not added here.
                        if (dtBB.Rows[i][2].ToString() == "0" || dtBB.Rows[i][2].ToString() == "10")
                        {
                            ListItem objItem = new ListItem();
                            objItem.TBName = "DataType";
                            objItem.ID_Owner = dtBB.Rows[i][0].ToString();
                            bool isSign = false;
                            foreach (ListItem listitem in objDatType)
                            {
                                if (listitem.ID_Owner == objItem.ID_Owner)
                                {
                                    isSign = true;
                                    break;
                                }
                            }
                            if (isSign == false)
                            {
                                objDatType.Add(objItem);
                            }
                        }
                    }
                }
                conn.Close();
            }
        }
    
        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="id"></param>
        public  void UpdateDById(string tableName, string id, int flag)
        {
            // Marks one DataType row, found by Id, with flag in the database Import_Export
            // selects. Export, import and slimming call it with flag 1 for every entry of
            // objDatType, so the row survives the Flag 0 delete or is picked up as Flag 1 for
            // import.
            string connectionString = "";
            if (Import_Export == 0)
            {
                connectionString = "" +
                    "Data Source=" + textBox1.Text + ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            }
            else
            {
                if (Import_Export == 1)
                {
                    connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath.Replace("Devices", "") + "\\" + "DBManagement\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
                }
                else
                {
                    connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3.tmp" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
                }

            }
            try
            {
                DbProviderFactory dbFactory = System.Data.SQLite.SQLiteFactory.Instance;
                using (DbConnection dbConn = dbFactory.CreateConnection())
                {
                    dbConn.ConnectionString = connectionString;
                    dbConn.Open();
                    DbCommand command = dbConn.CreateCommand();
                    // Each call runs in its own transaction on its own connection. With
                    // Pooling=true, the repeated opens reuse pooled connections.
                    DbTransaction dbTrans = dbConn.BeginTransaction();
                    try
                    {
                        string instr = "";
                        instr = string.Format("update {0} set Flag=@p0 where Id=@p1", tableName);
                        // SetParameters binds values by position: @p0 is flag and @p1 the id,
                        // matching the placeholders in instr. The command text can be set after
                        // the parameters because they are read only when the command executes.
                        SetParameters(command, new object[] { flag, id });
                        command.CommandText = instr;
                        command.ExecuteNonQuery();

                        dbTrans.Commit();
                    }
                    catch
                    {
                        // A failing UPDATE is rolled back and not reported, and the caller goes on
                        // with the next row; such a row keeps its old flag. Errors while opening
                        // the connection are caught by the outer handler and dropped the same way.
                        dbTrans.Rollback();
                    }
                    finally
                    {
                        dbConn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Sets Flag on the rows that belong to a type id. For DataItem these are the rows whose
        /// ItemType is id; for the member tables, the rows whose Owner is id. Example with a
        /// structure S: its StructItem members (Owner = S) and every DataItem declared as S
        /// (ItemType = S) get the flag, while the other member tables match nothing.
        /// </summary>
        public  void UpdateDSEById(string tableName, string id, int flag)
        {
            string connectionString = "";
            if (Import_Export == 0)
            {
                connectionString = "" +
                    "Data Source=" + textBox1.Text + ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            }
            else
            {
                if (Import_Export == 1)
                {
                    connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath.Replace("Devices", "") + "\\" + "DBManagement\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
                }
                else
                {
                    connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3.tmp" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
                }
            }
            try
            {
                DbProviderFactory dbFactory = System.Data.SQLite.SQLiteFactory.Instance;
                using (DbConnection dbConn = dbFactory.CreateConnection())
                {
                    dbConn.ConnectionString = connectionString;
                    dbConn.Open();
                    DbCommand command = dbConn.CreateCommand();
                    DbTransaction dbTrans = dbConn.BeginTransaction();
                    try
                    {
                        string instr = "";
                        if (tableName == "DataItem")
                        {
                            instr = string.Format("update {0} set Flag=@p0 where ItemType=@p1", tableName);
                        }
                        else
                        {
                            instr = string.Format("update {0} set Flag=@p0 where Owner=@p1", tableName);
                        }
                        SetParameters(command, new object[] { flag, id });
                        command.CommandText = instr;
                        command.ExecuteNonQuery();

                        dbTrans.Commit();
                    }
                    catch 
                    {
                        // As in UpdateDById, a failure rolls back this one update and is
                        // swallowed.
                        dbTrans.Rollback();
                    }
                    finally
                    {
                        dbConn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Sets Flag on many rows at once. Unlike the other helpers, it takes the database selector
        /// as impt_expt_sucs instead of reading Import_Export: 0 is the template in textBox1, 1 the
        /// export copy, and any other value the device's Device.db3.tmp.
        /// </summary>
        public  void UpdateDBToFlag(string tableName, int impt_expt_sucs, int flag, string filter)
        {
            string connectionString = "";
            if (impt_expt_sucs == 0)
            {
                connectionString = "" +
                    "Data Source=" + textBox1.Text + ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            }
            else
            {
                if (impt_expt_sucs == 1)
                {
                    connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath.Replace("Devices", "") + "\\" + "DBManagement\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
                }
                else
                {
                    connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3.tmp" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
                }
            }
            try
            {
                DbProviderFactory dbFactory = System.Data.SQLite.SQLiteFactory.Instance;
                using (DbConnection dbConn = dbFactory.CreateConnection())
                {
                    dbConn.ConnectionString = connectionString;
                    dbConn.Open();
                    DbCommand command = dbConn.CreateCommand();
                    DbTransaction dbTrans = dbConn.BeginTransaction();
                    try
                    {                        
                        string instr = "";
                        // flag and filter are written straight into the text, and no WHERE is
                        // added, so an empty filter touches every row of the table. A filter
                        // beginning with "and" becomes part of the assigned expression rather than
                        // a condition; MyAsyncCallback3 relies on that.
                        instr = string.Format("update {0} set Flag={1} {2}", tableName, flag, filter);
                        command.CommandText = instr;
                        command.ExecuteNonQuery();

                        dbTrans.Commit();
                    }
                    catch
                    {
                        // A failed update rolls back and is dropped without a message.
                        dbTrans.Rollback();
                    }
                    finally
                    {
                        dbConn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region (Export()导出方法)
        /// <summary>
        /// 执行清除以前旧版模块文件数据
        /// </summary>
        private void DeleteAADDCData()
        {
            // Deletes every row still at Flag 0 from the six type tables of the database
            // Import_Export selects, so only rows flagged just before survive. Each table gets its
            // own connection and no transaction spans them. A failure partway therefore leaves the
            // earlier deletes in place, and exceptions are not caught here but reach the caller.
            string connectionString = "";
            if (Import_Export == 0)
            {
                connectionString = "" +
                    "Data Source=" + textBox1.Text + ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            }
            else
            {
                if (Import_Export == 1)
                {
                    connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath.Replace("Devices", "") + "\\" + "DBManagement\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
                }
                else
                {
                    connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3.tmp" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
                }
            }

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                string strDel = "delete from DataType where Flag=0";
                cmd.CommandText = strDel;
                cmd.ExecuteNonQuery();
                // Set after each DELETE whatever its row count, so resultSlimming records that the
                // deletes ran, not that any row was removed.
                resultSlimming = 1;
            }
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                string strDel = "delete from ArrayItem where Flag=0";
                cmd.CommandText = strDel;
                cmd.ExecuteNonQuery();
                resultSlimming = 1;
            }
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                string strDel = "delete from DataItem where Flag=0";
                cmd.CommandText = strDel;
                cmd.ExecuteNonQuery();
                resultSlimming = 1;
            }
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                string strDel = "delete from EnumItem where Flag=0";
                cmd.CommandText = strDel;
                cmd.ExecuteNonQuery();
                resultSlimming = 1;
            }
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                string strDel = "delete from SmartBitItem where Flag=0";
                cmd.CommandText = strDel;
                cmd.ExecuteNonQuery();
                resultSlimming = 1;
            }
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                string strDel = "delete from StructItem where Flag=0";
                cmd.CommandText = strDel;
                cmd.ExecuteNonQuery();
                resultSlimming = 1;
            }
            // Only for the export copy: AIData, AOData, DIData, DOData and CounterData are emptied
            // entirely, whatever their flags. The exported file then holds type definitions but no
            // rows in those five tables.
            if (Import_Export == 1)
            {
                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();
                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.Connection = conn;
                    string strDel = "delete from AIData";
                    cmd.CommandText = strDel;
                    cmd.ExecuteNonQuery();
                }
                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();
                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.Connection = conn;
                    string strDel = "delete from AOData";
                    cmd.CommandText = strDel;
                    cmd.ExecuteNonQuery();
                }
                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();
                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.Connection = conn;
                    string strDel = "delete from DIData";
                    cmd.CommandText = strDel;
                    cmd.ExecuteNonQuery();
                }
                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();
                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.Connection = conn;
                    string strDel = "delete from DOData";
                    cmd.CommandText = strDel;
                    cmd.ExecuteNonQuery();
                }
                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();
                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.Connection = conn;
                    string strDel = "delete from CounterData";
                    cmd.CommandText = strDel;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 执行导出模板文件()
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataSet SQLiteConnExport(string dbName)
        {
            // Opens <dbName>.db3 in the DBManagement folder of the active device, with the name
            // taken from the ExportRename dialog. FailIfMissing=false makes SQLite create an empty
            // file when no such file exists. The DataType query then fails with a missing-table
            // error rather than a file-not-found one.
            string connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath.Replace("Devices","") + "\\" + "DBManagement\\" + ApplicationContext.ActiveDevice.Name + "\\" + dbName + ".db3" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                string sql = "SELECT * FROM DataType order by name asc";
                SQLiteDataAdapter sqlCommand = new SQLiteDataAdapter(sql, conn);
                DataSet ds = new DataSet();
                sqlCommand.Fill(ds);
                // The DataSet is filled completely before the return, so it stays usable after the
                // using block closes the connection.
                return ds;
            }
        }
        #endregion

        #region  (Import()导入方法)

        /// <summary>
        /// 执行导入模板文件()
        /// </summary>
        /// <returns></returns>
        public DataSet SQLiteConnImport()
        {
            // Reads the template file whose path button5_Click put into textBox1.
            string connectionString = "" +
                "Data Source=" +
                textBox1.Text +
                ";" +
                "Pooling=true;" +
                "FailIfMissing=false";
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                // In SetCurrentType's table, codes 2, 5, 6, 7, 8, 11, 12 and 14 are CByte, CInt16,
                // CInt32, CIPAddress, CSByte, CUInt16, CUInt32 and CFloat. Leaving them out shows
                // only user-defined types in dataGridView2. The same code list recurs in every
                // filter below that separates built-in from user types.
                string sql = "SELECT * FROM DataType where CurrentType not in(2,5,6,7,8,11,12,14) order by name asc";
                SQLiteDataAdapter sqlCommand = new SQLiteDataAdapter(sql, conn);
                DataSet ds = new DataSet();
                sqlCommand.Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// 通过数据Flag来查找数据库中的数据
        /// </summary>
        /// <param name="dataTable">数据库表的名称</param>
        /// <param name="flag">数据标记</param>
        /// <param name="filter">附加的查询条件</param>
        /// <returns></returns>
        public  DataTable SelectTableByFlag(string dataTable, int flag, string filter)
        {
            // Returns every row of dataTable whose Flag equals flag, narrowed by filter. Here both
            // non-zero values of Import_Export read the device's Device.db3.tmp, unlike the
            // helpers above, where 1 means the export copy. So with Import_Export at 1 or 2, this
            // method reads the working database.
            string connectionString = "";
            if (Import_Export == 0)
            {
                connectionString = "" +
                    "Data Source=" + textBox1.Text + ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            }
            else
            {
                if (Import_Export == 1)
                {
                    connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3.tmp" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
                }
                else
                {
                    connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3.tmp" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
                }
            }
            DataTable dt = new DataTable();
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                // filter is appended after the Flag test and must begin with "and". Example:
                // ("DataType", 1, "and Id='x'") becomes select * from DataType where Flag=1 and
                // Id='x'. Callers double the single quotes in names and owner ids before building
                // filter.
                string sql = "select * from {0} where Flag={1} {2}";
                sql = string.Format(sql, dataTable, flag, filter);
                SQLiteDataAdapter sqlCommand = new SQLiteDataAdapter(sql, conn);
                DataSet ds = new DataSet();
                sqlCommand.Fill(ds);
                dt = ds.Tables[0];
                conn.Close();
            }
            return dt;
        }

        /// <summary>
        /// Inserts one row, given as a DataRow with named columns, into the database ty selects: 1
        /// is the device's Device.db3.tmp, 0 the NewGD6XDataBase copy, 2 the Device.db3 of device
        /// dvName. type picks the table: -1 DataItem, -2 DataType, 0 ArrayItem, 3 EnumItem, 9
        /// SmartBitItem, 10 StructItem. The non-negative values are the CurrentType codes of the
        /// owning kind. Any other ty leaves the connection string empty, and any other type inserts
        /// nothing.
        /// </summary>
        public  void InsertDataToImport(DataRow dtImport, int type,int ty, string dvName)
        {
            string connectionString = "";
            if (ty == 1)
            {
                connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3.tmp" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            }
            if (ty == 0)
            {
                connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + "NewGD6XDataBase" + "\\" + "Device.db3" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            }
            if (ty == 2)
            {
                connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + dvName + "\\" + "Device.db3" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            }
            if (type == -1)
            {
                try
                {
                    DbProviderFactory dbFactory = System.Data.SQLite.SQLiteFactory.Instance;
                    using (DbConnection dbConn = dbFactory.CreateConnection())
                    {
                        dbConn.ConnectionString = connectionString;
                        dbConn.Open();
                        DbCommand command = dbConn.CreateCommand();
                        DbTransaction dbTrans = dbConn.BeginTransaction();
                        try
                        {
                            // Columns are read by name from dtImport, so the source table's column
                            // order does not matter. A missing column throws inside the try, and
                            // the row is rolled back and skipped without notice.
                            string instr = "INSERT INTO DataItem(Id,Name,ItemType,ReadAccessLevel,WriteAccessLevel,DefaultValue,Category,Description,Catalog,DataOrder,Flag) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10)";
                            object[] obj = {
                            dtImport["Id"].ToString(),
                            dtImport["Name"].ToString(),
                            dtImport["ItemType"].ToString(),
                            dtImport["ReadAccessLevel"].ToString(),
                            dtImport["WriteAccessLevel"].ToString(),
                            dtImport["DefaultValue"].ToString(),
                            dtImport["Category"].ToString(),
                            dtImport["Description"].ToString(),
                            dtImport["Catalog"].ToString(),
                            dtImport["DataOrder"].ToString(),
                            dtImport["Flag"].ToString() == "1" ? "0" : "0"
                            };
                            SetParameters(command, obj);

                            command.CommandText = instr;
                            command.ExecuteNonQuery();

                            // One transaction per row. A failed insert undoes only that row, and
                            // the loop in ImportDataStatus carries on with the next one.
                            dbTrans.Commit();

                        }
                        catch
                        {
                            dbTrans.Rollback();
                        }
                        finally
                        {
                            dbConn.Close();
                        }
                    }

                }
                catch (Exception ex)
                {
                }
            }
            if (type == -2)
            {
                try
                {
                    DbProviderFactory dbFactory = System.Data.SQLite.SQLiteFactory.Instance;
                    using (DbConnection dbConn = dbFactory.CreateConnection())
                    {
                        dbConn.ConnectionString = connectionString;
                        dbConn.Open();
                        DbCommand command = dbConn.CreateCommand();
                        DbTransaction dbTrans = dbConn.BeginTransaction();
                        try
                        {
                            // The DataType width and size columns are copied unchanged; only Flag
                            // is reset.
                            string instr = "INSERT INTO DataType(Id,Name,CurrentType,EnumIntegerWidth,HexSize,VStringSize,BitStringWidth,SmartBitWidth,Flag) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8)";
                            object[] obj = {
                            dtImport["Id"].ToString(),
                            dtImport["Name"].ToString(),
                            dtImport["CurrentType"].ToString(),
                            dtImport["EnumIntegerWidth"].ToString(),
                            dtImport["HexSize"].ToString(),
                            dtImport["VStringSize"].ToString(),
                            dtImport["BitStringWidth"].ToString(),
                            dtImport["SmartBitWidth"].ToString(),
                            dtImport["Flag"].ToString() == "1" ? "0" : "0"
                            };
                            SetParameters(command, obj);

                            command.CommandText = instr;
                            command.ExecuteNonQuery();

                            dbTrans.Commit();

                        }
                        catch
                        {
                            dbTrans.Rollback();
                        }
                        finally
                        {
                            dbConn.Close();
                        }
                    }

                }
                catch (Exception ex)
                {
                }
            }
            if (type == 0)
            {
                try
                {
                    DbProviderFactory dbFactory = System.Data.SQLite.SQLiteFactory.Instance;
                    using (DbConnection dbConn = dbFactory.CreateConnection())
                    {
                        dbConn.ConnectionString = connectionString;
                        dbConn.Open();
                        DbCommand command = dbConn.CreateCommand();
                        DbTransaction dbTrans = dbConn.BeginTransaction();
                        try
                        {
                            string instr = "INSERT INTO ArrayItem(Id,ItemType,DataOrder,Owner,Flag,ReadAccessLevel,WriteAccessLevel) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6)";
                            object[] obj = {
                            dtImport["Id"].ToString(),
                            dtImport["ItemType"].ToString(),
                            dtImport["DataOrder"].ToString(),
                            dtImport["Owner"].ToString(),
                            dtImport["Flag"].ToString() == "1" ? "0" : "0",
                            dtImport["ReadAccessLevel"].ToString(),
                            dtImport["WriteAccessLevel"].ToString()
                            };
                            SetParameters(command, obj);

                            command.CommandText = instr;
                            command.ExecuteNonQuery();

                            dbTrans.Commit();

                        }
                        catch
                        {
                            dbTrans.Rollback();
                        }
                        finally
                        {
                            dbConn.Close();
                        }
                    }

                }
                catch (Exception ex)
                {
                }
            }
            if (type == 3)
            {
                try
                {
                    DbProviderFactory dbFactory = System.Data.SQLite.SQLiteFactory.Instance;
                    using (DbConnection dbConn = dbFactory.CreateConnection())
                    {
                        dbConn.ConnectionString = connectionString;
                        dbConn.Open();
                        DbCommand command = dbConn.CreateCommand();
                        DbTransaction dbTrans = dbConn.BeginTransaction();
                        try
                        {
                            string instr = "INSERT INTO EnumItem(Id,Name,Value,DataOrder,Owner,Flag) VALUES (@p0,@p1,@p2,@p3,@p4,@p5)";
                            object[] obj = {
                            dtImport["Id"].ToString(),
                            dtImport["Name"].ToString(),
                            dtImport["Value"].ToString(),
                            dtImport["DataOrder"].ToString(),
                            dtImport["Owner"].ToString(),
                            dtImport["Flag"].ToString() == "1" ? "0" : "0"
                            };
                            SetParameters(command, obj);

                            command.CommandText = instr;
                            command.ExecuteNonQuery();

                            dbTrans.Commit();

                        }
                        catch
                        {
                            dbTrans.Rollback();
                        }
                        finally
                        {
                            dbConn.Close();
                        }
                    }

                }
                catch (Exception ex)
                {
                }
            }
            if (type == 9)
            {
                try
                {
                    DbProviderFactory dbFactory = System.Data.SQLite.SQLiteFactory.Instance;
                    using (DbConnection dbConn = dbFactory.CreateConnection())
                    {
                        dbConn.ConnectionString = connectionString;
                        dbConn.Open();
                        DbCommand command = dbConn.CreateCommand();
                        DbTransaction dbTrans = dbConn.BeginTransaction();
                        try
                        {
                            string instr = "INSERT INTO SmartBitItem(Id,Bit,FalseName,TrueName,DataOrder,Owner,Flag) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6)";
                            object[] obj = {
                            dtImport["Id"].ToString(),
                            dtImport["Bit"].ToString(),
                            dtImport["FalseName"].ToString(),
                            dtImport["TrueName"].ToString(),
                            dtImport["DataOrder"].ToString(),
                            dtImport["Owner"].ToString(),
                            dtImport["Flag"].ToString() == "1" ? "0" : "0"
                            };
                            SetParameters(command, obj);

                            command.CommandText = instr;
                            command.ExecuteNonQuery();

                            dbTrans.Commit();

                        }
                        catch
                        {
                            dbTrans.Rollback();
                        }
                        finally
                        {
                            dbConn.Close();
                        }
                    }

                }
                catch (Exception ex)
                {
                }
            }
            if (type == 10)
            {
                try
                {
                    DbProviderFactory dbFactory = System.Data.SQLite.SQLiteFactory.Instance;
                    using (DbConnection dbConn = dbFactory.CreateConnection())
                    {
                        dbConn.ConnectionString = connectionString;
                        dbConn.Open();
                        DbCommand command = dbConn.CreateCommand();
                        DbTransaction dbTrans = dbConn.BeginTransaction();
                        try
                        {
                            // MaxNum and MinNum come first in this column list. The parameters
                            // follow the same order, from @p0 for MaxNum through @p10 for Expr.
                            string instr = "INSERT INTO StructItem(MaxNum,MinNum,Id,Name,ItemType,DataOrder,Owner,ReadAccessLevel,WriteAccessLevel,Flag,Expr) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10)";
                            object[] obj = {
                            dtImport["MaxNum"].ToString(),
                            dtImport["MinNum"].ToString(),
                            dtImport["Id"].ToString(),
                            dtImport["Name"].ToString(),
                            dtImport["ItemType"].ToString(),
                            dtImport["DataOrder"].ToString(),
                            dtImport["Owner"].ToString(),
                            dtImport["ReadAccessLevel"].ToString(),
                            dtImport["WriteAccessLevel"].ToString(),
                            dtImport["Flag"].ToString() == "1" ? "0" : "0",
                            dtImport["Expr"].ToString()
                            };
                            SetParameters(command, obj);

                            command.CommandText = instr;
                            command.ExecuteNonQuery();

                            dbTrans.Commit();

                        }
                        catch
                        {
                            dbTrans.Rollback();
                        }
                        finally
                        {
                            dbConn.Close();
                        }
                    }

                }
                catch (Exception ex)
                {
                }
            }
        }
        /// <summary>
        /// Turns a numeric CurrentType code into its display name for dataGridView2. Codes are
        /// compared as exact strings, and anything outside "0" to "14" comes back unchanged.
        /// Example: "13" gives "CVisibleString", while "99" or " 3" with a leading space stays as
        /// it is.
        /// </summary>
        private static string SetCurrentType(string val)
        {
            switch (val)
            {
                case "0":
                    val = "CArray";
                    break;
                case "1":
                    val = "CBitString";
                    break;
                case "2":
                    val = "CByte";
                    break;
                case "3":
                    val = "CEnum";
                    break;
                case "4":
                    val = "CHex";
                    break;
                case "5":
                    val = "CInt16";
                    break;
                case "6":
                    val = "CInt32";
                    break;
                case "7":
                    val = "CIPAddress";
                    break;
                case "8":
                    val = "CSByte";
                    break;
                case "9":
                    val = "CSmartBit";
                    break;
                case "10":
                    val = "CStructure";
                    break;
                case "11":
                    val = "CUInt16";
                    break;
                case "12":
                    val = "CUInt32";
                    break;
                case "13":
                    val = "CVisibleString";
                    break;
                case "14":
                    val = "CFloat";
                    break;
                default:
                    break;
            }
            return val;
        }

        /// <summary>
        /// 导出文件按钮操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_Click(object sender, EventArgs e)
        {
            // If the box was checked, unchecking it fires checkBox1_CheckedChanged, which hides
            // the non-green rows of the previous export before new results arrive.
            checkBox1.Checked = false;
            // 1 sends every Import_Export-driven helper to the DBManagement copy of the device
            // database, which the worker is about to create.
            Import_Export = 1;
            // Import is off while exporting; button5_Click enables it again when a template is
            // opened.
            button2.Enabled = false;
            ShowPicLoading();
            // The worker runs DelegateSyncFun on a thread-pool thread, then GetResult sets
            // syncResultIsTrue, which the timer below polls. If the worker finishes before the
            // timer starts, the flag is simply seen on the first tick.
            AsyncMethodCaller caller = new AsyncMethodCaller(DelegateSyncFun);
            IAsyncResult result= caller.BeginInvoke(new AsyncCallback(GetResult), null);
            // Polled every 100 ms on the UI thread, where OnScheduleTimer shows the dialog, binds
            // the grid and shows the message box.
            _ScheduleTimer.Interval = 100;
            _ScheduleTimer.Enabled = true;
            // Tick is subscribed again on every click, so the earlier subscription is removed
            // first and OnScheduleTimer runs once per tick.
            _ScheduleTimer.Tick -= new EventHandler(OnScheduleTimer);
            _ScheduleTimer.Tick += new EventHandler(OnScheduleTimer);
            _ScheduleTimer.Start();
        }

        /// <summary>
        /// Does export in one pass: copy the device database, flag the checked types and their
        /// dependencies in the copy, delete the rest, and show the result. It does the work of
        /// DelegateSyncFun followed by OnScheduleTimer. The ExportRename dialog is shown from
        /// whichever thread calls this method.
        /// </summary>
        public void MyAsyncCallback()
        {
            // Example: with DeviceDirPath App\Devices and active device D, files go from
            // App\Devices\D\ to App\DBManagement\D\. Replace removes every occurrence of "Devices"
            // in the path, not just the last folder name.
            string fromDirectoryPath = ApplicationContext.DeviceDirPath + "\\" + ApplicationContext.ActiveDevice.Name + "\\";
            string toDirectoryPath = ApplicationContext.DeviceDirPath.Replace("Devices", "") + "DBManagement\\" + ApplicationContext.ActiveDevice.Name + "\\";
            CopyFolder(fromDirectoryPath, toDirectoryPath);
            int u = 0;
            objDatType.Clear();
            int chkselectvalue = 0;
            string dbName = "";
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                DataGridViewCheckBoxCell chkcell = (DataGridViewCheckBoxCell)dataGridView1.Rows[i].Cells["gv1Chk"];
                bool chkvalue = Convert.ToBoolean(chkcell.Value);
                if (chkvalue == true)
                {
                    chkselectvalue++;
                    // dbName ends up as the Name of the only checked row, or "" when two or more
                    // rows are checked. It becomes the name the rename dialog suggests.
                    dbName = dataGridView1.Rows[i].Cells[2].Value.ToString().Trim();
                    if (chkselectvalue > 1)
                    {
                        dbName = "";
                    }
                    string id = dataGridView1.Rows[i].Cells[1].Value.ToString().Trim();
                    string currentType = dataGridView1.Rows[i].Cells[3].Value.ToString().Trim();
                    ListItem objItem = new ListItem();
                    objItem.TBName = "DataType";
                    objItem.ID_Owner = id;
                    objDatType.Add(objItem);
                    // objDatType is not cleared per row, so it accumulates the types of all
                    // checked rows, and the flag loop below re-flags the earlier ones each time.
                    SelectStructById(id);
                    foreach (ListItem objItemdw in objDatType)
                    {
                        UpdateDById("DataType", objItemdw.ID_Owner, 1);
                        UpdateDSEById("DataItem", objItemdw.ID_Owner, 1);
                        UpdateDSEById("SmartBitItem", objItemdw.ID_Owner, 1);
                        UpdateDSEById("EnumItem", objItemdw.ID_Owner, 1);
                        UpdateDSEById("ArrayItem", objItemdw.ID_Owner, 1);
                        UpdateDSEById("StructItem", objItemdw.ID_Owner, 1);
                    }
                }
            }
            if (chkselectvalue > 0)
            {
                // With Import_Export at 1, the flags went to the copy just made, so deleting the
                // Flag 0 rows trims that copy.
                DeleteAADDCData();

                ExportRename objiExportRename = new ExportRename(toDirectoryPath, dbName);
                if (objiExportRename.ShowDialog(this) == DialogResult.OK)
                {
                    dataGridView2.DataSource = SQLiteConnExport(objiExportRename.dbName).Tables[0];
                    dataGridView2.CurrentCell = null;
                    for (int i = 0; i < dataGridView1.Rows.Count; i++)
                    {
                        DataGridViewCheckBoxCell chkcell = (DataGridViewCheckBoxCell)dataGridView1.Rows[i].Cells["gv1Chk"];
                        bool chkvalue = Convert.ToBoolean(chkcell.Value);
                        if (chkvalue == true)
                        {
                            for (int j = 0; j < dataGridView2.Rows.Count; j++)
                            {
                                // A template row counts as the exported counterpart of a checked
                                // row when Id (cell 1) and Name (cell 2) both match. It turns
                                // green, and rows not yet green are hidden, so after all checked
                                // rows only their counterparts stay visible.
                                if (dataGridView2.Rows[j].Cells[1].Value.ToString() == dataGridView1.Rows[i].Cells[1].Value.ToString() && dataGridView2.Rows[j].Cells[2].Value.ToString() == dataGridView1.Rows[i].Cells[2].Value.ToString())
                                {
                                    dataGridView2.Rows[j].DefaultCellStyle.BackColor = Color.LightGreen;
                                    dataGridView2.Rows[j].Visible = true;
                                }
                                else
                                {
                                    if (dataGridView2.Rows[j].DefaultCellStyle.BackColor != Color.LightGreen)
                                    {
                                        dataGridView2.Rows[j].Visible = false;
                                    }
                                }
                            }
                        }
                    }
                    dataGridView2.CurrentCell = null;
                    ProcessDelegate pro = delegate() { 
                        checkBox1.Visible = true;  
                    }; checkBox1.Invoke(pro);

                    string message = new SelectLanguage11().getMsg_MessageBox("MgbxSaveDoneMg", "CreateNewUserDataWindow");
                    string Caption = new SelectLanguage11().getMsg_MessageBox("MgbxReadingInfoTitle_Info", "CreateNewUserDataWindow");
                    // Opens the export folder in Windows Explorer.
                    System.Diagnostics.Process.Start("explorer.exe", toDirectoryPath);
                }
            }
            HiddPicLoading();
        }

        /// <summary>
        /// Callback on the worker thread. It tells the timer that the worker has finished; a
        /// worker that failed leaves nothing to export, so the timer only hides the loading image.
        /// </summary>
        private void GetResult(IAsyncResult result)
        {
            // AsyncResult from System.Runtime.Remoting.Messaging is the concrete type that
            // delegate BeginInvoke returns. Its AsyncDelegate gives back the same delegate
            // instance, which EndInvoke must be called on.
            AsyncMethodCaller caller = (AsyncMethodCaller)((System.Runtime.Remoting.Messaging.AsyncResult)result).AsyncDelegate;
            bool ss = caller.EndInvoke(result);
            if (!ss) isChkExportSchTimer = 0;
            // Set after isChkExportSchTimer has its final value, so the timer reads the final
            // count once it sees completion.
            syncResultIsTrue = true; 
        }

        /// <summary>
        /// Worker side of export. It copies the device database into the DBManagement folder, then,
        /// for each checked row of dataGridView1, collects the type and everything it reaches and
        /// sets Flag 1 on their rows in the copy. It publishes the checked-row count in
        /// isChkExportSchTimer and the suggested file name in dbNameSchTimer for OnScheduleTimer.
        /// Any exception makes it return false.
        /// </summary>
        private bool DelegateSyncFun()
        {
            try
            {
                string fromDirectoryPath = ApplicationContext.DeviceDirPath + "\\" + ApplicationContext.ActiveDevice.Name + "\\";
                string toDirectoryPath = ApplicationContext.DeviceDirPath.Replace("Devices", "") + "DBManagement\\" + ApplicationContext.ActiveDevice.Name + "\\";
                // CopyFolder overwrites, so each export flags a fresh copy of Device.db3, and
                // flags or deletions from an earlier export do not carry over.
                CopyFolder(fromDirectoryPath, toDirectoryPath);
                int u = 0;
                objDatType.Clear();
                // Counts checked rows; OnScheduleTimer exports only when the count is above 0.
                isChkExportSchTimer = 0;
                string dbName = "";
                for (int i = 0; i < dataGridView1.Rows.Count; i++)
                {
                    DataGridViewCheckBoxCell chkcell = (DataGridViewCheckBoxCell)dataGridView1.Rows[i].Cells["gv1Chk"];
                    bool chkvalue = Convert.ToBoolean(chkcell.Value);
                    if (chkvalue == true)
                    {
                        isChkExportSchTimer++;
                        // Example: checking only "Motor" leaves dbNameSchTimer as "Motor";
                        // checking a second row clears it to "", so the dialog proposes no name.
                        dbNameSchTimer = dataGridView1.Rows[i].Cells[2].Value.ToString().Trim();
                        if (isChkExportSchTimer > 1)
                        {
                            dbNameSchTimer = "";
                        }
                        // Cell 1 is the Id column, bound through DataPropertyName "Id". Its text
                        // is the id that the Owner and ItemType columns of the member tables refer
                        // to.
                        string id = dataGridView1.Rows[i].Cells[1].Value.ToString().Trim();
                        string currentType = dataGridView1.Rows[i].Cells[3].Value.ToString().Trim();
                        ListItem objItem = new ListItem();
                        objItem.TBName = "DataType";
                        objItem.ID_Owner = id;
                        objDatType.Add(objItem);
                        SelectStructById(id);
                        // Each update helper opens its own connection and transaction. A reached
                        // type therefore costs six round trips, repeated for every later checked
                        // row because the list accumulates.
                        foreach (ListItem objItemdw in objDatType)
                        {
                            UpdateDById("DataType", objItemdw.ID_Owner, 1);
                            UpdateDSEById("DataItem", objItemdw.ID_Owner, 1);
                            UpdateDSEById("SmartBitItem", objItemdw.ID_Owner, 1);
                            UpdateDSEById("EnumItem", objItemdw.ID_Owner, 1);
                            UpdateDSEById("ArrayItem", objItemdw.ID_Owner, 1);
                            UpdateDSEById("StructItem", objItemdw.ID_Owner, 1);
                        }
                    }
                }
                // Also true when nothing is checked; the count of 0 then makes the timer skip the
                // export and only hide the loading picture.
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Timer tick on the UI thread that completes an export once GetResult reports the worker
        /// done. It deletes the unflagged rows of the copy, asks for the file name, shows the
        /// exported types with the checked ones green, and opens the folder. Ticks before
        /// completion do nothing.
        /// </summary>
        private void OnScheduleTimer(object sender, EventArgs e)
        {
            //检测是否已执行完成 
            if (syncResultIsTrue== true)
            {
                // The flag is cleared and the timer stopped first, so the completion is handled on
                // exactly one tick even while the modal dialog below keeps this tick running.
                syncResultIsTrue = false;
                _ScheduleTimer.Stop();
                _ScheduleTimer.Enabled = false;
                if (isChkExportSchTimer > 0)
                {
                    // Import_Export is still 1 from button1_Click here, so the delete trims the
                    // DBManagement copy and also empties its five value tables.
                    DeleteAADDCData();

                    string fromDirectoryPath = ApplicationContext.DeviceDirPath + "\\" + ApplicationContext.ActiveDevice.Name + "\\";
                    string toDirectoryPath = ApplicationContext.DeviceDirPath.Replace("Devices", "") + "DBManagement\\" + ApplicationContext.ActiveDevice.Name + "\\";

                    // dbNameSchTimer is passed as the suggestion; the dialog's dbName property
                    // names the file that is read back below.
                    ExportRename objiExportRename = new ExportRename(toDirectoryPath, dbNameSchTimer);
                    if (objiExportRename.ShowDialog(this) == DialogResult.OK)
                    {
                        // Shows every DataType of the exported file in dataGridView2, built-in
                        // types included.
                        dataGridView2.DataSource = SQLiteConnExport(objiExportRename.dbName).Tables[0];
                        dataGridView2.CurrentCell = null;
                        for (int i = 0; i < dataGridView1.Rows.Count; i++)
                        {
                            DataGridViewCheckBoxCell chkcell = (DataGridViewCheckBoxCell)dataGridView1.Rows[i].Cells["gv1Chk"];
                            bool chkvalue = Convert.ToBoolean(chkcell.Value);
                            if (chkvalue == true)
                            {
                                for (int j = dataGridView2.Rows.Count - 1; j >= 0; j--)
                                {
                                    // A template row is matched to a checked row when both Id
                                    // (cell 1) and Name (cell 2) are equal. Matches turn green,
                                    // and other rows stay hidden unless already green. A match
                                    // becomes the current row (the binding position, which
                                    // Mono never lets be hidden); the rows above it are hidden
                                    // after it, as the loop runs upwards.
                                    if (dataGridView2.Rows[j].Cells[1].Value.ToString() == dataGridView1.Rows[i].Cells[1].Value.ToString() && dataGridView2.Rows[j].Cells[2].Value.ToString() == dataGridView1.Rows[i].Cells[2].Value.ToString())
                                    {
                                        dataGridView2.CurrentCell = dataGridView2.Rows[j].Cells[1];
                                        dataGridView2.Rows[j].DefaultCellStyle.BackColor = Color.LightGreen;
                                        dataGridView2.Rows[j].Visible = true;
                                    }
                                    else
                                    {
                                        if (dataGridView2.Rows[j].DefaultCellStyle.BackColor != Color.LightGreen)
                                        {
                                            dataGridView2.Rows[j].Visible = false;
                                        }
                                    }
                                }
                            }
                        }

                        // Clearing the current cell again leaves no row selected once the rows are
                        // coloured and hidden.
                        dataGridView2.CurrentCell = null;
                        ProcessDelegate pro = delegate()
                        {                          
                            checkBox1.Visible = true;                        
                        }; checkBox1.Invoke(pro);

                        string message = new SelectLanguage11().getMsg_MessageBox("MgbxSaveDoneMg", "CreateNewUserDataWindow");
                        string Caption = new SelectLanguage11().getMsg_MessageBox("MgbxReadingInfoTitle_Info", "CreateNewUserDataWindow");
                        MessageBoxEx.Show(this, message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);                       
                        // GetFullPath turns the folder into an absolute path before Explorer is
                        // started with it.
                        System.Diagnostics.Process.Start("explorer.exe", Path.GetFullPath(toDirectoryPath));                       
                    }
                }
                HiddPicLoading();
                // DoEvents lets the window repaint without the picture before this tick returns.
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Recursively recreates the folder tree of from under to and copies only files named
        /// Device.db3, in any letter case, overwriting existing ones. Every other file,
        /// Device.db3.tmp included, is left behind. Both paths must end in a backslash, since names
        /// are appended directly. Example: with to = B\D\, subfolder S of A\D\ has its Device.db3
        /// copied to B\D\S\Device.db3.
        /// </summary>
        private static void CopyFolder(string from, string to)
        {
            if (!Directory.Exists(to))
                Directory.CreateDirectory(to);

            // 子文件夹
            string[] directories = Directory.GetDirectories(from);
            foreach (string d in directories)
                CopyFolder(d + "\\", to + Path.GetFileName(d) + "\\");

            // 文件
            string[] files = Directory.GetFiles(from);
            foreach (string f in files)
            {
                if (Path.GetFileName(f).Equals("Device.db3", StringComparison.OrdinalIgnoreCase))
                {
                    File.Copy(f, to + Path.GetFileName(f), true);
                }
            }
        }

        /// <summary>
        /// 执行导入模板文件()
        /// </summary>
        /// <returns></returns>
        public DataSet SQLiteConn()
        {
            // Reads the template in textBox1 like SQLiteConnImport, but filters by name instead of
            // by code. Only the seven names Byte, SByte, Int16, Int32, UInt16, UInt32 and
            // IPAddress are left out, so a built-in type under any other name, such as one of code
            // 14, stays in the result.
            string connectionString = "" +
                "Data Source=" +
                textBox1.Text +
                ";" +
                "Pooling=true;" +
                "FailIfMissing=false";
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                string sql = "" +
                    "SELECT * FROM DataType where " +
                    "name<>'Byte' and name<>'SByte' and " +
                    "name<>'Int16' and name<>'Int32' and " +
                    "name<>'UInt16' and name<>'UInt32' and " +
                    "name<>'IPAddress' " +
                    "order by name asc";

                SQLiteDataAdapter sqlCommand = new SQLiteDataAdapter(sql, conn);
                DataSet ds = new DataSet();
                sqlCommand.Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// Copies the DataType row with this id from the template in textBox1 into the target
        /// chosen by ty. It reads the template's first eight columns by position and names them in
        /// the insert, so a target with the Flag column takes its default.
        /// </summary>
        public  void InsertDataType(string id, string name, string currentType,int ty,string dvName)
        {
            // ty picks the target as in InsertDataToImport: 1 is Device.db3.tmp, 0 the
            // NewGD6XDataBase copy, 2 the device named dvName. Any other value leaves the
            // connection string empty.
            string connectionString = "";
            if (ty == 1)
            {
                connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3.tmp" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            }
            if (ty == 0)
            {
                connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + "NewGD6XDataBase" + "\\" + "Device.db3" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            }
            if (ty == 2)
            {
                connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + dvName + "\\" + "Device.db3" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            }
            DataSet ds = null;
            // The source is always the template in textBox1, opened on its own connection separate
            // from the target.
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + textBox1.Text + ";Pooling=true;FailIfMissing=false"))
            {
                conn.Open();
                string sql = "select * from DataType where Id=@p0";
                SQLiteDataAdapter sqlCommand = new SQLiteDataAdapter(sql, conn);
                sqlCommand.SelectCommand.Parameters.AddWithValue("@p0", id);
                ds = new DataSet();
                sqlCommand.Fill(ds);
                conn.Close();
            }
            try
            {
                DbProviderFactory dbFactory = System.Data.SQLite.SQLiteFactory.Instance;
                using (DbConnection dbConn = dbFactory.CreateConnection())
                {
                    dbConn.ConnectionString = connectionString; 
                    dbConn.Open();
                    DbCommand command = dbConn.CreateCommand();
                    DbTransaction dbTrans = dbConn.BeginTransaction();
                    try
                    {
                        if (ds.Tables[0].Rows.Count != 0)
                        {
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                string instr = "INSERT INTO DataType(Id,Name,CurrentType,EnumIntegerWidth,HexSize,VStringSize,BitStringWidth,SmartBitWidth) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7)";
                                // The id argument is written as Id, and columns 1 to 7 of the
                                // template row fill the rest in the listed order. This assumes the
                                // template's DataType columns run Id, Name, CurrentType,
                                // EnumIntegerWidth, HexSize, VStringSize, BitStringWidth,
                                // SmartBitWidth.
                                SetParameters(command, new object[] {
                                    id, 
                                    ds.Tables[0].Rows[i][1].ToString(), 
                                    ds.Tables[0].Rows[i][2].ToString(),
                                    ds.Tables[0].Rows[i][3].ToString(),
                                    ds.Tables[0].Rows[i][4].ToString(),
                                    ds.Tables[0].Rows[i][5].ToString(),
                                    ds.Tables[0].Rows[i][6].ToString(),
                                    ds.Tables[0].Rows[i][7].ToString() });
                                command.CommandText = instr;
                                command.ExecuteNonQuery();
                            }
                        }
                        // Commits even when the template has no row with this id, which leaves the
                        // target unchanged.
                        dbTrans.Commit();

                    }
                    catch
                    {
                        dbTrans.Rollback();
                    }
                    finally
                    {
                        dbConn.Close();
                    }
                }

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Copies the member rows owned by owner from the template into the target, depending on
        /// type (0 array, 3 enum, 9 smart bit, 10 structure). The template's columns are read by
        /// position and named in each INSERT; the columns left out (Flag and the later ones) take
        /// their defaults.
        /// </summary>
        public  void InsertDataTypesss(string owner, string type,int ty,string dvName)
        {
            string connectionString = "";
            if (ty == 1)
            {
                 connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3.tmp" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            }
            if (ty == 0)
            {
                connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + "NewGD6XDataBase" + "\\" + "Device.db3" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            }
            if (ty == 2)
            {
                connectionString = "" +
                    "Data Source=" +
                     ApplicationContext.DeviceDirPath + "\\" + dvName + "\\" + "Device.db3" +
                    ";" +
                    "Pooling=true;" +
                    "FailIfMissing=false";
            }
            // type is the owner's CurrentType code as text, with surrounding spaces trimmed. Codes
            // other than 0, 3, 9 and 10 copy nothing.
            if (type.Trim() == "0")
            {
                DataSet ds = null;
                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + textBox1.Text + ";Pooling=true;FailIfMissing=false"))
                {
                    conn.Open();
                    string sql = "select * from ArrayItem where owner=@p0";
                    SQLiteDataAdapter sqlCommand = new SQLiteDataAdapter(sql, conn);
                    sqlCommand.SelectCommand.Parameters.AddWithValue("@p0", owner);
                    ds = new DataSet();
                    sqlCommand.Fill(ds);
                    conn.Close();
                }
                try
                {
                    DbProviderFactory dbFactory = System.Data.SQLite.SQLiteFactory.Instance;
                    using (DbConnection dbConn = dbFactory.CreateConnection())
                    {
                        dbConn.ConnectionString = connectionString;
                        dbConn.Open();
                        DbCommand command = dbConn.CreateCommand();
                        DbTransaction dbTrans = dbConn.BeginTransaction();
                        try
                        {
                            if (ds.Tables[0].Rows.Count != 0)
                            {
                                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                {
                                    string instr = "INSERT INTO ArrayItem(Id,ItemType,DataOrder,Owner) VALUES (@p0,@p1,@p2,@p3)";
                                    // ArrayItem positions 0 to 2 are taken as Id, ItemType and
                                    // DataOrder, and Owner comes from the argument instead of the
                                    // row.
                                    SetParameters(command, new object[] { ds.Tables[0].Rows[i][0].ToString(), ds.Tables[0].Rows[i][1].ToString(), ds.Tables[0].Rows[i][2].ToString(), owner });
                                    command.CommandText = instr;
                                    command.ExecuteNonQuery();
                                }
                            }
                            dbTrans.Commit();

                        }
                        catch
                        {
                            dbTrans.Rollback();
                        }
                        finally
                        {
                            dbConn.Close();
                        }
                    }

                }
                catch (Exception ex)
                {
                }
            }
            if (type.Trim() == "3")
            {
                DataSet ds = null;
                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + textBox1.Text + ";Pooling=true;FailIfMissing=false"))
                {
                    conn.Open();
                    string sql = "select * from EnumItem where owner=@p0";
                    SQLiteDataAdapter sqlCommand = new SQLiteDataAdapter(sql, conn);
                    sqlCommand.SelectCommand.Parameters.AddWithValue("@p0", owner);
                    ds = new DataSet();
                    sqlCommand.Fill(ds);
                    conn.Close();
                }
                try
                {
                    DbProviderFactory dbFactory = System.Data.SQLite.SQLiteFactory.Instance;
                    using (DbConnection dbConn = dbFactory.CreateConnection())
                    {
                        dbConn.ConnectionString = connectionString;
                        dbConn.Open();
                        DbCommand command = dbConn.CreateCommand();
                        DbTransaction dbTrans = dbConn.BeginTransaction();
                        try
                        {
                            if (ds.Tables[0].Rows.Count != 0)
                            {
                                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                {
                                    string instr = "INSERT INTO EnumItem(Id,Name,Value,DataOrder,Owner) VALUES (@p0,@p1,@p2,@p3,@p4)";
                                    // EnumItem positions 0 to 3 are taken as Id, Name, Value and
                                    // DataOrder.
                                    SetParameters(command, new object[] { ds.Tables[0].Rows[i][0].ToString(), ds.Tables[0].Rows[i][1].ToString(), ds.Tables[0].Rows[i][2].ToString(), ds.Tables[0].Rows[i][3].ToString(), owner });
                                    command.CommandText = instr;
                                    command.ExecuteNonQuery();
                                }
                            }
                            dbTrans.Commit();

                        }
                        catch
                        {
                            dbTrans.Rollback();
                        }
                        finally
                        {
                            dbConn.Close();
                        }
                    }

                }
                catch (Exception ex)
                {
                }
            }
            if (type.Trim() == "9")
            {
                DataSet ds = null;
                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + textBox1.Text + ";Pooling=true;FailIfMissing=false"))
                {
                    conn.Open();
                    string sql = "select * from SmartBitItem where owner=@p0";
                    SQLiteDataAdapter sqlCommand = new SQLiteDataAdapter(sql, conn);
                    sqlCommand.SelectCommand.Parameters.AddWithValue("@p0", owner);
                    ds = new DataSet();
                    sqlCommand.Fill(ds);
                    conn.Close();
                }
                try
                {
                    DbProviderFactory dbFactory = System.Data.SQLite.SQLiteFactory.Instance;
                    using (DbConnection dbConn = dbFactory.CreateConnection())
                    {
                        dbConn.ConnectionString = connectionString;
                        dbConn.Open();
                        DbCommand command = dbConn.CreateCommand();
                        DbTransaction dbTrans = dbConn.BeginTransaction();
                        try
                        {
                            if (ds.Tables[0].Rows.Count != 0)
                            {
                                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                {
                                    string instr = "INSERT INTO SmartBitItem(Id,Bit,FalseName,TrueName,DataOrder,Owner) VALUES (@p0,@p1,@p2,@p3,@p4,@p5)";
                                    // SmartBitItem positions 0 to 4 are taken as Id, Bit,
                                    // FalseName, TrueName and DataOrder.
                                    SetParameters(command, new object[] { ds.Tables[0].Rows[i][0].ToString(), ds.Tables[0].Rows[i][1].ToString(), ds.Tables[0].Rows[i][2].ToString(), ds.Tables[0].Rows[i][3].ToString(), ds.Tables[0].Rows[i][4].ToString(), owner });
                                    command.CommandText = instr;
                                    command.ExecuteNonQuery();
                                }
                            }
                            dbTrans.Commit();

                        }
                        catch
                        {
                            dbTrans.Rollback();
                        }
                        finally
                        {
                            dbConn.Close();
                        }
                    }

                }
                catch (Exception ex)
                {
                }
            }
            if (type.Trim() == "10")
            {
                DataSet ds = null;
                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + textBox1.Text + ";Pooling=true;FailIfMissing=false"))
                {
                    conn.Open();
                    string sql = "select * from StructItem where owner=@p0";
                    SQLiteDataAdapter sqlCommand = new SQLiteDataAdapter(sql, conn);
                    sqlCommand.SelectCommand.Parameters.AddWithValue("@p0", owner);
                    ds = new DataSet();
                    sqlCommand.Fill(ds);
                    conn.Close();
                }
                try
                {
                    DbProviderFactory dbFactory = System.Data.SQLite.SQLiteFactory.Instance;
                    using (DbConnection dbConn = dbFactory.CreateConnection())
                    {
                        dbConn.ConnectionString = connectionString;
                        dbConn.Open();
                        DbCommand command = dbConn.CreateCommand();
                        DbTransaction dbTrans = dbConn.BeginTransaction();
                        try
                        {
                            if (ds.Tables[0].Rows.Count != 0)
                            {
                                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                {
                                    string instr = "INSERT INTO StructItem(MaxNum,MinNum,Id,Name,ItemType,DataOrder,Owner,ReadAccessLevel,WriteAccessLevel) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8)";
                                    // StructItem positions 0 to 5 fill MaxNum through DataOrder,
                                    // and position 6 is skipped in favour of the owner argument.
                                    // Positions 7 and 8 fill the two access levels.
                                    SetParameters(command, new object[] { ds.Tables[0].Rows[i][0].ToString(), ds.Tables[0].Rows[i][1].ToString(), ds.Tables[0].Rows[i][2].ToString(), ds.Tables[0].Rows[i][3].ToString(), ds.Tables[0].Rows[i][4].ToString(), ds.Tables[0].Rows[i][5].ToString(), owner, ds.Tables[0].Rows[i][7].ToString(), ds.Tables[0].Rows[i][8].ToString() });
                                    command.CommandText = instr;
                                    command.ExecuteNonQuery();
                                }
                            }
                            dbTrans.Commit();

                        }
                        catch
                        {
                            dbTrans.Rollback();
                        }
                        finally
                        {
                            dbConn.Close();
                        }
                    }

                }
                catch (Exception ex)
                {
                }
            }
        }

        private void DeleteData()
        {
            // Empties AIData, AOData, DIData, DOData and CounterData in the NewGD6XDataBase copy,
            // each on its own connection. No transaction spans them, so a failing table stops the
            // method with the earlier tables already emptied, and the exception reaches the
            // caller.
            string connectionString = "" +
                "Data Source=" +
                 ApplicationContext.DeviceDirPath + "\\" + "NewGD6XDataBase" + "\\" + "Device.db3" +
                ";" +
                "Pooling=true;" +
                "FailIfMissing=false";

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                string strDel = "delete from AIData";
                cmd.CommandText = strDel;
                cmd.ExecuteNonQuery();
            }
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                string strDel = "delete from AOData";
                cmd.CommandText = strDel;
                cmd.ExecuteNonQuery();
            }
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                string strDel = "delete from DIData";
                cmd.CommandText = strDel;
                cmd.ExecuteNonQuery();
            }
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                string strDel = "delete from DOData";
                cmd.CommandText = strDel;
                cmd.ExecuteNonQuery();
            }
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                string strDel = "delete from CounterData";
                cmd.CommandText = strDel;
                cmd.ExecuteNonQuery();
            }
        }
        #endregion

        //获取所有数据
        #region (获取数据、插入数据、更新数据等公共方法)
        /// <summary>
        /// 获取所有数据
        /// </summary>
        /// <returns></returns>
        public IList<DataType> GatUserAll()
        {
            // Loads every DataType row through GetDataSet and turns each one into a DataType
            // object.
            string strsql = "SELECT * FROM DataType";
            DataTable dt = GetDataSet(strsql);
            return GetUserTableDS(dt);
        }
        /// <summary>
        /// 得到的数据集
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private IList<DataType> GetUserTableDS(DataTable dt)
        {
            IList<DataType> list = new List<DataType>();
            foreach (DataRow dr in dt.Rows)
            {
                DataType obj = new DataType();
                // These casts unbox, so they succeed only when Id comes back as a Guid and
                // CurrentType as the enum's own underlying integer type. Any other boxed type
                // throws InvalidCastException.
                obj.Id = (Guid)dr["Id"];
                obj.Name = dr["Name"].ToString();
                obj.CurrentType = (DataType.TypeKind)dr["CurrentType"];
                list.Add(obj);

            }
            return list;
        }

        /// <summary>
        /// 获取数据集SQLite
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataTable GetDataSet(string sql)
        {
            // Uses a fixed connection string rather than one built from ApplicationContext, so it
            // reads the same file whichever device is active.
            string connectionString = "Data Source=D:\\Test\\新建文件夹\\2011-05-13-backup\\DeviceMan\\bin\\Debug\\Devices\\GD60FC_V120\\Device.db3;Pooling=true;FailIfMissing=false";
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                DataSet ds = new DataSet();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                    da.Fill(ds);
                    return ds.Tables[0];
                }
            }
        }
        #endregion

        #region (公共方法) 

        /// <summary>
        /// 设置命令参数(@p0、@p1…)
        /// </summary>
        /// <param name="command"></param>
        /// <param name="values"></param>
        private static void SetParameters(DbCommand command, object[] values)
        {
            // Clears first, so a command reused across rows carries only the current values. Names
            // follow array position: { flag, id } becomes @p0 = flag and @p1 = id, so the array
            // order must match the numbering in the SQL text.
            command.Parameters.Clear();
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i];
                command.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// 绑定数据集
        /// </summary>
        private void BinddataGridView1AnddataGridView2()
        {
            // Colours the rows of both grids to show which entries match: red for a pair whose
            // cells 0 and 1 agree, blue for rows without a partner. Matching walks dataGridView1
            // in order. It keeps its place in dataGridView2 in the static arrayC, the index to
            // resume from, and k, the number of consecutive matches after arrayC.
            int rows1 = dataGridView1.Rows.Count;
            // One less than the row count, so the last row of dataGridView2 is left out of the
            // comparisons and the size tests below. Example: 5 rows in dataGridView1 and 6 in
            // dataGridView2 give rows2 = 5 and take the equal-size branch.
            int rows2 = dataGridView2.Rows.Count - 1;

            for (int i = 0; i < rows1; i++)
            {
                if (dataGridView1.Rows[i].Index != rows1)	//判断dataGridView1当前遍历行是否为最后一行
                {
                    int blueIndex = 0;
                    // The size cases below repeat the same matching; only the case with fewer rows
                    // on the left adds a rule for the tail of dataGridView2.
                    if (rows1 == rows2)	//判断dataGridView1的总行数与dataGridView2的总行数是否相同
                    {
                        try
                        {
                            if (arrayC == -1)	//判断arrayC是否为初始值，arrayC的初始值是-1
                            {
                                // Before any resume position exists, rows at the same index are
                                // compared directly.
                                if (dataGridView1.Rows[i].Cells[0].Value.ToString() == dataGridView2.Rows[i].Cells[0].Value.ToString() && dataGridView1.Rows[i].Cells[1].Value.ToString() == dataGridView2.Rows[i].Cells[1].Value.ToString())
                                {
                                    dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Red;
                                    dataGridView2.Rows[i].DefaultCellStyle.BackColor = Color.Red;

                                }
                                else
                                {
                                    // Otherwise the scan goes forward from i. Each row that
                                    // differs and is not already red turns blue together with row
                                    // i. The first equal or already red row turns red, arrayC
                                    // moves one past it, and the scan stops. Example:
                                    // dataGridView1 starts with A and dataGridView2 with X, A; at
                                    // i = 0, X turns blue, A turns red, and arrayC becomes 2.
                                    for (int x = i; x < rows2; x++)
                                    {
                                        if ((dataGridView1.Rows[i].Cells[0].Value.ToString() != dataGridView2.Rows[x].Cells[0].Value.ToString() || dataGridView1.Rows[i].Cells[1].Value.ToString() != dataGridView2.Rows[x].Cells[1].Value.ToString()) && dataGridView2.Rows[x].DefaultCellStyle.BackColor != Color.Red)
                                        {
                                            dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Blue;
                                            dataGridView2.Rows[x].DefaultCellStyle.BackColor = Color.Blue;
                                            blueIndex = x;
                                            // When the scan has coloured the last compared row
                                            // without finding a match, arrayC becomes i. The next
                                            // row of dataGridView1 then resumes at index i + k in
                                            // dataGridView2.
                                            if (rows2 - blueIndex == 1)
                                            {
                                                arrayC = i;
                                            }
                                        }
                                        else
                                        {
                                            dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Red;
                                            dataGridView2.Rows[x].DefaultCellStyle.BackColor = Color.Red;
                                            arrayC = x + 1;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // After a match, the next row of dataGridView1 is compared with
                                // the row right after it (arrayC + k), and each further
                                // consecutive match advances k by one.
                                if (dataGridView1.Rows[i].Cells[0].Value.ToString() == dataGridView2.Rows[arrayC + k].Cells[0].Value.ToString() && dataGridView1.Rows[i].Cells[1].Value.ToString() == dataGridView2.Rows[arrayC + k].Cells[1].Value.ToString())
                                {
                                    dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Red;
                                    dataGridView2.Rows[arrayC + k].DefaultCellStyle.BackColor = Color.Red;
                                    k++;
                                }
                                else
                                {
                                    for (int x = arrayC + k; x < rows2; x++)
                                    {
                                        if ((dataGridView1.Rows[i].Cells[0].Value.ToString() != dataGridView2.Rows[x].Cells[0].Value.ToString() || dataGridView1.Rows[i].Cells[1].Value.ToString() != dataGridView2.Rows[x].Cells[1].Value.ToString()) && dataGridView2.Rows[x].DefaultCellStyle.BackColor != Color.Red)
                                        {
                                            dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Blue;
                                            dataGridView2.Rows[x].DefaultCellStyle.BackColor = Color.Blue;
                                            blueIndex = x;
                                        }
                                        else
                                        {
                                            dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Red;
                                            dataGridView2.Rows[x].DefaultCellStyle.BackColor = Color.Red;
                                            // A match found by scanning moves arrayC past it and
                                            // resets k, since the offset now counts from the new
                                            // position.
                                            arrayC = x + 1;
                                            k = 0;
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // Any exception, such as an index beyond dataGridView2 or a null cell,
                            // marks only the current dataGridView1 row blue, and the loop goes on.
                            dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Blue;
                        }
                    }
                    // When rows2 is 0, which is the case for a dataGridView2 with 0 or 1 rows,
                    // every row of dataGridView1 turns blue.
                    if (rows2 == 0)
                    {
                        dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Blue;
                    }
                    // Same matching when dataGridView1 has more rows than the compared part of
                    // dataGridView2.
                    if (rows1 > rows2 && rows2 != 0)	//判断dataGridView1的总行数是否大于dataGridView2的总行数
                    {
                        try
                        {
                            if (arrayC == -1)
                            {
                                if (dataGridView1.Rows[i].Cells[0].Value.ToString() == dataGridView2.Rows[i].Cells[0].Value.ToString() && dataGridView1.Rows[i].Cells[1].Value.ToString() == dataGridView2.Rows[i].Cells[1].Value.ToString())
                                {
                                    dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Red;
                                    dataGridView2.Rows[i].DefaultCellStyle.BackColor = Color.Red;
                                }
                                else
                                {
                                    for (int x = i; x < rows2; x++)
                                    {
                                        if ((dataGridView1.Rows[i].Cells[0].Value.ToString() != dataGridView2.Rows[x].Cells[0].Value.ToString() || dataGridView1.Rows[i].Cells[1].Value.ToString() != dataGridView2.Rows[x].Cells[1].Value.ToString()) && dataGridView2.Rows[x].DefaultCellStyle.BackColor != Color.Red)
                                        {
                                            dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Blue;
                                            dataGridView2.Rows[x].DefaultCellStyle.BackColor = Color.Blue;
                                            blueIndex = x;
                                            if (rows2 - blueIndex == 1)
                                            {
                                                arrayC = i;
                                            }
                                        }
                                        else
                                        {
                                            dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Red;
                                            dataGridView2.Rows[x].DefaultCellStyle.BackColor = Color.Red;
                                            arrayC = x + 1;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (dataGridView1.Rows[i].Cells[0].Value.ToString() == dataGridView2.Rows[arrayC + k].Cells[0].Value.ToString() && dataGridView1.Rows[i].Cells[1].Value.ToString() == dataGridView2.Rows[arrayC + k].Cells[1].Value.ToString())
                                {
                                    dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Red;
                                    dataGridView2.Rows[arrayC + k].DefaultCellStyle.BackColor = Color.Red;
                                    k++;
                                }
                                else
                                {
                                    for (int x = arrayC + k; x < rows2; x++)
                                    {
                                        if ((dataGridView1.Rows[i].Cells[0].Value.ToString() != dataGridView2.Rows[x].Cells[0].Value.ToString() || dataGridView1.Rows[i].Cells[1].Value.ToString() != dataGridView2.Rows[x].Cells[1].Value.ToString()) && dataGridView2.Rows[x].DefaultCellStyle.BackColor != Color.Red)
                                        {
                                            dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Blue;
                                            dataGridView2.Rows[x].DefaultCellStyle.BackColor = Color.Blue;
                                            blueIndex = x;
                                        }
                                        else
                                        {
                                            dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Red;
                                            dataGridView2.Rows[x].DefaultCellStyle.BackColor = Color.Red;
                                            arrayC = x + 1;
                                            k = 0;
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Blue;
                        }
                    }
                    if (rows1 < rows2)	//判断dataGridView1的总行数是否小于dataGridView2的总行数
                    {
                        try
                        {
                            if (arrayC == -1)
                            {
                                if (dataGridView1.Rows[i].Cells[0].Value.ToString() == dataGridView2.Rows[i].Cells[0].Value.ToString() && dataGridView1.Rows[i].Cells[1].Value.ToString() == dataGridView2.Rows[i].Cells[1].Value.ToString())
                                {
                                    dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Red;
                                    dataGridView2.Rows[i].DefaultCellStyle.BackColor = Color.Red;
                                    // When the last row of dataGridView1 matches at the same
                                    // index, every remaining compared row of dataGridView2 turns
                                    // blue as having no partner.
                                    if (i == rows1 - 1)
                                    {
                                        for (int w = i + 1; w < rows2; w++)
                                        {
                                            dataGridView2.Rows[w].DefaultCellStyle.BackColor = Color.Blue;
                                        }
                                    }

                                }
                                else
                                {
                                    for (int x = i; x < rows2; x++)
                                    {
                                        if ((dataGridView1.Rows[i].Cells[0].Value.ToString() != dataGridView2.Rows[x].Cells[0].Value.ToString() || dataGridView1.Rows[i].Cells[1].Value.ToString() != dataGridView2.Rows[x].Cells[1].Value.ToString()) && dataGridView2.Rows[x].DefaultCellStyle.BackColor != Color.Red)
                                        {
                                            dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Blue;
                                            dataGridView2.Rows[x].DefaultCellStyle.BackColor = Color.Blue;
                                            blueIndex = x;
                                            if (rows2 - blueIndex == 1)
                                            {
                                                arrayC = i;
                                            }
                                        }
                                        else
                                        {
                                            dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Red;
                                            dataGridView2.Rows[x].DefaultCellStyle.BackColor = Color.Red;
                                            arrayC = x + 1;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (dataGridView1.Rows[i].Cells[0].Value.ToString() == dataGridView2.Rows[arrayC + k].Cells[0].Value.ToString() && dataGridView1.Rows[i].Cells[1].Value.ToString() == dataGridView2.Rows[arrayC + k].Cells[1].Value.ToString())
                                {
                                    dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Red;
                                    dataGridView2.Rows[arrayC + k].DefaultCellStyle.BackColor = Color.Red;
                                    k++;
                                }
                                else
                                {
                                    for (int x = arrayC + k; x < rows2; x++)
                                    {
                                        if ((dataGridView1.Rows[i].Cells[0].Value.ToString() != dataGridView2.Rows[x].Cells[0].Value.ToString() || dataGridView1.Rows[i].Cells[1].Value.ToString() != dataGridView2.Rows[x].Cells[1].Value.ToString()) && dataGridView2.Rows[x].DefaultCellStyle.BackColor != Color.Red)
                                        {
                                            dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Blue;
                                            dataGridView2.Rows[x].DefaultCellStyle.BackColor = Color.Blue;
                                            blueIndex = x;
                                        }
                                        else
                                        {
                                            dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Red;
                                            dataGridView2.Rows[x].DefaultCellStyle.BackColor = Color.Red;
                                            arrayC = x + 1;
                                            k = 0;
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Blue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 将公共变量赋值为O或都null
        /// </summary>
        private void ResetStaticValue()
        {
            k = 0;
            q = 0;
            arrayC = -1;
        }

        /// <summary>
        /// 清除数组对象
        /// </summary>
        private void ClearArrayValue()
        {
            // Empties the row-index lists; the one-argument BinddataGridView1AnddataGridView2
            // fills arryDgv2BlueRow with the indexes it copies.
            arryDgv1BlueRow.Clear();
            arryDgv2BlueRow.Clear();
        }

        /// <summary>
        /// 设置按钮状态并禁止列排序
        /// </summary>
        private void EnableButtonsAndDisableSorting()
        {
            button1.Enabled = true;
            button3.Enabled = true;
            // NotSortable on every column means a header click cannot reorder a grid. Row indexes
            // therefore keep the query order that the index-based matching, the searches and the
            // colour marking rely on.
            for (int i = 0; i < dataGridView1.ColumnCount; i++)
            {
                dataGridView1.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            for (int i = 0; i < dataGridView2.ColumnCount; i++)
            {
                dataGridView2.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
            }
        }
        private void EnabledButttonTrue()
        {
            button1.Enabled = true;
        }
        #endregion

        #region (导入用户数据)

        /// <summary>
        /// 导入数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button2_Click(object sender, EventArgs e)
        {
            // Cleared first and set true by the worker only after a successful import, so a caller
            // sees false while the import runs or when it fails.
            IsImportSuccess = false;
            // 0 points every Import_Export-driven helper at the template file in textBox1, so the
            // flags of this import are written into that file.
            Import_Export = 0;
            ShowPicLoading();
            FlushClient fc = new FlushClient(MyAsyncCallback2);//通过自定义的代理绑定方法MyAsyncCallback2()
            // No callback: MyAsyncCallback2 reports its result and hides the loading picture
            // itself.
            fc.BeginInvoke(null, null);
        }

        /// <summary>
        /// 导入数据方法
        /// </summary>
        public void MyAsyncCallback2()
        {
            // Worker side of import. It marks the chosen types in the template, or takes whatever
            // is already marked there. ImportDataStatus then copies the rows the working database
            // lacks into Device.db3.tmp. On success the template's flags are cleared again.
            bool isCheckedTest = false;
            //1.查看是否有已勾选项。（1）已勾选项那么用已勾选项来导入用户类型文件；（2）无已勾选选项，则继续执行第2步骤。
            int iSchk = 0;
            // objDatType gathers the types of all checked rows together, so shared dependencies
            // are listed once.
            objDatType.Clear();
            for (int i = 0; i < dataGridView2.Rows.Count; i++)
            {
                // Only rows toggled through dataGridView2_CellContentClick hold "true"; rows of
                // built-in types cannot be toggled there.
                DataGridViewCheckBoxCell chkcell = (DataGridViewCheckBoxCell)dataGridView2.Rows[i].Cells["gv2Chk"];
                bool chkvalue = Convert.ToBoolean(chkcell.Value);
                if (chkvalue == true)
                {
                    isCheckedTest = true;
                    string id = dataGridView2.Rows[i].Cells[1].Value.ToString().Trim();
                    ListItem objItem = new ListItem();
                    objItem.TBName = "DataType";
                    objItem.ID_Owner = id;
                    objDatType.Add(objItem);
                    SelectStructById(id); 
                    // The flags go into the template file, since Import_Export is 0.
                    foreach (ListItem objItemdw in objDatType)
                    {
                        UpdateDById("DataType", objItemdw.ID_Owner, 1);
                        UpdateDSEById("DataItem", objItemdw.ID_Owner, 1);
                        UpdateDSEById("SmartBitItem", objItemdw.ID_Owner, 1);
                        UpdateDSEById("EnumItem", objItemdw.ID_Owner, 1);
                        UpdateDSEById("ArrayItem", objItemdw.ID_Owner, 1);
                        UpdateDSEById("StructItem", objItemdw.ID_Owner, 1);
                    }
                }
            }
            // All flagged user types in the template. When nothing is checked this is the whole
            // selection; in a file whose rows all carry Flag 1, that means every user type in it.
            DataTable dtList = SelectTableByFlag("DataType", 1, "and CurrentType not in(2,5,6,7,8,11,12,14)");
            // The import tables are emptied first; the no-check path below then replaces them
            // outright with fresh query results.
            dtDataTypeImt.Clear();
            dtDataItemImt.Clear();
            dtArrayItemImt.Clear();
            dtEnumItemImt.Clear();
            dtSmartBitItemImt.Clear();
            dtStructItemImt.Clear();
            if (!isCheckedTest)//2.没有已勾选项
            {
                if (dtList.Rows.Count > 0)
                {
                    dtDataTypeImt = dtList;
                    // Member tables are taken by flag alone, without matching them to the owners
                    // in dtList.
                    dtDataItemImt = SelectTableByFlag("DataItem", 1, "");
                    dtArrayItemImt = SelectTableByFlag("ArrayItem", 1, "");
                    dtEnumItemImt = SelectTableByFlag("EnumItem", 1, "");
                    dtSmartBitItemImt = SelectTableByFlag("SmartBitItem", 1, "");
                    dtStructItemImt = SelectTableByFlag("StructItem", 1, "");

                    // Returns 1 when at least one insert into Device.db3.tmp was attempted, and 0
                    // when every row already existed there.
                    int iSign = ImportDataStatus(); //用户类型文件导入 
                    if (iSign > 0)
                    {
                        string message = new SelectLanguage11().getMsg_MessageBox("MgbxSaveDeviceMg", "CreateNewUserDataWindow");
                        string Caption = new SelectLanguage11().getMsg_MessageBox("MgbxChangedTitle_Warning", "CreateNewUserDataWindow");
                        MessageBoxEx.Show(this, message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);                       
                        // Rebinding runs on the UI thread through Invoke, and the worker waits
                        // until it is done.
                        ProcessDelegate pro = delegate() { BindGVD1(); }; dataGridView1.Invoke(pro);
                        IsImportSuccess = true;
                        // Selector 0 resets Flag to 0 on every row of the template's type tables,
                        // so the next import starts from unmarked rows.
                        UpdateDBToFlag("DataType", 0, 0,"");
                        UpdateDBToFlag("DataType", 0, 0,"");
                        UpdateDBToFlag("DataItem", 0, 0,"");
                        UpdateDBToFlag("SmartBitItem", 0, 0,"");
                        UpdateDBToFlag("EnumItem", 0, 0,"");
                        UpdateDBToFlag("ArrayItem", 0, 0,"");
                        UpdateDBToFlag("StructItem", 0, 0,"");
                    }
                    else
                    {
                        // On 0 the flags set above are not reset, so they remain in the template
                        // file.
                        string message = new SelectLanguage11().getMsg_MessageBox("MgbxSaveFailMg", "CreateNewUserDataWindow");
                        string Caption = new SelectLanguage11().getMsg_MessageBox("MgbxChangedTitle_Warning", "CreateNewUserDataWindow");
                        MessageBoxEx.Show(this, message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);    
                    }
                }
                else
                {
                    // No flagged user type was found in the template, so there is nothing to
                    // import.
                    string message = new SelectLanguage11().getMsg_MessageBox("MgbxWarningMg", "CreateNewUserDataWindow");
                    string Caption = new SelectLanguage11().getMsg_MessageBox("MgbxChangedTitle_Warning", "CreateNewUserDataWindow");
                    MessageBoxEx.Show(this, message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                }
            }
            else //3.存在已勾选项
            {
                // Builds the import tables from objDatType instead, merging the rows of each
                // collected type.
                GetCheckedItemData();
                int iSign = ImportDataStatus(); //用户类型文件导入
                if (iSign > 0)
                {
                    string message = new SelectLanguage11().getMsg_MessageBox("MgbxSaveDeviceMg", "CreateNewUserDataWindow");
                    string Caption = new SelectLanguage11().getMsg_MessageBox("MgbxChangedTitle_Warning", "CreateNewUserDataWindow");
                    MessageBoxEx.Show(this, message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);                   
                    ProcessDelegate pro = delegate() { BindGVD1(); }; dataGridView1.Invoke(pro);
                    IsImportSuccess = true;
                    UpdateDBToFlag("DataType", 0, 0,"");
                    UpdateDBToFlag("DataType", 0, 0,"");
                    UpdateDBToFlag("DataItem", 0, 0,"");
                    UpdateDBToFlag("SmartBitItem", 0, 0,"");
                    UpdateDBToFlag("EnumItem", 0, 0,"");
                    UpdateDBToFlag("ArrayItem", 0, 0,"");
                    UpdateDBToFlag("StructItem", 0, 0,"");
                }
                else
                {
                    string message = new SelectLanguage11().getMsg_MessageBox("MgbxSaveFailMg", "CreateNewUserDataWindow");
                    string Caption = new SelectLanguage11().getMsg_MessageBox("MgbxChangedTitle_Warning", "CreateNewUserDataWindow");
                    MessageBoxEx.Show(this, message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning); 
                }
            }
            HiddPicLoading();
        }

        /// <summary>
        /// 获取勾选数据
        /// </summary>
        private void GetCheckedItemData()
        {
            // Fills the dt…Imt tables with the flagged template rows of each type in objDatType
            // and of their members, skipping rows already present. The first type found replaces
            // the tables outright; later ones are merged in through DataView filters.
            foreach (ListItem litem in objDatType)
            {
                // Single quotes are doubled so the id fits inside a quoted SQL literal; ownerId is
                // reused in every member query below.
                string ownerId = litem.ID_Owner.Replace("'", "''");
                // Built-in types are left out, so a primitive reached as a member type adds no
                // rows.
                DataTable dt = SelectTableByFlag("DataType", 1, "and Id='" + ownerId + "' and CurrentType not in(2,5,6,7,8,11,12,14)");
                if (dt.Rows.Count > 0)
                {
                    if (dtDataTypeImt.Rows.Count > 0)
                    {
                        DataView itemdatatype = dtDataTypeImt.DefaultView;
                        string typeId = dt.Rows[0]["Id"].ToString();
                        string typeName = dt.Rows[0]["Name"].ToString().Replace("'", "''");
                        // Duplicate test: a type already in dtDataTypeImt with the same Id and
                        // Name is skipped together with its members. Setting RowFilter on
                        // DefaultView does not change Rows, which later loops walk in full.
                        itemdatatype.RowFilter = "Id='" + typeId + "' and Name='" + typeName + "'";
                        DataTable dtitemdatatype = itemdatatype.ToTable();
                        if (dtitemdatatype.Rows.Count > 0)
                        { }
                        else
                        {
                            // ItemArray copies the values, so the row is added to dtDataTypeImt
                            // without being moved out of dt.
                            dtDataTypeImt.Rows.Add(dt.Rows[0].ItemArray);

                            // Members depend on the kind. Arrays (0) read ArrayItem by Owner,
                            // enums (3) EnumItem, smart bits (9) SmartBitItem, and structures (10)
                            // read both DataItem by ItemType and StructItem by Owner. Other kinds
                            // bring no member rows.
                            if (dt.Rows[0]["CurrentType"].ToString() == "0")
                            {
                                DataTable dt2 = SelectTableByFlag("ArrayItem", 1, "and Owner='" + ownerId + "'");
                                for (int i = 0; i < dt2.Rows.Count; i++)
                                {
                                    if (dtArrayItemImt.Rows.Count > 0)
                                    {
                                        DataView data = dtArrayItemImt.DefaultView;
                                        string uid = dt2.Rows[i]["Id"].ToString();
                                        string owner = dt2.Rows[i]["Owner"].ToString();
                                        string itemType = dt2.Rows[i]["ItemType"].ToString();
                                        data.RowFilter = "Id='" + uid + "' and Owner='" + owner + "' and ItemType='" + itemType + "'";
                                        DataTable dtdata = data.ToTable();
                                        if (dtdata.Rows.Count > 0)
                                        { }
                                        else
                                        {
                                            dtArrayItemImt.Rows.Add(dt2.Rows[i].ItemArray);
                                        }

                                    }
                                    else
                                    {
                                        // An empty member table is replaced by the whole query
                                        // result at once. The remaining iterations then find their
                                        // rows already present through the filter and add nothing.
                                        dtArrayItemImt = dt2;
                                    }

                                }
                            }
                            if (dt.Rows[0]["CurrentType"].ToString() == "3")
                            {
                                DataTable dt2 = SelectTableByFlag("EnumItem", 1, "and Owner='" + ownerId + "'");
                                for (int i = 0; i < dt2.Rows.Count; i++)
                                {
                                    if (dtEnumItemImt.Rows.Count > 0)
                                    {
                                        DataView data = dtEnumItemImt.DefaultView;
                                        string uid = dt2.Rows[i]["Id"].ToString();
                                        string owner = dt2.Rows[i]["Owner"].ToString();
                                        string name = dt2.Rows[i]["Name"].ToString().Replace("'", "''");
                                        data.RowFilter = "Id='" + uid + "' and Owner='" + owner + "' and Name='" + name + "'";

                                        DataTable dtdata = data.ToTable();
                                        if (dtdata.Rows.Count > 0)
                                        { }
                                        else
                                        {
                                            dtEnumItemImt.Rows.Add(dt2.Rows[i].ItemArray);
                                        }

                                    }
                                    else
                                    {
                                        dtEnumItemImt = dt2;
                                    }

                                }
                            }
                            if (dt.Rows[0]["CurrentType"].ToString() == "9")
                            {
                                DataTable dt2 = SelectTableByFlag("SmartBitItem", 1, "and Owner='" + ownerId + "'");
                                for (int i = 0; i < dt2.Rows.Count; i++)
                                {
                                    if (dtSmartBitItemImt.Rows.Count > 0)
                                    {
                                        DataView data = dtSmartBitItemImt.DefaultView;
                                        string uid = dt2.Rows[i]["Id"].ToString();
                                        string owner = dt2.Rows[i]["Owner"].ToString();
                                        string falseName = dt2.Rows[i]["FalseName"].ToString().Replace("'", "''");
                                        string trueName = dt2.Rows[i]["TrueName"].ToString().Replace("'", "''");
                                        data.RowFilter = "Id='" + uid + "' and Owner='" + owner + "' and FalseName='" + falseName + "' and TrueName='" + trueName + "'";

                                        DataTable dtdata = data.ToTable();
                                        if (dtdata.Rows.Count > 0)
                                        { }
                                        else
                                        {
                                            dtSmartBitItemImt.Rows.Add(dt2.Rows[i].ItemArray);
                                        }

                                    }
                                    else
                                    {
                                        dtSmartBitItemImt = dt2;
                                    }

                                }
                            }
                            if (dt.Rows[0]["CurrentType"].ToString() == "10")
                            {
                                // For a structure, the DataItem rows declared with this type are
                                // imported alongside its StructItem members.
                                DataTable dt3 = SelectTableByFlag("DataItem", 1, "and ItemType='" + ownerId + "'");
                                for (int i = 0; i < dt3.Rows.Count; i++)
                                {
                                    if (dtDataItemImt.Rows.Count > 0)
                                    {
                                        DataView data = dtDataItemImt.DefaultView;
                                        string uid = dt3.Rows[i]["Id"].ToString();
                                        string itemType = dt3.Rows[i]["ItemType"].ToString();
                                        string name = dt3.Rows[i]["Name"].ToString().Replace("'", "''");
                                        data.RowFilter = "Id='" + uid + "' and ItemType='" + itemType + "' and Name='" + name + "'";

                                        DataTable dtdata = data.ToTable();
                                        if (dtdata.Rows.Count > 0)
                                        { }
                                        else
                                        {
                                            dtDataItemImt.Rows.Add(dt3.Rows[i].ItemArray);
                                        }

                                    }
                                    else
                                    {
                                        dtDataItemImt = dt3;
                                    }

                                }
                                DataTable dt4 = SelectTableByFlag("StructItem", 1, "and Owner='" + ownerId + "'");
                                for (int i = 0; i < dt4.Rows.Count; i++)
                                {
                                    if (dtStructItemImt.Rows.Count > 0)
                                    {
                                        DataView data = dtStructItemImt.DefaultView;
                                        string uid = dt4.Rows[i]["Id"].ToString();
                                        string owner = dt4.Rows[i]["Owner"].ToString(); 
                                        string itemType = dt4.Rows[i]["ItemType"].ToString();
                                        string name = dt4.Rows[i]["Name"].ToString().Replace("'", "''");
                                        data.RowFilter = "Id='" + uid + "' and ItemType='" + itemType + "' and Name='" + name + "' and Owner='" + owner + "'";

                                        DataTable dtdata = data.ToTable();
                                        if (dtdata.Rows.Count > 0)
                                        { }
                                        else
                                        {
                                            dtStructItemImt.Rows.Add(dt4.Rows[i].ItemArray);
                                        }

                                    }
                                    else
                                    {
                                        dtStructItemImt = dt4;
                                    }

                                }

                            }
                        }
                    }
                    else
                    {
                        // For the first type, the tables are taken exactly as the queries return
                        // them, with no duplicate test.
                        dtDataTypeImt = dt;
                        if (dt.Rows[0]["CurrentType"].ToString() == "0")
                        {
                            dtArrayItemImt = SelectTableByFlag("ArrayItem", 1, "and Owner='" + ownerId + "'");
                        }
                        if (dt.Rows[0]["CurrentType"].ToString() == "3")
                        {
                            dtEnumItemImt = SelectTableByFlag("EnumItem", 1, "and Owner='" + ownerId + "'");
                        }
                        if (dt.Rows[0]["CurrentType"].ToString() == "9")
                        {
                            dtSmartBitItemImt = SelectTableByFlag("SmartBitItem", 1, "and Owner='" + ownerId + "'");
                        }
                        if (dt.Rows[0]["CurrentType"].ToString() == "10")
                        {
                            dtDataItemImt = SelectTableByFlag("DataItem", 1, "and ItemType='" + ownerId + "'");
                            dtStructItemImt = SelectTableByFlag("StructItem", 1, "and Owner='" + ownerId + "'");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 导入数据到链接数据库
        /// </summary>
        /// <returns></returns>
        private int ImportDataStatus()
        {
            // Compares each import table with the matching snapshot taken from Device.db3.tmp in
            // CreateNewUserDataWindow_Load, and inserts into Device.db3.tmp (ty 1) every row the
            // snapshot lacks. The tables are handled in the order DataItem, DataType, ArrayItem,
            // EnumItem, SmartBitItem, StructItem, each matched on its own key columns.
            int sign = 0;
            DataView data;
            string id;
            string owner;
            string name;
            string itemType;
            string falseName;
            string trueName;
            for (int i = 0; i < dtDataItemImt.Rows.Count; i++)
            {
                data = dtDataItemExt.DefaultView;
                id = dtDataItemImt.Rows[i]["Id"].ToString();
                name = dtDataItemImt.Rows[i]["Name"].ToString().Replace("'", "''");
                itemType = dtDataItemImt.Rows[i]["ItemType"].ToString();
                // Names may hold a quote, so their quotes are doubled for the RowFilter
                // expression.
                data.RowFilter = "Id='" + id + "' and Name='" + name + "' and ItemType='" + itemType + "'";
                DataTable dtdata = data.ToTable();
                if (dtdata.Rows.Count > 0)
                {
                }
                else
                {
                    InsertDataToImport(dtDataItemImt.Rows[i], -1, 1,"");
                    // sign records an attempted insert. InsertDataToImport drops its own errors,
                    // so 1 does not prove that a row was written.
                    sign = 1;
                }
            }
            for (int i = 0; i < dtDataTypeImt.Rows.Count; i++)
            {
                data = dtDataTypeExt.DefaultView;
                id = dtDataTypeImt.Rows[i]["Id"].ToString();
                name = dtDataTypeImt.Rows[i]["Name"].ToString().Replace("'", "''");
                // A DataType counts as present only when both Id and Name match; the same Id under
                // another name is treated as missing.
                data.RowFilter = "Id='" + id + "' and Name='" + name + "'";
                DataTable dtdata = data.ToTable();
                if (dtdata.Rows.Count > 0)
                {
                }
                else
                {
                    InsertDataToImport(dtDataTypeImt.Rows[i], -2, 1,"");
                    sign = 1;
                }
            }
            for (int i = 0; i < dtArrayItemImt.Rows.Count; i++)
            {
                data = dtArrayItemExt.DefaultView;
                id = dtArrayItemImt.Rows[i]["Id"].ToString();
                owner = dtArrayItemImt.Rows[i]["Owner"].ToString();
                itemType = dtArrayItemImt.Rows[i]["ItemType"].ToString(); 
                // ArrayItem rows match on Id, Owner and ItemType.
                data.RowFilter = "Id='" + id + "' and Owner='" + owner + "' and ItemType='" + itemType + "'";
                DataTable dtdata = data.ToTable();
                if (dtdata.Rows.Count > 0)
                {
                }
                else 
                {
                    InsertDataToImport(dtArrayItemImt.Rows[i], 0, 1,"");
                    sign = 1;
                }
            }
            for (int i = 0; i < dtEnumItemImt.Rows.Count; i++)
            {
                data = dtEnumItemExt.DefaultView;
                id = dtEnumItemImt.Rows[i]["Id"].ToString();
                owner = dtEnumItemImt.Rows[i]["Owner"].ToString();
                name = dtEnumItemImt.Rows[i]["Name"].ToString().Replace("'", "''");
                data.RowFilter = "Id='" + id + "' and Owner='" + owner + "' and Name='" + name + "'";
                DataTable dtdata = data.ToTable();
                if (dtdata.Rows.Count > 0)
                {
                }
                else
                {
                    InsertDataToImport(dtEnumItemImt.Rows[i], 3, 1,"");
                    sign = 1;
                }

            }
            for (int i = 0; i < dtSmartBitItemImt.Rows.Count; i++)
            {
                data = dtSmartBitItemExt.DefaultView;
                id = dtSmartBitItemImt.Rows[i]["Id"].ToString();
                owner = dtSmartBitItemImt.Rows[i]["Owner"].ToString();
                falseName = dtSmartBitItemImt.Rows[i]["FalseName"].ToString().Replace("'", "''");
                trueName = dtSmartBitItemImt.Rows[i]["TrueName"].ToString().Replace("'", "''");
                // SmartBitItem rows match on Id, Owner and both names, with the quotes of
                // FalseName and TrueName doubled like the other names.
                data.RowFilter = "Id='" + id + "' and Owner='" + owner + "' and FalseName='" + falseName + "' and TrueName='" + trueName + "'";
                DataTable dtdata = data.ToTable();
                if (dtdata.Rows.Count > 0)
                {
                }
                else
                {
                    InsertDataToImport(dtSmartBitItemImt.Rows[i], 9, 1,"");
                    sign = 1;
                }

            }
            for (int i = 0; i < dtStructItemImt.Rows.Count; i++)
            {
                data = dtStructItemExt.DefaultView;
                id = dtStructItemImt.Rows[i]["Id"].ToString();
                owner = dtStructItemImt.Rows[i]["Owner"].ToString();
                name = dtStructItemImt.Rows[i]["Name"].ToString().Replace("'", "''");
                itemType = dtStructItemImt.Rows[i]["ItemType"].ToString();
                // StructItem rows match on four columns: Id, Owner, Name and ItemType.
                data.RowFilter = "Id='" + id + "' and Owner='" + owner + "' and Name='" + name + "' and ItemType='" + itemType + "'";
                DataTable dtdata = data.ToTable();
                if (dtdata.Rows.Count > 0)
                {
                }
                else
                {
                    InsertDataToImport(dtStructItemImt.Rows[i], 10, 1,"");
                    sign = 1;
                }

            }
            return sign;
        }

        private void CreateNewUserData_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        #endregion

        #region (慢速重构用户类型模块方法)
        /* 
         * 第一步骤:在点击执行模块项瘦身方法，将所执行的模块项文件中相关
         *          连表数据清除掉，清除方法:
         *              比较两个相关联的表数据，DataType与ArrayItem,
         *              其中DataType中Id=ArrayItem中Owner或者包含关系
         *              来进行判断，对于不匹配的数据执行Delete操作。
         *              那么对于ArrayItem与DataItem(关系式)；DataType与            
         *              SmartBit(Owner)；DataType与Enum(Owner)；
         *              DataType与ArrayItem（关系式）；DataItem与DataType
         *              （关系式）；SmartBitItem与DataType(Owner)；
         *              EnumItem与DataType（Owner）；
         *              StructItem(DataItem)（关联式）
         * 第二步骤：点击瘦身方法，执行以上操作
         */

        /// <summary>
        /// 执行用户类型瘦身方法操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button3_Click(object sender, EventArgs e)
        {
            // Cleared here and set by DeleteAADDCData once its deletes run; MyAsyncCallback3
            // reports success only then.
            resultSlimming = 0;
            IsSlimmingSuccess = false;
            // 2 points the helpers at the device's working Device.db3.tmp, so slimming changes
            // that file directly.
            Import_Export = 2;
            ShowPicLoading();
            FlushClient fc = new FlushClient(MyAsyncCallback3);//通过自定义的代理绑定方法MyAsyncCallback3()
            fc.BeginInvoke(null, null);
        }

        /// <summary>
        /// 瘦身方法内容
        /// </summary>
        public void MyAsyncCallback3()
        {
            // Worker side of slimming. It resets all flags and marks built-in types to keep. It
            // then marks every type used by a DataItem, with everything that type reaches, deletes
            // the Flag 0 rows, and resets the flags again.
            UpdateDBToFlag("DataType", 2, 0,"");
            // No WHERE is added, so SQLite reads this as set Flag = (1 and CurrentType in (...)).
            // Every DataType row gets 1 when its code is a built-in one and 0 otherwise, so
            // built-in types survive the delete below. Example: a CInt32 row (code 6) gets 1 and a
            // CStructure row (code 10) gets 0.
            UpdateDBToFlag("DataType", 2, 1, "and CurrentType in(2,5,6,7,8,11,12,14)");
            UpdateDBToFlag("DataItem", 2, 0, "");
            UpdateDBToFlag("SmartBitItem", 2, 0, "");
            UpdateDBToFlag("EnumItem", 2, 0, "");
            UpdateDBToFlag("ArrayItem", 2, 0, "");
            UpdateDBToFlag("StructItem", 2, 0, "");

            int d = 0;
            objDatType.Clear();
            // Every DataItem, since the resets above left all of them at Flag 0. The ItemType of
            // each one is a root of what must be kept.
            DataTable dt3 = SelectTableByFlag("DataItem", 0, "");
            // Without any DataItem rows nothing is deleted and no message appears. The flags then
            // stay as the first two updates left them.
            if (dt3.Rows.Count > 0)
            {
                for (int i = 0; i < dt3.Rows.Count; i++)
                {
                    string itemType = dt3.Rows[i]["ItemType"].ToString();
                    ListItem objItem = new ListItem();
                    objItem.TBName = "DataType";
                    objItem.ID_Owner = itemType;
                    objDatType.Add(objItem);                   
                    // Called once per data item, and each call walks the whole growing list from
                    // sti. The work therefore grows with the number of data items times the number
                    // of reached types.
                    SelectStructById(itemType);  
                }
                // Marks in one pass after all roots are collected, whereas export and import mark
                // inside their row loops.
                foreach (ListItem objItemdw in objDatType)
                {
                    UpdateDById("DataType", objItemdw.ID_Owner, 1);
                    UpdateDSEById("DataItem", objItemdw.ID_Owner, 1);
                    UpdateDSEById("SmartBitItem", objItemdw.ID_Owner, 1);
                    UpdateDSEById("EnumItem", objItemdw.ID_Owner, 1);
                    UpdateDSEById("ArrayItem", objItemdw.ID_Owner, 1);
                    UpdateDSEById("StructItem", objItemdw.ID_Owner, 1);
                }
                // Deletes unreached types and their members from Device.db3.tmp. The five value
                // tables are not touched because Import_Export is 2.
                DeleteAADDCData();
                // Flags go back to 0 so later operations start from unmarked rows.
                UpdateDBToFlag("DataType", 2, 0,"");
                UpdateDBToFlag("DataItem", 2, 0,"");
                UpdateDBToFlag("SmartBitItem", 2, 0,"");
                UpdateDBToFlag("EnumItem", 2, 0,"");
                UpdateDBToFlag("ArrayItem", 2, 0,"");
                UpdateDBToFlag("StructItem", 2, 0,"");
                // resultSlimming is above 0 once DeleteAADDCData has run, even when it removed
                // nothing.
                if (resultSlimming > 0)
                {
                    string message = new SelectLanguage11().getMsg_MessageBox("MgbxSlimmingMg", "CreateNewUserDataWindow");
                    string Caption = new SelectLanguage11().getMsg_MessageBox("MgbxReadingInfoTitle_Info", "CreateNewUserDataWindow");
                    MessageBoxEx.Show(this, message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);                  
                    ProcessDelegate pro = delegate() { BindGVD1(); }; dataGridView1.Invoke(pro);
                    IsSlimmingSuccess = true;
                }              
            }
            HiddPicLoading();
        }

        /// <summary>
        /// 获取扩展数据表或者导出数据表中的数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private DataTable GetTableData(string tableName, string id)
        {
            // Reads from the DBManagement copy of the device database, whatever Import_Export
            // holds. The key column follows the same rule as the flag updates: DataItem by
            // ItemType, DataType by Id, and every other table by Owner.
            DataTable dtBB = new DataTable();
            string connectionString = "" +
                   "Data Source=" +
                    ApplicationContext.DeviceDirPath.Replace("Devices", "") + "\\" + "DBManagement\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3" +
                   ";" +
                   "Pooling=true;" +
                   "FailIfMissing=false";
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                string sql = "";
                if (tableName == "DataItem")
                {
                    sql = "select * from {0} where ItemType=@p0";
                }
                else if (tableName == "DataType")
                {
                    sql = "select * from {0} where Id=@p0";
                }
                else
                {
                    sql = "select * from {0} where Owner=@p0";
                }
                sql = string.Format(sql, tableName);
                SQLiteDataAdapter sqlCommand = new SQLiteDataAdapter(sql, conn);
                sqlCommand.SelectCommand.Parameters.AddWithValue("@p0", id);
                DataSet ds = new DataSet();
                sqlCommand.Fill(ds);
                dtBB.Clear();
                dtBB = ds.Tables[0];
                conn.Close();
            }
            return dtBB;
        }
        #endregion

        #region (快速重构用户类型模块)
        public void BinddataGridView1AnddataGridView2(DataGridView dgv)
        {
            // CreateDirectory returns the existing folder when it is already there. The copy then
            // overwrites any earlier NewGD6XDataBase\Device.db3 with the active device's database.
            System.IO.DirectoryInfo rootDir = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(ApplicationContext.DeviceDirPath, "NewGD6XDataBase"));
            System.IO.File.Copy(ApplicationContext.DeviceDirPath + "\\" + ApplicationContext.ActiveDevice.Name + "\\" + "Device.db3", ApplicationContext.DeviceDirPath + "\\" + "NewGD6XDataBase" + "\\" + "Device.db3", true);
            int rows1 = dataGridView1.Rows.Count;
            int rows2 = dataGridView2.Rows.Count;
            int rows3 = 0;
            for (int i = 0; i < rows2; i++)
            {
                // Only rows coloured Blue or White are copied. A row whose style was never set has
                // Color.Empty, which equals neither, so uncoloured rows are skipped.
                if (dataGridView2.Rows[i].DefaultCellStyle.BackColor == Color.Blue || dataGridView2.Rows[i].DefaultCellStyle.BackColor == Color.White)
                {
                    rows3++;
                    // Copies the row's DataType from the template into the NewGD6XDataBase copy
                    // (ty 0), passing cells 1 to 3: Id, Name and CurrentType.
                    InsertDataType(dataGridView2.Rows[i].Cells[1].Value.ToString(), dataGridView2.Rows[i].Cells[2].Value.ToString(), dataGridView2.Rows[i].Cells[3].Value.ToString(), 0, null);
                    // Records the dataGridView2 index of every copied row as a string.
                    arryDgv2BlueRow.Add(i.ToString());
                }
            }
        }
        #endregion

        private void button5_Click(object sender, EventArgs e)
        {
            // The user picks a template file; cancelling returns before anything changes.
            OpenFileDialog od = new OpenFileDialog();
            od.Filter = "db3|*.db3";
            od.RestoreDirectory = true;
            if (od.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // Show Child is unchecked and hidden, since dataGridView2 now shows the template
            // rather than export results.
            checkBox1.Checked = false;
            checkBox1.Visible = false;
            // From here on textBox1 holds the path that every Import_Export 0 helper and the
            // template readers open.
            textBox1.Text = od.FileName;
            SQLiteDBHelp op = new SQLiteDBHelp(textBox1.Text, "");
            op.CheckedSQLiteDB_Column();
            // dataGridView2 lists the template's user types, and import is enabled only once a
            // template is shown.
            dataGridView2.DataSource = SQLiteConnImport().Tables[0];
            button2.Enabled = true;
        }

        private void CreateNewUserDataWindow_Load(object sender, EventArgs e)
        {
            // dataGridView1 is bound from the device through NHibernate first.
            BindGVD1();
            IsImportSuccess = false;
            resultSlimming = 0;
            IsSlimmingSuccess = false;
            dtDataTypeExt.Clear();
            dtDataItemExt.Clear();
            dtArrayItemExt.Clear();
            dtEnumItemExt.Clear();
            dtSmartBitItemExt.Clear();
            dtStructItemExt.Clear();
            // Snapshot of the working database's unflagged rows. Import_Export still holds its
            // initial 1 here, and SelectTableByFlag reads Device.db3.tmp for any non-zero value.
            // ImportDataStatus later compares against these tables to decide what the device
            // already has.
            dtDataTypeExt = SelectTableByFlag("DataType", 0, "and CurrentType not in(2,5,6,7,8,11,12,14)");
            dtDataItemExt = SelectTableByFlag("DataItem", 0, "");
            dtArrayItemExt = SelectTableByFlag("ArrayItem", 0, "");
            dtEnumItemExt = SelectTableByFlag("EnumItem", 0, "");
            dtSmartBitItemExt = SelectTableByFlag("SmartBitItem", 0, "");
            dtStructItemExt = SelectTableByFlag("StructItem", 0, "");
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // Count-all search over dataGridView1: every row whose Name contains the keyword,
            // ignoring case, is selected and counted, and the current cell ends on the last match.
            stepNum = 0;
            searchNum = 0;
            string strSearch = textBox2.Text;
            // A blank keyword skips the scan, and the message then reports 0.
            if (strSearch.Trim() != "")
            {
                for (int i = searchNum;  i< dataGridView1.Rows.Count; i++)
                {
                    if (dataGridView1.Rows[i].Cells[2].Value.ToString().IndexOf(strSearch, 0, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        dataGridView1.Rows[i].Selected = true;
                        dataGridView1.CurrentCell = dataGridView1.Rows[i].Cells[0];
                        stepNum = stepNum + 1;
                    }
                }
            }
            dataGridView1.Refresh();
            string message1 = new SelectLanguage11().getMsg_MessageBox("MgbxSearchDoneMg1", "DeviceModal");
            string message2 = new SelectLanguage11().getMsg_MessageBox("MgbxSearchDoneMg2", "DeviceModal");
            string Caption = new SelectLanguage11().getMsg_MessageBox("MgbxReadingInfoTitle_Info", "DeviceModal");
            // Example: three matches give message1 + "3" + message2.
            string message = message1 + stepNum.ToString() + message2;
            MessageBoxEx.Show(this, message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // Both counters are reset, so a following F3 starts again from the first row.
            stepNum = 0;
            searchNum = 0;
        }

        private void textBox2_TextChanged(object sender, EventArgs e)
        {
            searchNum = 0;
        }

        private void CreateNewUserDataWindow_KeyUp(object sender, KeyEventArgs e)
        {
            // F3 moves to the next match after searchNum, one row per press. Changing
            // the keyword starts from the top again.
            if (e.KeyValue == (int)Keys.F3)
            {
                // KeyPreview is set on the form, so this runs whichever control has focus. Example
                // with matches in rows 2 and 5: the first press selects row 2 and sets searchNum
                // to 3, the second selects row 5 and sets it to 6. Later presses find nothing and
                // leave the selection as it is.
                string strSearch = textBox2.Text;
                if (strSearch.Trim() != "")
                {
                    for (int i = searchNum; i < dataGridView1.Rows.Count; i++)
                    {
                        if (dataGridView1.Rows[i].Cells[2].Value.ToString().IndexOf(strSearch, 0, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            dataGridView1.Rows[i].Selected = true;
                            dataGridView1.CurrentCell = dataGridView1.Rows[i].Cells[0];
                            searchNum = i + 1;
                            break;
                        }
                    }                    
                }
            }
        }

        private void textBox2_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter does the same count-all search as the Search button.
            if (e.KeyValue == (int)Keys.Enter)
            {
                stepNum = 0;
                searchNum = 0;
                string strSearch = textBox2.Text;
                if (strSearch.Trim() != "")
                {
                    for (int i = searchNum; i < dataGridView1.Rows.Count; i++)
                    {
                        if (dataGridView1.Rows[i].Cells[2].Value.ToString().IndexOf(strSearch, 0, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            dataGridView1.Rows[i].Selected = true;
                            dataGridView1.CurrentCell = dataGridView1.Rows[i].Cells[0];
                            stepNum = stepNum + 1;
                        }
                    }
                }
                dataGridView1.Refresh();
                string message1 = new SelectLanguage11().getMsg_MessageBox("MgbxSearchDoneMg1", "DeviceModal");
                string message2 = new SelectLanguage11().getMsg_MessageBox("MgbxSearchDoneMg2", "DeviceModal");
                string Caption = new SelectLanguage11().getMsg_MessageBox("MgbxReadingInfoTitle_Info", "DeviceModal");
                string message = message1 + stepNum.ToString() + message2;
                MessageBoxEx.Show(this, message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                stepNum = 0;
                searchNum = 0;
            }
        }

        private void textBox1_MouseMove(object sender, MouseEventArgs e)
        {
            // textBox1 is narrow and read-only, so the full template path is shown as a tooltip.
            toolTip1.SetToolTip(textBox1, textBox1.Text);
            textBox1.Show();
        }

        private void dataGridView1_Scroll(object sender, ScrollEventArgs e)
        {

        }

        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
           
            
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clicks on the header row, index -1, are ignored.
            if (e.RowIndex != -1)
            {
                if (dataGridView2.Rows.Count > 0)
                {
                    int ii = dataGridView2.Rows.Count;
                    // The current cell is cleared first, so when no row matches, dataGridView2 is
                    // left with no current row.
                    dataGridView2.CurrentCell = null; 
                    foreach (DataGridViewRow row in dataGridView2.Rows)
                    {
                        // Picks the first visible row whose Id and Name start with those of
                        // dataGridView1's current row. StartsWith makes it a prefix test, so Name
                        // "Motor" also matches "Motor2". Hidden rows are passed over because a
                        // cell in a hidden row cannot become current.
                        if (row.Cells[1].Value.ToString().StartsWith(dataGridView1.CurrentRow.Cells[1].Value.ToString()) && row.Cells[2].Value.ToString().StartsWith(dataGridView1.CurrentRow.Cells[2].Value.ToString()) && row.Visible == true)
                        {
                            row.Selected = true;
                            dataGridView2.CurrentCell = row.Cells[0];
                            break;
                        }
                    }
                }
            }
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Handles the check box column directly. The value flips between the strings "true"
            // and "false", which match the column's TrueValue and FalseValue and which
            // Convert.ToBoolean reads back in the export loops. Checked rows are painted
            // LightGreen and unchecked ones White.
            if (e.ColumnIndex == 0 && e.RowIndex != -1)
            {
                DataGridViewCheckBoxCell chkcell = (DataGridViewCheckBoxCell)dataGridView1.Rows[e.RowIndex].Cells["gv1Chk"];
                bool chkvalue = Convert.ToBoolean(chkcell.Value);
                if (chkvalue)
                {
                    chkcell.Value = "false";
                    dataGridView1.CurrentRow.DefaultCellStyle.BackColor = Color.White;
                }
                else
                {
                    chkcell.Value = "true";
                    dataGridView1.CurrentRow.DefaultCellStyle.BackColor = Color.LightGreen;
                }
            }            
        }

        private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // When a keyword is typed, the Name column (index 2) is first painted in full. The
            // keyword part is then painted again in red inside a clip rectangle, which lays a red
            // highlight over the normal text.
            string keyWord = textBox2.Text;
            if (keyWord != "" && e.ColumnIndex == 2)
            {
                e.Paint(e.CellBounds, DataGridViewPaintParts.All);
                e.Handled = true;

                string text = e.FormattedValue as string;
                // Case-insensitive search; a cell without the keyword keeps only the normal
                // painting done above.
                int idx = (text ?? "").IndexOf(keyWord, 0, StringComparison.OrdinalIgnoreCase);
                if (idx == -1) return;

                text = text.Substring(0, idx);
                // Typographic measuring leaves out trailing spaces. Spaces in the text before the
                // match are therefore replaced with a printing character, so they keep their width
                // in the measurement.
                if (text.IndexOf(" ") >= 0)
                {
                    text = text.Replace(" ", "&");
                }

                Graphics g = e.Graphics;

                // Example: for "Motor Speed" and keyword "speed", the text before the match is
                // "Motor ", measured as "Motor&". The clip starts that many pixels into the cell
                // and is as wide as the measured keyword less 2 pixels.
                SizeF removeSize = g.MeasureString(text, e.CellStyle.Font, e.CellBounds.Size, StringFormat.GenericTypographic);
                SizeF hightLightSize = g.MeasureString(keyWord, e.CellStyle.Font);
                RectangleF cliparea = new RectangleF(removeSize.Width, 0,
                                                        hightLightSize.Width - 2, e.CellBounds.Height);
                cliparea.Offset(e.CellBounds.Location);

                Color color = e.CellStyle.ForeColor;
                // The fore colour is red only for the clipped repaint; the old colour and the old
                // clip are restored right after it.
                e.CellStyle.ForeColor = Color.Red;

                RectangleF oldArea = g.ClipBounds;
                g.SetClip(cliparea);
                e.PaintContent(Rectangle.Round(cliparea));

                e.CellStyle.ForeColor = color;

                g.SetClip(oldArea);
            }
        }

        private void dataGridView1_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            if (e.RowIndex != -1)
            {
                if (e.RowIndex > 1)
                {
                    DataGridViewRow dgvrCurrentState = dataGridView1.Rows[e.RowIndex];
                    try
                    {
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
        }

        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e == null || e.Value == null || !(sender is DataGridView))
            {
                return;
            }
        }

        private void dataGridView1_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            // Draws the 1-based row number right-aligned in the row header, inside a rectangle 4
            // pixels narrower than the header.
            Rectangle rectangle = new Rectangle(
                        e.RowBounds.Location.X,
                        e.RowBounds.Location.Y,
                        dataGridView1.RowHeadersWidth - 4,
                        e.RowBounds.Height);

            TextRenderer.DrawText(e.Graphics,
                        (e.RowIndex + 1).ToString(),
                        dataGridView1.RowHeadersDefaultCellStyle.Font,
                        rectangle, dataGridView1.RowHeadersDefaultCellStyle.ForeColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
        }

        private void dataGridView2_Scroll(object sender, ScrollEventArgs e)
        {
            
        }

        private void dataGridView2_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Mirror of dataGridView1_CellClick: selects the first dataGridView1 row whose Id and
            // Name start with those of dataGridView2's current row, without a visibility test.
            if (e.RowIndex != -1)
            {
                int rowCount = dataGridView2.Rows.Count;
                if (rowCount > 0)
                {
                    dataGridView1.CurrentCell = null;
                    foreach (DataGridViewRow row in dataGridView1.Rows)
                    {
                        if (row.Cells[1].Value.ToString().StartsWith(dataGridView2.CurrentRow.Cells[1].Value.ToString()) && row.Cells[2].Value.ToString().StartsWith(dataGridView2.CurrentRow.Cells[2].Value.ToString()))
                        {
                            row.Selected = true;
                            dataGridView1.CurrentCell = row.Cells[0];
                            break;
                        }
                    }
                }
            }
        }

        private void dataGridView2_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only codes 0, 1, 3, 4, 9, 10 and 13 can be checked: CArray, CBitString, CEnum, CHex,
            // CSmartBit, CStructure, CVisibleString. For a built-in type the cell is made
            // read-only on the first click, and its value is left unchanged. The Value read here
            // is the raw code, because CellFormatting changes only the displayed text.
            if (e.ColumnIndex == 0 && e.RowIndex != -1)
            {
                DataGridViewCheckBoxCell chkcell = (DataGridViewCheckBoxCell)dataGridView2.Rows[e.RowIndex].Cells["gv2Chk"];
                bool chkvalue = Convert.ToBoolean(chkcell.Value);
                string ctype = dataGridView2.Rows[e.RowIndex].Cells[3].Value.ToString();
                if (ctype.Trim() != "0" && ctype.Trim() != "1" && ctype.Trim() != "3" && ctype.Trim() != "4" && ctype.Trim() != "9" && ctype.Trim() != "10" && ctype.Trim() != "13")
                {
                    chkcell.ReadOnly = true;
                }
                else
                {
                    if (chkvalue)
                    {
                        chkcell.Value = "false";
                    }
                    else
                    {
                        chkcell.Value = "true";
                    }
                }
            }
        }

        /// <summary>
        /// Runs each time a cell is displayed. For the CurrentType column it locks the check box of
        /// built-in types and shows the code as a name; for example, "7" is displayed as CIPAddress
        /// with a read-only check box.
        /// </summary>
        private void dataGridView2_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e == null || e.Value == null || !(sender is DataGridView))
            {
                return;
            }
            DataGridView dgv = (DataGridView)sender;
            object value = e.Value;
            if (dgv.Columns[e.ColumnIndex].DataPropertyName == "Id")
            {
            }

            if (dgv.Columns[e.ColumnIndex].DataPropertyName == "CurrentType")
            {
                if (value.ToString().Trim() != "0" && value.ToString().Trim() != "1" && value.ToString().Trim() != "3" && value.ToString().Trim() != "4" && value.ToString().Trim() != "9" && value.ToString().Trim() != "10" && value.ToString().Trim() != "13")
                {
                    DataGridViewCheckBoxCell chkcell = (DataGridViewCheckBoxCell)dgv.Rows[e.RowIndex].Cells["gv2Chk"];
                    chkcell.ReadOnly = true;
                }
                // Only e.Value, the displayed text, changes; the bound value stays the numeric
                // code.
                e.Value = SetCurrentType(e.Value.ToString());
            }
        }

        private void dataGridView2_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            // Same row numbering as dataGridView1_RowPostPaint.
            Rectangle rectangle = new Rectangle(
                        e.RowBounds.Location.X,
                        e.RowBounds.Location.Y,
                        dataGridView2.RowHeadersWidth - 4,
                        e.RowBounds.Height);
            TextRenderer.DrawText(e.Graphics,
                        (e.RowIndex + 1).ToString(),
                        dataGridView2.RowHeadersDefaultCellStyle.Font,
                        rectangle, dataGridView2.RowHeadersDefaultCellStyle.ForeColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
        }

        private void dataGridView2_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            // Not wired in the designer; the same read-only rule is applied from
            // CellFormatting.
            string ctypenum = dataGridView2["TypeKind1", e.RowIndex].Value.ToString();
            if (ctypenum.Trim() != "0" && ctypenum.Trim() != "1" && ctypenum.Trim() != "3" && ctypenum.Trim() != "4" && ctypenum.Trim() != "9" && ctypenum.Trim() != "10" && ctypenum.Trim() != "13")
            {
                DataGridViewCheckBoxCell chkcell = (DataGridViewCheckBoxCell)dataGridView2.Rows[e.RowIndex].Cells["gv2Chk"];
                chkcell.ReadOnly = true;
            }
        }

        private void dataGridView2_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex == 0 && e.RowIndex > -1)
            {
                // Makes the check box of a built-in type invisible by painting it flat, white on
                // white. When the row is selected it is yellow on yellow, matching the grid's
                // yellow selection background.
                string ctypenum = dataGridView2["TypeKind1", e.RowIndex].Value.ToString();
                if (ctypenum.Trim() != "0" && ctypenum.Trim() != "1" && ctypenum.Trim() != "3" && ctypenum.Trim() != "4" && ctypenum.Trim() != "9" && ctypenum.Trim() != "10" && ctypenum.Trim() != "13")
                {
                    DataGridViewCheckBoxCell chkcell = (DataGridViewCheckBoxCell)dataGridView2.Rows[e.RowIndex].Cells["gv2Chk"];
                    chkcell.FlatStyle = FlatStyle.Flat;
                    chkcell.Style.BackColor = Color.White;
                    chkcell.Style.ForeColor = Color.White;
                    chkcell.Style.SelectionBackColor = Color.Yellow;
                    chkcell.Style.SelectionForeColor = Color.Yellow;
                }
            }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Show Child switches between all template rows and only the LightGreen ones marked by
            // the last export. Grids with 0 or 1 rows are left as they are.
            int rowCount = dataGridView2.Rows.Count;
            if (checkBox1.Checked)
            {
                if (rowCount > 1)
                {
                    for (int i = 0; i < rowCount; i++)
                    {
                        // Checked: every row becomes visible again.
                        dataGridView2.Rows[i].Visible = true;
                    }
                }
            }
            else
            {
                if (rowCount > 1)
                {
                    dataGridView2.CurrentCell = null;
                    // As in export, a green row becomes the current row (the binding position,
                    // which cannot be hidden) before the others are hidden.
                    foreach (DataGridViewRow row in dataGridView2.Rows)
                        if (row.DefaultCellStyle.BackColor == Color.LightGreen) dataGridView2.CurrentCell = row.Cells[1];
                    // Rows of any colour other than LightGreen are hidden.
                    for (int i = 0; i < rowCount; i++)
                    {
                        if (dataGridView2.Rows[i].DefaultCellStyle.BackColor != Color.LightGreen)
                        {
                            dataGridView2.Rows[i].Visible = false;
                        }
                    }
                }
            }
        }

        #region (图标方法)
        public void ShowPicLoading()
        {
            // Centres the loading picture on the form. Example: with the form at 859 by 588 and
            // the picture at 199 by 60, ix = 429 - 99 = 330 and iy = 294 - 30 = 264, since integer
            // division drops the halves.
            int ix=this.Width / 2 - pictureBox1.Width / 2;
            int iy=this.Height / 2 - pictureBox1.Height / 2;
            pictureBox1.Location = new Point(ix,iy);
            // Brought in front of the table layout, which fills the form, so the picture is not
            // covered.
            pictureBox1.BringToFront();
            pictureBox1.Visible = true;
        }

        public void HiddPicLoading()
        {            
            // Called at the end of the workers from their own threads, as well as from the timer
            // on the UI thread.
            pictureBox1.Visible =false;
        }
        #endregion

        private void textBox2_MouseMove(object sender, MouseEventArgs e)
        {
            // Shows the keyword help text as the search box's tooltip.
            string message = new SelectLanguage11().getMsg_MessageBox("MgbxSearchMg", "DeviceModal");
            toolTip1.SetToolTip(textBox2, message);
            textBox1.Show();
        }

        /// <summary>
        /// 表名与Id/Owner项
        /// </summary>
        private class ListItem
        {
            /// <summary>
            /// Entry of objDatType and of the dependency walk. Only ID_Owner takes part in the
            /// duplicate checks, and the callers in this file set TBName to "DataType".
            /// </summary>
            private string _TBName = "";
            private string _ID_Owner = "";

            public virtual string TBName
            {
                get { return _TBName; }
                set { _TBName = value; }
            }

            public virtual string ID_Owner
            {
                get { return _ID_Owner; }
                set { _ID_Owner = value; }
            }
        }
    }
}
