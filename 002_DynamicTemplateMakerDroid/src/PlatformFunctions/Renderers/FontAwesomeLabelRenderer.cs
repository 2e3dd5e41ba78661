/*
 * Gives FontAwesomeLabel controls an Android typeface loaded from the app assets, so their text
 * draws with the font named by FontAwesomeLabel.FontAwesomeName.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content.Res;
using Android.Graphics;
using DynamicTemplateMaker.Controls;

[assembly: ExportRenderer(typeof(FontAwesomeLabel), typeof(DynamicTemplateMaker.Droid.PlatformFunctions.Renderers.FontAwesomeLabelRenderer))]
namespace DynamicTemplateMaker.Droid.PlatformFunctions.Renderers
{
    /// <summary>
    /// Renderer for registering the custom font
    /// </summary>
	public class FontAwesomeLabelRenderer : LabelRenderer
    {
        /// <summary>
        /// Registers a custom font if the FontAwesomeLabel
        /// </summary>
		protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
		{
			base.OnElementChanged(e);

            // The font loads only when the renderer is first attached, so a reused renderer keeps
            // the typeface it already has.
            if (e.OldElement == null)
            {
                AssetManager assets = Forms.Context.Assets;
                // The asset path is Fonts/ plus the shared name plus .otf: a name X gives
                // Fonts/X.otf.
                Control.Typeface = Typeface.CreateFromAsset(assets, "Fonts/" + FontAwesomeLabel.FontAwesomeName + ".otf");
            }
        }
    }
}
