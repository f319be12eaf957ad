/*
 * Shows a date on a button and edits it through an AskDate dialog. The current value is kept in
 * the button's Tag between calls.
 */
using System;
using System.Windows.Forms;
using Utils;
using Utils.Dialog;
using DBMapper;

namespace UI
{
    public class DateFieldManager : FieldManager
    {
        Button box;
        public override Control Control { get { return box; } }

        public override Control CreateControl()
        {
            box = new Button();
            if (Cell.Autosize.Length > 0)
            {
                box.AutoSize = true;
                if (Cell.Autosize == "shrink") box.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            }

            if (Cell.Member.Length > 0 && !ReadOnly)
                box.Click += new EventHandler(box_Click);

            return box;
        }

        void box_Click(object sender, EventArgs e)
        {
            var date = box.Tag;

            var form = new AskDate();
            if (date == null || date.GetType() == typeof(DateTime?))
            {
                form.UseEmpty = true;
            }
            // Starts the dialog on the held date without its time part, or on DTime.Today when
            // none is held.
            form.Date = date == null ? DTime.Today : new DTime(((DateTime?)date).Value.Date);
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The result is reported first, then shown through SetValue, which also stores it
                // in Tag; a null dialog date clears the field.
                DateTime? value = form.Date == null ? ((DateTime?)null) : new DateTime?(form.Date.Value.Date);
                ValueChanged(value);
                SetValue(value);
            }
        }

        public override void SetValue(object value)
        {
            // The value must be a DateTime or null, or the cast throws; dates always display as
            // month/day/year, whatever the cell's mask.
            box.Text = value == null ? string.Empty : ((DateTime?)value).Value.ToString("MM/dd/yyyy");
            box.Tag = value;
        }
    }
}
