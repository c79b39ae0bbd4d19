/*
 * Shows the start window, where the user types a server, login, password, database and table, then
 * opens one of two tool windows from those values. The stored-procedure button first copies the
 * four connection values into public statics, which StoredProc reads, so they must be set before
 * that window is created. The Insert button passes its five values straight to the sqlinsert
 * constructor instead. Main runs this window as the application's message loop.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
namespace sqlserver0529
{
    /// <summary>
    /// 主窗体类
    /// </summary>
    public class main_1 : System.Windows.Forms.Form
    {
        //服务器、登录名、密码和数据库名，供存储过程窗体读取
        public static string sqlname = null;
        /// <summary>
        /// These statics keep the values from the last click, so they only change when the
        /// stored-procedure button is pressed again.
        /// </summary>
        public static string sqluid = null;
        public static string sqlpwd = null;
        public static string sqldb = null;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.TextBox txtUid;
        private System.Windows.Forms.TextBox txtPwd;
        private System.Windows.Forms.TextBox txtDb;
        private System.Windows.Forms.TextBox txtTable;
        private System.Windows.Forms.Button btn_proc;
        private System.Windows.Forms.Button btn_insert;
        private System.ComponentModel.Container components = null;

        public main_1()
        {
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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.txtUid = new System.Windows.Forms.TextBox();
            this.txtPwd = new System.Windows.Forms.TextBox();
            this.txtDb = new System.Windows.Forms.TextBox();
            this.txtTable = new System.Windows.Forms.TextBox();
            this.btn_proc = new System.Windows.Forms.Button();
            this.btn_insert = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "服务器";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(16, 51);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 23);
            this.label2.TabIndex = 2;
            this.label2.Text = "登录名";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(16, 83);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 23);
            this.label3.TabIndex = 4;
            this.label3.Text = "密码";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(16, 115);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(64, 23);
            this.label4.TabIndex = 6;
            this.label4.Text = "数据库";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(16, 147);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(64, 23);
            this.label5.TabIndex = 8;
            this.label5.Text = "数据表";
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(88, 16);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(176, 21);
            this.txtServer.TabIndex = 1;
            // 
            // txtUid
            // 
            this.txtUid.Location = new System.Drawing.Point(88, 48);
            this.txtUid.Name = "txtUid";
            this.txtUid.Size = new System.Drawing.Size(176, 21);
            this.txtUid.TabIndex = 3;
            // 
            // txtPwd
            // 
            this.txtPwd.Location = new System.Drawing.Point(88, 80);
            this.txtPwd.Name = "txtPwd";
            this.txtPwd.PasswordChar = '*';
            this.txtPwd.Size = new System.Drawing.Size(176, 21);
            this.txtPwd.TabIndex = 5;
            // 
            // txtDb
            // 
            this.txtDb.Location = new System.Drawing.Point(88, 112);
            this.txtDb.Name = "txtDb";
            this.txtDb.Size = new System.Drawing.Size(176, 21);
            this.txtDb.TabIndex = 7;
            // 
            // txtTable
            // 
            this.txtTable.Location = new System.Drawing.Point(88, 144);
            this.txtTable.Name = "txtTable";
            this.txtTable.Size = new System.Drawing.Size(176, 21);
            this.txtTable.TabIndex = 9;
            // 
            // btn_proc
            // 
            this.btn_proc.Location = new System.Drawing.Point(56, 184);
            this.btn_proc.Name = "btn_proc";
            this.btn_proc.Size = new System.Drawing.Size(80, 23);
            this.btn_proc.TabIndex = 10;
            this.btn_proc.Text = "存储过程";
            this.btn_proc.Click += new System.EventHandler(this.btn_proc_Click);
            // 
            // btn_insert
            // 
            this.btn_insert.Location = new System.Drawing.Point(152, 184);
            this.btn_insert.Name = "btn_insert";
            this.btn_insert.Size = new System.Drawing.Size(80, 23);
            this.btn_insert.TabIndex = 11;
            this.btn_insert.Text = "Insert 脚本";
            this.btn_insert.Click += new System.EventHandler(this.btn_insert_Click);
            // 
            // main_1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(288, 224);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.btn_insert,
                                                                          this.btn_proc,
                                                                          this.txtTable,
                                                                          this.txtDb,
                                                                          this.txtPwd,
                                                                          this.txtUid,
                                                                          this.txtServer,
                                                                          this.label5,
                                                                          this.label4,
                                                                          this.label3,
                                                                          this.label2,
                                                                          this.label1});
            this.MaximizeBox = false;
            this.Name = "main_1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "数据库工具";
            this.ResumeLayout(false);

        }

        [STAThread]
        static void Main()
        {
            Application.Run(new main_1());
        }
        //打开存储过程窗体，没有填写数据库时sqldb为null
        private void btn_proc_Click(object sender, System.EventArgs e)
        {
            sqlname = txtServer.Text;
            sqluid = txtUid.Text;
            sqlpwd = txtPwd.Text;
            sqldb = txtDb.Text == "" ? null : txtDb.Text;
            new StoredProc().Show();
        }
        //打开Insert脚本窗体
        private void btn_insert_Click(object sender, System.EventArgs e)
        {
            // The arguments go in the order login, password, table, database, server, not the
            // order of the boxes on screen.
            new sqlinsert(txtUid.Text, txtPwd.Text, txtTable.Text, txtDb.Text, txtServer.Text).Show();
        }
    }
}
