/*
 * Shows every row of one table in a grid and writes an INSERT script for those rows to a file the
 * user picks. The constructor stores server, login, database and table. Load fills the grid
 * through Connect, which leaves its result in the shared ds as table "test". On OK, button1_Click
 * reads the table's column names, type names and colstat flags from syscolumns and systypes into
 * fields. It refills ds ordered by a column flagged 1 if there is one, then builds one statement
 * per row, leaves flagged columns out and writes each statement through Fileclass.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;//将文件数据读入内存
using System.Data.OleDb;
using System.Data.SqlClient;
namespace sqlserver0529
{
    /// <summary>
    /// 制作Insert 脚本类
    /// </summary>
    public class sqlinsert : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private string sqlname;
        private string sqluid;
        private string sqlpwd;
        private string sqltable;
        private string sqldb;

        private System.Windows.Forms.DataGrid insert_Grid;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Data.DataSet ds;
        private System.Data.OleDb.OleDbDataAdapter cmd;
        private System.Data.OleDb.OleDbConnection sconn;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// 制作Insert语句的连接过程，参数定义为执行的脚本和调用这个方法的数字（1为形成列数，2为查先行内容）
        /// </summary>
        private void Connect(string sqlstr, int num)
        {
            string strC = "Provider = SQLOLEDB.1;User ID=" + sqluid + ";password=" + sqlpwd + ";Initial Catalog=" + sqldb + ";Data Source=" + sqlname + "";
            sconn = new OleDbConnection(strC);
            cmd = new OleDbDataAdapter(sqlstr, sconn);
            ds = new DataSet();
            // Fill opens the closed connection and closes it again by itself.
            cmd.Fill(ds, "test");
            if (num == 1)
            {
                insert_Grid.DataSource = ds.Tables["test"].DefaultView;
            }
            sconn.Close();
        }
        /// <summary>
        /// 构造方法
        /// </summary>
        public sqlinsert(string sqluid0, string sqlpwd0, string sqltable0, string sqldb0, string sqlname0)
        {
            sqlname = sqlname0;
            sqluid = sqluid0;
            sqlpwd = sqlpwd0;
            sqltable = sqltable0;
            sqldb = sqldb0;
            InitializeComponent();

        }
        /// <summary>
        /// 清理所有正在使用的资源
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(sqlinsert));
            this.insert_Grid = new System.Windows.Forms.DataGrid();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.insert_Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // insert_Grid
            // 
            this.insert_Grid.CaptionVisible = false;
            this.insert_Grid.DataMember = "";
            this.insert_Grid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.insert_Grid.Location = new System.Drawing.Point(16, 48);
            this.insert_Grid.Name = "insert_Grid";
            this.insert_Grid.Size = new System.Drawing.Size(392, 288);
            this.insert_Grid.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
            this.label1.Location = new System.Drawing.Point(40, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(280, 23);
            this.label1.TabIndex = 1;
            this.label1.Text = "制作Insert脚本";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(192, 360);
            this.button1.Name = "button1";
            this.button1.TabIndex = 2;
            this.button1.Text = "确定";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(296, 360);
            this.button2.Name = "button2";
            this.button2.TabIndex = 3;
            this.button2.Text = "取消";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "sql";
            this.saveFileDialog1.FileName = "doc1";
            this.saveFileDialog1.Filter = "脚本文件(*.sql)|*.sql|文本文件(*.txt)|*.txt|所有文件(*.*)|*.*";
            this.saveFileDialog1.OverwritePrompt = false;
            // 
            // sqlinsert
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(430, 403);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.button2,
                                                                          this.button1,
                                                                          this.label1,
                                                                          this.insert_Grid});
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "sqlinsert";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Insert 脚本";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.sqlinsert_Load);
            ((System.ComponentModel.ISupportInitialize)(this.insert_Grid)).EndInit();
            this.ResumeLayout(false);

        }

        private void sqlinsert_Load(object sender, System.EventArgs e)
        {
            // A null table name becomes an empty one, and ] is doubled, so a]b is read as [a]]b].
            string sqlstr = "select * from [" + (sqltable ?? "").Replace("]", "]]") + "]";
            try
            {
                Connect(sqlstr, 1);
            }
            catch (Exception ex)
            {
                // The table cannot be read, so the window closes after the error.
                MessageBox.Show(ex.Message);
                this.Close();
            }
        }
        //退出会话框
        private void button2_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }
        //单机事件
        private void button1_Click(object sender, System.EventArgs e)
        {
            //当鼠标点中保存说句时.
            if (this.saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string s = saveFileDialog1.FileName;
                if (s != "")
                {
                    Fileclass fs = new Fileclass(s);
                    // Lists the table's columns with their type names, in column order. Rows whose
                    // colstat is 1 are treated as identity columns and left out of the script.
                    string sqlstr2 = "select a.name as 字段名, b.name as  数据类型 ,a.colstat as 是否自增 from syscolumns a inner join systypes b on a.xtype=b.xusertype where a.id = (select id from sysobjects where xtype = 'U' and name = '" + (sqltable ?? "").Replace("'", "''") + "') order by a.colid";
                    // The same connection string as in Connect, built again for the metadata
                    // query.
                    string strC = "Provider = SQLOLEDB.1;User ID=" + sqluid + ";password=" + sqlpwd + ";Initial Catalog=" + sqldb + ";Data Source=" + sqlname + "";
                    OleDbConnection sconn2 = new OleDbConnection(strC);
                    OleDbDataAdapter cmd2 = new OleDbDataAdapter(sqlstr2, sconn2);
                    //实例化数据集
                    DataSet ds2 = new DataSet();
                    cmd2.Fill(ds2, "test");//将 表"test" 填充到 数据集"ds2" 中
                    sconn2.Close();
                    //实例化试图
                    DataView dataview = new DataView(ds2.Tables["test"]);
                    // m is the number of columns the metadata query found, one row each.
                    int m = dataview.Table.Rows.Count;//得到行数
                    // Each row of fields holds the column name, the type name and the colstat text.
                    // Later loops index fields by the column position in select *.
                    string[,] fields = new string[m, 3];
                    // Copies the three metadata values of each row into fields[z]; the result has
                    // three columns, so i runs from 0 to 2.
                    int z = 0;
                    foreach (DataRowView myrow in dataview)
                    {
                        for (int i = 0; i < dataview.Table.Columns.Count; i++)
                        {
                            if (i == 0) { fields[z, 0] = myrow[i].ToString(); }
                            if (i == 1) { fields[z, 1] = myrow[i].ToString(); }
                            if (i == 2) { fields[z, 2] = myrow[i].ToString(); }
                        }
                        z = z + 1;
                    }
                    z = 0;
                    // For each column flagged 1, ds is refilled ordered by that column; the inner
                    // loop repeats the same test, and break ends it after the first pass. With no
                    // flagged column, ds keeps the unordered rows from Load; with several, the
                    // last one sets the order.
                    for (int j = 0; j < dataview.Table.Rows.Count; j++)
                    {
                        for (int n = 0; n < dataview.Table.Columns.Count; n++)
                        {
                            if (fields[z, 2] == "1")
                            {
                                string sqlstr3 = "select * from [" + (sqltable ?? "").Replace("]", "]]") + "] order by [" + fields[z, 0].Replace("]", "]]") + "]";
                                // num 2 leaves the grid bound to the Load result.
                                Connect(sqlstr3, 2);
                                break;
                            }
                        }
                        z = z + 1;
                    }
                    // 实例化视图
                    DataView data_view = new DataView(ds.Tables["test"]);
                    foreach (DataRowView myrow in data_view)//从数据库读取数据往数据框中写入
                    {
                        string insertstr;
                        insertstr = "insert into [" + sqltable.Replace("]", "]]") + "](";
                        // fields[i] is matched to result column i, which relies on select *
                        // returning the columns in colid order and as many as fields has rows.
                        for (int i = 0; i < data_view.Table.Columns.Count; i++)
                        {
                            // Names of flagged columns are left out; every other name is bracketed
                            // with ] doubled.
                            if (fields[i, 2] != "1")
                            {
                                insertstr = insertstr + "[" + fields[i, 0].Replace("]", "]]") + "],";
                            }
                        }
                        // Drops the trailing comma, for example "insert into [t]([a],[b]," becomes
                        // "insert into [t]([a],[b])".
                        insertstr = insertstr.Substring(0, insertstr.Length - 1) + ")";
                        insertstr = insertstr + " values(";
                        for (int i = 0; i < data_view.Table.Columns.Count; i++)
                        {
                            // Values of these type names are written without quotes; all other
                            // types fall to the quoted branch.
                            if (fields[i, 1].Trim() == "int" || fields[i, 1].Trim() == "decimal" || fields[i, 1].Trim() == "numeric" || fields[i, 1].Trim() == "bigint" || fields[i, 1].Trim() == "bit" || fields[i, 1].Trim() == "float" || fields[i, 1].Trim() == "money" || fields[i, 1].Trim() == "tinyint" || fields[i, 1].Trim() == "smallint" || fields[i, 1].Trim() == "real" || fields[i, 1].Trim() == "smallmoney")
                            {
                                if (fields[i, 2].Trim() != "1")
                                {
                                    // A DB null reads as an empty string here and is written as
                                    // null.
                                    if (myrow[i].ToString() == "")
                                    {
                                        insertstr = insertstr + "null,";
                                    }
                                    else if (fields[i, 1].Trim() == "bit" && myrow[i].ToString() == "True")
                                    {
                                        insertstr = insertstr + "1,";
                                    }
                                    else if (fields[i, 1].Trim() == "bit" && myrow[i].ToString() == "False")
                                    {
                                        insertstr = insertstr + "0,";
                                    }
                                    else
                                    {
                                        // Other numbers are written as their ToString text under
                                        // the current culture.
                                        insertstr = insertstr + myrow[i] + ",";
                                    }
                                }
                            }
                            else
                            {
                                // Flagged columns are skipped in this branch too, so the values
                                // line up with the column list.
                                if (fields[i, 2].Trim() != "1")
                                {
                                    // Every other type is quoted, with embedded quotes doubled.
                                    // For example, O'Neil becomes 'O''Neil'. A DB null is null.
                                    insertstr = insertstr + (myrow[i] is DBNull ? "null," : "'" + myrow[i].ToString().Replace("'", "''") + "',");
                                }
                            }
                        }
                        insertstr = insertstr.Trim();
                        // Drops the last comma and closes the list, for example "values(1,'a',"
                        // becomes "values(1,'a')".
                        insertstr = insertstr.Substring(0, insertstr.Length - 1) + ")";
                        // Each statement ends with CRLF, so the script holds one statement per
                        // line.
                        insertstr = insertstr + "\r\n";
                        // Each statement is written as soon as it is built.
                        fs.WriteFile(insertstr);//将读取信息存入文件

                    }
                    // Two blank lines end the script once all rows are written.
                    fs.WriteFile("\r\n\r\n");//文件尾写入换行
                    MessageBox.Show("脚本制作完成", "系统提示");
                    this.Close();
                }
            }
        }
    }
}
