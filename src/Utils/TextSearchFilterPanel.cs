/*
 * Filters items by a single search box: an item passes when any of its public string properties
 * contains the search text, ignoring case. Typing raises a change, which refreshes only when
 * RefreshOnChange is set; Enter always raises OnFilter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using UI;
using DBMapper;

namespace Utils
{
    public class TextSearchFilterPanel<T> : FilterPanel<T> where T : new()
    {
        private TextBox txtSearch;
        protected string Search
        {
            // Trimmed and upper-cased so the comparisons in IsValid ignore case and outer spaces.
            get { return txtSearch.Text.Trim().ToUpper(); }
        }

        string phoneClearSearch_ = null;
        protected string phoneClearSearch
        {
            // Cached on first read until the search text changes.
            get { return phoneClearSearch_ ?? (phoneClearSearch_ = phoneClear(Search)); }
        }

        protected string phoneClear(string phone)
        {
            // Strips dashes and parentheses but keeps spaces: "(12) 34-56" becomes "12 3456". Null
            // or empty input comes back unchanged.
            return string.IsNullOrEmpty(phone) ? phone : phone.Replace("-", "").Replace("(", "").Replace(")", "");
        }

        public override Panel Create()
        {
            var pane = new TableLayoutPanel();
            txtSearch = new TextBox();
            txtSearch.Dock = DockStyle.Fill;
            pane.Controls.Add(txtSearch);
            pane.AutoSize = true;
            txtSearch.TextChanged += new EventHandler(txtSearch_TextChanged);
            txtSearch.KeyUp += new KeyEventHandler(txtSearch_KeyUp);
            return pane;
        }

        void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return) RaiseOnFilter();
        }

        void txtSearch_TextChanged(object sender, EventArgs e)
        {
            // Drops the cached phone form so the next read recomputes it from the new text.
            phoneClearSearch_ = null;
            RaiseOnChange();
        }

        List<PropertyInfo> textProperties;
        public override bool IsValid(T item)
        {
            // A Validate delegate replaces the text search entirely.
            if (Validate != null) return Validate(item);
            if (string.IsNullOrEmpty(Search)) return true;
            if (textProperties == null) 
                textProperties = typeof(T).GetProperties().Where(p => !p.PropertyType.IsGenericType && p.PropertyType == typeof(string)).ToList();
            // A type with no string properties lets every item through.
            if (!textProperties.Any()) return true;
            foreach (var p in textProperties)
            {
                var value = p.GetValue(item, null) as string;
                // Null values are skipped; with the search "ANN", "Joanne" matches as "JOANNE".
                if (value != null && value.ToUpper().Contains(Search)) return true;
            }
            return false;
        }

    }
}
