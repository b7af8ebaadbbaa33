/*
 * Defines an item the grid can show, which carries a file path.
 */
namespace MonoGridView.Base
{
    public interface IGridContent
    {
        string Filepath { get; set; }
    }
}
