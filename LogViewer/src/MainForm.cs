/*
 * Main window that lists the items of one log file in four columns, keeping only those that pass
 * the checked levels and the search box text. The file, view and level commands are all handed to
 * the LogFileController, and none of them changes the screen directly. The form only updates its
 * display when the controller raises LogFileModified. That event is marshalled onto the UI thread,
 * and then the file is stored, the menu checks are reset and the list is rebuilt. Typing in the
 * search box rebuilds the list at once from the stored file. Double-clicking an item opens it in a
 * window of its own.
 */
namespace LogViewer
{
    #region Using

    using System;
    using System.Windows.Forms;

    using RALDATIA.WinForm;

    #endregion Using

    /// <summary>
    /// Lists the items of one log file that the level filter and the search text let through.
    /// </summary>
    public class MainForm : Form
    {
        #region Components

        private System.ComponentModel.IContainer components = null;

        private MenuStrip menuStrip;

        private ToolStripMenuItem fileMenuItem;

        private ToolStripMenuItem openMenuItem;

        private ToolStripMenuItem reloadMenuItem;

        private ToolStripMenuItem closeMenuItem;

        private ToolStripMenuItem exitMenuItem;

        private ToolStripMenuItem viewMenuItem;

        private ToolStripMenuItem refreshMenuItem;

        private ToolStripMenuItem clearMenuItem;

        private ToolStripMenuItem levelMenuItem;

        private ToolStripMenuItem debugMenuItem;

        private ToolStripMenuItem infoMenuItem;

        private ToolStripMenuItem warningMenuItem;

        private ToolStripMenuItem errorMenuItem;

        private ToolStripMenuItem fatalMenuItem;

        private TextBox searchTextBox;

        private ListView listView;

        private ColumnHeader levelColumnHeader;

        private ColumnHeader dateColumnHeader;

        private ColumnHeader loggerColumnHeader;

        private ColumnHeader messageColumnHeader;

        #endregion Components

        #region Variables

        /// <summary>
        /// Owns the level filter, the loading and reloading of the file, and the LogFileModified
        /// event. The form keeps no filter state of its own and always asks this object.
        /// </summary>
        private readonly LogFileController _controller = new LogFileController();

        /// <summary>
        /// Stays null until the first LogFileModified arrives, so ShowItems must cope with null and
        /// shows an empty list in that case.
        /// </summary>
        private LogFile _logFile;

        #endregion Variables

        #region Constructors

        public MainForm()
        {
            InitializeComponent();

            // Each Level entry carries its Filter bit in Tag. ShowLevels and OnLevelClick both
            // cast Tag back to Filter, so the tags must be set before the first ShowLevels call.
            debugMenuItem.Tag = Filter.Debug;
            infoMenuItem.Tag = Filter.Infos;
            warningMenuItem.Tag = Filter.Warning;
            errorMenuItem.Tag = Filter.Error;
            fatalMenuItem.Tag = Filter.Fatal;
            ShowLevels();

            _controller.LogFileModified += OnLogFileModified;
        }

        #endregion Constructors

        #region Methods

        #region Private

        /// <summary>
        /// Every entry in the Level menu must be a ToolStripMenuItem whose Tag holds a Filter. A
        /// separator or an untagged entry would make the cast fail.
        /// </summary>
        private void ShowLevels()
        {
            foreach (ToolStripMenuItem menuItem in levelMenuItem.DropDownItems)
            {
                menuItem.Checked = _controller.IsFilter((Filter)menuItem.Tag);
            }
        }

        /// <summary>
        /// Rebuilds the whole list from scratch, with no incremental update. BeginUpdate and
        /// EndUpdate hold back redrawing, so that a file of thousands of items repaints once
        /// instead of once per Add.
        /// </summary>
        private void ShowItems()
        {
            listView.BeginUpdate();
            listView.Items.Clear();
            if (_logFile != null)
            {
                foreach (LogItem logItem in _logFile.LogItems)
                {
                    if (_controller.IsVisible(logItem, searchTextBox.Text))
                    {
                        // The item's Array supplies the cells in column order. Tag keeps the
                        // LogItem so that a double-click can open it without looking it up again.
                        listView.Items.Add(new ListViewItem(logItem.Array) { Tag = logItem });
                    }
                }
            }
            listView.EndUpdate();
        }

