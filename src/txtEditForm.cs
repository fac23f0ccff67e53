/*
 * Builds the editor's main window and routes menu commands to the selected EditorTab, which it
 * finds by asking each tab in appTabs whether it is selected. Creating an EditorTab gives it the
 * tab control, the shared context menu, the appTabs list and the form itself. Files load and save
 * either as plain text through File or, when View > Rich Text is checked, through the text box's
 * own LoadFile and SaveFile, so one flag sets the format for both directions. Each load and save
 * calls setLastAccessed on the tab, and on activation the form compares each tab's LastChanged
 * with the file's last write time to offer a reload.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;

namespace TextEditor
{
    /// <summary>
    /// The main window: a menu bar, the line number box at the left and the document tab control
    /// holding one EditorTab page for each open document.
    /// </summary>
    class txtEditForm : Form
    {
        /// <summary>
        /// Hidden while rich text mode is on; its content is redrawn through the current tab's
        /// updateNumberLabel.
        /// </summary>
        internal RichTextBox lineNumberTxt = new RichTextBox();
        internal TabControl documentTabControl = new TabControl();
        internal ContextMenuStrip textBoxMenu = new ContextMenuStrip();
        /// <summary>
        /// The selection handler pairs each entry with a page through its Index, so entries and
        /// pages are expected to stay in step.
        /// </summary>
        internal List<EditorTab> appTabs = new List<EditorTab>();
        /// <summary>
        /// Its checked state is the only rich text flag: IsRichText reads it, and both loading and
        /// saving branch on it.
        /// </summary>
        private ToolStripMenuItem richTextMenuItem = new ToolStripMenuItem("Rich Text");
        private MenuStrip menu = new MenuStrip();

        public txtEditForm()
        {
            this.Text = "Jalmeto Text Editor";
            this.Width = 800;
            this.Height = 600;

            // Docking goes from the last added control to the first, so the filling one comes first.
            this.documentTabControl.Parent = this;
            this.documentTabControl.Dock = DockStyle.Fill;
            this.documentTabControl.SelectedIndexChanged += documentTabControl_SelectedIndexChanged;

            this.lineNumberTxt.Parent = this;
            this.lineNumberTxt.Dock = DockStyle.Left;
            this.lineNumberTxt.Width = 40;
            this.lineNumberTxt.ReadOnly = true;
            this.lineNumberTxt.ScrollBars = RichTextBoxScrollBars.None;
            this.lineNumberTxt.BorderStyle = BorderStyle.None;

            this.menu.Parent = this;
            // File ends up at index 0 and View at 1 on this strip, with New, Open, Save, Save As,
            // Close and Exit at indexes 0 to 5 under File.
            this.MainMenuStrip = this.menu;
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
            fileMenu.DropDownItems.Add("&New", null, newMenuItem_Click);
            fileMenu.DropDownItems.Add("&Open...", null, openMenuItem_Click);
            fileMenu.DropDownItems.Add("&Save", null, saveMenuItem_Click);
            fileMenu.DropDownItems.Add("Save &As...", null, saveAsMenuItem_Click);
            fileMenu.DropDownItems.Add("&Close", null, closeMenuItem_Click);
            fileMenu.DropDownItems.Add("E&xit", null, exitMenuItem_Click);
            ToolStripMenuItem viewMenu = new ToolStripMenuItem("&View");
            viewMenu.DropDownItems.Add(this.richTextMenuItem);
            this.richTextMenuItem.CheckOnClick = true;
            this.richTextMenuItem.CheckedChanged += richTextMenuItem_CheckedChanged;
            this.menu.Items.Add(fileMenu);
            this.menu.Items.Add(viewMenu);

            // Every tab shares this menu; each item acts on whatever CurrentTab returns at click
            // time, not on the box the menu was opened over.
            this.textBoxMenu.Items.Add("Cut", null, cutMenuItem_Click);
            this.textBoxMenu.Items.Add("Copy", null, copyMenuItem_Click);
            this.textBoxMenu.Items.Add("Paste", null, pasteMenuItem_Click);
            this.textBoxMenu.Items.Add("Select All", null, selectAllMenuItem_Click);

            // The EditorTab adds its own page and list entry.
            NewTab();

            // Shown draws the first line numbers; Activated runs the changed-on-disk check.
            this.Shown += txtEditForm_Shown;
            this.Activated += txtEditForm_Activated;
        }

        private EditorTab NewTab()
        {
            return new EditorTab(this.documentTabControl, this.textBoxMenu, this.appTabs, this);
        }

        internal bool IsRichText()
        {
            return this.richTextMenuItem.Checked;
        }

        internal EditorTab CurrentTab()
        {
            // Returns the first tab that reports itself selected, or null from Find if none does.
            return this.appTabs.Find(tab => tab.IsSelected());
        }

        private void txtEditForm_Shown(object sender, EventArgs e)
        {
            CurrentTab().updateNumberLabel();
        }

        private void documentTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (EditorTab tab in appTabs)
            {
                // Only the tab whose Index equals the control's SelectedIndex is marked selected;
                // if SelectedIndex is -1, no tab matches.
                tab.IsSelected(tab.Index() == documentTabControl.SelectedIndex);
            }
        }

        private void richTextMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking redraws the numbers for the current tab, because they may be out of date
            // after being hidden.
            this.lineNumberTxt.Visible = !IsRichText();
            if (!IsRichText())
            {
                CurrentTab().updateNumberLabel();
            }
        }

        internal void OpenFile(string path)
        {
            LoadFile(NewTab(), path);
        }

        private void LoadFile(EditorTab tab, string path)
        {
            tab.FileName(path);
            tab.Title(Path.GetFileName(path));
            // The format follows the menu flag at load time, not the extension: an .rtf file
            // opened with the flag off shows its RTF source as plain text.
            if (IsRichText())
            {
                tab.TextBox().LoadFile(path);
            }
            else
            {
                tab.Text(File.ReadAllText(path));
            }
            // Stamping after the load keeps the activation check from treating the form's own read
            // as an outside change.
            tab.setLastAccessed();
        }

        /// <summary>
        /// Writes to the tab's current FileName, so a name must already be set; Save ensures this
        /// by falling back to Save As when the name is empty.
        /// </summary>
        internal void SaveFile(EditorTab tab)
        {
            if (IsRichText())
            {
                tab.TextBox().SaveFile(tab.FileName());
            }
            else
            {
                File.WriteAllText(tab.FileName(), tab.Text());
            }
            // As in LoadFile, refreshing the stamp stops the form's own write from prompting a
            // reload on the next activation.
            tab.setLastAccessed();
        }

        internal void SaveFileAs(EditorTab tab, string path)
        {
            tab.FileName(path);
            tab.Title(Path.GetFileName(path));
            SaveFile(tab);
        }

        internal void txtEditForm_Activated(object sender, EventArgs e)
        {
            foreach (EditorTab tab in appTabs)
            {
                // An untitled tab's empty FileName makes File.Exists false, so only tabs backed by
                // an existing file are checked; any difference in time counts, earlier or later.
                if (File.Exists(tab.FileName()) && File.GetLastWriteTime(tab.FileName()) != tab.LastChanged())
                {
                    if (MessageBox.Show(tab.Title() + " has changed outside the editor. Reload it?", "Jalmeto Text Editor", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        LoadFile(tab, tab.FileName());
                    }
                    // The stamp is refreshed after either answer, so choosing No keeps the edited
                    // text and the same change is not raised again.
                    tab.setLastAccessed();
                }
            }
        }

        private void newMenuItem_Click(object sender, EventArgs e)
        {
            NewTab();
        }

        private void openMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                OpenFile(dialog.FileName);
            }
        }

        private void saveMenuItem_Click(object sender, EventArgs e)
        {
            // An empty FileName marks a document that was never saved; routing it through Save As
            // guarantees SaveFile a path.
            if (CurrentTab().FileName() == "")
            {
                saveAsMenuItem_Click(sender, e);
            }
            else
            {
                SaveFile(CurrentTab());
            }
        }

        private void saveAsMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            // Cancelling the dialog leaves every tab unchanged.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                SaveFileAs(CurrentTab(), dialog.FileName);
            }
        }

        private void closeMenuItem_Click(object sender, EventArgs e)
        {
            // Mono's tab control fails when the page it removes holds the focus.
            this.documentTabControl.Focus();
            CurrentTab().Remove();
            // There is always a current document: the last one closed leaves a new one.
            if (appTabs.Count == 0)
            {
                NewTab();
            }
            // Calls the selection handler directly so each tab's selected flag matches the control
            // after the removal and any replacement tab.
            documentTabControl_SelectedIndexChanged(this, EventArgs.Empty);
        }

        private void exitMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void cutMenuItem_Click(object sender, EventArgs e)
        {
            CurrentTab().TextBox().Cut();
        }

        private void copyMenuItem_Click(object sender, EventArgs e)
        {
            CurrentTab().TextBox().Copy();
        }

        private void pasteMenuItem_Click(object sender, EventArgs e)
        {
            CurrentTab().TextBox().Paste();
        }

        private void selectAllMenuItem_Click(object sender, EventArgs e)
        {
            CurrentTab().TextBox().SelectAll();
        }
    }
}
