/*
 * Shows progress in a window with a main bar, an optional sub bar, a text label, Stop and Close
 * buttons and an optional log box. Each setter updates a control and then calls
 * Application.DoEvents. That lets the window repaint and handle button clicks while the caller
 * keeps working on the same thread. Stop raises a flag that the caller polls through NeedToStop,
 * and reaching the main bar's maximum enables Close. The IProgress members route to the same
 * setters, with Message throttled by RefreshStep.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Timers;

namespace Utils.UI
{
    public class ProgressForm : Form, IProgressForm, DBMapper.IProgress
    {
        /// <summary>
        /// When set, Message updates the label only on values divisible by it or after a jump of at
        /// least that size. When null, the label is updated on every call.
        /// </summary>
        public int? RefreshStep = null;
        public bool UseLog
        {
            get { return useLog_; }
            set { useLog_ = value; refreshLog(); }
        }
        bool useLog_ = false;

        void refreshLog()
        {
            // The assignment inside the condition both shows or hides the log box and picks the
            // sizing. Shown, the form grows to 50 px below the box. Hidden, the client area ends
            // at the box's top, cutting it off.
            if (teLog.Visible = useLog_)
                Height = teLog.Bottom + 50;
            else
                ClientSize = new Size(ClientSize.Width, teLog.Top);
        }
        /// <summary>
        /// Main bar value from before the latest SetProgress call, compared against the current
        /// value in Message.
        /// </summary>
        int previousValue = 0;
        private System.ComponentModel.IContainer components = null;
        private Label lblTitle;
        private ProgressBar pbProgress;
        private Button btnStop;
        private Button btnClose;
        private ProgressBar subProgress;
        private TextBox teLog;

        public ProgressForm()
        {
            this.InitializeComponent();
            // Applies the initial log layout; with UseLog false the log box is hidden.
            refreshLog();
        }
        public void Start()
        {
            // Close stays disabled until SetProgress reaches the maximum.
            btnStop.Enabled = true;
            btnClose.Enabled = false;
            Application.DoEvents();
        }
        public void SetTitle(String title, params object[] args)
        {
            Text = args == null || args.Length == 0 ? title : String.Format(title, args);
            Application.DoEvents();
        }

        public void SetText(String text, params object[] args)
        {
            lblTitle.Text = args == null || args.Length == 0 ? text : String.Format(text, args);
            Application.DoEvents();
        }

        public void SetRange(int min, int max)
        {
            pbProgress.Minimum = min;
            pbProgress.Maximum = max;
            // Starts the bar at the new minimum.
            pbProgress.Value = min;
            Application.DoEvents();
        }

        public void SetSubRange(int min, int max)
        {
            subProgress.Minimum = min;
            subProgress.Maximum = max;
            subProgress.Value = min;
            Application.DoEvents();
        }

        public void SetProgress(int val)
        {
            // Values outside Minimum..Maximum make ProgressBar throw ArgumentOutOfRangeException.
            previousValue = pbProgress.Value;
            pbProgress.Value = val;
            if (val == pbProgress.Maximum)
            {
                btnStop.Enabled = false;
                btnClose.Enabled = true;
            }
            Application.DoEvents();
        }

        public void SetSubProgress(int val)
        {
            subProgress.Value = val;
            Application.DoEvents();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        bool stop_ = false;
        private void btnStop_Click(object sender, EventArgs e)
        {
            stop_ = true;
        }
        public bool NeedToStop
        {
            // Reading clears the flag, so each Stop click is reported to one read only.
            get { bool stop = stop_; stop_ = false; return stop; }
        }

        #region IProgressForm Members

        public void Stop()
        {
            Close();
            Application.DoEvents();
        }
        #endregion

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
            this.lblTitle = new System.Windows.Forms.Label();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.subProgress = new System.Windows.Forms.ProgressBar();
            this.teLog = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(0, 24);
            this.lblTitle.TabIndex = 0;
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(3, 60);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(531, 23);
            this.pbProgress.TabIndex = 1;
            // 
            // btnStop
            // 
            this.btnStop.Location = new System.Drawing.Point(335, 124);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(75, 23);
            this.btnStop.TabIndex = 2;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // btnClose
            // 
            this.btnClose.Enabled = false;
            this.btnClose.Location = new System.Drawing.Point(431, 124);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // subProgress
            // 
            this.subProgress.BackColor = System.Drawing.SystemColors.Control;
            this.subProgress.ForeColor = System.Drawing.Color.Red;
            this.subProgress.Location = new System.Drawing.Point(3, 89);
            this.subProgress.Name = "subProgress";
            this.subProgress.Size = new System.Drawing.Size(531, 15);
            this.subProgress.TabIndex = 4;
            this.subProgress.Visible = false;
            // 
            // teLog
            // 
            this.teLog.Location = new System.Drawing.Point(3, 153);
            this.teLog.Multiline = true;
            this.teLog.Name = "teLog";
            this.teLog.ReadOnly = true;
            this.teLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.teLog.Size = new System.Drawing.Size(531, 160);
            this.teLog.TabIndex = 5;
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(541, 325);
            this.ControlBox = false;
            this.Controls.Add(this.teLog);
            this.Controls.Add(this.subProgress);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.lblTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ProgressForm";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #region IProgress Members

        /// <summary>
        /// Closes the form and always reports true.
        /// </summary>
        public bool Abort()
        {
            Stop();
            return true;
        }

        public void Title(string title)
        {
            SetTitle(title);
        }

        public void Message(string text)
        {
            // With RefreshStep 10 and value 20, the label updates. With value 23 after a previous
            // value of 12, the jump of 11 updates it. With value 23 after 20, the update is
            // skipped.
            if (!RefreshStep.HasValue || pbProgress.Value % RefreshStep.Value == 0
                || pbProgress.Value - previousValue >= RefreshStep.Value)
                SetText(text);
        }
        public void Log(string text)
        {
            // Each entry is prefixed with CRLF, so the log begins with an empty line. Entries are
            // dropped while UseLog is false.
            if (UseLog)
                teLog.Text += "\r\n" + text;
        }
        public void Range(int min, int max)
        {
            SetRange(min, max);
        }

        public void Progress(int value)
        {
            SetProgress(value);
        }

        public bool SubProgress
        {
            // Write-only; it only shows or hides the sub bar.
            set { subProgress.Visible = value; }
        }
        #endregion
    }
}