        #endregion Private

        #region Events

        /// <summary>
        /// Raised on the timer's thread when the file grows, so it is handed to the UI thread.
        /// </summary>
        private void OnLogFileModified(object sender, LogFile logFile)
        {
            // Storing the file inside the invoked delegate means _logFile is only written on the
            // UI thread, the same thread on which ShowItems and OnSearchTextChanged read it.
            this.InvokeIfRequired(() =>
            {
                _logFile = logFile;
                ShowLevels();
                ShowItems();
            });
        }

        private void OnOpenClick(object sender, EventArgs e)
        {
            using (var openFileDialog = new OpenFileDialog { Filter = "Log files (*.xlog)|*.xlog|All files (*.*)|*.*" })
            {
                if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Nothing is shown here. The list fills when the controller raises
                    // LogFileModified and OnLogFileModified runs.
                    _controller.OpenLogFile(openFileDialog.FileName);
                }
            }
        }

        private void OnReloadClick(object sender, EventArgs e)
        {
            _controller.Reload();
        }

        private void OnCloseClick(object sender, EventArgs e)
        {
            _controller.Close();
        }

        private void OnExitClick(object sender, EventArgs e)
        {
            Close();
        }

        private void OnRefreshClick(object sender, EventArgs e)
        {
            _controller.Refresh();
        }

        private void OnClearClick(object sender, EventArgs e)
        {
            _controller.Clear();
        }

        private void OnLevelClick(object sender, EventArgs e)
        {
            // This handler is shared by all five level entries and tells them apart only by the
            // Tag of the sender. The check marks change when OnLogFileModified calls ShowLevels,
            // not here.
            _controller.ToggleFilter((Filter)((ToolStripMenuItem)sender).Tag);
        }

        private void OnSearchTextChanged(object sender, EventArgs e)
        {
            // The list is filtered again on every keystroke against the already loaded items, and
            // the file is not reread.
            ShowItems();
        }

        private void OnListViewDoubleClick(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one item can be selected. The detail window is
            // modeless and owned by this form.
            if (listView.SelectedItems.Count > 0)
            {
                new LogItemForm((LogItem)listView.SelectedItems[0].Tag).Show(this);
            }
        }

        #endregion Events

        #endregion Methods

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                {
                    components.Dispose();
                }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docking follows the order of Controls.Add. The list view goes in first, so it fills what
        /// is left after the search box and the menu strip have docked at the top.
        /// </summary>
        private void InitializeComponent()
        {
            menuStrip = new System.Windows.Forms.MenuStrip();
            fileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            openMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            reloadMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            closeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            exitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            viewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            refreshMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            clearMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            levelMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            debugMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            infoMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            warningMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            errorMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            fatalMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            searchTextBox = new System.Windows.Forms.TextBox();
            listView = new System.Windows.Forms.ListView();
            levelColumnHeader = new System.Windows.Forms.ColumnHeader();
            dateColumnHeader = new System.Windows.Forms.ColumnHeader();
            loggerColumnHeader = new System.Windows.Forms.ColumnHeader();
            messageColumnHeader = new System.Windows.Forms.ColumnHeader();
            menuStrip.SuspendLayout();
            SuspendLayout();

            // menuStrip
            menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { fileMenuItem, viewMenuItem, levelMenuItem });
            menuStrip.Location = new System.Drawing.Point(0, 0);
            menuStrip.Name = "menuStrip";
            menuStrip.Size = new System.Drawing.Size(900, 24);
            menuStrip.TabIndex = 0;

