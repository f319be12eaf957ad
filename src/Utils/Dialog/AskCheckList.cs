/*
 * Shows a grid where the user ticks items from a list of KeyItem entries and can attach a text to
 * each ticked item. The constructor adds one row per source item and stores the KeyItem in the
 * row's Tag, so CheckedValues and Texts can map ticked rows back to Ids. The text column is
 * visible only when a text dictionary is passed. Double-clicking the text cell of a ticked row
 * opens AskText to edit it. The Ok and Cancel buttons set the DialogResult the caller reads after
 * showing the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Utils.Dialog
{
    public class AskCheckList : Form
    {
        private Button button2;
        private Button button1;
        private DataGridView gv;
        private DataGridViewCheckBoxColumn cCheck;
        private DataGridViewTextBoxColumn cTitle;
        private DataGridViewTextBoxColumn cText;
        /// <summary>
        /// required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// An item starts ticked when its Id is in checkedItems. Its text cell is filled only when
        /// the item is ticked and also has an entry in hasText. Items with no hasText entry get a
        /// grey text cell. With checkedItems null, every row starts unticked.
        /// </summary>
        public AskCheckList(KeyItem[] source, int[] checkedItems, Dictionary<int,string> hasText = null)
        {
            InitializeComponent();
            foreach (KeyItem ki in source)
            {
                int ind = gv.Rows.Add();
                gv[cTitle.Index, ind].Value = ki.Name;
                // The check cell always gets a bool here, which CheckedValues, Texts and the
                // double-click handler later cast without a null check.
                gv[cCheck.Index, ind].Value = checkedItems != null && checkedItems.Contains(ki.Id);
                gv[cText.Index, ind].Value = (checkedItems != null && checkedItems.Contains(ki.Id) && hasText != null && hasText.ContainsKey(ki.Id))
                    ? hasText[ki.Id] : "";
                if (hasText == null || !hasText.ContainsKey(ki.Id))
                    gv[cText.Index, ind].Style.BackColor = System.Drawing.Color.LightGray;
                gv.Rows[ind].Tag = ki;
            }
            cText.Visible = hasText != null;
        }

        /// <summary>
        /// Walks the rows in grid order and collects the Ids of ticked rows. For example, rows with
        /// Ids 5, 7 and 9 where only the last two are ticked give {7, 9}. An empty source gives an
        /// empty array.
        /// </summary>
        public int[] CheckedValues
        {
            get
            {
                List<int> rr = new List<int>();
                foreach (DataGridViewRow row in gv.Rows)
                {
                    bool check = (bool)row.Cells[cCheck.Index].Value;
                    if (check)
                    {
                        KeyItem ki = (row.Tag as KeyItem);
                        rr.Add(ki.Id);
                    }
                }
                return rr.ToArray();
            }
        }

        /// <summary>
        /// Get result as Dictionary of (key Id,value Text) 
        /// </summary> 
        public Dictionary<int, string> Texts
        {
            get
            {
                // Only ticked rows appear. A ticked item that had no hasText entry maps to an
                // empty string, because its cell was filled with "".
                Dictionary<int, string> rr = new Dictionary<int, string>();
                foreach (DataGridViewRow row in gv.Rows)
                {
                    bool check = (bool)row.Cells[cCheck.Index].Value;
                    if (check)
                    {
                        KeyItem ki = (row.Tag as KeyItem);
                        rr[ki.Id] = row.Cells[cText.Index].Value as String;
                    }
                }
                return rr;
            }

        }
        /// <summary>
        /// Text cells are read-only in the grid, so this handler is the only way to edit them. It
        /// acts only on data rows (the header has RowIndex -1), in the text column, of a ticked
        /// row. The old text is kept unless the dialog returns OK.
        /// </summary>
        private void gv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == cText.Index)
                if ((bool)gv.Rows[e.RowIndex].Cells[cCheck.Index].Value)
                {
                    AskText f = new AskText();
                    f.Value = gv.Rows[e.RowIndex].Cells[cText.Index].Value as String;
                    if (f.ShowDialog() == DialogResult.OK)
                    {
                        gv.Rows[e.RowIndex].Cells[cText.Index].Value = f.Value;
                    }
                    f.Dispose();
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
            this.gv = new System.Windows.Forms.DataGridView();
            this.cCheck = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.cTitle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.gv)).BeginInit();
            this.SuspendLayout();
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(231, 310);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(49, 23);
            this.button2.TabIndex = 9;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(13, 310);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(48, 23);
            this.button1.TabIndex = 8;
            this.button1.Text = "Ok";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // gv
            // 
            this.gv.AllowUserToAddRows = false;
            this.gv.AllowUserToDeleteRows = false;
            this.gv.AllowUserToResizeColumns = false;
            this.gv.AllowUserToResizeRows = false;
            this.gv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.cCheck,
            this.cTitle,
            this.cText});
            this.gv.Location = new System.Drawing.Point(13, 13);
            this.gv.Name = "gv";
            this.gv.RowHeadersVisible = false;
            this.gv.Size = new System.Drawing.Size(580, 271);
            this.gv.TabIndex = 15;
            this.gv.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gv_CellDoubleClick);
            // 
            // cCheck
            // 
            this.cCheck.Frozen = true;
            this.cCheck.HeaderText = "";
            this.cCheck.Name = "cCheck";
            // 
            // cTitle
            // 
            this.cTitle.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.cTitle.Frozen = true;
            this.cTitle.HeaderText = "Title";
            this.cTitle.Name = "cTitle";
            this.cTitle.ReadOnly = true;
            this.cTitle.Width = 52;
            // 
            // cText
            // 
            this.cText.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.cText.HeaderText = "Text";
            this.cText.Name = "cText";
            this.cText.ReadOnly = true;
            // 
            // AskCheckList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(691, 345);
            this.Controls.Add(this.gv);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Name = "AskCheckList";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.gv)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
