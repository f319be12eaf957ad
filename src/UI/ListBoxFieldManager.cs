/*
 * Creates a ListBox whose value and display members come from the cell's key and mask; it loads no
 * items, and SetValue ignores its value.
 */
using System.Windows.Forms;
using DBMapper;
using Utils;

namespace UI
{
    public class ListBoxFieldManager : FieldManager
    {
        ListBox box;
        public override Control Control { get { return box; } }

        public override Control CreateControl()
        {
            box = new ListBox();
            if (Cell.Key.Length > 0) box.ValueMember = Cell.Key;
            if (Cell.Mask.Length > 0) box.DisplayMember = Cell.Mask;
            return box;
        }

        public override void SetValue(object value)
        {
        }
    }
}
