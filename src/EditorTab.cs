/*
 * Each EditorTab builds one document page in the shared document TabControl. The page holds a
 * nested, bottom-aligned TabControl with a "Code" page for a rich text box and a "Web" page for a
 * WebBrowser. The constructor adds the instance to the shared tab list, selects its page and sets
 * the selected flag to false on every other tab in that list. Scrolling the text box or returning
 * to the Code page rebuilds the main form's line-number box, and that rebuild also pads the text
 * with trailing newlines.
 */
using RichTextBoxPrintCtrl;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;

namespace TextEditor
{
    class EditorTab
    {
        private TabControl documentTabControl;
        private TabControl htmlTabControl = new TabControl();
        private TabPage tab = new TabPage();
        private TabPage textTab = new TabPage();
        private TabPage htmlTab = new TabPage();
        private RichTextBoxPrintCtrl.RichTextBoxPrintCtrl text = new RichTextBoxPrintCtrl.RichTextBoxPrintCtrl();
        private WebBrowser browser = new WebBrowser();
        /// <summary>
        /// Starts true for a new tab; checkSelected sets it false on every other tab in the list
        /// when a newer tab is constructed.
        /// </summary>
        private bool selected = true;
        /// <summary>
        /// An empty name means the document has no file yet, and the Web page refuses to show it.
        /// </summary>
        private string fileName = "";
        /// <summary>
        /// Only setLastAccessed assigns this, from the file's last write time; until then it keeps
        /// the default DateTime.
        /// </summary>
        private System.DateTime lastChanged;
        private ContextMenuStrip textBoxMenu;
        private List<EditorTab> appTabs;
        private txtEditForm mainForm;

        public EditorTab(TabControl tempTabControl, ContextMenuStrip inTextBoxMenu, List<EditorTab> inAppTabs, txtEditForm inMainForm)
        {
            mainForm = inMainForm;
            this.Title("Untitled Document");
            this.appTabs = inAppTabs;
            this.documentTabControl = tempTabControl;
            this.text.Parent = this.textTab;
            this.text.Dock = DockStyle.Fill;
            this.text.AcceptsTab = true;
            this.text.WordWrap = false;
            this.text.BorderStyle = BorderStyle.None;

            this.browser.Parent = this.htmlTab;
            this.browser.Dock = DockStyle.Fill;

            this.documentTabControl.TabPages.Add(this.tab);

            this.htmlTabControl.Parent = tab;
            this.htmlTabControl.Dock = DockStyle.Fill;
            this.htmlTabControl.Alignment = TabAlignment.Bottom;
            this.htmlTabControl.TabPages.Add(this.textTab);
            this.textTab.Text = "Code";

            this.htmlTabControl.TabPages.Add(this.htmlTab);
            this.htmlTab.Text = "Web";

            this.appTabs.Add(this);
            this.textBoxMenu = inTextBoxMenu;
            this.text.ContextMenuStrip = textBoxMenu;

            // Index only finds the page because it was added to the document TabControl above;
            // otherwise IndexOf would return -1.
            this.documentTabControl.SelectedIndex = Index();
            
            //add scroll event
            this.text.VScroll += this.text_VScroll;

            documentTabControl.SelectTab(tab);
            this.checkSelected();

            // The handler is attached last, once both inner pages exist.
            htmlTabControl.Selected += htmlTabControl_Selected;

        }

        /// <summary>
        /// Picking the Web page loads the saved file into the browser and hides the line numbers.
        /// Picking Code shows them again and redraws them.
        /// </summary>
        private void htmlTabControl_Selected(object sender, TabControlEventArgs e)
        {
            if (htmlTabControl.SelectedTab == htmlTab)
            {
                if (this.fileName != "")
                {
                    this.browser.Navigate(this.fileName);
                    mainForm.lineNumberTxt.Visible = false;
                }
                else
                {
                    MessageBox.Show("The document must be saved prior to viewing in the browser.", "Jalmeto Text Editor");
                    // Selecting Code here raises Selected again, so the else branch runs and
                    // restores the line numbers.
                    htmlTabControl.SelectTab(textTab);
                }
            }
            else
            {
                // The number box stays hidden in rich-text mode, but the numbers are still rebuilt
                // below.
                if (!mainForm.IsRichText())
                {
                    mainForm.lineNumberTxt.Visible = true;
                }
                this.updateNumberLabel();
            }
        }

