using System.Windows.Forms;

namespace UI
{
    /// <summary>
    /// What field managers call on the editor that owns them: fill a field, save an edit, report a
    /// button click and show a tooltip.
    /// </summary>
    public interface ITableLayoutEditor
    {
        void Fill(FieldManager field);
        void UpdateValue(object value, FieldManager field);
        void FieldClick(string name, FieldManager field);
        void SetTooltip(Control control, string text);
    }
}
