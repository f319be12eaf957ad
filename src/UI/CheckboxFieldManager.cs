/*
 * Binds a boolean-like value to a CheckBox, reporting user toggles to ValueChanged and accepting
 * bool or numeric values in SetValue.
 */
using System;
using System.Windows.Forms;
using Utils;

namespace UI
{
    public class CheckboxFieldManager : FieldManager
    {
        CheckBox box;
        public override Control Control { get { return box; } }

        public override Control CreateControl()
        {
            box = new CheckBox();
            box.Text = Cell.Text;
            box.AutoSize = true;
            // Read-only boxes get no handler and are disabled, so they never report changes.
            if (!ReadOnly)
            {
                box.CheckedChanged += new EventHandler(box_CheckedChanged);
            }

            box.Enabled = !ReadOnly;
            return box;
        }

        void box_CheckedChanged(object sender, EventArgs e)
        {
            if ( !blocked ) ValueChanged(box.Checked);
        }

        /// <summary>
        /// Set for the duration of SetValue so the CheckedChanged raised by assigning Checked is
        /// not reported back as a user edit.
        /// </summary>
        bool blocked = false;
        /// <summary>
        /// Numbers convert through Convert.ToBoolean, so 0 unchecks and any other number, such as 2
        /// or 0.5, checks; values of other types, such as strings, leave the box unchanged.
        /// </summary>
        public override void SetValue(object value)
        {
            blocked = true;
            if (value == null) box.Checked = false;
            else if ( value.GetType() == typeof (bool)) 
            {
                box.Checked = (bool) value;
            }
            else if ( value.GetType() == typeof( bool? ) )
            {
                box.Checked = ((bool?) value).Value;
            }
            else if (value is int || value is uint || value is sbyte || value is byte ||
                value is short || value is ushort || value is long || value is ulong ||
                value is float || value is double || value is decimal) 
                box.Checked = Convert.ToBoolean(value);
            blocked = false;
        }
    }
}