        private void checkSelected()
        {
            foreach (EditorTab tab in appTabs)
            {
                if (tab != this)
                {
                    tab.IsSelected(false);
                }
            }
        }

        /// <summary>
        /// Storing a new name leaves lastChanged unchanged; only setLastAccessed reloads it from
        /// disk.
        /// </summary>
        internal void FileName(string tempFileName)
        {
            this.fileName = tempFileName;
            this.LastChanged();
        }

        internal void setLastAccessed()
        {
            this.lastChanged = System.IO.File.GetLastWriteTime(this.fileName);
        }

        internal System.DateTime LastChanged()
        {
            return this.lastChanged;
        }

        internal string FileName()
        {
            return this.fileName;
        }

        internal bool IsSelected()
        {
            return this.selected;
        }

        /// <summary>
        /// When set to true, the line-number box is redrawn for this tab's text.
        /// </summary>
        internal void IsSelected(bool tempSelected)
        {
            this.selected = tempSelected;
            //only update number labels if this tab is selected. Do not do so if this isn't the
            //selected tab, and another tab is calling this method.
            if (this.selected)
            {
                updateNumberLabel();
            }
        }

        /// <summary>
        /// The page is only detached and dropped from the shared list; its controls are not
        /// disposed here.
        /// </summary>
        internal void Remove()
        {
            documentTabControl.TabPages.Remove(this.tab);
            appTabs.Remove(this);
        }

        internal int Index()
        {
            return this.documentTabControl.TabPages.IndexOf(this.tab);
        }
        internal void Title(string tabTitle)
        {
            this.tab.Text = tabTitle;
        }
        internal string Title()
        {
            return this.tab.Text;
        }
        internal RichTextBoxPrintCtrl.RichTextBoxPrintCtrl TextBox()
        {
            return this.text;
        }
        internal string Text()
        {
            return this.text.Text;
        }
        internal void Text(string newText)
        {
            this.text.Text = newText;
        }

        internal TabPage Tab()
        {
            return this.tab;
        }

        internal void text_VScroll(object sender, System.EventArgs e)
        {
            updateNumberLabel();
        }

        internal WebBrowser Browser()
        {
            return this.browser;
        }

        internal void updateNumberLabel()
        {
            mainForm.lineNumberTxt.Text = "";

            Point pos = new Point(0, this.text.Height);
            int Last_Index = this.text.GetCharIndexFromPosition(pos);

            int Last_Line = this.text.GetLineFromCharIndex(Last_Index) + 1;

            // Integer cast truncates, so a partly visible line at the bottom is not counted.
            int heightOfTxtBox = (int)(this.text.ClientRectangle.Height / this.text.Font.GetHeight());

            //create line numbers going upwards
            bool lastLineCorrect = false;
            // Runs only when the bottom line is past the first screenful. Each number is
            // prepended, so the text ends up in ascending order from top to bottom.
            for (int i = Last_Line; i != Last_Line - heightOfTxtBox && Last_Line - heightOfTxtBox > 0; i--)
            {
                lastLineCorrect = true;
                mainForm.lineNumberTxt.Text = i + "\n" + mainForm.lineNumberTxt.Text;
            }
            
            //create line numbers going downwards from last_line at bottom of box
            if (!lastLineCorrect)
            {
                // Fallback for short or top-scrolled text: numbers from 1, with one extra line to
                // cover a partial row.
                for (int i = 1; i <= heightOfTxtBox + 1; i++)
                {
                    mainForm.lineNumberTxt.Text += i + "\n";
                }
            }

           //if the last two chars in the code box is not a \n, add it!
            int selectStart = text.SelectionStart;
            // Looks at the end of the whole text, so the padding is added once and not again
            // each time the caret reaches the end.
            if (!text.Text.EndsWith("\n\n"))
            {
                if (text.Text.EndsWith("\n"))
                {
                    text.AppendText("\n");
                }
                else
                {
                    // Appending moves the caret, so the selection start saved earlier is put
                    // back below.
                    text.AppendText("\n\n");
                }
                text.Select(selectStart, 0);
            }
        }

    }
}
