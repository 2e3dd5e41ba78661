using System;
using Xamarin.Forms;

namespace DynamicTemplateMaker.Views
{
    /// <summary>
    /// Round add button placed over a page. No platform renderer draws it, so it is a plain view
    /// showing ImageName; a tap calls Clicked.
    /// </summary>
    public class FloatingActionButtonView : ContentView
    {
        readonly Image image = new Image();
        string imageName;
        FloatingActionButtonSize size;

        public FloatingActionButtonView()
        {
            Content = image;
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Clicked?.Invoke(this, EventArgs.Empty))
            });
        }

        public string ImageName
        {
            get { return imageName; }
            set { imageName = value; image.Source = value; }
        }

        public Color ColorNormal
        {
            get { return BackgroundColor; }
            set { BackgroundColor = value; }
        }

        public Color ColorPressed { get; set; }

        public Color ColorRipple { get; set; }

        public FloatingActionButtonSize Size
        {
            get { return size; }
            set { size = value; WidthRequest = HeightRequest = value == FloatingActionButtonSize.Mini ? 40 : 56; }
        }

        public Action<object, EventArgs> Clicked { get; set; }
    }
}
