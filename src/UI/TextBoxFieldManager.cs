/*
 * Edits a string field in a TextBox. The text goes to ValueChanged when Enter is released, or when
 * focus leaves with text different from the last value set or reported.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Utils;

namespace UI
{
    public class TextBoxFieldManager : FieldManager
    {
        TextBox box;
        public override Control Control { get { return box; } }

        public override Control CreateControl()
        {
            box = new TextBox();
            if ( Cell.Length > 0) box.MaxLength = Cell.Length;
            // "multi" anywhere in the style string makes the box multiline.
            if ( Cell.Style.Contains("multi") ) box.Multiline = true;
            
            if (ReadOnly)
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

        public override void SetValue(object value)
        {
            // A non-string value becomes null through as; recording the shown text stops a later
            // Leave from reporting the loaded value.
            box.Text = value == null ? "" : value as string;
            oldValue = box.Text;
        }

        void box_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Updating oldValue keeps the Leave that may follow from reporting the same text
                // again.
                oldValue = box.Text;
                ValueChanged(box.Text);
            }
        }
        string oldValue = "";

        void box_Leave(object sender, EventArgs e)
        {
            if (box.Text != oldValue)
            {
                oldValue = box.Text;
                ValueChanged(box.Text);
            }
        }
    }
}
