// Stand-in for Mono.Android's views and widgets (Android.Views, Android.Widget, Android.Graphics): they keep
// their state and nothing is drawn; a toast is printed.
using global::Android.Content;
using global::Android.Content.Res;

namespace Android.Views
{
    public class View
    {
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
    }

    public abstract class ViewGroup : View
    {
        protected ViewGroup(Context context) : base(context) { }

        public class LayoutParams
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; }
            public int Height { get; }
        }
    }
}

namespace Android.Widget
{
    public class LinearLayout : global::Android.Views.ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public new class LayoutParams : global::Android.Views.ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class TextView : global::Android.Views.View
    {
        string text = "";
        public TextView(Context context) : base(context) { }

        public virtual string Text { get => text; set => text = value ?? ""; }
        public global::Android.Graphics.Typeface Typeface { get; set; }
        public int MaxLines { get; private set; } = int.MaxValue;
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }

        // A new text puts the cursor at its start, as on Android.
        public override string Text { get => base.Text; set { base.Text = value; SelectionEnd = 0; } }
        public int SelectionEnd { get; private set; }

        public void SetSelection(int index)
        {
            // An out-of-range index throws ArgumentOutOfRangeException here, where Android's
            // EditText throws an IndexOutOfBoundsException (Java.Lang.IndexOutOfBoundsException
            // under Xamarin.Android).
            if (index < 0 || index > Text.Length) throw new System.ArgumentOutOfRangeException(nameof(index), "setSelection " + index + " out of range for length " + Text.Length);
            SelectionEnd = index;
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public sealed class Toast
    {
        string text;
        /// <summary>
        /// The duration and context are ignored, and Show prints at once; an Android toast stays on
        /// screen for a short or long time.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        public void Show() => Screen.Print("Toast: " + text);
    }
}

namespace Android.Graphics
{
    public sealed class Typeface
    {
        Typeface() { }

        // Like Android, a font that is not among the assets is an error.
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            mgr.Open(path).Dispose();
            return new Typeface();
        }
    }
}
