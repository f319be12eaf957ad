/*
 * Shows key/value pairs in a drop-down list, taking them from an editor property named by the
 * cell. The selected pair's key is reported to ValueChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using DBMapper;
using Utils;

namespace UI
{
    public class ComboBoxFieldManager : FieldManager
    {
        ComboBox box;
        public override Control Control { get { return box; } }

        public override Control CreateControl()
        {
            box = new ComboBox();
            // DropDownList forbids typed text, so a selection can only come from the list.
            box.DropDownStyle = ComboBoxStyle.DropDownList;
            if (Cell.Member.Length > 0 && !ReadOnly)
            {
                box.SelectedIndexChanged += new EventHandler(box_SelectedIndexChanged);
            }
            if (Cell.Items.Length > 0)
            {
                // The property is looked up on the editor's runtime type; its value must be a
                // List<KeyValuePair<object, string>> or the cast throws. If there is no such
                // property, the list stays empty.
                PropertyInfo prop = Editor.GetType().GetProperty(Cell.Items);
                if (prop != null)
                {
                    items = (List<KeyValuePair<object, string>>) prop.GetValue(Editor);
                    foreach (var kv in items)
                    {
                        // Pairs go in in list order, so a combo index equals the index in items,
                        // which the handler and SetValue rely on.
                        box.Items.Add(kv);
                    }
                }
            }
           // The defaults name the KeyValuePair members, so the Value string is what shows.
           if (Cell.Key.Length > 0) box.ValueMember = Cell.Key; else box.ValueMember = "Key";
           if ( Cell.Mask.Length > 0 ) box.DisplayMember = Cell.Mask; else box.DisplayMember = "Value";
            return box;
        }

        void box_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!blocked) ValueChanged( items[box.SelectedIndex].Key );
        }

        bool blocked = false;
        public override void SetValue(object value)
        {
            blocked = true;
            if ( value == null ) box.SelectedIndex = -1;
            else
            {
                // Keys compare with Equals, so the boxed types must match: an int 1 does not
                // select a key stored as long 1. No match gives -1 and clears the selection.
                box.SelectedIndex = items.FindIndex( x => (x.Key != null && x.Key.Equals(value)));
            }
            blocked = false;
        }

        List<KeyValuePair<object, string>> items = new List<KeyValuePair<object, string>>();
    }
}
