// Stand-in for Syncfusion DocIO (WordDocument and its mail merge), handing on to DocumentFormat.OpenXml:
// the document is read as OOXML (Doc, the binary Word 97-2003 format, is refused: an OOXML package
// is not one, and binary files are not read here), and Execute replaces each MERGEFIELD
// (simple w:fldSimple and complex fldChar begin/instrText/separate/end fields) by a run with its value.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Syncfusion.DocIO.DLS;

namespace Syncfusion.DocIO
{
    public enum FormatType { Automatic, Doc, Docx, Word2007, Word2010, Word2013, Dotx, Rtf, Txt }
}

namespace Syncfusion.DocIO.DLS
{
    public class WordDocument
    {
        internal WordprocessingDocument Package;
        public MailMerge MailMerge { get; }

        public WordDocument() { MailMerge = new MailMerge(this); }

        /// <summary>
        /// Unlike Syncfusion DocIO, which reads Word 97-2003 files, this stub throws
        /// NotSupportedException for FormatType.Doc. Any other type is opened as an OOXML package,
        /// whatever formatType names.
        /// </summary>
        public void Open(Stream stream, FormatType formatType)
        {
            var copy = new MemoryStream(); // read fully now: the caller may dispose its stream
            stream.CopyTo(copy);
            if (formatType == FormatType.Doc)
                throw new NotSupportedException(copy.ToArray().Take(2).SequenceEqual(new byte[] { 0x50, 0x4B }) ? "The stream is an OOXML package, not a Word 97-2003 document." : "Word 97-2003 documents are not read by this stand-in.");
            Package = WordprocessingDocument.Open(copy, true);
        }

        /// <summary>
        /// formatType is ignored and the OOXML package is always written, whereas Syncfusion DocIO
        /// writes the format it is asked for.
        /// </summary>
        public void Save(Stream stream, FormatType formatType)
        {
            Package.Save();
            using (Package.Clone(stream, true)) { }
        }

        public void Close()
        {
            Package?.Dispose();
            Package = null;
        }
    }

    public class MailMerge
    {
        readonly WordDocument document;
        internal MailMerge(WordDocument document) { this.document = document; }

        public bool ClearFields { get; set; } = true;

        public void Execute(string[] fieldNames, string[] fieldValues)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < fieldNames.Length; i++) values[fieldNames[i]] = fieldValues[i];
            var main = document.Package.MainDocumentPart;
            var roots = new OpenXmlElement[] { main.Document }
                .Concat(main.HeaderParts.Select(h => h.Header)).Concat(main.FooterParts.Select(f => f.Footer));
            foreach (var root in roots)
            {
                foreach (var field in root.Descendants<SimpleField>().ToList())
                    Merge(FieldName(field.Instruction?.Value), values, field.Descendants<RunProperties>().FirstOrDefault(), field, new OpenXmlElement[] { field });
                MergeComplex(root, values);
            }
        }

        void MergeComplex(OpenXmlElement root, Dictionary<string, string> values)
        {
            var runs = root.Descendants<Run>().ToList();
            for (int i = 0; i < runs.Count; i++)
            {
                if (FieldChar(runs[i]) != FieldCharValues.Begin) continue;
                int depth = 0, end = i;
                bool inCode = true;
                var code = "";
                for (; end < runs.Count; end++)
                {
                    var c = FieldChar(runs[end]);
                    if (c == FieldCharValues.Begin) depth++;
                    else if (c == FieldCharValues.End && --depth == 0) break;
                    else if (c == FieldCharValues.Separate && depth == 1) inCode = false;
                    if (inCode && depth == 1) code += string.Concat(runs[end].Elements<FieldCode>().Select(f => f.Text));
                }
                if (end == runs.Count) return;
                var span = runs.GetRange(i, end - i + 1);
                if (Merge(FieldName(code), values, runs[i].RunProperties, runs[i], span)) i = end;
            }
        }

        static FieldCharValues? FieldChar(Run run) => run.Elements<FieldChar>().FirstOrDefault()?.FieldCharType?.Value;

        static string FieldName(string instruction)
        {
            var parts = (instruction ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length > 1 && parts[0].Equals("MERGEFIELD", StringComparison.OrdinalIgnoreCase) ? parts[1].Trim('"') : null;
        }

        // Replaces the field's elements by one run holding the value; true when the field was replaced.
        bool Merge(string name, Dictionary<string, string> values, RunProperties props, OpenXmlElement at, IEnumerable<OpenXmlElement> field)
        {
            if (name == null) return false;
            if (!values.TryGetValue(name, out var value))
            {
                if (!ClearFields) return false;
                value = "";
            }
            var run = new Run();
            if (props != null) run.AppendChild(props.CloneNode(true));
            var lines = value.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0) run.AppendChild(new Break());
                run.AppendChild(new Text(lines[i]) { Space = SpaceProcessingModeValues.Preserve });
            }
            at.InsertBeforeSelf(run);
            foreach (var e in field.ToList()) e.Remove();
            return true;
        }
    }
}
