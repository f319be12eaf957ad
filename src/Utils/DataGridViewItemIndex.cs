/*
 * Links grid rows and items both ways: each row's Tag holds its item, and a dictionary maps the
 * item back to its row object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Utils
{
    public class DataGridViewItemIndex : IDataGridItemIndex
    {
        DataGridView grid_;
        Dictionary<object, DataGridViewRow> rows_ = new Dictionary<object, DataGridViewRow>();
        public DataGridViewItemIndex(DataGridView grid) { grid_ = grid; }

        /// <summary>
        /// Other rows shift down, but GetIndex still works because it reads each row's live Index.
        /// </summary>
        public void Insert(object item)
        {
            grid_.Rows.Insert(0, 1);
            grid_.Rows[0].Tag = item;
            rows_[item] = grid_.Rows[0];
        }

        public void Add(object item)
        {
            int row = grid_.Rows.Add();
            grid_.Rows[row].Tag = item;
            // Adding an item twice points the dictionary at the newer row, while the older row
            // keeps its Tag.
            rows_[item] = grid_.Rows[row];
        }
        public void Clear()
        {
            rows_.Clear();
            grid_.Rows.Clear();
        }
        public int GetIndex(object item)
        {
            // Throws KeyNotFoundException for an item never added or already deleted.
            return rows_[item].Index;
        }
     
        public object GetItem(int rowIndex)
        {
            return grid_.Rows[rowIndex].Tag;
        }
        public void Delete(object item)
        {
            var index = GetIndex(item);
            rows_.Remove(item);
            grid_.Rows.RemoveAt(index);
        }
    }
}
