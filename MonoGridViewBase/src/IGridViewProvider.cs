/*
 * Defines the object that reloads the displayed grid and scrolls it to an index.
 */
namespace MonoGridView.Base
{
    public interface IGridViewProvider
    {
        void ReloadData();
        void ScrollTo(int index, bool animated = true);
    }
}
