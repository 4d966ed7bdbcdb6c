/*
 * Shows one LogItem in a tool window as one labelled, tab-separated line per field, coloured by
 * its level. The constructor builds the text once into _content, and the TextChanged handler
 * writes that text back after every edit, so the box takes keys but its content stays fixed.
 * Window state is restored from application settings on load and stored back on close, and tab
 * stops are set through a Win32 message once the text box handle exists.
 */
namespace LogViewer
{
    #region Using

    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using RALDATIA.WINAPI;
    using RALDATIA.WinForm;

    #endregion Using

    public class LogItemForm : Form
    {
        #region Constants

        private const int EM_SETTABSTOPS = 0x00CB;

        #endregion Constants

        #region Components

        private System.ComponentModel.IContainer components = null;

        private TextBox textBox;

        #endregion Components

        #region Variables

        /// <summary>
        /// Holds the full text built by the constructor; OnTextChanged restores the box from it.
        /// </summary>
        private readonly string _content;

        #endregion Variables

        #region Constructors

        public LogItemForm()
        {
            InitializeComponent();
        }

        public LogItemForm(LogItem logItem)
            : this()
        {
            // Each line is a label, a tab and the value, so the tab stops set in OnLoad line the
            // values up in one column.
            _content += "->Level:\t" + GetString(logItem.Level) + Environment.NewLine;
            _content += "->Date:\t" + GetString($"{logItem.DateTime.ToShortDateString()}-{logItem.DateTime.ToLongTimeString()}") + Environment.NewLine;
            _content += "->Logger:\t" + GetString(logItem.Logger) + Environment.NewLine;
            _content += "->Thread:\t" + GetString(logItem.Thread) + Environment.NewLine;
            _content += "->Domain:\t" + GetString(logItem.Domain) + Environment.NewLine;
            _content += "->UserName:\t" + GetString(logItem.Username) + Environment.NewLine;
            _content += "->Content:\t" + GetString(logItem.Content) + Environment.NewLine;
            _content += "->Message:\t" + GetString(logItem.Message) + Environment.NewLine;
            _content += "->Exception:\t" + GetString(logItem.Exception) + Environment.NewLine;

            // separator
            _content += Environment.NewLine;

            // Location fields taken from the event's properties follow after an empty line.
            _content += "->File Name:\t" + GetString(logItem.FileName) + Environment.NewLine;
            _content += "->Class Name:\t" + GetString(logItem.ClassName) + Environment.NewLine;
            _content += "->Method Name:\t" + GetString(logItem.MethodName) + Environment.NewLine;
            _content += "->Line Number:\t" + GetString(logItem.LineNumber) + Environment.NewLine;

            textBox.Text = _content;
            // A zero-length selection at the end leaves no text highlighted and puts the caret
            // after the last line.
            textBox.Select(textBox.Text.Length, 0);
            textBox.ForeColor = GetColor(logItem.Level);
        }

        #endregion Constructors

        #region Methods

        #region Private

        private string GetString(string text)
        {
            // Null or empty values show as the word null; others are trimmed, so a message ending
            // in line breaks adds no blank lines.
            return String.IsNullOrEmpty(text) ? "null" : text.Trim();
        }

        private Color GetColor(string level)
        {
            switch (level)
            {
                case "DEBUG":
                    return Color.Gray;

                case "WARN":
                    return Color.Orange;

                case "ERROR":
                    return Color.Red;

                case "FATAL":
                    return Color.DarkViolet;

                default:
                    // INFO and any unknown level are shown in black.
                    return Color.Black;
            }
        }

        #endregion Private

        #region Events

        private void OnLoad(Object sender, EventArgs e)
        {
            // get states
            string windowStates = Properties.Settings.Default.LogItemForm;
            // Nothing is stored before the window first closes, so the designer size is used until
            // then.
            if (!string.IsNullOrEmpty(windowStates))
            {
                // restore states
                WindowStatesPersistence.RestoreStates(windowStates, this);
            }
            // Centering runs after the restore, so the window opens over its parent; the tab-stop
            // message below needs the text box handle, which exists once the form loads.
            CenterToParent();
            // set tabstops
            User32.SendMessage(textBox.Handle, EM_SETTABSTOPS, 3, new[] { 60, 60, 60 });
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // save states
            Properties.Settings.Default.LogItemForm = WindowStatesPersistence.GetStates(this);
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            // Any edit, typed or pasted, is replaced by _content, keeping the text fixed without
            // making the box read-only.
            textBox.Text = _content;
            textBox.Select(textBox.Text.Length, 0);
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
        /// Tab and Enter go into the box instead of moving focus, though OnTextChanged discards
        /// what they insert.
        /// </summary>
        private void InitializeComponent()
        {
            textBox = new System.Windows.Forms.TextBox();
            SuspendLayout();
            
            // textBox
            textBox.AcceptsReturn = true;
            textBox.AcceptsTab = true;
            textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            textBox.Location = new System.Drawing.Point(0, 0);
            textBox.Multiline = true;
            textBox.Name = "textBox";
            textBox.Size = new System.Drawing.Size(665, 679);
            textBox.TabIndex = 0;
            textBox.TextChanged += OnTextChanged;
            
            // LogItemForm
            AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(665, 679);
            Controls.Add(textBox);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LogItemForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Log Item";
            FormClosing += OnFormClosing;
            Load += OnLoad;
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion Windows Form Designer generated code
    }
}
