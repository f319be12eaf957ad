/*
 * Builds a button for a layout cell, with caption, image and size taken from the cell. It forwards
 * clicks to the editor by member name and shows set values as text.
 */
using System;
using System.Windows.Forms;
using Utils;

namespace UI
{
    public class ButtonFieldManager : FieldManager
    {
        Button box;
        public override Control Control { get { return box; } }

        public override Control CreateControl()
        {
            box = new Button();
            // Mask wins as the caption; the cell's text is used only when a member is bound.
            if (Cell.Mask.Length > 0) box.Text = Cell.Mask;
            else if (Cell.Member.Length > 0) box.Text = Cell.Text;
            if (Cell.Image.Length > 0) box.Image = new System.Drawing.Bitmap(Cell.Image);
            if (Cell.Autosize.Length > 0)
            {
                box.AutoSize = true;
                if (Cell.Autosize == "shrink") box.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            }

            // Clicks reach Editor.FieldClick, with the member name and this manager, only when a
            // member is bound and the field is writable.
            if (Cell.Member.Length > 0 && !ReadOnly)
                box.Click += new EventHandler(box_Click);
            if (Cell.ToolTip.Length > 0) Editor.SetTooltip(box, Cell.ToolTip);
            return box;
        }

        void box_Click(object sender, EventArgs e)
        {
            Editor.FieldClick(Cell.Member, this);
        }

        public override void SetValue(object value)
        {
            // The mask also serves as the date format; with no mask, a date shows as
            // month/day/year.
            if (value != null && (value.GetType() == typeof(DateTime) || value.GetType() == typeof(DateTime?)))
            {
                box.Text = ((DateTime?)value).Value.ToString(string.IsNullOrEmpty(Cell.Mask) ? "MM/dd/yyyy" : Cell.Mask);
            }
            else box.Text = value == null ? string.Empty : value.ToString();
        }
    }
}
