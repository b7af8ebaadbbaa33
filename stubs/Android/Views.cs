// Stand-in of Android.Views and Android.Widget: views with ids, visibility, clicks and layout by
// size, and a LayoutInflater that builds views from the layout XML an assembly embeds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public class LongClickEventArgs : EventArgs
        {
            public bool Handled { get; set; } = true;
        }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public object Tag { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public bool PerformLongClick()
        {
            var args = new LongClickEventArgs();
            LongClick?.Invoke(this, args);
            return LongClick != null && args.Handled;
        }

        /// <summary>Places the view; a new size reaches OnSizeChanged before the children are laid out.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            int oldw = Width, oldh = Height;
            Left = l;
            Top = t;
            Width = r - l;
            Height = b - t;
            if (Width != oldw || Height != oldh)
                OnSizeChanged(Width, Height, oldw, oldh);
            // OnLayout always gets changed as true here, unlike Android, which passes whether the
            // frame moved or resized.
            OnLayout(true, l, t, r, b);
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        public T FindViewById<T>(int id) where T : View => FindView(id) as T;

        internal virtual View FindView(int id) => Id == id ? this : null;
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => _children[index];
        public void AddView(View child) => _children.Add(child);
        public void RemoveAllViews() => _children.Clear();

        /// <summary>Children fill the group unless their layout parameters give a size.</summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            foreach (var child in _children)
            {
                var size = child.LayoutParameters;
                child.Layout(0, 0, size == null || size.Width < 0 ? Width : size.Width, size == null || size.Height < 0 ? Height : size.Height);
            }
        }

        internal override View FindView(int id) => base.FindView(id) ?? _children.Select(c => c.FindView(id)).FirstOrDefault(v => v != null);
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context _context;

        private LayoutInflater(Context context)
        {
            _context = context;
        }

        public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var (assembly, _) = Android.Content.Res.Resources.Find("Layout", resource);
            var xml = XDocument.Load(Android.Content.Res.Resources.Open("Layout", resource)).Root;
            var view = Create(xml, assembly);
            // Android returns the root when the view is attached to it, but this stub always
            // returns the inflated view.
            if (root != null && attachToRoot)
                root.AddView(view);
            return view;
        }

        private View Create(XElement element, System.Reflection.Assembly assembly)
        {
            var name = element.Name.LocalName;
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(name.Contains('.') ? name : "Android.Widget." + name) ?? a.GetType("Android.Views." + name))
                .First(t => t != null);
            var view = (View)Activator.CreateInstance(type, _context);
            var android = AndroidDevice.AndroidNs;
            var id = (string)element.Attribute(android + "id");
            if (id != null)
                view.Id = (int)assembly.GetTypes().First(t => t.Name == "Id" && t.DeclaringType?.Name == "Resource").GetField(id.Split('/')[1]).GetRawConstantValue();
            // Only the id and an "invisible" visibility are read here; "gone" and every other
            // attribute are ignored, unlike Android's inflater, which applies them all.
            if ((string)element.Attribute(android + "visibility") == "invisible")
                view.Visibility = ViewStates.Invisible;
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Create(child, assembly));
            return view;
        }
    }
}

namespace Android.Widget
{
    public class FrameLayout : Android.Views.ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class ImageView : Android.Views.View
    {
        public ImageView(Context context) : base(context)
        {
        }

        /// <summary>The bitmap the view shows.</summary>
        public Bitmap ImageBitmap { get; private set; }

        public void SetImageBitmap(Bitmap bm) => ImageBitmap = bm;
    }
}
