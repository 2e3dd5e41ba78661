/*
 * Declares a one-method contract for copying a string to the clipboard.
 */
using System;

namespace DynamicTemplateMaker.Interfaces
{
    public interface IClipboardService
    {
        void CopyToClipboard(String text);
    }
}
