/*
 * Creates an auto-sized RadioButton captioned with the cell's text; it wires no events, and
 * SetValue ignores its value.
 */
using System.Windows.Forms;
using Utils;

namespace UI
{
    public class RadioFieldManager : FieldManager
    {
        RadioButton box;
        public override Control Control { get { return box; } }

        public override Control CreateControl()
        {
            box = new RadioButton();
            box.Text = Cell.Text;
            box.AutoSize = true;
            return box;
        }

        public override void SetValue(object value)
        {
        }
    }
}
