/*
 * Drives the real forms through reflection against a SQLite copy of the sample database. A test
 * types into main_1's private boxes, clicks a button, and inspects the private controls of the
 * window that opened. A modal dialog blocks the test thread, so Answer arms a Windows Forms timer
 * before the click; its ticks run inside the dialog's message loop and press the wanted button.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using sqlserver0529;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test works on its own copy of the sample database, made from stubs/sample.sql, and goes
// through the forms as main_1 opens them. The statics of main_1 are shared, so no test runs in
// parallel with another.
public class FormTests : IDisposable
{
    /// <summary>
    /// A fresh folder under the temp path acts as the server name, because the OleDb stub maps the
    /// server to a folder and the database to a .db file inside it.
    /// </summary>
    private readonly string server = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    private readonly main_1 main = new main_1();
    private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

    public FormTests()
    {
        // Invariant culture fixes how numbers and dates become text, so expected values such as
        // 30.75 and 01/15/2024 00:00:00 match on any machine.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Directory.CreateDirectory(server);
        using (SqliteConnection con = new SqliteConnection("Data Source=" + Path.Combine(server, "sample.db")))
        {
            con.Open();
            // Runs all of sample.sql as one command, and the file must sit next to the test
            // assembly.
            new SqliteCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.sql")), con).ExecuteNonQuery();
        }
        // PerformClick does nothing on a button whose form is not visible, so main_1 must be shown
        // before Open clicks its buttons.
        main.Show();
    }

    public void Dispose()
    {
        timer.Dispose();
        // The list is copied first, because disposing a form removes it from the live OpenForms
        // collection while it is being enumerated.
        foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose();
        Directory.Delete(server, true);
    }

    private static object Member(object o, string name)
    {
        return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    private static object Call(object o, string name, params object[] args)
    {
        return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
    }

    // Types into main_1's boxes, clicks one of its buttons and returns the window it opened.
    private T Open<T>(string button, string db = "sample", string table = "goods") where T : Form
    {
        ((TextBox)Member(main, "txtServer")).Text = server;
        ((TextBox)Member(main, "txtUid")).Text = "sa";
        ((TextBox)Member(main, "txtPwd")).Text = "secret";
        ((TextBox)Member(main, "txtDb")).Text = db;
        ((TextBox)Member(main, "txtTable")).Text = table;
        ((Button)Member(main, button)).PerformClick();
        // Last picks the newest window of that type, since an earlier one may still be open.
        return Application.OpenForms.OfType<T>().Last();
    }

    // Answers the modal dialogs that open from now on, in turn, by clicking the button with the
    // given text (OK where none is left); returns the texts of the message boxes and the titles
    // of the other dialogs.
    private List<string> Answer(params string[] buttons)
    {
        List<string> shown = new List<string>();
        Queue<string> answers = new Queue<string>(buttons);
        Form last = null;
        timer.Interval = 100;
        // Each call adds another handler to the one shared timer, so a test calls Answer once;
        // handlers from an earlier call would also answer dialogs.
        timer.Tick += delegate
        {
            foreach (Form f in Application.OpenForms)
            {
                // The dialogs appear as forms whose class is nested in MessageBox or CommonDialog,
                // so the declaring type tells them apart from the program's own windows.
                Type dialog = f.GetType().DeclaringType;
                if (f == last || (dialog != typeof(MessageBox) && dialog != typeof(CommonDialog))) continue;
                last = f;
                shown.Add(dialog == typeof(MessageBox) ? (string)Member(f, "msgbox_text") : f.Text);
                // With answers Yes then OK, the first dialog gets Yes, the second OK, and every
                // later one OK as well.
                string answer = answers.Count > 0 ? answers.Dequeue() : "OK";
                foreach (Control c in f.Controls)
                    if (c is Button && c.Text == answer) ((Button)c).PerformClick();
                // Only one dialog is answered per tick, because the click may close it and change
                // OpenForms during the loop.
                return;
            }
        };
        timer.Start();
        // The list fills later, as ticks fire during the modal loops, so callers read it after the
        // click returns.
        return shown;
    }

    private string StoredText(string procedure)
    {
        using (SqliteConnection con = new SqliteConnection("Data Source=" + Path.Combine(server, "sample.db")))
        {
            con.Open();
            SqliteCommand cmd = new SqliteCommand("select text from syscomments c join sysobjects o on o.id = c.id where o.name = @name", con);
            cmd.Parameters.AddWithValue("@name", procedure);
            return (string)cmd.ExecuteScalar();
        }
    }

    // Chooses a procedure in the list; returns the box that shows its text.
    private static TextBox Choose(StoredProc form, string procedure)
    {
        ListBox list = (ListBox)Member(form, "lstProc");
        // Setting SelectedIndex makes the form load the chosen text, and FindStringExact gives -1
        // when the name is missing.
        list.SelectedIndex = list.FindStringExact(procedure);
        return (TextBox)Member(form, "txtShowProc");
    }

    // Changes up_goods_list's order by in the box and presses 确认, answering its question with
    // the given button; returns what the dialogs showed.
    private List<string> EditAndConfirm(StoredProc form, string answer)
    {
        TextBox box = Choose(form, "up_goods_list");
        box.Text = box.Text.Replace("order by id", "order by name");
        // This is armed before the click, since PerformClick only returns after the confirmation
        // box has closed.
        List<string> shown = Answer(answer);
        ((Button)Member(form, "btn_ok")).PerformClick();
        return shown;
    }

    private static List<string> Names(ListBox list)
    {
        List<string> names = new List<string>();
        foreach (DataRowView row in (DataView)list.DataSource) names.Add((string)row["name"]);
        return names;
    }

    [Fact]
    public void ProcedureWindowListsUserProceduresByName()
    {
        StoredProc form = Open<StoredProc>("btn_proc");
        Assert.Equal(new[] { "up_add_goods", "up_goods_list" }, Names((ListBox)Member(form, "lstProc")));
    }

    [Fact]
    public void WithoutDatabaseProcedureWindowSaysSoAndShowsNoList()
    {
        List<string> shown = Answer("OK");
        StoredProc form = Open<StoredProc>("btn_proc", db: "");
        Assert.Equal(new[] { "请先选择数据库! " }, shown);
        Assert.Empty(form.Controls);
    }

    [Fact]
    public void ChoosingAProcedureShowsItsText()
    {
        StoredProc form = Open<StoredProc>("btn_proc");
        Assert.Equal(StoredText("up_goods_list"), Choose(form, "up_goods_list").Text);
    }

    [Fact]
    public void ConfirmingAnEditStoresItAndShowsTheStoredTextAndCloseClosesTheWindow()
    {
        StoredProc form = Open<StoredProc>("btn_proc");
        Assert.Equal(new[] { "您是否确定修改该存储过程？" }, EditAndConfirm(form, "Yes"));
        Assert.Equal("-- lists the goods\nCREATE PROCEDURE up_goods_list\nAS\nselect * from goods order by name\n", StoredText("up_goods_list"));
        Assert.Equal(StoredText("up_goods_list"), ((TextBox)Member(form, "txtShowProc")).Text);
        ((Button)Member(form, "btn_close")).PerformClick();
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void AnsweringNoLeavesTheProcedureAsItWas()
    {
        string before = StoredText("up_goods_list");
        EditAndConfirm(Open<StoredProc>("btn_proc"), "No");
        Assert.Equal(before, StoredText("up_goods_list"));
    }

    [Fact]
    public void EditTurnsTheShortCreateProcIntoAlterProcedureAndRefusesOtherText()
    {
        StoredProc form = Open<StoredProc>("btn_proc");
        Assert.Equal("ALTER PROCEDURE up_x as select 1", Call(form, "ReplaceStr", "Create Proc up_x as select 1"));
        List<string> shown = Answer();
        Assert.Null(Call(form, "ReplaceStr", "select 1"));
        Assert.Single(shown);
    }

    // A query that fails shows its error, and the window keeps what it showed or was typed.
    [Fact]
    public void AFailedQueryShowsItsErrorAndTheWindowKeepsItsText()
    {
        // A database named missing has no file, so the first query fails, and up_gone and
        // up_goods_lisx fail later. Each failure or question gives one box, answered OK, OK, Yes
        // to the confirmation, then OK.
        List<string> shown = Answer("OK", "OK", "Yes", "OK");
        StoredProc form = Open<StoredProc>("btn_proc", db: "missing");
        Assert.Equal("没有存储过程", ((TextBox)Member(form, "txtShowProc")).Text);
        form.Dispose();
        form = Open<StoredProc>("btn_proc");
        TextBox box = Choose(form, "up_goods_list");
        Call(form, "ShowProc", "up_gone");
        box.Text = box.Text.Replace("up_goods_list", "up_goods_lisx");
        ((Button)Member(form, "btn_ok")).PerformClick();
        Assert.Equal(4, shown.Count);
        Assert.Contains("up_goods_lisx", box.Text);
    }

    [Fact]
    public void TableWindowShowsEveryRowAndCancelOrAnErrorClosesIt()
    {
        sqlinsert form = Open<sqlinsert>("btn_insert");
        DataView rows = (DataView)((DataGrid)Member(form, "insert_Grid")).DataSource;
        Assert.Equal(new object[] { 3, 1, 2 }, new object[] { rows[0]["id"], rows[1]["id"], rows[2]["id"] });
        ((Button)Member(form, "button2")).PerformClick();
        Assert.True(form.IsDisposed);
        List<string> shown = Answer();
        // A table that does not exist makes the window show one message and dispose itself.
        Assert.True(Open<sqlinsert>("btn_insert", table: "nosuch").IsDisposed);
        Assert.Single(shown);
    }

    [Fact]
    public void ScriptHasOneInsertPerRowInIdentityOrderWithoutTheIdentityColumn()
    {
        sqlinsert form = Open<sqlinsert>("btn_insert");
        string file = Path.Combine(server, "goods.sql");
        ((SaveFileDialog)Member(form, "saveFileDialog1")).FileName = file;
        // The save dialog is answered with Save, keeping the file name set above, and the
        // completion box is answered with OK.
        List<string> shown = Answer("Save", "OK");
        ((Button)Member(form, "button1")).PerformClick();
        Assert.Equal(new[] { "Save As", "脚本制作完成" }, shown);
        // There is one insert per row in id order, unlike the grid, and the id column is left out.
        // Quotes are doubled, missing values are written as null, and two blank lines end the
        // file.
        Assert.Equal(
            "insert into [goods]([name],[price],[qty],[weight],[onsale],[added]) values('绿茶',8,20,1.5,1,'01/15/2024 00:00:00')\r\n" +
            "insert into [goods]([name],[price],[qty],[weight],[onsale],[added]) values('coffee',30.75,5,null,1,null)\r\n" +
            "insert into [goods]([name],[price],[qty],[weight],[onsale],[added]) values('O''Neil tea',12.5,null,0.25,0,'03/01/2024 00:00:00')\r\n" +
            "\r\n\r\n", File.ReadAllText(file));
        Assert.True(form.IsDisposed);
    }
}
