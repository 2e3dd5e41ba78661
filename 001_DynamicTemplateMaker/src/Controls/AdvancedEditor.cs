/*
 * An Editor subclass that adds two bindable properties, an integer cursor position and a boolean
 * flag, which bindings or other code can read and set; the class itself does nothing with them
 * beyond its property accessors.
 */
namespace DynamicTemplateMaker.Controls
{
    using Xamarin.Forms;

    public class AdvancedEditor : Editor
    {
        /// <summary>
        /// Defaults to 0 until a binding or caller sets it.
        /// </summary>
        public static readonly BindableProperty LastFocussedCursorPositionProperty =
            BindableProperty.Create(nameof(LastFocussedCursorPosition), typeof(int), typeof(int), 0);

        /// <summary>
        /// Defaults to false, and no code in this class reacts when it changes.
        /// </summary>
        public static readonly BindableProperty RefreshFlagProperty =
           BindableProperty.Create(nameof(RefreshFlag), typeof(bool), typeof(bool), false);

        public int LastFocussedCursorPosition
        {
            get
            {
                return (int)GetValue(LastFocussedCursorPositionProperty);
            }
            set
            {
                SetValue(LastFocussedCursorPositionProperty, value);
            }
        }

        public bool RefreshFlag
        {
            get
            {
                return (bool)GetValue(RefreshFlagProperty);
            }
            set
            {
                SetValue(RefreshFlagProperty, value);
            }
        }

        public AdvancedEditor()
        {

        }
    }
}
