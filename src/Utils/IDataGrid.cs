/*
 * Declares a data grid contract and the delegate types for its events and hooks: binding items, a
 * new-item mode with create, save and cancel, deletion, cell editing, and row lookup through a
 * replaceable item index.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Utils
{
    public delegate void DataGridInit(List<DataGridColumn> columns);
    /// <summary>
    /// Receives both the raw value and the string shown for it.
    /// </summary>
    public delegate void DataGridCellBound(object item, int columnIndex, object value, string displayedValue);
    public delegate void DataGridEvent();
    public delegate IDbConnection GetConnectionMethod();
    public delegate void CustomMethod();

    public interface IDataGrid
    {
        event DataGridInit OnInit;
        event DataGridCellBound OnCellBound;
        event DataGridEvent NewItemModeChanged;

        GetConnectionMethod GetConnection { get; set; }
        CustomMethod CustomFunction { get; set; }

        void Bind();
        void Bind(List<object> items);

        bool IsNewItemMode { get; }

        void CreateNewItem();
        void CancelNewItem();
        /// <summary>
        /// Returns a bool for success, and passes a message back through error by reference.
        /// </summary>
        bool SaveNewItem(ref String error);

        void Init();

        object NewItem { get; }

        bool Delete(object item, ref String error);

        void EditCell(object item, int colIndex);

        IDataGridItemIndex ItemIndex { get; set; }
        int GetIndex(object item);
        object GetItem(int rowIndex);

        IFilterPanel GetFilterPanel { get; }

        String Title { get; }
    }
}
