/*
 * Edits text through a MaskedTextBox using the cell's mask. The text goes to ValueChanged when
 * Enter is released, or when focus leaves with changed text.
 */
using System;
using System.Windows.Forms;
using Utils;

namespace UI
{
    public class MaskFieldManager : FieldManager
    {
        MaskedTextBox box;
        public override Control Control { get { return box; } }

        public override Control CreateControl()
        {
            box = new MaskedTextBox();
            box.Mask = Cell.Mask;
            if (Cell.Length > 0)
            {
                box.MaxLength = Cell.Length;
            }

            if ( ReadOnly )
            {
                box.ReadOnly = true;
            }
            else if (Cell.Member.Length > 0)
                if (!ReadOnly)
                {
                    box.Leave += new EventHandler(box_Leave);
                    box.KeyUp += new KeyEventHandler(box_KeyUp);
                }
            return box;
        }

        void box_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                oldValue = box.Text;
                // Leading and trailing dashes and spaces are trimmed before reporting, so " 12-34-
                // " is reported as "12-34". oldValue keeps the untrimmed text, so the next Leave
                // does not report it again.
                ValueChanged(box.Text.Trim(new char[] { '-', ' ' }));
            }
        }
        string oldValue = "";

        void box_Leave(object sender, EventArgs e)
        {
            if (box.Text != oldValue)
            {
                oldValue = box.Text;
                ValueChanged(box.Text.Trim(new char[] { '-', ' ' }));
            }
        }

        public override void SetValue(object value)
        {
            // A non-string value becomes null through as.
            box.Text = value == null ? string.Empty : value as string;
            // Recording the loaded text stops a later Leave from reporting it as a change.
            oldValue = box.Text;
        }
    }
}
