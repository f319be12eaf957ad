/*
 * Maps grid items to row indexes and back, and keeps that mapping updated.
 */
namespace Utils
{
    public interface IDataGridItemIndex
    {
        int GetIndex(object item);
        object GetItem(int index);
        void Delete(object item);
        void Clear();
        void Add(object item);
        void Insert(object item);
    }
}
