/*
 * Ok and Cancel answer through DialogResult and the Enter and Escape keys. Date is read from and
 * written to the picker and the check box directly; useEmpty_ is the only state the form keeps
 * itself.
 */
using System.Windows.Forms;

namespace Utils.Dialog
{
    /// <summary>
    /// Asks for a date, today unless Date is set. With UseEmpty the user may tick "No date", and
    /// Date is then null.
    /// </summary>
    public class AskDate : Form
    {
        private Button button2;
        private Button button1;
        private DateTimePicker dtDate;
        private CheckBox cbEmpty;
        /// <summary>
        /// required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public AskDate()
        {
            InitializeComponent();
        }

        bool useEmpty_ = false;
        public bool UseEmpty
        {
            // The property is set-only. Setting it to false hides the box again.
            set { useEmpty_ = value; cbEmpty.Visible = value; }
        }

        public DTime Date
        {
            // The time of day is dropped. A ticked box counts only while useEmpty_ is true, so a
            // hidden box never yields null.
            get { return useEmpty_ && cbEmpty.Checked ? null : new DTime(dtDate.Value.Date); }
            set
            {
                // Setting null ticks the box but leaves the picker's date as it was. It reads back
                // as null only if UseEmpty is also true.
                cbEmpty.Checked = value == null;
                if (value != null) dtDate.Value = value.Value;
            }
        }

        /// <summary>
        /// clean up any resources being used.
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
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.dtDate = new System.Windows.Forms.DateTimePicker();
            this.cbEmpty = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(151, 68);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(49, 23);
            this.button2.TabIndex = 3;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(13, 68);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(48, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "Ok";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // dtDate
            // 
            this.dtDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtDate.Location = new System.Drawing.Point(13, 13);
            this.dtDate.Name = "dtDate";
            this.dtDate.Size = new System.Drawing.Size(187, 20);
            this.dtDate.TabIndex = 0;
            this.dtDate.Value = System.DateTime.Today;
            // 
            // cbEmpty
            // 
            this.cbEmpty.AutoSize = true;
            this.cbEmpty.Location = new System.Drawing.Point(13, 42);
            this.cbEmpty.Name = "cbEmpty";
            this.cbEmpty.TabIndex = 1;
            this.cbEmpty.Text = "No date";
            this.cbEmpty.UseVisualStyleBackColor = true;
            this.cbEmpty.Visible = false;
            // 
            // AskDate
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(213, 103);
            this.Controls.Add(this.cbEmpty);
            this.Controls.Add(this.dtDate);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Name = "AskDate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