            // fileMenuItem
            fileMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { openMenuItem, reloadMenuItem, closeMenuItem, exitMenuItem });
            fileMenuItem.Name = "fileMenuItem";
            fileMenuItem.Text = "&File";

            // openMenuItem
            openMenuItem.Name = "openMenuItem";
            openMenuItem.Text = "&Open...";
            openMenuItem.Click += OnOpenClick;

            // reloadMenuItem
            reloadMenuItem.Name = "reloadMenuItem";
            reloadMenuItem.Text = "&Reload";
            reloadMenuItem.Click += OnReloadClick;

            // closeMenuItem
            closeMenuItem.Name = "closeMenuItem";
            closeMenuItem.Text = "&Close";
            closeMenuItem.Click += OnCloseClick;

            // exitMenuItem
            exitMenuItem.Name = "exitMenuItem";
            exitMenuItem.Text = "E&xit";
            exitMenuItem.Click += OnExitClick;

            // viewMenuItem
            viewMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { refreshMenuItem, clearMenuItem });
            viewMenuItem.Name = "viewMenuItem";
            viewMenuItem.Text = "&View";

            // refreshMenuItem
            refreshMenuItem.Name = "refreshMenuItem";
            refreshMenuItem.Text = "&Refresh";
            refreshMenuItem.Click += OnRefreshClick;

            // clearMenuItem
            clearMenuItem.Name = "clearMenuItem";
            clearMenuItem.Text = "&Clear";
            clearMenuItem.Click += OnClearClick;

            // levelMenuItem
            levelMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { debugMenuItem, infoMenuItem, warningMenuItem, errorMenuItem, fatalMenuItem });
            levelMenuItem.Name = "levelMenuItem";
            levelMenuItem.Text = "&Level";

            // debugMenuItem
            debugMenuItem.Name = "debugMenuItem";
            debugMenuItem.Text = "&Debug";
            debugMenuItem.Click += OnLevelClick;

            // infoMenuItem
            infoMenuItem.Name = "infoMenuItem";
            infoMenuItem.Text = "&Info";
            infoMenuItem.Click += OnLevelClick;

            // warningMenuItem
            warningMenuItem.Name = "warningMenuItem";
            warningMenuItem.Text = "&Warning";
            warningMenuItem.Click += OnLevelClick;

            // errorMenuItem
            errorMenuItem.Name = "errorMenuItem";
            errorMenuItem.Text = "&Error";
            errorMenuItem.Click += OnLevelClick;

            // fatalMenuItem
            fatalMenuItem.Name = "fatalMenuItem";
            fatalMenuItem.Text = "&Fatal";
            fatalMenuItem.Click += OnLevelClick;

            // searchTextBox
            searchTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            searchTextBox.Location = new System.Drawing.Point(0, 24);
            searchTextBox.Name = "searchTextBox";
            searchTextBox.Size = new System.Drawing.Size(900, 20);
            searchTextBox.TabIndex = 1;
            searchTextBox.TextChanged += OnSearchTextChanged;

            // listView
            listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { levelColumnHeader, dateColumnHeader, loggerColumnHeader, messageColumnHeader });
            listView.Dock = System.Windows.Forms.DockStyle.Fill;
            listView.FullRowSelect = true;
            listView.HideSelection = false;
            listView.Location = new System.Drawing.Point(0, 44);
            listView.MultiSelect = false;
            listView.Name = "listView";
            listView.Size = new System.Drawing.Size(900, 556);
            listView.TabIndex = 2;
            listView.View = System.Windows.Forms.View.Details;
            listView.DoubleClick += OnListViewDoubleClick;

            // levelColumnHeader
            levelColumnHeader.Text = "Level";
            levelColumnHeader.Width = 70;

            // dateColumnHeader
            dateColumnHeader.Text = "Date";
            dateColumnHeader.Width = 150;

            // loggerColumnHeader
            loggerColumnHeader.Text = "Logger";
            loggerColumnHeader.Width = 200;

            // messageColumnHeader
            messageColumnHeader.Text = "Message";
            messageColumnHeader.Width = 460;

            // MainForm
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(900, 600);
            Controls.Add(listView);
            Controls.Add(searchTextBox);
            Controls.Add(menuStrip);
            MainMenuStrip = menuStrip;
            Name = "MainForm";
            Text = "Log Viewer";
            menuStrip.ResumeLayout(false);
            menuStrip.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion Windows Form Designer generated code
    }
}
