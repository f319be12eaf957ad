/*
 * Declares a filter panel: Create builds a WinForms Panel, and OnFilter signals filtering.
 */
using System.Windows.Forms;

namespace Utils
{
    public delegate void FilterPanelEvent();

    public interface IFilterPanel
    {
        event FilterPanelEvent OnFilter;

        Panel Create();

        bool ApplyOnDB { get; set; }
    }
}
