/*
 * The titles are shown in the order given, and the list is kept so that the selected row index
 * maps straight back to its pair. Ok and Cancel answer through DialogResult.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Utils.Dialog
{
    /// <summary>
    /// Lists the titles of the values and asks for one; PairValue is the chosen pair.
    /// </summary>
    public class AskItem : Form
    {
        private Button button2;
        private Button button1;
        private ListBox lbItems;
        /// <summary>
        /// required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        List<KeyValuePair<object, string>> values_;

        public AskItem(List<KeyValuePair<object, string>> values)
        {
            InitializeComponent();
            // The list is held by reference, not copied. Row indices match its pairs only while
            // the caller leaves it unchanged.
            values_ = values;
            foreach (var kv in values) lbItems.Items.Add(kv.Value);
            // An empty list leaves no row selected.
            if (values.Count > 0) lbItems.SelectedIndex = 0;
        }

        public KeyValuePair<object, string> PairValue
        {
            // With no row selected, the result is the default pair, whose key and title are both
            // null.
            get { return lbItems.SelectedIndex < 0 ? new KeyValuePair<object, string>() : values_[lbItems.SelectedIndex]; }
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
            this.lbItems = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(231, 230);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(49, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(13, 230);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(48, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "Ok";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // lbItems
            // 
            this.lbItems.Location = new System.Drawing.Point(13, 13);
            this.lbItems.Name = "lbItems";
            this.lbItems.Size = new System.Drawing.Size(267, 199);
            this.lbItems.TabIndex = 0;
            // 
            // AskItem
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(293, 265);
            this.Controls.Add(this.lbItems);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Name = "AskItem";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);

        }
    }
}
