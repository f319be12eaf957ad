/*
 * Hosts a nested table in an auto-sizing GroupBox captioned by the cell's mask. The cell's own
 * TableLayoutTemplate fills the inner TableLayoutPanel through Make, using the same editor.
 */
using System.Windows.Forms;
using DBMapper;
using Utils;

namespace UI
{
    public class TableFieldManager : FieldManager
    {
        GroupBox box;
        TableLayoutPanel layout_;

        public override Control Control { get { return box; } }
        public TableLayoutPanel Layout { get { return layout_; } }

        public override Control CreateControl()
        {
            box = new GroupBox();
            box.AutoSize = true;
            // Five pixels left, right and bottom, none at the top.
            box.Padding = new Padding(5,0,5,5);
            layout_ = new TableLayoutPanel(); 
            box.Controls.Add(layout_);
            layout_.Dock = DockStyle.Fill;
            layout_.AutoSize = true;
            if (Cell.Mask.Length > 0)
            {
                box.Text = Cell.Mask;
            }
            if (Cell.Autosize.Length > 0)
            {
                box.AutoSize = true;
                if (Cell.Autosize == "shrink") box.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            }

            // When Make fails, no control is returned, so the outer table places nothing in this
            // cell, while Layout still exposes the inner panel.
            if (!Cell.Table.Make(layout_, Editor))
            {
                return null;
            }
            else return box;
        }

        public override void SetValue(object value)
        {
        }
    }
}
