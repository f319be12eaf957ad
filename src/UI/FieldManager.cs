/*
 * Field managers tie one template cell to a WinForms control that a subclass creates and fills.
 * Reading and saving a value go first through the field's own GetValue and SaveValue delegates;
 * without them, the owning ITableLayoutEditor reads the value in Fill and saves it in UpdateValue.
 * LabelFieldManager shows the cell's text in a Label.
 */
using System.Drawing;
using System.Windows.Forms;

namespace UI
{
    public abstract class FieldManager
    {
        public abstract void SetValue(object value);
        public abstract System.Windows.Forms.Control CreateControl();
        public abstract System.Windows.Forms.Control Control { get; }

        /// <summary>
        /// Editor must be set before this is called.
        /// </summary>
        public void Fill()
        {
            Editor.Fill(this);                    
        }

        public ITableLayoutEditor Editor { get; set; }

        public delegate object GetValueDelegate(object item, FieldManager field);
        public delegate void SaveValueDelegate(object newValue, FieldManager field);
        public GetValueDelegate GetValue { get; set; }
        public SaveValueDelegate SaveValue { get; set; }
        public bool ReadOnly { get; set; }
        public TableLayoutTemplate.CellLayoutTemplate Cell { get; set; }

        public string DisplayPropertyName
        {
            // Uses the cell's Display name when it is non-empty and Member otherwise; with no
            // cell, it gives "".
            get { return Cell == null ? string.Empty : Cell.Display.Length > 0 ? Cell.Display : Cell.Member; }
        }

        public void SaveFieldValue(object item)
        {
            // Passes item as the newValue argument of SaveValue; without a delegate, nothing
            // happens.
            if (SaveValue != null) SaveValue(item, this);
        }
      
        /// <summary>
        /// A field-level SaveValue takes priority; otherwise the editor decides how the value is
        /// stored.
        /// </summary>
        public void ValueChanged(object newValue)
        {
            if (SaveValue != null)
            { 
                SaveValue(newValue, this);
            }
            else
            {
                Editor.UpdateValue(newValue, this);
            }
        }
    }

    public class LabelFieldManager : FieldManager
    {
        private Label box;

        public override Control Control
        {
            get { return box; }
        }

        /// <summary>
        /// Must run before SetValue, because it creates the Label that SetValue writes to. Only the
        /// exact lowercase values "center" and "right" change the alignment; anything else stays
        /// left.
        /// </summary>
        public override System.Windows.Forms.Control CreateControl()
        {
            box = new Label();
            box.Text = Cell.Text;
            box.AutoSize = true;
            box.TextAlign = ContentAlignment.MiddleLeft;
            if (Cell.Align == "center") box.TextAlign = ContentAlignment.MiddleCenter;
            else if (Cell.Align == "right") box.TextAlign = ContentAlignment.MiddleRight;
            return box;
        }

        public override void SetValue(object value)
        {
            box.Text = value == null ? "" : value.ToString(); 
        }
    }    
}
