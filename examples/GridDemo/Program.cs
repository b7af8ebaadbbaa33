// Shows the image files of a folder in a 3-column ImageGridView on the Android stand-in, taps a cell
// and prints the picture reported, long-presses a cell and taps another and prints the selection,
// then prints the size of each thumbnail loaded.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Widget;
using MonoGridView.Base;
using MonoGridView.Base.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

if (args.Length == 0 || !Directory.Exists(args[0]))
{
    Console.WriteLine("usage: GridDemo FOLDER");
    return 1;
}

var activity = new Activity();
Forms.Init(activity, null);
var files = Directory.GetFiles(args[0]).Where(f => new[] { ".jpg", ".jpeg", ".png" }.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f);
var grid = new ImageGridView { Columns = 3, Spacing = 10, ItemsSource = new ObservableCollection<IGridContent>(files.Select(f => new Picture { Filepath = f })) };
var renderer = (GridViewRenderer)Platform.CreateRendererWithContext(grid, activity);
renderer.Layout(0, 0, 1080, 1920);
Console.WriteLine($"{grid.ItemsSource.Count} pictures, {renderer.Grid.ChildCount} cells of {renderer.SquareSize} px shown");

// The user looks at the thumbnails before pressing; a press rebinds the cells, which loads them again.
var images = Enumerable.Range(0, renderer.Grid.ChildCount).Select(i => renderer.Grid.GetChildAt(i).FindViewById<ImageView>(Resource.Id.image)).ToList();
void WaitForThumbnails()
{
    for (var wait = 0; wait < 100 && images.Any(v => v.ImageBitmap == null); wait++)
        Thread.Sleep(100);
}
WaitForThumbnails();

grid.ItemSelected += (sender, picture) => Console.WriteLine("opened: " + Path.GetFileName(picture.Filepath));
if (renderer.Grid.ChildCount > 1)
{
    renderer.Grid.GetChildAt(0).PerformClick();
    renderer.Grid.GetChildAt(0).PerformLongClick();
    renderer.Grid.GetChildAt(1).PerformClick();
}
Console.WriteLine("selected: " + string.Join(", ", grid.SelectedItems.Select(p => Path.GetFileName(p.Filepath))));

WaitForThumbnails();
foreach (var view in images)
    Console.WriteLine($"{Path.GetFileName((string)view.Tag)}: " + (view.ImageBitmap == null ? "no thumbnail" : $"{view.ImageBitmap.Width} x {view.ImageBitmap.Height}"));
return 0;

class Picture : IGridContent
{
    public string Filepath { get; set; }
}
