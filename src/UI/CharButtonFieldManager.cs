/*
 * Creates a plain button sized from the cell's autosize setting; it has no caption or click
 * handler, and SetValue ignores its value.
 */
using System.Windows.Forms;
using Utils;

namespace UI
{
    public class CharButtonFieldManager : FieldManager
    {
        Button box;
        public override Control Control { get { return box; } }

        public override Control CreateControl()
        {
            box = new Button();
            if (Cell.Autosize.Length > 0)
            {
                box.AutoSize = true;
                // Any non-empty autosize value turns on AutoSize; only "shrink" also lets the
                // button shrink to fit its content.
                if (Cell.Autosize == "shrink") box.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            }

            return box;
        }

        public override void SetValue(object value)
        {
        }
    }
}
