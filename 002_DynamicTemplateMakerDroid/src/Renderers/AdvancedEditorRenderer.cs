/*
 * Remembers the native cursor position whenever the AdvancedEditor loses focus. When a Text change
 * arrives while RefreshFlag is set and the text ends in a <<...>> placeholder, the last
 * placeholder moves to that remembered position and the flag is cleared.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DynamicTemplateMaker.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(AdvancedEditor), typeof(DynamicTemplateMaker.Droid.Renderers.AdvancedEditorRenderer))]
namespace DynamicTemplateMaker.Droid.Renderers
{
    class AdvancedEditorRenderer : EditorRenderer
    {
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            var element = Element as AdvancedEditor;
            if (e.PropertyName == "IsFocused")
            {
                if (!element.IsFocused)
                {
                    // Saved on blur so that a later placeholder insertion lands where the user was
                    // typing.
                    element.LastFocussedCursorPosition = Control.SelectionEnd;
                }
            }
            else if (e.PropertyName == "Text")
            {
                if (element.RefreshFlag)
                {
                    if (element.Text.EndsWith(">>"))
                    {
                        // Example: the text "ab<<x>>" with a saved position of 1 gives splitText
                        // "<<x>>". The insert makes "a<<x>>b<<x>>", and removing from the last
                        // "<<" leaves "a<<x>>b".
                        var splitText = element.Text.Substring(element.Text.LastIndexOf("<<"));
                        var insertText = element.Text.Insert(element.LastFocussedCursorPosition, splitText);
                        insertText = insertText.Remove(insertText.LastIndexOf("<<"));
                        element.Text = insertText;
                        element.RefreshFlag = false;
                    }
                }
            }
        }
    }
}
