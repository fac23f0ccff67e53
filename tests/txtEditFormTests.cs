/*
 * Drives a real, shown txtEditForm with xUnit through its menus and internal members, with a fresh
 * form and temporary folder for each test, both removed in Dispose. Click reaches menu commands by
 * position, and Answer arms a timer before any call that raises a message box. File tests write
 * into the random folder and compare text with StartsWith, because refreshing line numbers can pad
 * a document.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TextEditor;
using Xunit;

public class txtEditFormTests : IDisposable
{
    private txtEditForm form = new txtEditForm();
    /// <summary>
    /// A random name under the temp path, created in the constructor and deleted recursively in
    /// Dispose.
    /// </summary>
    private string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public txtEditFormTests()
    {
        Directory.CreateDirectory(folder);
        // Showing the form and pumping messages once raises Shown, which draws the line numbers
        // that the start test checks.
        form.Show();
        Application.DoEvents();
    }

    public void Dispose()
    {
        form.Dispose();
        Directory.Delete(folder, true);
    }

    private string WriteFile(string name, string text)
    {
        string path = Path.Combine(folder, name);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// menu is the top-level index (0 File, 1 View) and item is the index inside its drop-down; for
    /// example, Click(0, 4) is File &gt; Close.
    /// </summary>
    private void Click(int menu, int item)
    {
        ((ToolStripMenuItem)form.MainMenuStrip.Items[menu]).DropDownItems[item].PerformClick();
    }

    // Answers the next message box from the message loop that MessageBox.Show runs.
    private void Answer(DialogResult answer)
    {
        // Each tick looks for any open form other than the main one; when it finds one, it stops
        // the timer and sets that form's DialogResult, which closes it.
        Timer timer = new Timer { Interval = 200 };
        timer.Tick += (sender, e) =>
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (open != form)
                {
                    timer.Stop();
                    open.DialogResult = answer;
                }
            }
        };
        timer.Start();
    }

    private TabControl WebAndCode(EditorTab tab)
    {
        // Treats the page's first child as a nested TabControl, which the web page test switches
        // between index 0 and 1.
        return (TabControl)tab.Tab().Controls[0];
    }

    [Fact]
    public void StartShowsOneSelectedUntitledDocumentWithLineNumbers()
    {
        Assert.Equal("Untitled Document", form.appTabs.Single().Title());
        Assert.True(form.appTabs.Single().IsSelected());
        // Shown has already drawn numbers for the empty document, so the box starts with at least
        // two lines.
        Assert.StartsWith("1\n2\n", form.lineNumberTxt.Text);

        // Refreshing with the caret at the end pads the text once and keeps its formatting.
        RichTextBox box = form.CurrentTab().TextBox();
        box.Text = "abc";
        box.SelectAll();
        box.SelectionFont = new System.Drawing.Font(box.Font, System.Drawing.FontStyle.Bold);
        // The second pass checks that padding is added only once: "abc" becomes "abc\n\n", and the
        // first character stays bold.
        for (int i = 0; i < 2; i++)
        {
            box.Select(box.TextLength, 0);
            form.CurrentTab().updateNumberLabel();
        }
        Assert.Equal("abc\n\n", box.Text);
        box.Select(0, 1);
        Assert.True(box.SelectionFont.Bold);
    }

    [Fact]
    public void RichTextHidesLineNumbersAndUncheckingRedrawsThem()
    {
        Click(1, 0);
        Assert.True(form.IsRichText());
        Assert.False(form.lineNumberTxt.Visible);
        // Clearing the numbers shows that unchecking redraws them rather than only making them
        // visible.
        form.lineNumberTxt.Text = "";
        Click(1, 0);
        Assert.True(form.lineNumberTxt.Visible);
        Assert.StartsWith("1\n", form.lineNumberTxt.Text);
    }

    [Fact]
    public void TextBoxMenuActsOnCurrentDocument()
    {
        form.CurrentTab().Text("hello");
        // Indexes follow the constructor: 0 Cut, 1 Copy, 2 Paste, 3 Select All. Copying from the
        // first tab and pasting into a new one shows that the menu follows the selection.
        form.textBoxMenu.Items[3].PerformClick();
        form.textBoxMenu.Items[1].PerformClick();
        Click(0, 0);
        form.textBoxMenu.Items[2].PerformClick();
        Assert.StartsWith("hello", form.appTabs[1].Text());
        form.textBoxMenu.Items[3].PerformClick();
        form.textBoxMenu.Items[0].PerformClick();
        Assert.Equal("", form.appTabs[1].Text());
    }

    [Fact]
    public void WebPageNeedsASavedDocument()
    {
        // Armed before the switch because selecting index 1 on an unsaved document is expected to
        // raise a message box and fall back to index 0.
        Answer(DialogResult.OK);
        WebAndCode(form.CurrentTab()).SelectedIndex = 1;
        Assert.Equal(0, WebAndCode(form.CurrentTab()).SelectedIndex);
        Assert.True(form.lineNumberTxt.Visible);

        form.OpenFile(WriteFile("page.html", "<p>hi</p>"));
        WebAndCode(form.CurrentTab()).SelectedIndex = 1;
        Assert.False(form.lineNumberTxt.Visible);
        WebAndCode(form.CurrentTab()).SelectedIndex = 0;
        Assert.True(form.lineNumberTxt.Visible);
    }

    [Fact]
    public void NewAndSwitchingMoveTheSelection()
    {
        // File > New selects the new tab, and the selection handler clears the first tab's flag.
        Click(0, 0);
        Assert.Equal(2, form.appTabs.Count);
        Assert.False(form.appTabs[0].IsSelected());
        Assert.True(form.appTabs[1].IsSelected());
        form.documentTabControl.SelectedIndex = 0;
        Assert.True(form.appTabs[0].IsSelected());
        Assert.False(form.appTabs[1].IsSelected());
    }

    [Fact]
    public void OpenEditSaveAndSaveAs()
    {
        string path = WriteFile("a.txt", "first");
        form.OpenFile(path);
        Assert.Equal("a.txt", form.CurrentTab().Title());
        Assert.Equal(path, form.CurrentTab().FileName());
        Assert.StartsWith("first", form.CurrentTab().Text());

        form.CurrentTab().Text("edited");
        Click(0, 2);
        Assert.StartsWith("edited", File.ReadAllText(path));

        // Returns to the untitled first tab and calls SaveFileAs directly with a path rather than
        // going through the dialog.
        form.documentTabControl.SelectedIndex = 0;
        form.CurrentTab().Text("untitled");
        string other = Path.Combine(folder, "b.txt");
        form.SaveFileAs(form.CurrentTab(), other);
        Assert.Equal("b.txt", form.appTabs[0].Title());
        Assert.StartsWith("untitled", File.ReadAllText(other));
    }

    [Fact]
    public void CloseLeavesAnUntitledDocumentAfterTheLast()
    {
        form.OpenFile(WriteFile("a.txt", "a"));
        form.CurrentTab().TextBox().Focus();
        // Focusing the text box first means closing goes through the focus move that
        // closeMenuItem_Click makes before removing the page.
        Click(0, 4);
        EditorTab left = form.appTabs.Single();
        Assert.True(left.IsSelected());
        // Closing the only tab must leave a new, different untitled tab.
        Click(0, 4);
        Assert.NotSame(left, form.appTabs.Single());
        Assert.Equal("Untitled Document", form.CurrentTab().Title());
    }

    [Fact]
    public void RichTextSavesRtfAndOpensIt()
    {
        // With rich text on, the save writes RTF, and opening with the flag still on reads it back
        // as plain text.
        Click(1, 0);
        form.CurrentTab().Text("rich");
        string path = Path.Combine(folder, "r.rtf");
        form.SaveFileAs(form.CurrentTab(), path);
        Assert.StartsWith(@"{\rtf", File.ReadAllText(path));
        form.OpenFile(path);
        Assert.StartsWith("rich", form.CurrentTab().Text());
    }

    [Fact]
    public void FileChangedOnDiskIsKeptAfterNoAndReloadedAfterYes()
    {
        string path = WriteFile("a.txt", "old");
        form.OpenFile(path);
        // Moving the write time a minute ahead makes it differ from the stamp taken on open
        // without changing the content.
        File.SetLastWriteTime(path, DateTime.Now.AddMinutes(1));
        Answer(DialogResult.No);
        form.txtEditForm_Activated(form, EventArgs.Empty);
        Assert.StartsWith("old", form.CurrentTab().Text());
        // After No, the stamp equals the file's time again, so a later activation would not ask
        // again.
        Assert.Equal(File.GetLastWriteTime(path), form.CurrentTab().LastChanged());

        File.WriteAllText(path, "new");
        // A further bump is needed because the stamp was refreshed after the No answer.
        File.SetLastWriteTime(path, DateTime.Now.AddMinutes(2));
        Answer(DialogResult.Yes);
        form.txtEditForm_Activated(form, EventArgs.Empty);
        Assert.StartsWith("new", form.CurrentTab().Text());
        Assert.Equal(File.GetLastWriteTime(path), form.CurrentTab().LastChanged());
    }
}
