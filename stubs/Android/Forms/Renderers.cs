// Stand-in for the renderers of Xamarin.Forms' Android platform: a renderer holds its element and a native
// view, hears the element's changes and keeps the view's state in step. Nothing is drawn.
using System;
using System.ComponentModel;
using global::Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.View, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer() : base(Forms.Context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            // Xamarin.Forms' renderer rejects null, and any element that is not a TElement, with
            // an argument exception. Here a wrong type fails this cast with InvalidCastException,
            // and null is accepted: the old element is unhooked and OnElementChanged gets a null
            // NewElement.
            Element = (TElement)element;
            if (Element != null) Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        public TNativeView Control { get; private set; }
        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (Control == null) SetNativeControl(new TextView(Context));
            if (e.NewElement != null) Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.TextProperty.PropertyName) Control.Text = Element.Text;
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, EditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (Control == null) SetNativeControl(new EditText(Context));
            if (e.NewElement != null) UpdateText();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Editor.TextProperty.PropertyName) UpdateText();
        }

        // A new text from the element puts the cursor at its end.
        void UpdateText()
        {
            var text = Element.Text ?? "";
            if (Control.Text == text) return;
            Control.Text = text;
            Control.SetSelection(text.Length);
        }
    }
}
