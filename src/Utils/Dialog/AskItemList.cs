/*
 * values_ is a private copy kept in step with the box rows, so a row's index is also its pair's
 * index. AddValues may append to both lists, and Values reads the checked row indices back through
 * that copy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Utils.Dialog
{
    /// <summary>
    /// Lists the titles of the values with check boxes; Values gives the checked pairs, boxed, in
    /// list order.
    /// </summary>
    public class AskItemList : Form
    {
        private Button button2;
        private Button button1;
        private CheckedListBox clbItems;
        /// <summary>
        /// required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        List<KeyValuePair<object, string>> values_;

        public AskItemList(List<KeyValuePair<object, string>> values)
        {
            InitializeComponent();
            // ToList copies the list, so AddValues can append without changing the caller's list.
            values_ = values.ToList();
            foreach (var kv in values) clbItems.Items.Add(kv.Value);
        }

        /// <summary>
        /// Checks the given boxed pairs, matched by key; a pair not among the values is added.
        /// </summary>
        public void AddValues(object[] values)
        {
            // Each element is cast to KeyValuePair<object, string>. Any other element, null
            // included, throws.
            foreach (KeyValuePair<object, string> kv in values)
            {
                // Keys are compared with object.Equals. A boxed int 2 matches a boxed int 2, but
                // int 2 and long 2 do not match.
                int i = values_.FindIndex(x => Equals(x.Key, kv.Key));
                if (i < 0)
                {
                    values_.Add(kv);
                    // Items.Add returns the new row's index. That index equals the pair's index in
                    // values_, because both lists have just grown by one.
                    i = clbItems.Items.Add(kv.Value);
                }
                clbItems.SetItemChecked(i, true);
            }
        }

        public IEnumerable<object> Values
        {
            // OrderBy puts the result in row order. For example, rows 3 and 0 checked give pair 0,
            // then pair 3.
            get { return clbItems.CheckedIndices.Cast<int>().OrderBy(i => i).Select(i => (object)values_[i]).ToList(); }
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
            this.clbItems = new System.Windows.Forms.CheckedListBox();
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
            // clbItems
            // 
            this.clbItems.CheckOnClick = true;
            this.clbItems.Location = new System.Drawing.Point(13, 13);
            this.clbItems.Name = "clbItems";
            this.clbItems.Size = new System.Drawing.Size(267, 199);
            this.clbItems.TabIndex = 0;
            // 
            // AskItemList
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(293, 265);
            this.Controls.Add(this.clbItems);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Name = "AskItemList";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);

        }
    }
}
