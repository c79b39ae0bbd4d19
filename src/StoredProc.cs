/*
 * Lists the user stored procedures of the database picked in main_1, shows the source of the one
 * selected, and runs an edited version back on the server. The constructor copies server, login
 * and database from main_1's static fields. Load builds the connection string, fills the list
 * through Connect and binds it. Connect puts its result into the shared ds as a table named
 * "test", which every caller then reads. Choosing a name calls ShowProc, which loads the text with
 * sp_helptext. The OK button turns the box's text into an ALTER statement with ReplaceStr, runs it
 * and reloads the text.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
namespace sqlserver0529
{
    /// <summary>
    /// 存储过程类
    /// </summary>
    public class StoredProc : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Panel panel_left;
        private string sqlServer = null;
        private string sqlUid = null;
        private string sqlPwd = null;
        private string DbName = null;
        private string strCon;
        private DataSet ds;
        private string sql;  //用于访问服务器上的数据表。
        private System.Windows.Forms.Panel panel_btn;
        private System.Windows.Forms.Button btn_ok;
        private System.Windows.Forms.Button btn_close;
        private System.Windows.Forms.Panel panel_left_top;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ListBox lstProc;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel panel_rightall;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox txtShowProc;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// StoredProc 的构造方法
        /// </summary>
        public StoredProc()
        {
            sqlServer = main_1.sqlname;
            sqlUid = main_1.sqluid;
            sqlPwd = main_1.sqlpwd;
            DbName = main_1.sqldb;
            // With no database chosen, the message is shown and InitializeComponent is skipped, so
            // the form gets no controls and no Load handler.
            if (DbName == null)
            {
                MessageBox.Show("请先选择数据库! ");
                return;
            }
            InitializeComponent();

        }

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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StoredProc));
            this.panel_left = new System.Windows.Forms.Panel();
            this.panel_left_top = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lstProc = new System.Windows.Forms.ListBox();
            this.panel_btn = new System.Windows.Forms.Panel();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_close = new System.Windows.Forms.Button();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel_rightall = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtShowProc = new System.Windows.Forms.TextBox();
            this.panel_left.SuspendLayout();
            this.panel_left_top.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel_btn.SuspendLayout();
            this.panel_rightall.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_left
            // 
            this.panel_left.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                     this.panel_left_top,
                                                                                     this.panel_btn});
            this.panel_left.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel_left.Location = new System.Drawing.Point(4, 4);
            this.panel_left.Name = "panel_left";
            this.panel_left.Size = new System.Drawing.Size(132, 315);
            this.panel_left.TabIndex = 4;
            // 
            // panel_left_top
            // 
            this.panel_left_top.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                         this.groupBox1});
            this.panel_left_top.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_left_top.Name = "panel_left_top";
            this.panel_left_top.Size = new System.Drawing.Size(132, 243);
            this.panel_left_top.TabIndex = 15;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                    this.lstProc});
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(132, 243);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "存储过程名称";
            // 
            // lstProc
            // 
            this.lstProc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstProc.ItemHeight = 12;
            this.lstProc.Location = new System.Drawing.Point(3, 17);
            this.lstProc.Name = "lstProc";
            this.lstProc.Size = new System.Drawing.Size(126, 220);
            this.lstProc.TabIndex = 0;
            this.lstProc.SelectedIndexChanged += new System.EventHandler(this.lstProc_SelectedIndexChanged_1);
            // 
            // panel_btn
            // 
            this.panel_btn.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                    this.btn_ok,
                                                                                    this.btn_close});
            this.panel_btn.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel_btn.Location = new System.Drawing.Point(0, 243);
            this.panel_btn.Name = "panel_btn";
            this.panel_btn.Size = new System.Drawing.Size(132, 72);
            this.panel_btn.TabIndex = 1;
            // 
            // btn_ok
            // 
            this.btn_ok.Location = new System.Drawing.Point(32, 8);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(64, 23);
            this.btn_ok.TabIndex = 0;
            this.btn_ok.Text = "确认";
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click_1);
            // 
            // btn_close
            // 
            this.btn_close.Location = new System.Drawing.Point(32, 40);
            this.btn_close.Name = "btn_close";
            this.btn_close.Size = new System.Drawing.Size(64, 23);
            this.btn_close.TabIndex = 1;
            this.btn_close.Text = "关闭";
            this.btn_close.Click += new System.EventHandler(this.btn_close_Click_1);
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(136, 4);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(8, 315);
            this.splitter1.TabIndex = 8;
            this.splitter1.TabStop = false;
            // 
            // panel_rightall
            // 
            this.panel_rightall.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                         this.groupBox2});
            this.panel_rightall.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_rightall.Location = new System.Drawing.Point(144, 4);
            this.panel_rightall.Name = "panel_rightall";
            this.panel_rightall.Size = new System.Drawing.Size(362, 315);
            this.panel_rightall.TabIndex = 9;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                    this.txtShowProc});
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(362, 315);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "存储过程内容";
            // 
            // txtShowProc
            // 
            this.txtShowProc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtShowProc.Location = new System.Drawing.Point(3, 17);
            this.txtShowProc.Multiline = true;
            this.txtShowProc.Name = "txtShowProc";
            this.txtShowProc.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtShowProc.Size = new System.Drawing.Size(356, 295);
            this.txtShowProc.TabIndex = 2;
            this.txtShowProc.Text = "没有存储过程";
            // 
            // StoredProc
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(510, 323);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.panel_rightall,
                                                                          this.splitter1,
                                                                          this.panel_left});
            this.DockPadding.All = 4;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "StoredProc";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "访问存储过程";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.StoredProc_Load);
            this.panel_left.ResumeLayout(false);
            this.panel_left_top.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.panel_btn.ResumeLayout(false);
            this.panel_rightall.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        //初始化
        private void StoredProc_Load(object sender, System.EventArgs e)
        {
            // Built once here and kept in strCon for every later query and for the ALTER run.
            this.strCon = " Provider = sqloledb; Data Source = " + sqlServer + ";uid=" + sqlUid + ";pwd=" + sqlPwd + ";database=" + DbName;
            this.sql = "select name from sysobjects where xtype='p' and category=0 order by name";
            //执行数据库操作程序。
            if (!this.Connect(this.strCon, this.sql)) return;
            //设置程序数据框中显示内容
            this.lstProc.DataSource = ds.Tables["test"].DefaultView;
            // Both members are name, so lstProc.Text is the procedure name that ShowProc receives.
            // Before DisplayMember is set, the item text is the row object's type name, which the
            // selection handler filters out.
            this.lstProc.DisplayMember = "name";
            this.lstProc.ValueMember = "name";




        }
        /// <summary>
        /// 按输入的SQL语句，执行数据库操作
        /// </summary>
        /// <param name="strCon">连接字符串</param>
        /// <param name="SqlString">执行的SQL语句</param>
        private bool Connect(string strCon, string SqlString)
        {
            // Errors are shown in a message box and not rethrown; false tells the caller that ds
            // holds no result.
            try
            {
                OleDbConnection myConnect = new OleDbConnection(strCon);
                OleDbDataAdapter myCommand = new OleDbDataAdapter(SqlString, myConnect);
                // Each call replaces ds with a new DataSet, so the list keeps the view of the
                // first result while later calls read only the newest one.
                ds = new DataSet();
                myCommand.Fill(ds, "test");
                myConnect.Close();
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return false;
            }
        }
        //显示过程过程
        private void ShowProc(string strProcName)
        {
            // Wraps the name in brackets and doubles any ], so a]b is sent as sp_helptext [a]]b].
            string sqlViewProc = "sp_helptext [" + strProcName.Replace("]", "]]") + "]";
            string UserView = "";
            if (!this.Connect(this.strCon, sqlViewProc)) return;
            //循环读出数据库符合要求的数据填入字符串中。
            foreach (DataRowView myRow in ds.Tables["test"].DefaultView)
            {
                // Each result row holds one piece of the definition; the pieces are joined in
                // order with nothing added between them.
                UserView += myRow[0].ToString();
            }

            this.txtShowProc.Text = UserView;

        }
        //修改储存过程
        private string ReplaceStr(string strProcText)
        {

            try
            {
                // Searching the lowered copy ignores keyword case, while the slices below are cut
                // from the original text, which relies on ToLower keeping the length.
                string strTextLower = strProcText.ToLower(); //字符串转化为小写的，
                string strFront = "";
                string strBack = "";
                int m_intPos1 = 0;
                int m_intPos2 = 0;

                // "create procedure" has 16 characters, so m_intPos2 lands just past it; "CREATE
                // PROCEDURE p AS ..." becomes "ALTER PROCEDURE p AS ...". Only the first
                // occurrence is replaced.
                m_intPos1 = strTextLower.IndexOf("create procedure");  //指示存于strProcText中所指定的字符串是否在此实例中的索引位置
                m_intPos2 = strTextLower.IndexOf("create procedure") + 16;

                // The long form is tried first because "create proc" is its prefix; matching the
                // short form there would leave "edure" after the new keyword.
                if (m_intPos1 == -1)
                {
                    m_intPos1 = strTextLower.IndexOf("create proc");
                    m_intPos2 = strTextLower.IndexOf("create proc") + 11;
                }
                //===================创建存储过程的 字符快始位置到结束位置
                strFront = strProcText.Substring(0, m_intPos1);
                // If neither keyword is found, the index is -1 and Substring throws. The catch
                // shows the error and returns null, so the caller runs nothing.
                strBack = strProcText.Substring(m_intPos2, strProcText.Length - m_intPos2);
                strProcText = strFront + "ALTER PROCEDURE" + strBack;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }

            return strProcText;

        }



        private void btn_close_Click_1(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void lstProc_SelectedIndexChanged_1(object sender, System.EventArgs e)
        {
            // Skips the type-name text "System.Data.DataRowView" that shows while the list is
            // being bound.
            if (lstProc.Text != "System.Data.DataRowView")
            {
                this.ShowProc(this.lstProc.Text);
            }

        }

        private void btn_ok_Click_1(object sender, System.EventArgs e)
        {
            if (MessageBox.Show("您是否确定修改该存储过程？", "提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                try
                {

                    // The text sent is what the box holds now, including the user's edits, not the
                    // stored definition.
                    string m_strProc = this.txtShowProc.Text;
                    m_strProc = this.ReplaceStr(m_strProc);
                    if (m_strProc == null) return;
                    // The edited ALTER statement is run through the same fill call used for
                    // queries.
                    // Once the change went through, reloads the text from the server, so the box
                    // shows the stored version; after a failure the box keeps the edit.
                    if (this.Connect(this.strCon, m_strProc))
                        this.ShowProc(this.lstProc.Text);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
    }
}
