/*
 * Binds an object of type T, held in Current, to the fields of a layout template placed on a
 * TableLayoutPanel. The usual order is LoadTemplate with the XML, CreateLayout on the panel,
 * setting Current, and then Fill to push values into the controls. Edits come back through
 * UpdateValue, which writes mapped properties through DBMapper or hands the value to SaveField.
 * Button clicks are passed to ButtonClick together with Current.
 */
using System.Linq;
using System.Windows.Forms;
using DBMapper;

namespace UI
{
    public class TableLayoutEditor<T> : ITableLayoutEditor where T : new()
    {
        public delegate void ButtonClickDelegate(T item, string name, FieldManager field);
        public delegate object GetFieldDelegate(T item, string name, FieldManager field);
        public delegate void SaveFieldDelegate(T item, object newValue, FieldManager field);

        /// <summary>
        /// Does nothing when no ButtonClick handler is set.
        /// </summary>
        public void FieldClick(string name, FieldManager field)
        {
            if (this.ButtonClick != null)
            {
                ButtonClick(Current, name, field);                
            }            
        }

        public SaveFieldDelegate SaveField { get; set; }
        public GetFieldDelegate GetField { get; set; }

        public ButtonClickDelegate ButtonClick { get; set; }
      
        /// <summary>
        /// When T is mapped and the member is a mapped property, value is put into Current and
        /// DBMapper saves that column; SaveField is not called.
        /// </summary>
        public void UpdateValue(object value, FieldManager field)
        {
            if (MapStorage.IsMapped(typeof(T)))
            {
                BaseMap<T> map = MapStorage.Get<T>();
                DBMapper.MappedProperty mp = map.GetByPropertyName(field.Cell.Member);
                if (mp != null)
                {
                    mp.Property.SetValue(Current, value, null);
                    DBMapper.Service.Saver.Update(Current, mp);
                    return;
                }
            }

            // When nothing is mapped and SaveField is not set, the new value is dropped.
            if (SaveField != null) this.SaveField(Current, value, field);            
        }

        /// <summary>
        /// One ToolTip instance shared by every control this editor gives a tip.
        /// </summary>
        private ToolTip tooltip = new ToolTip();

        public void SetTooltip(Control control, string text)
        {
            if (control != null)
            {
                tooltip.SetToolTip(control, text);
            }
        }
     
        private TableLayoutTemplate template_ = new TableLayoutTemplate();
        public TableLayoutTemplate Template
        {
            get { return template_; }          
        }

        public bool LoadTemplate(string xml)
        {
            // The old template is replaced even if Load then fails, and Load's result is returned.
            template_ = new TableLayoutTemplate();
            return template_.Load(xml);
        }
        public bool CreateLayout(TableLayoutPanel layout)
        {
            return template_.Make(layout, this);
        }
     
        /// <summary>
        /// The object Fill reads from and UpdateValue writes to; it must be set before either runs.
        /// </summary>
        public T Current { get; set; }       

        public void Fill(FieldManager field)
        {
            Fill(new FieldManager[] { field });
        }

        public void Fill(FieldManager[] fields)
        {
            // For each field, its own GetValue wins, then the editor's GetField, then reflection
            // on Current. A field with no GetValue and an empty display name keeps its current
            // content.
            foreach (FieldManager field in fields)
            {
                if (field.GetValue != null)
                {
                    //read value using GetValue delegate of the field
                    object v = field.GetValue(Current, field);
                    field.SetValue(v);
                }
                else if (field.DisplayPropertyName.Length > 0)
                {
                    //read value using GetField delegate of parent tableEditor
                    //read value using public read property from Current (reflection)
                    object v = GetField == null ? MapStorage.GetPropertyValue(Current, field.DisplayPropertyName) : GetField(Current, field.DisplayPropertyName, field);
                    field.SetValue(v);
                }
            }
        }

        /// <summary>
        /// Fills every field the current template holds.
        /// </summary>
        public void Fill()
        {
            Fill(this.template_.AllFields.ToArray());
        }       
    }
}
