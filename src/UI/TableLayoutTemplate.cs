/*
 * Reads an XML description of TABLE, TR and TD elements into a tree of row and cell templates,
 * then builds Windows Forms controls from it. Load finds the first TABLE element and hands the
 * reader to Parse, which passes each TR to RowLayoutTemplate and each TD to CellLayoutTemplate; a
 * TD of type table parses its own nested TableLayoutTemplate. Make runs after parsing: it creates
 * a field manager per cell and places its control in a TableLayoutPanel. AllFields and the lookup
 * helpers search the managers of this table and its nested tables.
 */
using System;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;
using DBMapper;
using Utils;
using UI;

namespace UI
{
    public class TableLayoutTemplate
    {
        /// <summary>
        /// Flattens managers depth-first: each manager is followed by the managers of its nested
        /// table, so lookups see outer fields before inner ones. The list is rebuilt on every read
        /// and is empty until Make has run.
        /// </summary>
        public List<FieldManager> AllFields
        {
            get
            {
                var fields = new List<FieldManager>();
                foreach (var f in Fields) 
                {
                    fields.Add(f);
                    if (f is TableFieldManager) fields.AddRange( (f as TableFieldManager).Cell.Table.AllFields );
                }
                return fields;
            }
        }

        List<RowLayoutTemplate> rows_ = new List<RowLayoutTemplate>();
        /// <summary>
        /// When true, every cell in this table gets a read-only manager, whatever its style.
        /// </summary>
        public bool ReadOnly { get;  set;}

        /// <summary>
        /// Expects the reader on a TABLE element and returns false otherwise. It reads up to the
        /// TABLE end tag, collecting a row for each TR start tag and skipping everything else.
        /// </summary>
        public bool Parse(XmlTextReader r)
        {
            if (r.Name.ToUpper() == "TABLE")
            {
                while (r.Read())
                {

                    // A nested table's end tag is consumed by its own Parse inside the cell, so
                    // the first TABLE end tag reached here belongs to this table.
                    if (r.Name.ToUpper() == "TABLE" && r.NodeType == XmlNodeType.EndElement)
                    {
                        break;
                    }
                  
                    var str = r.Name.ToUpper();
                    if (str == "TR" && r.NodeType == XmlNodeType.Element)
                    {
                        var row = new RowLayoutTemplate();
                        // A failed row aborts the whole parse; rows already added stay in rows_.
                        if (!row.Parse(r))
                        {
                            return false;
                        }
                        rows_.Add(row);
                    }
                    

                }
                // Also reached when the input ends before the end tag.
                return true;
            }
            else return false;
        }

        public List<RowLayoutTemplate> Rows { get { return rows_; } }

        public Button GetButton(string name)
        {
            return GetControl(name) as Button ;
        }

        public void Click(string name, EventHandler eventHandler)
        {
            var ctl = GetControl(name);
            // Does nothing when no field has that name or the field has no control.
            if (ctl != null) ctl.Click += eventHandler;
        }

        public Control GetControl(string name)
        {
            var field = GetField(name);
            return field == null ? null : field.Control;
        }

        public FieldManager GetField(string name)
        {
            // Name matching ignores case and skips cells without a name; when two cells share a
            // name, the first in AllFields order wins. name must not be null.
            return AllFields.FirstOrDefault(x => x.Cell != null && !string.IsNullOrEmpty(x.Cell.Name) && x.Cell.Name.ToUpper() == name.ToUpper());
        }

        public bool Load(string xml)
        {
            // The string is parsed as XML content, not as a file path.
            var r = new XmlTextReader(xml, XmlNodeType.Document, null);
            // With no resolver, external resources referenced from the XML are not fetched.
            r.XmlResolver = null;
            // Only the first TABLE start element is parsed, and false is returned when there is
            // none.
            while (r.Read())
                if (r.Name.ToUpper() == "TABLE" && r.NodeType == XmlNodeType.Element) 
                    return Parse(r);
            return false;
        }

        FieldManager CreateManager(string type)
        {
            FieldManager manager = null;
            // Type matching ignores case, and list and listbox both give a list box. An unknown
            // type yields null, so the cell gets no manager and no control.
            switch (type.ToLower())
            {
                case "label": manager = new LabelFieldManager(); break;
                case "list": manager = new ListBoxFieldManager(); break;
                case "text": manager = new TextBoxFieldManager(); break;
                case "mask": manager = new MaskFieldManager(); break;
                case "checkbox": manager = new CheckboxFieldManager(); break;
                case "radio": manager = new RadioFieldManager(); break;
                case "combo": manager = new ComboBoxFieldManager(); break;
                case "listbox": manager = new ListBoxFieldManager(); break;
                case "table": manager = new TableFieldManager(); break;
                case "date": manager = new DateFieldManager(); break;
                case "button": manager = new ButtonFieldManager(); break;
                case "charbutton": manager = new CharButtonFieldManager(); break;
            }
            return manager;
        }

        public List<FieldManager> Fields = new List<FieldManager>();

