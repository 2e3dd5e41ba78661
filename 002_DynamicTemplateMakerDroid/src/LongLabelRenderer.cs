/*
 * Replaces the renderer for every Xamarin.Forms Label, so each native text view allows up to 1000
 * lines of text.
 */
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(Label), typeof(DynamicTemplateMaker.Droid.LongLabelRenderer))]
namespace DynamicTemplateMaker.Droid
{
    class LongLabelRenderer: LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            this.Control.SetMaxLines(1000);
        }
    }
}
