using DynamicTemplateMaker.Interfaces;
using DynamicTemplateMaker.Logic;
using System;
using System.IO;
using System.Reflection;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Xamarin.Forms;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;

namespace DynamicTemplateMaker.Common
{
    /// <summary>
    /// Builds proposal exports and hands the finished stream to the platform's IDeviceFunction
    /// implementation for saving.
    /// </summary>
    public class ProposalFunctions
    {
        public static bool isIOS = false;

        /// <summary>
        /// Fills the embedded Word template's merge fields and saves the result as Proposal.docx;
        /// a failed export produces no file and shows the error.
        /// </summary>
        public static void ExportAsWord(string content)
        {
            try
            {
                AppAnalytics.LogActivity(AppAnalytics.AppEvent.ExportAsWord);

                var assembly = typeof(App).GetTypeInfo().Assembly;
                Stream inputStream = null;
                if (isIOS)
                {
                    inputStream = assembly.GetManifestResourceStream("DynamicTemplateMaker.Template.docx");
                }
                else
                {
                    inputStream = assembly.GetManifestResourceStream("DynamicTemplateMaker.Template.docx");
                }

                WordDocument wordDocument = new WordDocument();
                // The stream is disposed right after Open, so the document must be fully read
                // before this line returns.
                wordDocument.Open(inputStream, FormatType.Docx);
                inputStream.Dispose();

                //Set the MailMerge ClearFields property value to false.
                wordDocument.MailMerge.ClearFields = false;

                //Perform mail merge execution using a collection of string type.
                string[] fieldNames = { "ProposalName", "Date", "Content" };
                // Values pair with fieldNames by position, so both arrays must keep the same order
                // and length.
                string[] fieldValues = { "Sample proposal", DateTime.Now.ToString("d"), content };
                wordDocument.MailMerge.Execute(fieldNames, fieldValues);

                //Creates a new stream to save the mail merged Word document.
                MemoryStream s = new MemoryStream();
                // The stream is passed on without being rewound.
                wordDocument.Save(s, FormatType.Docx);
                wordDocument.Close();

                //Hands the Word document over to the device for saving
                DependencyService.Get<IDeviceFunction>().SaveTextAsync("Proposal.docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document", s);
            }
            catch (Exception e)
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Error", "The proposal could not be exported: " + e.Message, "Ok"));
            }
        }

		/// <summary>
		/// Lays the proposal text out in 14pt Courier over as many pages as it needs, with the date
		/// on the first page, and saves it as Proposal.pdf; a failure is shown here too.
		/// </summary>
		public static void ExportAsPdf(string content)
        {
            try
            {
                AppAnalytics.LogActivity(AppAnalytics.AppEvent.ExportAsPdf);

                //Create a new PDF document
                PdfDocument document = new PdfDocument();

                //Set the document page orientation to portrait
                document.PageSettings.Orientation = PdfPageOrientation.Portrait;

                //Set the document page margin
                document.PageSettings.Margins.All = 50;

                //Adds a page
                PdfPage page = document.Pages.Add();

                //Create a PDF graphics for the page
                PdfGraphics graphics = page.Graphics;

                //Set the standard font
                PdfFont font = new PdfStandardFont(PdfFontFamily.Courier, 15);

                string current = DateTime.Now.ToString("d");
                SizeF currentSize = font.MeasureString(current);

                // Right-aligns the date 10 points in from the right edge of the client area, 60
                // points down.
                graphics.DrawString(current, font, new PdfSolidBrush(new PdfColor(0, 0, 0)), new PointF(graphics.ClientSize.Width - currentSize.Width - 10, 60));


                //Adding TextElement to the PdfDocument
                PdfTextElement textElement = new PdfTextElement(content, new PdfStandardFont(PdfFontFamily.Courier, 14));
                //Set the text color
                textElement.Brush = new PdfSolidBrush(new PdfColor(0, 0, 0));

                //Drawing the text element
                textElement.Draw(page, new RectangleF(new PointF(0, 100), new SizeF(graphics.ClientSize.Width, graphics.ClientSize.Height - 100)), new PdfLayoutFormat{Layout = PdfLayoutType.Paginate});

                // Paginate layout can add pages, so this picks the last one.
                page = document.Pages[document.Pages.Count - 1];

                //Creates a new stream to save the PDF document.
                MemoryStream stream = new MemoryStream();

                //Save the document into stream
                document.Save(stream);

                //Close the document
                document.Close();

                //Hands the PDF document over to the device for saving
                DependencyService.Get<IDeviceFunction>().SaveTextAsync("Proposal.pdf", "application/pdf", stream);
            }
            catch (Exception e)
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Error", "The proposal could not be exported: " + e.Message, "Ok"));
            }
        }
	}
}
