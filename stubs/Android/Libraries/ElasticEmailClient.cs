// Stand-in for ElasticEmailClient (the Elastic Email v2 API client): no mail leaves the device; each
// message is written as a file <timestamp>-<n>.eml into the device's outbox folder ($HOME/outbox).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace ElasticEmailClient.ApiTypes
{
    public enum EncodingType { None }

    public class EmailSend
    {
        public string TransactionID { get; set; }
        public string MessageID { get; set; }
    }
}

namespace ElasticEmailClient.Api
{
    using ElasticEmailClient.ApiTypes;

    public static class Email
    {
        static int sent;

        public static EmailSend Send(string subject = null, string from = null, string fromName = null, string sender = null,
            string senderName = null, string msgFrom = null, string msgFromName = null, string replyTo = null, string replyToName = null,
            IEnumerable<string> to = null, string[] msgTo = null, string[] msgCC = null, string[] msgBcc = null,
            IEnumerable<string> lists = null, IEnumerable<string> segments = null, string mergeSourceFilename = null, string channel = null,
            string bodyHtml = null, string bodyText = null, string charset = null, string charsetBodyHtml = null, string charsetBodyText = null,
            EncodingType encodingType = EncodingType.None, string template = null, IEnumerable<string> attachmentFiles = null,
            Dictionary<string, string> headers = null, string postBack = null, Dictionary<string, string> merge = null,
            string timeOffSetMinutes = null, string poolName = null, bool isTransactional = false)
        {
            // Only subject, from, fromName, to and one body reach the file, with msgTo used only
            // when to is null. CC, BCC, attachments, headers, templates and merge fields, which
            // the real client passes to the API, are dropped.
            var recipients = (to ?? msgTo ?? Enumerable.Empty<string>()).Where(r => !string.IsNullOrWhiteSpace(r)).ToList();
            if (recipients.Count == 0)
                throw new ApplicationException("Elastic Email API Error: No recipient specified.");
            var outbox = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "outbox");
            Directory.CreateDirectory(outbox);
            var id = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "-" + Interlocked.Increment(ref sent);
            File.WriteAllText(Path.Combine(outbox, id + ".eml"),
                $"From: {fromName} <{from}>\nTo: {string.Join(", ", recipients)}\nSubject: {subject}\n\n{bodyText ?? bodyHtml}\n");
            return new EmailSend { TransactionID = id, MessageID = id };
        }
    }
}
