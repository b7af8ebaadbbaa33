/*
 * Item decoration that spreads a fixed horizontal gap across the columns of a grid, so that every
 * cell loses the same width, and puts the full gap below each row.
 */
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;

namespace MonoGridView.Base.Droid
{
    public class GridItemSpacer : RecyclerView.ItemDecoration
    {
        private readonly int _columns;
        private readonly int _spacing;

        public GridItemSpacer(int columns, int spacing)
        {
            _columns = columns;
            _spacing = spacing;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            var column = parent.GetChildAdapterPosition(view) % _columns; // item column
            if (column < 0) return; // a view being removed has no adapter position
            // Each cell loses spacing*(columns-1)/columns in total. With 3 columns and spacing 30,
            // the left/right pairs are 0/20, 10/10 and 20/0.
            outRect.Left = column * _spacing / _columns;
            outRect.Right = _spacing - (column + 1) * _spacing / _columns;
            outRect.Bottom = _spacing;
        }
    }
}
