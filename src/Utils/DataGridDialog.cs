/*
 * Shows an IDataGrid source in a modal DataGridView dialog where the user can add, edit and delete
 * rows, or in Single mode pick one row by double-click. The data source builds the columns and
 * fills the cells through events it raises back into the form. An iTextSharp text listener groups
 * rendered chunks into lines by baseline distance, then rebuilds the page text with newlines and
 * spaces scaled to the measured gaps. Pack holds GZip, symmetric-cipher, MD5 and Base64 helpers
 * and a self-describing binary format. In that format each value is a type byte, the size of a
 * length field, the length and then the raw bytes; records and record lists are flattened into it
 * as name/value pairs or as a header followed by rows. Two small classes compare IRecord items
 * field by field, with null handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Runtime;
using System.Data;
using System.Security.Cryptography;

using DBMapper;
using KDC;
using System.Windows.Forms;
using System.Drawing;
using System.IO.Compression;


namespace Utils
{
    /// <summary>
    /// None allows editing through the grid and the context menu. Single makes the grid read-only:
    /// a double-click then selects a row and closes the dialog, except while a new item is pending.
    /// </summary>
    public enum DataGridDialogSelectMode { None, Single }

    public class DataGridDialog : Form
    {
        /// <summary>
        /// A null width_ leaves the form maximized, zero sizes it to the grid columns at Load, and
        /// a positive value sets a fixed width. height_ is only used when width_ has a value.
        /// </summary>
        private int? width_;
        private int? height_;
        /// <summary>
        /// Set by Init. Init must run before the form is shown, because Load calls data_.Bind().
        /// </summary>
        IDataGrid data_;
        private TableLayoutPanel layout;
        private ToolStrip tsNewItemPanel;
        private ToolStripButton tbNewItem;
        private ToolStripButton tbSaveItem;
        private ToolStripButton tbCancelItem;
        private DataGridView grid;

        /// <summary>
        /// Returns the row picked by double-click, cast to T. If the dialog closes without a
        /// selection, SelectedItem is still null.
        /// </summary>
        static public T SelectSingle<T>(DataGrid<T> data, bool canAddNewItem = true, int? width = null, int? height = null) where T : new()
        {
            return (T)DataGridDialog.Open(data, DataGridDialogSelectMode.Single, canAddNewItem, width, height);
        }

        /// <summary>
        /// Init runs before ShowDialog so that the filter panel and the event handlers exist before
        /// Load calls Bind. SelectedItem is a plain auto-property, so it can still be read after
        /// Dispose.
        /// </summary>
        static public object Open(IDataGrid data, DataGridDialogSelectMode mode = DataGridDialogSelectMode.None, bool canAddNewItem = true, int? width = null, int? height = null)
        {
            DataGridDialog dlg = new DataGridDialog(mode, canAddNewItem, width, height);
            dlg.Init(data);
            dlg.Text = data.Title;
            dlg.ShowDialog();
            dlg.Dispose();

            return dlg.SelectedItem;
        }

        public object SelectedItem { get; set; }

        DataGridDialogSelectMode mode_ = DataGridDialogSelectMode.None;
        bool canAddNewItem_ = true;

        /// <summary>
        /// No access modifier, so the constructor is private and instances come only from Open.
        /// </summary>
        DataGridDialog(DataGridDialogSelectMode mode, bool canAddNewItem, int? width = null, int? height = null)
        {
            InitializeComponent();

            width_ = width;
            height_ = height;
            mode_ = mode;
            canAddNewItem_ = canAddNewItem;

            // A form with a width starts in the Normal state, and Load then applies the size.
            // Without a width the form stays maximized.
            WindowState = width_.HasValue ? FormWindowState.Normal : FormWindowState.Maximized;
            StartPosition = FormStartPosition.CenterScreen;
        }


        public bool CanAddNewItem { get => canAddNewItem_; }
        public bool CanEditItem { get => mode_ == DataGridDialogSelectMode.None; }


        /// <summary>
        /// Places the filter control in layout row 1, column 0, and a Find button in the auto-sized
        /// column 1. Both the button and the panel's OnFilter event rebind the data. Without a
        /// filter panel, row 1 stays empty.
        /// </summary>
        void CreateFilterPanel()
        {
            if (data_.GetFilterPanel != null)
            {
                var p = data_.GetFilterPanel.Create();
                p.Dock = DockStyle.Fill;
                layout.Controls.Add(p, 0, 1);

                var find = new Button();
                find.Text = "Find";
                find.Dock = DockStyle.Fill;
                find.AutoSize = true;
                layout.Controls.Add(find, 1, 1);
                find.Click += (s, e) => data_.Bind();

                data_.GetFilterPanel.OnFilter += () => data_.Bind();

                p.Focus();
            }
        }

        /// <summary>
        /// The handlers are subscribed before data_.Init() so that any NewItemModeChanged,
        /// OnCellBound or OnInit raised during Init reaches this form.
        /// </summary>
        public void Init(IDataGrid data)
        {
            data_ = data;

            CreateFilterPanel();

            // Hiding the toolbar removes the New, Save and Cancel buttons together.
            tsNewItemPanel.Visible = CanAddNewItem;

            data_.NewItemModeChanged += data__NewItemModeChanged;
            data_.OnCellBound += data__OnCellBound;
            data_.OnInit += data__OnInit;
            // Gives the data source access to this grid's rows.
            data_.ItemIndex = new DataGridViewItemIndex(grid);
            data_.Init();

        }

        /// <summary>
        /// Builds one text column per DataGridColumn, in list order, with the descriptor kept in
        /// Tag. Because every column is added, hidden ones included, grid column index i matches
        /// columns[i]. The grid is made read-only because edits go through data_.EditCell, not
        /// in-cell editing.
        /// </summary>
        private void data__OnInit(List<DataGridColumn> columns)
        {
            grid.AutoGenerateColumns = false;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToOrderColumns = false;
            grid.ReadOnly = true;
            grid.AutoSize = true;

            foreach (var c in columns)
            {
                // Not-null columns get a "*" prefix, so a caption "Name" with IsNotNull set
                // becomes the header "*Name".
                var col = new DataGridViewTextBoxColumn() { Name = c.Property.Property.Name, HeaderText = (c.IsNotNull  ? "*" : "")  + c.Caption, Tag = c };
                grid.Columns.Add(col);
                // Columns that get a default value stay in the grid but are hidden, which keeps
                // the index alignment intact.
                if (c.SetDefaultValue != null) col.Visible = false;
            }

            // The click handlers are attached here rather than in the designer, so mouse clicks do
            // nothing until the columns exist.
            grid.CellMouseDoubleClick += grid_CellMouseDoubleClick;
            grid.CellMouseClick += grid_CellMouseClick;
        }

        /// <summary>
        /// A right-click on a data row opens Delete and Edit. No menu appears for the pending new
        /// item, which Save and Cancel handle, or when editing is off.
        /// </summary>
        private void grid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            var i = e.RowIndex;
            var c = e.ColumnIndex;

            if (i >= 0 && e.Button == MouseButtons.Right)
            {
                var item = data_.GetItem(i);
                if (data_.IsNewItemMode && item == data_.NewItem) return;
                if (!CanEditItem) return;

                ContextMenu cm = new ContextMenu();
                var m = cm.MenuItems.Add("Delete");
                m.Click += DeleteItem;
                // Each menu item's Tag carries its target: a row index for Delete and a [row,
                // column] pair for Edit. The shared handlers read it from the sender.
                m.Tag = i;
                m = cm.MenuItems.Add("Edit");
                m.Click += EditItem;
                m.Tag = new int[] { i, c };


                // Shows the menu at the top-left corner of the clicked cell.
                var rect = grid.GetCellDisplayRectangle(c, i, false);
                cm.Show(grid, new Point(rect.X, rect.Y));
            }
        }

        /// <summary>
        /// data_.Delete reports a failure through msg, which is shown in a message box. Refreshing
        /// the grid after a success is left to the data source.
        /// </summary>
        void DeleteItem(object sender, EventArgs e)
        {
            var msg = string.Empty;
            var i = (int)(sender as MenuItem).Tag;
            var item = data_.GetItem(i);
            if (!data_.Delete(item, ref msg))
            {
                System.Windows.Forms.MessageBox.Show(msg);
            }
        }

        void EditItem(object sender, EventArgs e)
        {
            // ij[0] is the row index and ij[1] the column index, as packed in grid_CellMouseClick.
            var ij = (int[])(sender as MenuItem).Tag;
            var item = data_.GetItem(ij[0]);
            data_.EditCell(item, ij[1]);
        }

        /// <summary>
        /// Header clicks, which have negative indexes, and non-left buttons are ignored. New-item
        /// mode allows editing even in Single mode, so a new row can be filled in before it is
        /// saved.
        /// </summary>
        private void grid_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            var i = e.RowIndex;
            var c = e.ColumnIndex;
            if (c >= 0 && i >= 0 && e.Button == MouseButtons.Left)
            {
                if (CanEditItem || data_.IsNewItemMode)
                {
                    var item = data_.GetItem(i);
                    data_.EditCell(item, c);
                }
                else if (mode_ == DataGridDialogSelectMode.Single)
                {
                    SelectedItem = data_.GetItem(i);
                    Close();
                }
            }
        }


        /// <summary>
        /// The data source pushes each formatted string here, and GetIndex maps the item back to
        /// its grid row.
        /// </summary>
        private void data__OnCellBound(object item, int columnIndex, object value, string displayedValue)
        {
            grid[columnIndex, data_.GetIndex(item)].Value = displayedValue;
        }

        /// <summary>
        /// While a new item is pending, New is hidden and only Save and Cancel are shown. Otherwise
        /// it is the other way round.
        /// </summary>
        private void data__NewItemModeChanged()
        {
            tbCancelItem.Visible = data_.IsNewItemMode;
            tbSaveItem.Visible = data_.IsNewItemMode;
            tbNewItem.Visible = !data_.IsNewItemMode;
        }

        /// <summary>
        /// Binds first, so the rows exist, then sizes and centers the form on the primary screen's
        /// working area. A negative width matches neither branch, so the form keeps its designer
        /// size in the Normal state.
        /// </summary>
        private void DataGridDialog_Load(object sender, EventArgs e)
        {
            data_.Bind();

            if (width_.HasValue && width_.Value > 0)
            {
                // Height falls back to three quarters of the working area. For a working-area
                // height of 1000 that gives 750, and Top becomes (1000 − 750) / 2 = 125.
                Height = height_.HasValue ? height_.Value : System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height * 3 / 4;
                Top = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - Height) / 2;

                Width = width_.Value;
                Left = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - width_.Value) / 2;
            }
            else if (width_.HasValue && width_.Value == 0)
            {
                // Width is the row-header width plus 100, plus each column width plus 5. For
                // example, a row header of 41 and columns of 100 and 150 give 41 + 100 + 105 + 155
                // = 401.
                var w = grid.RowHeadersWidth + 100;
                foreach (DataGridViewColumn c in grid.Columns)
                    w += c.Width + 5;
                Width = w;

                Height = height_.HasValue ? height_.Value : System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height * 3 / 4;
                Top = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - Height) / 2;

                Left = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - w) / 2;
            }
        }


        private void tbNewItem_Click(object sender, EventArgs e)
        {
            data_.CreateNewItem();
        }

        private void tbSaveItem_Click(object sender, EventArgs e)
        {
            string msg = string.Empty;
            // A failed save leaves the data in new-item mode and shows the message from the data
            // source.
            if (!data_.SaveNewItem(ref msg))
                MessageBox.Show(msg);
        }

        private void tbCancelItem_Click(object sender, EventArgs e)
        {
            data_.CancelNewItem();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// The layout has three rows: the toolbar in row 0, the filter panel added at runtime in
        /// auto-sized row 1, and the grid in row 2, which takes all remaining height. The grid and
        /// the toolbar span both columns.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataGridDialog));
            this.layout = new System.Windows.Forms.TableLayoutPanel();
            this.grid = new System.Windows.Forms.DataGridView();
            this.tsNewItemPanel = new System.Windows.Forms.ToolStrip();
            this.tbNewItem = new System.Windows.Forms.ToolStripButton();
            this.tbSaveItem = new System.Windows.Forms.ToolStripButton();
            this.tbCancelItem = new System.Windows.Forms.ToolStripButton();
            this.layout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.tsNewItemPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // layout
            // 
            this.layout.AutoSize = true;
            this.layout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.layout.ColumnCount = 2;
            this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.layout.Controls.Add(this.grid, 0, 2);
            this.layout.Controls.Add(this.tsNewItemPanel, 0, 0);
            this.layout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layout.Location = new System.Drawing.Point(0, 0);
            this.layout.Name = "layout";
            this.layout.RowCount = 3;
            this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layout.Size = new System.Drawing.Size(1226, 451);
            this.layout.TabIndex = 0;
            // 
            // grid
            // 
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.layout.SetColumnSpan(this.grid, 2);
            this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid.Location = new System.Drawing.Point(3, 28);
            this.grid.Name = "grid";
            this.grid.ReadOnly = true;
            this.grid.Size = new System.Drawing.Size(1220, 420);
            this.grid.TabIndex = 2;
            // 
            // tsNewItemPanel
            // 
            this.layout.SetColumnSpan(this.tsNewItemPanel, 2);
            this.tsNewItemPanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbNewItem,
            this.tbSaveItem,
            this.tbCancelItem});
            this.tsNewItemPanel.Location = new System.Drawing.Point(0, 0);
            this.tsNewItemPanel.Name = "tsNewItemPanel";
            this.tsNewItemPanel.Size = new System.Drawing.Size(1226, 25);
            this.tsNewItemPanel.TabIndex = 3;
            this.tsNewItemPanel.Text = "toolStrip1";
            // 
            // tbNewItem
            // 
            this.tbNewItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbNewItem.Image = ((System.Drawing.Image)(resources.GetObject("tbNewItem.Image")));
            this.tbNewItem.Name = "tbNewItem";
            this.tbNewItem.RightToLeftAutoMirrorImage = true;
            this.tbNewItem.Size = new System.Drawing.Size(23, 22);
            this.tbNewItem.Text = "Add new";
            this.tbNewItem.Click += new System.EventHandler(this.tbNewItem_Click);
            // 
            // tbSaveItem
            // 
            this.tbSaveItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tbSaveItem.Image = ((System.Drawing.Image)(resources.GetObject("tbSaveItem.Image")));
            this.tbSaveItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbSaveItem.Name = "tbSaveItem";
            this.tbSaveItem.Size = new System.Drawing.Size(35, 22);
            this.tbSaveItem.Text = "Save";
            this.tbSaveItem.Visible = false;
            this.tbSaveItem.Click += new System.EventHandler(this.tbSaveItem_Click);
            // 
            // tbCancelItem
            // 
            this.tbCancelItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tbCancelItem.Image = ((System.Drawing.Image)(resources.GetObject("tbCancelItem.Image")));
            this.tbCancelItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbCancelItem.Name = "tbCancelItem";
            this.tbCancelItem.Size = new System.Drawing.Size(47, 22);
            this.tbCancelItem.Text = "Cancel";
            this.tbCancelItem.Visible = false;
            this.tbCancelItem.Click += new System.EventHandler(this.tbCancelItem_Click);
            // 
            // DataGridDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1226, 451);
            this.Controls.Add(this.layout);
            this.Name = "DataGridDialog";
            this.Text = "MappedGridDialog";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.DataGridDialog_Load);
            this.layout.ResumeLayout(false);
            this.layout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.tsNewItemPanel.ResumeLayout(false);
            this.tsNewItemPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }


    /// <summary>
    /// One rendered text chunk, with the x coordinates where its baseline starts and ends.
    /// </summary>
    public class PdfWord
    {
        /// <summary>Get or set Text.</summary>
        public string Text { get; set; }
        /// <summary>Get or set Start.</summary>
        public float Start { get; set; }
        /// <summary>Get or set End.</summary>
        public float End { get; set; }
        /// <summary>Initializes an instance of the PdfWord class.</summary>
        public PdfWord() { }
    }

    /// <summary>
    /// Y is the baseline y of the line's first chunk. Height is the absolute distance from the
    /// previous line's Y, and 0 for the first line.
    /// </summary>
    public class PdfLine
    {
        /// <summary>Get or set Height.</summary>
        public float Height { get; set; }
        /// <summary>Get or set Y.</summary>
        public float Y { get; set; }
        /// <summary>Get or set Words.</summary>
        public List<PdfWord> Words = new List<PdfWord>();
        /// <summary>Initializes an instance of the PdfLine class.</summary>
        public PdfLine() { }
    }

    /// <summary>
    /// Collects chunks in render order into lines in lines_. The text is only assembled when
    /// GetResultantText is called.
    /// </summary>
    public class MySimpleTextExtractionStrategy : iTextSharp.text.pdf.parser.ITextExtractionStrategy
    {
        private iTextSharp.text.pdf.parser.Vector lastStart;
        private iTextSharp.text.pdf.parser.Vector lastEnd;
        private List<PdfLine> lines_ = new List<PdfLine>();

        /// <summary>
        /// Given all collected lines, returns the width of one space in the same units as the
        /// words' x coordinates.
        /// </summary>
        public delegate float GetSpacingDelegate(List<PdfLine> lines);
        private GetSpacingDelegate getter_ = null;

        /// <summary>
        /// Creates a new text extraction renderer that uses the given getter
        /// to obtain the width of a space character.
        /// </summary>
        /// <param name="getter">the space width getter</param>
        public MySimpleTextExtractionStrategy(GetSpacingDelegate getter)
        {
            getter_ = getter;
        }

        #region IRenderListener Members

        public virtual void BeginTextBlock()
        {
            
        }

        public virtual void EndTextBlock()
        {
           
        }

        /// <summary>
        /// Each line becomes a string with extra leading newlines for large vertical gaps and
        /// spaces for horizontal gaps. The lines are then joined with "\n".
        /// </summary>
        public virtual string GetResultantText()
        {
            List<string> strs = new List<string>();

            // The smallest positive line gap is the unit for vertical spacing. With no positive
            // gap, for example a single line, the unit is 1.
            var minHeight = lines_.Where(x => x.Height > 0).Select(x => x.Height).DefaultIfEmpty(1f).Min();
            var width = getter_(lines_);

            foreach(var line in lines_)
            {
                string ss = string.Empty;
                // With minHeight 12, a line of Height 36 gives a ratio of 3, so n = 3 and two
                // extra newlines go in front. Height 18 gives 1.5, which is below 2, so no newline
                // is added.
                var n = (int)Math.Round(line.Height / minHeight);
                if (line.Height / minHeight >= 2.0f) ss += new string('\n', n - 1);
                // lx starts at 0, so the first chunk is indented by its distance from x = 0. For
                // example, Start 30 with a space width of 5 gives 6 spaces. A chunk whose Start
                // does not pass lx is joined directly to the previous one.
                float lx = 0;
                foreach(var w in line.Words)
                {
                    if (w.Start > lx) ss += new string(' ', (int)Math.Round((w.Start - lx) / width));
                    ss += w.Text;
                    lx = w.End;
                }

                strs.Add(ss);
            }
            
            return String.Join("\n", strs);
        }

        /// <summary>
        /// A chunk starts a new line when it is the first one, or when its start point lies more
        /// than 1 unit from the infinite line through the previous chunk's baseline.
        /// </summary>
        public virtual void RenderText(iTextSharp.text.pdf.parser.TextRenderInfo renderInfo)
        {
            bool firstRender = lines_.Count == 0 ;
            bool isNewLine = firstRender;

            iTextSharp.text.pdf.parser.LineSegment segment = renderInfo.GetBaseline();
            iTextSharp.text.pdf.parser.Vector start = segment.GetStartPoint();
            iTextSharp.text.pdf.parser.Vector end = segment.GetEndPoint();

            string curText = renderInfo.GetText();

            if (!firstRender)
            {
                iTextSharp.text.pdf.parser.Vector x0 = start;
                iTextSharp.text.pdf.parser.Vector x1 = lastStart;
                iTextSharp.text.pdf.parser.Vector x2 = lastEnd;
                // see http://mathworld.wolfram.com/Point-LineDistance2-Dimensional.html
                float dist = (x2.Subtract(x1)).Cross((x1.Subtract(x0))).LengthSquared / x2.Subtract(x1).LengthSquared;
                float sameLineThreshold = 1f; // we should probably base this on the current font metrics, but 1 pt seems to be sufficient for the time being
                // dist is the squared cross product divided by the squared segment length, which
                // is the squared perpendicular distance. Comparing it to 1 is the same as
                // comparing the distance to 1.
                if (dist > sameLineThreshold)
                    isNewLine = true;
            }

            if (isNewLine)
            {
                PdfLine pdfLine = new PdfLine() { Y = start[1] };
                // The height is measured against the previous line's Y, whatever the direction.
                pdfLine.Height = lines_.Any() ? Math.Abs(pdfLine.Y - lines_.Last().Y) : 0;
                lines_.Add(pdfLine);
            }
            
            // Every chunk is compared with the chunk just before it, not with the first chunk of
            // its line.
            lastStart = start;
            lastEnd = end;

            // Words are kept in render order and are not sorted by x.
            lines_.Last().Words.Add(new PdfWord() { Text = curText, Start = start[0], End = end[0] });
        }

        public virtual void RenderImage(iTextSharp.text.pdf.parser.ImageRenderInfo renderInfo)
        {
            // Method intentionally left empty.
        }

        #endregion


    }


    public class Pack
    {
        /// <summary>
        /// A null input gives null. Otherwise the method reads one byte at a time until ReadByte
        /// returns -1 at the end of the stream.
        /// </summary>
        public static byte[] GZipDecompress(byte[] input)
        {
            if (input == null) return null;

            using (var ms = new MemoryStream(input))
            {
                using (var ds = new GZipStream(ms, CompressionMode.Decompress))
                {
                    List<byte> output = new List<byte>();
                    int val = ds.ReadByte();
                    while (val != -1)
                    {
                        output.Add((byte)val);
                        val = ds.ReadByte();
                    }

                    return output.ToArray();
                }
            }
        }

        public static byte[] GZipCompress(byte[] input)
        {
            if (input == null) return null;

            using (MemoryStream outms = new MemoryStream())
            {
                // The GZipStream must be disposed before ToArray so that it writes its final block
                // and trailer. MemoryStream.ToArray still works after the stream is closed.
                using (GZipStream cds = new GZipStream(outms, CompressionMode.Compress))
                {
                    cds.Write(input, 0, input.Length);
                }
                return outms.ToArray();
            }
        }

        /// <summary>
        /// Uses the platform's default SymmetricAlgorithm. The ASCII bytes of key16 become the IV
        /// and those of key32 the key, and their lengths must match the algorithm's block and key
        /// sizes or CreateEncryptor throws. Closing the CryptoStream writes the final padded block
        /// before the buffer is read.
        /// </summary>
        public static byte[] Encrypt(byte[] clearTextBytes, string key16, string key32, PaddingMode padding = PaddingMode.PKCS7)
        {
            if (clearTextBytes == null) return null;
            
            SymmetricAlgorithm algorithm = SymmetricAlgorithm.Create(); //instantiate the encryption algorithm
            algorithm.Padding = padding; //set the padding mode

            MemoryStream memoryStream = new MemoryStream(); //set the memory stream for output

            byte[] iv = Encoding.ASCII.GetBytes(key16);
            byte[] key = Encoding.ASCII.GetBytes(key32);

            CryptoStream cryptoStream = new CryptoStream(memoryStream, algorithm.CreateEncryptor(key, iv), CryptoStreamMode.Write);
            cryptoStream.Write(clearTextBytes, 0, clearTextBytes.Length);
            cryptoStream.Close();

            return memoryStream.ToArray();
        }

        /// <summary>
        /// Needs the same key16, key32 and padding that Encrypt used. The final block is processed
        /// by Close, so a mismatched key, IV or padding mode can surface there as a
        /// CryptographicException.
        /// </summary>
        public static byte[] Decrypt(byte[] encryptedTextBytes, string key16, string key32, PaddingMode padding = PaddingMode.PKCS7)
        {
            if (encryptedTextBytes == null) return null;

            MemoryStream memoryStream = new MemoryStream();

            SymmetricAlgorithm algorithm = SymmetricAlgorithm.Create(); //instantiate the encryption algorithm
            algorithm.Padding = padding; //set the padding mode

            byte[] iv = Encoding.ASCII.GetBytes(key16);
            byte[] key = Encoding.ASCII.GetBytes(key32);

            CryptoStream cryptoStream = new CryptoStream(memoryStream, algorithm.CreateDecryptor(key, iv), CryptoStreamMode.Write);

            cryptoStream.Write(encryptedTextBytes, 0, encryptedTextBytes.Length); //write the encrypted bytes
            cryptoStream.Close(); //close the crypto stream

            return memoryStream.ToArray();
        }

        public static string MD5(byte[] bb)
        {
            if (bb == null) return null;

            // The 16 hash bytes become 32 lowercase hex characters. BitConverter.ToString produces
            // "AB-CD-…", so the dashes are removed.
            byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(bb);
            // BitConverter.ToString() uses a string as it's delimiter, not a char
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }

        public static string MD5(string text)
        {
            // ASCII encoding turns every non-ASCII character into '?' before hashing.
            var bb = Encoding.ASCII.GetBytes(text);
            return MD5(bb);
        }

        public static string ToBase64(string s)
        {
            // Null and empty both map to "", in both directions, so a null string comes back as
            // "".
            return s == null || s.Length == 0 ? "" : Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        }

        public static string FromBase64(string s)
        {
            return s == null || s.Length == 0 ? "" : Encoding.UTF8.GetString(Convert.FromBase64String(s));
        }

        /// <summary>
        /// The output is a type byte (a DbType value), a byte holding the size of the length field,
        /// the length as an 8-byte long, then the payload. Only exact types match, so a subclass or
        /// an unlisted type such as short throws. For example, the int 5 gives 1 + 1 + 8 + 4 = 14
        /// bytes.
        /// </summary>
        public static byte[] PackTypedObject(object o)
        {
            byte[] obb = null;
            byte type = 0;
            if (o != null)
            {

                if (o.GetType() == typeof(int))
                {
                    obb = BitConverter.GetBytes(Convert.ToInt32(o));
                    type = (byte)DbType.Int32;
                }
                else if (o.GetType() == typeof(uint))
                {
                    obb = BitConverter.GetBytes(Convert.ToUInt32(o));
                    type = (byte)DbType.UInt32;
                }
                else if (o.GetType() == typeof(long))
                {
                    obb = BitConverter.GetBytes(Convert.ToInt64(o));
                    type = (byte)DbType.Int64;
                }
                else if (o.GetType() == typeof(ulong))
                {
                    obb = BitConverter.GetBytes(Convert.ToUInt64(o));
                    type = (byte)DbType.UInt64;
                }
                else if (o.GetType() == typeof(byte[]))
                {
                    obb = (byte[])o;
                    type = (byte)DbType.Object;
                }
                else if (o.GetType() == typeof(string))
                {
                    obb = Encoding.UTF8.GetBytes(o as string);
                    type = (byte)DbType.String;
                }
                else if (o.GetType() == typeof(DateTime))
                {
                    obb = BitConverter.GetBytes(((DateTime)o).Ticks);
                    type = (byte)DbType.DateTime;
                }
                else if (o.GetType() == typeof(DTime))
                {
                    // DTime is stored under the same DateTime type as DateTime, so unpacking
                    // cannot tell the two apart.
                    obb = BitConverter.GetBytes((o as DTime).Value.Ticks);
                    type = (byte)DbType.DateTime;
                }
                else if (o.GetType() == typeof(float))
                {
                    obb = BitConverter.GetBytes((float)o);
                    type = (byte)DbType.Single;
                }
                else if (o.GetType() == typeof(double))
                {
                    obb = BitConverter.GetBytes((double)o);
                    type = (byte)DbType.Double;
                }
                else if (o.GetType() == typeof(bool))
                {
                    obb = BitConverter.GetBytes((bool)o);
                    type = (byte)DbType.Boolean;
                }
                else
                {
                    throw new Exception("Unknown type of data");
                }
            }

            // A null value packs to a single zero byte with nothing after it.
            byte[] bb = new byte[1];
            if (obb != null)
            {
                var bbc = BitConverter.GetBytes((long)obb.Length); // count of bytes in packed data
                bb = new byte[1 + 1 + bbc.Length + obb.Length];
                bb[0] = type;
                bb[1] = (byte)bbc.Length;
                bbc.CopyTo(bb, 2);
                obb.CopyTo(bb, 2 + bbc.Length);
            }

            return bb;
        }
        
        /// <summary>
        /// Each element carries its own length, so plain concatenation is enough for
        /// UnpackTypeObjectList to split them again.
        /// </summary>
        public static byte[] PackTypeObjectList(object[] list)
        {
            List<byte> res = new List<byte>();
            foreach (var o in list)
            {
                res.AddRange(PackTypedObject(o));
            }

            return res.ToArray();
        }

        /// <summary>
        /// A null input gives null and an empty input an empty array. The loop stops when
        /// UnpackTypeObject sets start to -1 or moves it past the end.
        /// </summary>
        public static object[] UnpackTypeObjectList(byte[] bb)
        {
            int start = 0;
            if (bb == null) return null;

            List<object> objs = new List<object>();
            if (bb.Length != 0)
            {
                while (start >= 0 && start < bb.Length)
                {
                    objs.Add(UnpackTypeObject(bb, ref start));
                }
            }

            return objs.ToArray();
        }

        public static object UnpackTypeObject(byte[] bb)
        {
            int start = 0;
            return UnpackTypeObject(bb, ref start);
        }

        /// <summary>
        /// Reads one value beginning at start and advances start past it. A zero type byte returns
        /// null after consuming only that byte. start becomes -1 when the input is exhausted.
        /// </summary>
        public static object UnpackTypeObject(byte[] bb, ref int start)
        {
            object res = null;
            if (bb != null && bb.Length > start)
            {
                MemoryStream s = new MemoryStream(bb, start, bb.Length - start);
                byte type = (byte)s.ReadByte();
                start += 1;
                if (type == 0) return null;

                byte fl = (byte)s.ReadByte();
                start += 1;

                byte[] fbb = null;
                byte[] data = null;
                if (fl > 0)
                {
                    fbb = new byte[fl];
                    var read = s.Read(fbb, 0, fbb.Length);
                    start += fbb.Length;
                    if (read != fbb.Length) throw new Exception("Wrong bytes are readed");

                    // The payload size is read from the first four bytes of the length field. The
                    // remaining bytes of that field are only skipped.
                    var count = BitConverter.ToInt32(fbb, 0); // length of packet
                    data = new byte[count];
                    read = s.Read(data, 0, count);
                    start += count;
                    if (read != data.Length) throw new Exception("Wrong bytes are readed");

                    // -1 tells the list loop that the last value has been consumed.
                    if (start >= bb.Length) start = -1;
                    s.Close();
                }

                // A DateTime comes back as DTime, and Object returns the raw byte array. A type
                // not listed here leaves res null.
                switch ((DbType)type)
                {
                    case DbType.Single:
                        res = BitConverter.ToSingle(data, 0);
                        break;
                    case DbType.Double:
                        res = BitConverter.ToDouble(data, 0);
                        break;
                    case DbType.String:
                        if (data == null || data.Length == 0)
                        {
                            res = "";
                        }
                        else
                        {
                            res = Encoding.UTF8.GetString(data);
                        }
                        break;
                    case DbType.DateTime:
                        res = new DTime(new DateTime(BitConverter.ToInt64(data, 0)));
                        break;
                    case DbType.Int32:
                        res = BitConverter.ToInt32(data, 0);
                        break;
                    case DbType.UInt32:
                        res = BitConverter.ToUInt32(data, 0);
                        break;
                    case DbType.Int64:
                        res = BitConverter.ToInt64(data, 0);
                        break;
                    case DbType.UInt64:
                        res = BitConverter.ToUInt64(data, 0);
                        break;
                    case DbType.Boolean:
                        res = BitConverter.ToBoolean(data, 0);
                        break;
                    case DbType.Object:
                        res = data;
                        break;
                }

            }
            else start = -1;

            return res;
        }
        
        /// <summary>
        /// Field names and values are packed alternately so they read back as pairs. A null fields
        /// string takes every key. A given list is split on commas without trimming.
        /// </summary>
        public static byte[] PackRecord(Record rec, string fields = null)
        {
            var fs = fields == null ? rec.Keys.ToArray() : fields.Split(',');
            List<object> lo = new List<object>();
            foreach (var f in fs)
            {
                lo.Add(f);
                lo.Add(rec[f]);
            }

            return PackTypeObjectList(lo.ToArray());
        }

        /// <summary>
        /// Any exception gives false, and rec may already hold the pairs read before it. A null bb
        /// also ends up here, because objs is then null.
        /// </summary>
        public static bool UnpackRecord(Record rec, byte[] bb)
        {
            try
            {
                var objs = UnpackTypeObjectList(bb);

                for (int o = 0; o < objs.Length; o += 2)
                {
                    rec[objs[o].ToString()] = objs[o + 1];
                }
            }
            catch(Exception)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// t is always assigned a new T, even when false is returned.
        /// </summary>
        public static bool UnpackRecord<T>(out T t, byte[] bb) where T: Record, new()
        {
            t = new T();

            try
            {
                var objs = UnpackTypeObjectList(bb);

                for (int o = 0; o < objs.Length; o += 2)
                {
                    t[objs[o].ToString()] = objs[o + 1];
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// The layout is [field count, names…, first record's values…, second record's values…].
        /// Values are written by position, so each record's Values must follow the key order of
        /// records[0].Keys. An empty or null array gives null.
        /// </summary>
        public static byte[] PackRecordList(Record[] records)
        {
            if (records == null || records.Length == 0) return null;

            var fields = records[0].Keys.ToArray();
            List<object> lo = new List<object>();
            lo.Add(fields.Length);
            lo.AddRange(fields);
            foreach (var r in records)
            {
                lo.AddRange(r.Values.ToArray());

                // After the count, the names and each record, everything past the count must be a
                // whole multiple of the field count. With 3 fields, lo starts at 4 items and one
                // 3-value record makes 7, and (7 − 1) % 3 = 0. A 2-value record would leave a
                // remainder and throw.
                if ((lo.Count - 1) % fields.Length != 0)
                {
                    Logger.Log("Error: wrong package");
                    throw new Exception("Error: wrong package");
                }
            }

            Logger.Trace("PackRecord: " + string.Join(", ", fields));
            Logger.Trace("PackRecord: " + lo.Count);
            return PackTypeObjectList(lo.ToArray());
        }

        /// <summary>
        /// A null input gives an empty array. objs[0] is the field count and the next count entries
        /// are the names. Each following block of count values fills one new T through set, by
        /// position.
        /// </summary>
        public static T[] UnpackRecordList<T>(byte[] bb) where T : IRecord, new()
        {
            List<T> res = new List<T>();
            
            var objs = UnpackTypeObjectList(bb);

            if (objs != null)
            {
                int count = (int)objs[0];
                // Everything after the count entry, names included, must split into whole blocks
                // of count values.
                if ((objs.Length - 1) % count != 0)
                {
                    Logger.Log("Error : wrong count of packed records");
                    throw new Exception("Error : wrong count of packed records");
                }
                else
                {
                    string[] fields = new string[count];
                    for (int i = 0; i < count; i++) fields[i] = objs[i + 1] as string;
                    
                    for (int o = count + 1; o < objs.Length; o += count)
                    {
                        var rec = new T();
                        for (int i = 0; i < count; i++)
                        {
                            rec.set(fields[i], objs[o + i]);
                        }
                        
                        res.Add(rec);
                    }
                }
            }

            return res.ToArray();
        }

    }



    /// <summary>
    /// IsEqual treats two nulls as equal and one null as unequal. Compare only sees two non-null
    /// items.
    /// </summary>
    public abstract class IRecordEqualer<T> where T : IRecord
    {
        public abstract bool Compare(T item1, T item2);

        public bool IsEqual(T item1, T item2)
        {
            if (item1 == null && item2 == null) return true;
            if (item1 == null || item2 == null) return false;

            return Compare(item1, item2);
        }
    }

    public class FieldsEqual<T> : IRecordEqualer<T> where T : IRecord
    {
        string[] fields_;
        public FieldsEqual(params string[] fields)
        {
            fields_ = fields.ToArray();

        }
        /// <summary>
        /// True when no listed field differs under the static object.Equals, which treats two nulls
        /// as equal and compares boxed values by value. With no fields given, the result is always
        /// true.
        /// </summary>
        public override bool Compare(T item1, T item2)
        {
            return !fields_.Any(f => !Equals(item1.get(f), item2.get(f)));
        }

    }
}
