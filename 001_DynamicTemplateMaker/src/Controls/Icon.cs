/*
 * A static table of one-character strings, each under an icon name, for use as text in a control
 * whose font supplies those glyphs. Only the first field is readonly. The rest are plain static
 * fields, so any code can reassign one, and every later reader then sees the new value.
 */
namespace DynamicTemplateMaker.Controls
{
    using System;
    using Xamarin.Forms;

    /// <summary>
    /// Holds no state beyond these fields, which are initialised before the class is first used.
    /// </summary>
    public static class Icon
    {
        public static readonly String FAGlass = "\uF000";
        /// <summary>
        /// Unlike the field above, this field and the ones after it lack readonly and can be
        /// reassigned at run time.
        /// </summary>
        public static String FAMusic = "\uF001";
        public static String FASearch = "\uF002";
        public static String FAEnvelopeO = "\uF003";

        public static String FAFileO = "\uF016";
        public static String FAEnvelope = "\uF0E0";

        public static String FAPencil = "\uF040";
        public static String FAPlay = "\uF04B";
        public static String FAPencilSquareO = "\uF044";
        public static String FAShareSquareO = "\uF045";
        public static String FACheckSquareO = "\uF046";
        public static String FAArrows = "\uF047";
        public static String FAStepBackward = "\uF048";
        public static String FAFastBackward = "\uF049";
        public static String FABackward = "\uF04A";
        public static String FAPause = "\uF04C";
        public static String FAStop = "\uF04D";
        public static String FAForward = "\uF04E";
        public static String FAFastForward = "\uF050";
        public static String FAStepForward = "\uF051";
        public static String FAEject = "\uF052";
        public static String FARefresh = "\uF021";
        public static String FAListAlt = "\uF022";
        public static String FALock = "\uF023";

        public static String FAStickyNote = "\uF249";
        public static String FAStickyNoteO = "\uF24A";

        public static String FACloudDownload = "\uF0ED";
        public static String FAArrowRight = "\uF061";

        public static String FAFilePdfO = "\uF1C1";
        public static String FAFileWordO = "\uF1C2";
        public static String FAFileExcelO = "\uF1C3";
    }


}
