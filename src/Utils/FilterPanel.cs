/*
 * Base for filter panels: subclasses build the panel and call RaiseOnChange or RaiseOnFilter.
 * Callers subscribe to OnFilter, test items with IsValid and take the query from Query.
 */
using System.Windows.Forms;
using DBMapper;
using Utils;

namespace Utils
{
    public abstract class FilterPanel<T> : IFilterPanel where T : new()
    {
        public bool ApplyOnDB { get; set; }
        public bool RefreshOnChange { get; set; }
        public abstract Panel Create();

        public event FilterPanelEvent OnFilter;
        protected void RaiseOnChange()
        {
            // Changes refresh only when RefreshOnChange is set; RaiseOnFilter fires regardless.
            if (RefreshOnChange) RaiseOnFilter();
        }

        protected void RaiseOnFilter()
        {
            if (OnFilter != null) OnFilter();
        }

        public delegate bool ValidateMethod(T item);
        public ValidateMethod Validate { get; set; }
        public virtual bool IsValid(T item)
        {
            // With no Validate delegate, every item passes.
            return Validate == null || Validate(item) ;
        }

        public delegate SQLQuery<T> CreateQueryMethod();
        public CreateQueryMethod CreateQuery {get; set;}

        public virtual SQLQuery<T> Query()
        {
            // Without CreateQuery, a SQLQuery built with a null argument is returned.
            return CreateQuery == null ? new SQLQuery<T>(null) : CreateQuery();
        }

    }
}