        public bool Make(TableLayoutPanel layout, ITableLayoutEditor editor)
        {
            // Rebuilds Fields from scratch, so a second Make drops the managers of the earlier
            // build; controls already in layout are not removed here.
            Fields.Clear();
            layout.Padding = new Padding(0);
            layout.RowStyles.Clear();
            // row counts TR elements. col restarts at 0 for each row and advances by each cell's
            // ColSpan, so cells with colspan 2 and 1 land in columns 0 and 2, and ColumnCount
            // grows to 3.
            int row = 0;
            foreach (var crow in Rows)
            {
                int col = 0;
                foreach (var cell in crow.Cells)
                {
                    if (layout.ColumnCount < col + cell.ColSpan) layout.ColumnCount = col + cell.ColSpan;
                    // A cell at row 1 with rowspan 2 raises RowCount to 3, and the loop below
                    // gives each new row an AutoSize style.
                    if (layout.RowCount < row + cell.RowSpan) layout.RowCount = row + cell.RowSpan;
                    while (layout.RowStyles.Count < layout.RowCount) layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));

                    var fm = CreateManager(cell.Type);
                    if (fm != null)
                    {
                        fm.Editor = editor;
                        // "readonly" matches as a case-sensitive substring anywhere in the style;
                        // the table-wide ReadOnly flag makes every cell read-only regardless.
                        fm.ReadOnly = cell.Style.Contains("readonly") || ReadOnly;
                        // Editor, ReadOnly and Cell must all be set before CreateControl, since
                        // the managers read them there.
                        fm.Cell = cell;
                    }
                    var ctl = fm == null ? null : fm.CreateControl();
                    // The manager is kept even when it yields no control, such as a nested table
                    // whose Make failed.
                    if (fm != null) Fields.Add(fm);
                    if (ctl != null)
                    {
                        ctl.Dock = DockStyle.Fill;
                        // For date fields, SetValue later replaces this Tag with the date.
                        ctl.Tag = cell;
                        layout.Controls.Add(ctl, col, row);
                        layout.SetColumnSpan(ctl, cell.ColSpan);
                        layout.SetRowSpan(ctl, cell.RowSpan);
                        // A fixed width pins the control's minimum and maximum width and makes its
                        // column Absolute; ColumnStyles is padded first so that index col exists.
                        if (cell.Width > 0)
                        {
                            ctl.MaximumSize = new System.Drawing.Size(cell.Width, ctl.MaximumSize.Height);
                            ctl.MinimumSize = new System.Drawing.Size(cell.Width, ctl.MinimumSize.Height);
                            while (layout.ColumnStyles.Count < layout.ColumnCount)
                            {
                                layout.ColumnStyles.Add(new ColumnStyle());
                            }


                            layout.ColumnStyles[col].SizeType = SizeType.Absolute;
                            layout.ColumnStyles[col].Width = cell.Width;
                        }
                        // Height only pins the control's size; the row style stays AutoSize.
                        if (cell.Height > 0)
                        {
                            ctl.MaximumSize = new System.Drawing.Size(ctl.MaximumSize.Width, cell.Height);
                            ctl.MinimumSize = new System.Drawing.Size(ctl.MinimumSize.Width, cell.Height);
                        }
                        // A hidden control still occupies its grid cell and keeps its manager in
                        // Fields.
                        if (cell.Style.Contains("hidden"))
                        {
                            ctl.Visible = false;
                        }
                    }
                    col += cell.ColSpan;
                }
                row++;
            }
            // Runs after all cells, switching every column, including the Absolute ones set above,
            // to AutoSize; fixed widths then hold through the controls' minimum and maximum sizes.
            AutoSizeColumns(layout);
            return true;
        }

        public static void AutoSizeColumns(TableLayoutPanel table)
        {
            while (table.ColumnStyles.Count < table.ColumnCount) table.ColumnStyles.Add(new ColumnStyle());
            for (int i = 0; i < table.ColumnCount; i++)
            {
                table.ColumnStyles[i].SizeType = SizeType.AutoSize;
            }
        }

        public class RowLayoutTemplate
        {
            List<CellLayoutTemplate> cells_ = new List<CellLayoutTemplate>();

            public List<CellLayoutTemplate> Cells { get { return cells_; } }

            /// <summary>
            /// Same scheme as the table parser: it reads up to the TR end tag, parsing each TD
            /// start tag and skipping the rest, including TD end tags left over by cells.
            /// </summary>
            public bool Parse(XmlTextReader r)
            {
                if (r.Name.ToUpper() == "TR")
                {
                    while (r.Read())
                    {

                        if (r.Name.ToUpper() == "TR" && r.NodeType == XmlNodeType.EndElement)
                        {
                            break;
                        }
                      
                        var str = r.Name.ToUpper();
                        if (str == "TD" && r.NodeType == XmlNodeType.Element)
                        {
                            var cell = new CellLayoutTemplate();
                            if ( !cell.Parse(r) ) return false;
                            cells_.Add(cell);
                        }


                    }
                    return true;
                }
                else return false;

            }
        }

        /// <summary>
        /// One TD: its attributes, stored under lower-case names, the typed values Parse derives
        /// from them, and, for table cells, the nested template.
        /// </summary>
        public class CellLayoutTemplate
        {
            public FieldManager Field { get; set; }

            Dictionary<string, string> attributes = new Dictionary<string, string>();

            int colspan_ = 1;
            int rowspan_ = 1;
            /// <summary>
            /// Cells without a type attribute are labels.
            /// </summary>
            string type_ = "label";
            string member_ = "";
            string text_ = "";
            string key_ = "";
            string source_ = "";
            string display_ = "";
            string style_ = "";
            string items_ = "";
            string mask_ = "";
            string name_ = "";
            string autosize_ = "";
            string align_ = "";
            int length_ = 0;
            int width_ = 0;
            int height_ = 0;
            TableLayoutTemplate table_ = null;

            public int ColSpan { get { return colspan_; } }
            public int RowSpan { get { return rowspan_; } }
            public string Type { get { return type_; } set { type_ = value; } }
            public string Member { get { return member_; } set { member_ = value; } }
            public string Text { get { return text_; } }
            public int Length { get { return length_; } }
            public int Width { get { return width_; } }
            public int Height { get { return height_; } }
            public string Name { get { return name_; } }
            public string Autosize { get { return autosize_; } }
            public string Align { get { return align_; } }
            public string Style { get { return style_; } set { style_ = value; } }
            public string Source { get { return source_; } }
            public string Display { get { return display_; } }
            public string Key { get { return key_; } }
            public string Items { get { return items_; } }
            public string Mask { get { return mask_; } }
            /// <summary>
            /// Image and ToolTip are read from the attribute dictionary on every access.
            /// </summary>
            public string Image { get { return get("image");  } }
            public string ToolTip { get { return get("tooltip"); } }

            public TableLayoutTemplate Table { get { return table_; } }

            private bool has(string name)
            {
                return attributes.ContainsKey(name.ToLower());
            }

            /// <summary>
            /// The lookup ignores the case of name; a missing attribute gives defaultValue, which
            /// is empty unless given.
            /// </summary>
            private string get(string name, string defaultValue = "")
            {
                return has(name) ? attributes[name.ToLower()] : defaultValue;
            }

            public int getInt(string name, int defaultValue = 0)
            {
                // Convert.ToInt32 throws FormatException for a non-numeric attribute such as
                // width="auto".
                return has(name) ? Convert.ToInt32(get(name)) : defaultValue;
            }

            public bool Parse(XmlTextReader r)
            {
                if (r.Name.ToUpper() == "TD")
                {
                    if (r.HasAttributes)
                    {
                        while (r.MoveToNextAttribute()) attributes[r.Name.ToLower()] = r.Value;
                        // Moves back from the last attribute to the element, so IsEmptyElement and
                        // ReadString see the TD itself.
                        r.MoveToElement();
                    }

                    colspan_ = getInt("colspan", 1);
                    rowspan_ = getInt("rowspan", 1);
                    type_ = get("type", "label");
                    member_ = get("member");
                    source_ = get("source");
                    style_ = get("style");
                    key_ = get("key");
                    display_ = get("display");
                    name_ = get("name");
                    autosize_ = get("autosize");
                    align_ = get("align");
                    items_ = get("items");
                    length_ = getInt("length");
                    width_ = getInt("width");
                    height_ = getInt("height");
                    mask_ = get("mask");

                    // A table cell reads forward to its nested TABLE element and parses it; if the
                    // TD ends first, table_ stays null.
                    if ( type_.ToUpper() == "TABLE" && !r.IsEmptyElement )
                    {
                        while (r.Read())
                        {
                            if (r.Name.ToUpper() == "TABLE")
                            {
                                table_ = new TableLayoutTemplate();
                                if (!table_.Parse(r)) return false;
                                // The nested Parse stops on the inner TABLE end tag; the TD end
                                // tag after it is skipped by the row loop.
                                break;
                            }
                            if (r.Name.ToUpper() == "TD" && r.NodeType == XmlNodeType.EndElement)
                            {
                                break;
                            }
                        }
                    }
                    else if ( type_.ToUpper() == "LABEL" )
                    {
                        // The TD's text content becomes the caption, so <td>Name</td> gives
                        // "Name".
                        text_ = r.ReadString();
                    }
                    else if (type_.ToUpper() == "CHECKBOX" || type_.ToUpper() == "RADIO")
                    {
                        text_ = r.ReadString();
                    }
                    else if (!r.IsEmptyElement)
                    {
                        // Other types skip their content up to the TD end tag; a self-closing TD
                        // has none.
                        while (r.Read())
                        {
                            if (r.Name.ToUpper() == "TD" && r.NodeType == XmlNodeType.EndElement)
                            {
                                break;
                            }
                        }

                    }
                    return true;
                }
                else return false;
            }

        }


    }
}
