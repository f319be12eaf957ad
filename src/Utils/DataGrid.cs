/*
 * Drives a grid of mapped entities of type T that has no visual control of its own. Columns come
 * from MapStorage's mapping for T. Rows are loaded through a caller delegate or an SQL select
 * built from the filter panel, and each row is pushed out cell by cell through OnCellBound while
 * ItemIndex tracks which object sits on which row. One unsaved new item can be inserted, edited in
 * memory and then saved or cancelled, while edits to existing rows are written to the database one
 * property at a time. ItemIndex must be assigned before binding or editing, since its getter
 * throws otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DBMapper;
using DBMapper.Service;
using Utils.Dialog;
using System.Windows.Forms;
using System.Reflection;

namespace Utils
{
    /// <summary>
    /// How EditCell offers a column's fixed value list: SwitchByClick steps to the next value,
    /// ComboboxDialog asks for one value in a dialog, and MultiSelect joins the chosen keys into a
    /// delimited string, for string properties only.
    /// </summary>
    public enum DataGridValuesEditorType { SwitchByClick, ComboboxDialog, MultiSelect }

    /// <summary>
    /// Per-column settings read by DataGrid when it renders and edits cells; wraps one
    /// MappedProperty, whose Property is read and written by reflection.
    /// </summary>
    public class DataGridColumn
    {
        private MappedProperty property_;
        public DataGridColumn(MappedProperty property)
        {
            property_ = property;
        }

        /// <summary>
        /// When set on a string column, EditCell does not show the current value; it stores this
        /// delegate's result for non-blank input, or an empty string for blank input.
        /// </summary>
        public OneWayEncryptMethod OneWayEncrypt { get; set; }

        /// <summary>
        /// When set, replaces the composite formatting in ValueToString; it receives the column's
        /// Format as its second argument.
        /// </summary>
        public ToStringConvert ToStringConverter { get; set; }
        public delegate string ToStringConvert(object value, string format = null);

        /// <summary>
        /// Supplies the initial value of this property for each new item; a column with this set is
        /// also skipped by EditCell, so it cannot be edited in the grid.
        /// </summary>
        public DefaultValueMethod SetDefaultValue { get; set; }
        public delegate object DefaultValueMethod();
        public string Caption { get; set; }

        public MappedProperty Property 
        { 
            get 
            {
                return property_;
            }
        }

        /// <summary>
        /// Passed to text dialogs: the string editor applies it only when non-empty, the editor for
        /// other types whenever it is non-null.
        /// </summary>
        public string Mask { get; set; }
        /// <summary>
        /// Format spec inserted as {0:Format}; e.g. Format "N2" builds "{0:N2}", so 3.14159 shows
        /// as 3.14 with a period decimal separator.
        /// </summary>
        public string Format { get; set; }
        /// <summary>
        /// Set by the constructor for non-nullable value types. For strings it rejects empty input,
        /// for bool? it drops null from the switch values, and for DateTime? it hides the empty
        /// option.
        /// </summary>
        public bool IsNotNull { get; set; }

        /// <summary>
        /// Raw values offered by EditCell; LoadValues is called only while this is null, so the
        /// loaded array is cached for later edits.
        /// </summary>
        public object[] Values { get; set; }
        /// <summary>
        /// Key and caption pairs, used only when Values is null or empty; also loaded once and then
        /// cached.
        /// </summary>
        public KeyValuePair<object, string>[] ValuesWithTitle { get; set; }

        public delegate object[] LoadValuesMethod();
        public LoadValuesMethod LoadValues { get; set; }

        public delegate KeyValuePair<object, String>[] LoadValuesWithTitleMethod();
        public LoadValuesWithTitleMethod LoadValuesWithTitle { get; set; }

        public delegate string OneWayEncryptMethod(string value);

        /// <summary>
        /// Defaults to cycling to the next value on each edit.
        /// </summary>
        public DataGridValuesEditorType ValuesEditorType = DataGridValuesEditorType.SwitchByClick;
        /// <summary>
        /// Separator for MultiSelect strings, used both to split the stored value and to join the
        /// chosen keys.
        /// </summary>
        public string MultiSelectDelimeter = ";";
    }

    /// <summary>
    /// T needs a public parameterless constructor because CreateNewItem builds new rows with new
    /// T().
    /// </summary>
    public class DataGrid<T> : IDataGrid
        where T : new()
    {

        /// <summary>
        /// Keyed by property name, so each mapped property gives at most one column; column
        /// positions in FillLine and EditCell both come from enumerating this dictionary through
        /// Columns.
        /// </summary>
        private Dictionary<string, DataGridColumn> columns_ = new Dictionary<string, DataGridColumn>();

        public delegate List<T1> LoadAllMethod<T1>();
        /// <summary>
        /// Paged loader; Bind passes PageSize, Page and Order as they stand, nulls included.
        /// </summary>
        public delegate List<T1> LoadMethod<T1>(int? pageSize = null, int? page = null, SqlOrder<T1> order = null)
            where T1 : new();

        public LoadMethod<T> Load { get; set; }
        public LoadAllMethod<T> LoadAll { get; set; }

        public int? PageSize { get; set; }
        public int? Page { get; set; }
        public SqlOrder<T> Order { get; set; }

        public FilterPanel<T> FilterPanel { get; set; }
        public IFilterPanel GetFilterPanel
        {
            get
            {
                return this.FilterPanel;
            }
        }

        /// <summary>
        /// With no column expressions every mapped column is kept; otherwise only columns whose
        /// property name matches one given. Captions start as the property name, and IsNotNull is
        /// set for value types that are not Nullable&lt;&gt;, e.g. int gives true while int? and
        /// string give false.
        /// </summary>
        public DataGrid(string title = null, params Expression<Func<T, object>>[] columns)
        {
            title_ = title;

            var filtered = GetMembers(columns);

            columns_ = MapStorage.Get<T>().Columns.Where(c =>
                !filtered.Any() || filtered.Any(f => f.Name == c.Property.Name)
                )
                .ToDictionary(x => x.Property.Name, x =>
                {
                    var dc = new DataGridColumn(x);

                    dc.Caption = x.Property.Name;

                    dc.IsNotNull = x.Property.PropertyType.IsValueType && (
                        !x.Property.PropertyType.IsGenericType ||
                        !x.Property.PropertyType.GetGenericTypeDefinition().Equals(typeof(Nullable<>))
                        );

                    return dc;
                });
        }

        #region tools

        /// <summary>
        /// When null, saves, updates and deletes go through Saver and Remover, and DefaultLoad
        /// creates its command with a null connection; when set, the InTransaction variants get the
        /// connection it returns, fetched afresh for each operation.
        /// </summary>
        public GetConnectionMethod GetConnection { get; set; }

        public Type Type { get { return typeof(T); } }

        private IDataGridItemIndex index_;
        public int GetIndex(object item)
        {
            return ItemIndex.GetIndex(item);
        }

        public object GetItem(int rowIndex)
        {
            return ItemIndex.GetItem(rowIndex);
        }

        /// <summary>
        /// Maps row positions to items; the host sets it before any Bind, edit, GetIndex or GetItem
        /// call.
        /// </summary>
        public IDataGridItemIndex ItemIndex
        {
            get
            {
                if (index_ == null) throw new Exception("Item Index is not assigned");
                return index_;
            }
            set
            {
                index_ = value;
            }
        }

        /// <summary>
        /// Holds a value only while an unsaved new row exists; IsNewItemMode compares it with null,
        /// so for reference types the default null means no new item.
        /// </summary>
        private T newItem_ = default(T);
        public object NewItem
        {
            get
            {
                return newItem_;
            }
        }

        private string title_;
        /// <summary>
        /// Falls back to T's mapped table name the first time it is read while unset, and keeps
        /// that value.
        /// </summary>
        public string Title
        {
            get
            {
                if (title_ == null)
                {
                    title_ = MapStorage.Get<T>().DBTable;
                }

                return title_;
            }
            set
            {
                title_ = value;
            }
        }
        #endregion

        /// <summary>
        /// A null array yields an empty list, which the constructor treats as keeping every column;
        /// each expression must be a plain property access or GetMember throws.
        /// </summary>
        public static List<PropertyInfo> GetMembers(params Expression<Func<T, object>>[] properties)
        {
            if (properties == null) return new List<PropertyInfo>();

            return properties.Select(p => GetMember(p)).ToList();
        }

        /// <summary>
        /// Value-type properties boxed to object appear as a Convert node wrapping the member
        /// access, so both shapes are unwrapped: x =&gt; x.Id with an int Id is Convert(x.Id),
        /// while x =&gt; x.Name with a string Name is the member access itself. Other bodies, such
        /// as method calls, throw ArgumentException, and a field access throws InvalidCastException
        /// at the cast.
        /// </summary>
        public static PropertyInfo GetMember(Expression<Func<T, object>> property)
        {
            if (property == null) throw new ArgumentNullException("method");

            MemberExpression operand = null;

            if (property.Body.NodeType == ExpressionType.Convert)
            {
                operand = ((UnaryExpression)property.Body).Operand as MemberExpression;
            }
            else if (property.Body.NodeType == ExpressionType.MemberAccess)
            {
                operand = property.Body as MemberExpression;
            }

            if (operand == null) throw new ArgumentException("method");

            return (PropertyInfo)operand.Member;
        }





        /// <summary>
        /// Builds a new list on each read, in the dictionary's enumeration order.
        /// </summary>
        public List<DataGridColumn> Columns 
        { 
            get 
            {
                return columns_.Values.ToList();
            } 
        }

        /// <summary>
        /// Throws KeyNotFoundException if the property was filtered out or excluded.
        /// </summary>
        public DataGridColumn Get(Expression<Func<T, object>> column)
        {
            var pi = GetMember(column);
            return columns_[pi.Name];
        }

        public event DataGridInit OnInit;

        public CustomMethod CustomFunction { get; set; }

        /// <summary>
        /// Names without a column are ignored, because Dictionary.Remove returns false instead of
        /// throwing.
        /// </summary>
        public void Exclude(params Expression<Func<T, object>>[] columns)
        {
            var filtered = GetMembers(columns);
            if (filtered.Any()) filtered.ForEach(f => columns_.Remove(f.Name));
        }

        /// <summary>
        /// Unlike Exclude, a name without a column throws KeyNotFoundException.
        /// </summary>
        public void NotNull(params Expression<Func<T, object>>[] columns)
        {
            var filtered = GetMembers(columns);
            if (filtered.Any()) filtered.ForEach(f => columns_[f.Name].IsNotNull = true);
        }
        #region bind

        /// <summary>
        /// Raises OnInit with a fresh copy of the column list; without subscribers nothing happens.
        /// </summary>
        public void Init()
        {
            if (OnInit != null) OnInit(Columns);
        }

        public void Bind()
        {
            Bind(null);
        }

        /// <summary>
        /// Source precedence: an explicit list, whose elements are each cast to T so a wrong type
        /// throws, then Load with the current paging and order, then LoadAll, then DefaultLoad.
        /// </summary>
        public void Bind(List<object> items)
        {
            if(items != null)
                BindData(items.Cast<T>());
            else if (Load != null)
                BindData(Load(PageSize, Page, Order));
            else if (LoadAll != null)
                BindData(LoadAll());
            else
                BindData(DefaultLoad());
        }

        /// <summary>
        /// A query is built from the filter panel only when it has ApplyOnDB; otherwise an
        /// unfiltered select of T is issued, and any filtering happens in BindData.
        /// </summary>
        protected List<T> DefaultLoad()
        {
            var query = (FilterPanel != null && FilterPanel.ApplyOnDB) ? FilterPanel : null;
            SQLQuery<T> dbq = ((query == null) ? new SQLQuery<T>() : query.Query());
            var cmd = SQLCommandFactory.Current.Select(dbq);
            var dbcmd = cmd.CreateCommand(this.GetConnection==null?null:this.GetConnection(), null);
            return Loader.LoadList<T>(dbcmd);
        }
        /// <summary>
        /// Clears the index before adding, so a rebind replaces rows instead of appending; a panel
        /// with ApplyOnDB is not checked again in memory.
        /// </summary>
        protected void BindData(IEnumerable<T> items)
        {
            ItemIndex.Clear();

            var filter = ((FilterPanel == null || FilterPanel.ApplyOnDB) ? null : FilterPanel);

            foreach (var it in items)
                if (filter == null || filter.IsValid(it))
                    AddItem(it);
        }

        /// <summary>
        /// Appends through ItemIndex.Add, while InsertItem below goes through ItemIndex.Insert;
        /// CreateNewItem uses InsertItem for the new row.
        /// </summary>
        protected void AddItem(T it)
        {
            ItemIndex.Add(it);
            FillLine(it);
        }

        protected void InsertItem(T it)
        {
             ItemIndex.Insert(it);
             FillLine(it);
        }

        /// <summary>
        /// A converter takes precedence over Format; with neither set, string.Format turns null
        /// into an empty string.
        /// </summary>
        protected string ValueToString(DataGridColumn column, object value)
        {
            { 
                return (
                    column.ToStringConverter != null ?
                    column.ToStringConverter(value, column.Format) : 
                        (String.IsNullOrEmpty(column.Format) ? 
                        string.Format("{0}", value) :
                        string.Format("{0:" + column.Format + "}", value)
                        )
                    );
            }
        }

        public event DataGridCellBound OnCellBound;

        /// <summary>
        /// Raises OnCellBound once per column with the raw value and its text. An identity column
        /// still holding its default value, as on an unsaved row, shows "*" instead. cnt is the
        /// column's position in Columns, which matches EditCell's colIndex.
        /// </summary>
        protected void FillLine(T item)
        {
            int cnt = 0;
            foreach (var col in Columns)
            {
                var val = col.Property.Property.GetValue(item, null);
                string valTxt = ValueToString(col, val);

                if (col.Property.IsIdentity && MapStorage.Get<T>().IsDefaultValue(item, col.Property.Property))
                    valTxt = "*";

                if(OnCellBound != null)OnCellBound(item, cnt++, val, valTxt);

            }
        }

        #endregion bind

        #region new item
        // NewItem
        public event DataGridEvent NewItemModeChanged;

        public bool IsNewItemMode 
        { 
            get 
            {
                return newItem_ != null;
            } 
        }

        /// <summary>
        /// Defaults are applied before InsertItem, so the first FillLine already shows them.
        /// </summary>
        public void CreateNewItem()
        {
            newItem_ = new T();

            foreach (var col in Columns)
                if(col.SetDefaultValue != null)col.Property.Property.SetValue(newItem_,  col.SetDefaultValue(), null);

            InsertItem(newItem_);

            if (NewItemModeChanged != null) NewItemModeChanged();
        }

        /// <summary>
        /// Returns true with nothing done when no new item exists. On success the row is redrawn
        /// and new-item mode ends. On failure the message goes to error and the item stays pending,
        /// so it can be changed or cancelled.
        /// </summary>
        public bool SaveNewItem(ref string error)
        {
            if (IsNewItemMode)
            {
                try
                {
                    if (GetConnection == null) 
                        Saver.Save<T>(newItem_);
                    else SaverWC.SaveInTransaction<T>(newItem_, GetConnection());

                    FillLine(newItem_);

                    newItem_ = default(T);

                    if (NewItemModeChanged != null) NewItemModeChanged();

                    return true;
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Removes the unsaved row from the index only; it was never written to the database, so
        /// nothing is deleted there.
        /// </summary>
        public void CancelNewItem()
        {
            if (IsNewItemMode)
            {
                ItemIndex.Delete(newItem_);

                newItem_ = default(T);

                if (NewItemModeChanged != null) NewItemModeChanged();
            }
        }

        /// <summary>
        /// Refused while a new item is pending. The database delete runs first, and the row leaves
        /// the index only if it succeeds. item must be a T; otherwise the cast throws inside the
        /// try and is reported through error like any other failure.
        /// </summary>
        public bool Delete(object item, ref string error)
        {
            if (IsNewItemMode)
            {
                error = "Can't delete while new item not saved or cancelled";
                return false;
            }

            {
                try
                {
                    if (GetConnection == null) 
                        Remover.Delete<T>((T)item);
                    else RemoverWC.DeleteInTransaction<T>((T)item, GetConnection());

                    ItemIndex.Delete(item);

                    return true;
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Loaders run only while their cached array is null. With no Values, bool columns get
        /// defaults: bool, or bool? marked IsNotNull, cycles true and false, while a plain bool?
        /// cycles null, true and false.
        /// </summary>
        private void LoadValues(DataGridColumn column)
        {
            // loading values
            if (column.LoadValues != null && column.Values == null)
                column.Values = column.LoadValues();

            if (column.LoadValuesWithTitle != null && column.ValuesWithTitle == null)
                column.ValuesWithTitle = column.LoadValuesWithTitle();
                      
            // no values - getting default
            if (column.Values == null)
            {
                var t = column.Property.Property.PropertyType;
                var ut = Nullable.GetUnderlyingType(t);

                if (t == typeof(bool) || ut == typeof(bool) && column.IsNotNull)
                    column.Values = new object[] { true, false };
                else if (ut == typeof(bool))
                    column.Values = new object[] { null, true, false };
            }
        }

        /// <summary>
        /// Moves to the entry after the current value, wrapping to the start; a value not in the
        /// list gives IndexOf -1 and so index 0. E.g. with {null, true, false} and value true,
        /// index 1 becomes 2, giving false; from false, index 2 becomes 0, giving null.
        /// </summary>
        private bool ProcessSwitchValues(object[] values, ref object value)
        {
            // switch value
            var i = Array.IndexOf(values, value);
            i = (i + 1) % values.Length;
            
            value = values[i]; 
                        
            return true;
        }

        /// <summary>
        /// Disposes the dialog on both paths; only OK changes value, to the key of the chosen pair.
        /// </summary>
        private bool ProcessComboBoxValues(List<KeyValuePair<object, String>> values, ref object value)
        {
            var ia = new AskItem(values);

            if (ia.ShowDialog() == DialogResult.OK)
            {
                value = ia.PairValue.Key;
                ia.Dispose();
                return true;
            }

            ia.Dispose();
            return false;
        }

        /// <summary>
        /// The stored string is split on the delimiter, and each part is paired with its caption by
        /// key, or with itself when no key matches, so the dialog opens with the current selection.
        /// On OK the chosen keys, cast to string, are joined; e.g. with ";" and chosen keys "a" and
        /// "c" the value becomes "a;c". ToDictionary throws if two pairs share a key.
        /// </summary>
        private bool ProcessMultiSelectValues(List<KeyValuePair<object, String>> values, ref object value, string delimeter)
        {
            var dict = values.ToDictionary(x => x.Key, x => x.Value);

            var valueString = (value as string) ?? string.Empty;
            var items = valueString.Split(new[] { delimeter }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => (new KeyValuePair<object, string>(x, dict.ContainsKey(x) ? dict[x] : x)));

            var ia = new AskItemList(values);
            
            if (items.Any()) ia.AddValues(items.Cast<object>().ToArray());

            if (ia.ShowDialog() == DialogResult.OK)
            {
                value = string.Join(delimeter, ia.Values.Select(x => (KeyValuePair<object, string>)x).Select(x => (string)x.Key));
                ia.Dispose();

                return true;
            }

            ia.Dispose();
            return false;
        }

        /// <summary>
        /// Dispatches on ValuesEditorType. MultiSelect applies only to string properties; any other
        /// combination returns false, so EditCell leaves the cell unchanged.
        /// </summary>
        private bool ProcessValuesWithTitle(DataGridColumn column, ref object value)
        {
            // switch value
            if (column.ValuesEditorType == DataGridValuesEditorType.SwitchByClick)
                return this.ProcessSwitchValues(column.ValuesWithTitle.Select(x => x.Key).ToArray(), ref value);

            // show combo box with values
            else if (column.ValuesEditorType == DataGridValuesEditorType.ComboboxDialog)
                return this.ProcessComboBoxValues(column.ValuesWithTitle.ToList(), ref value);

            // select values
            else if (column.ValuesEditorType == DataGridValuesEditorType.MultiSelect
                && column.Property.Property.PropertyType == typeof(String))
                return this.ProcessMultiSelectValues(column.ValuesWithTitle.ToList(), ref value, column.MultiSelectDelimeter);

            return false;
        }

        /// <summary>
        /// Same dispatch as ProcessValuesWithTitle, but dialog captions are built with
        /// ValueToString so they match the cell text.
        /// </summary>
        private bool ProcessValues(DataGridColumn column, ref object value)
        {
            // switch value
            if (column.ValuesEditorType == DataGridValuesEditorType.SwitchByClick)
                return this.ProcessSwitchValues(column.Values, ref value);

            // show combo box with values
            else if (column.ValuesEditorType == DataGridValuesEditorType.ComboboxDialog)
                return this.ProcessComboBoxValues(column.Values.Select(v => new KeyValuePair<object, string>(v, this.ValueToString(column, v))).ToList(), ref value);

            // select values
            else if (column.ValuesEditorType == DataGridValuesEditorType.MultiSelect
                && column.Property.Property.PropertyType == typeof(String))
                return this.ProcessMultiSelectValues(column.Values.Select(v => new KeyValuePair<object, string>(v, this.ValueToString(column, v))).ToList(), ref value, column.MultiSelectDelimeter);

            return false;
        }

        /// <summary>
        /// Identity, generated and default-supplied columns cannot be edited here. The editor is
        /// chosen in this order: a non-empty Values list, then ValuesWithTitle, then a text dialog
        /// for strings, a date dialog for DateTime and DateTime?, and for any other type a text
        /// dialog plus Convert.ChangeType. The value is written to the item and persisted for that
        /// one property, and a failed update shows the error and restores the old value.
        /// </summary>
        public void EditCell(object item, int colIndex)
        {
            var column = Columns[colIndex];

            if (column.Property.IsIdentity || column.Property.IsGenerated) return;

            if (column.SetDefaultValue != null) return;

            var prop = column.Property.Property;

            var value = prop.GetValue(item, null);
            var oldvalue = value;
            
            var type = prop.PropertyType;
            var utype = Nullable.GetUnderlyingType(type);

            LoadValues(column);

            if (column.Values != null && column.Values.Any())
            {
                if (!ProcessValues(column, ref value)) return;
            }
            else if (column.ValuesWithTitle != null && column.ValuesWithTitle.Any())
            {
                if (!ProcessValuesWithTitle(column, ref value)) return;
            }
            else if (type == typeof(string))
            {
                var ia = new AskText();

                if (column.OneWayEncrypt != null)
                {
                    if (ia.ShowDialog() == DialogResult.OK)
                    {
                        value = ia.Value.Trim().Length == 0 ? "" : column.OneWayEncrypt(ia.Value);
                    }
                }
                else 
                { 
                    ia.Value = value as string;
                    if(!string.IsNullOrEmpty(column.Mask)) ia.Mask = column.Mask;

                    if (ia.ShowDialog() == DialogResult.OK)
                        value = ia.Value.Trim();
                }
                ia.Dispose();

                // Checked after the dialog closes, even when it was cancelled, so an IsNotNull
                // string column left empty shows a message and nothing is written.
                if (column.IsNotNull && string.IsNullOrEmpty(value as string)) 
                {
                    MessageBox.Show("Value can not be empty");
                    return;
                }
            }
            else if (type == typeof(DateTime) || utype == typeof(DateTime))
            {
                var ia = new AskDate();
                // The empty option is offered only for DateTime? columns that are not marked
                // IsNotNull.
                if (utype != null && !column.IsNotNull) ia.UseEmpty = true;

                if (ia.ShowDialog() == DialogResult.OK)
                {
                    // Only the date part is kept; the time of day is dropped.
                    value = ia.Date == null ? (DateTime?)null : ia.Date.Date;
                }
                ia.Dispose();
            }
            else
            {
                var ia = new AskText();
                ia.Value = string.Format("{0}", value);

                if (column.Mask != null) ia.Mask = column.Mask;

                // The text is converted to the property type, or to the type a nullable one wraps,
                // and input that does not parse throws out of EditCell.
                if (ia.ShowDialog() == DialogResult.OK)
                    value = Convert.ChangeType(ia.Value, utype ?? type);
                ia.Dispose();

            }

            column.Property.Property.SetValue(item, value, null);

            // The pending new item changes only in memory here; SaveNewItem writes it as a whole
            // later.
            if (!(IsNewItemMode && item == NewItem))
            {
                try
                {
                    if (GetConnection == null) 
                        Saver.Update<T>((T)item, column.Property);
                    else SaverWC.UpdateInTransaction<T>((T)item, GetConnection(), column.Property);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    column.Property.Property.SetValue(item, oldvalue, null);
                }
            }

            FillLine((T)item);
        }

        #endregion
    }
}
