// Stand-in for the Fentevik web API: its mail and push sending. Each message becomes files in the
// outbox folder instead: NNNN-mail.txt (recipient, subject, body) and its attachments beside it as
// NNNN-<name>; a push message NNNN-push.txt (the tags it goes to, u-<UserId>, then the message).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FentevikApi
{
    public class Outbox
    {
        public string Dir { get; }
        private int _sequence;

        public Outbox(string dir)
        {
            Dir = dir;
            Directory.CreateDirectory(dir);
            // Numbering goes on after what an earlier run left in the folder.
            _sequence = Directory.GetFiles(dir, "*-mail.txt").Length + Directory.GetFiles(dir, "*-push.txt").Length;
        }

        /// <summary>Writes the mail and returns the path of its text file.</summary>
        public string SendMail(string to, string subject, string body, params (string Name, byte[] Content)[] attachments)
        {
            var stem = Path.Combine(Dir, (++_sequence).ToString("0000"));
            var text = new StringBuilder()
                .AppendLine("To: " + to)
                .AppendLine("Subject: " + subject)
                .AppendLine("Date: " + DateTime.UtcNow.ToString("R"));
            foreach (var attachment in attachments)
            {
                var file = stem + "-" + attachment.Name;
                File.WriteAllBytes(file, attachment.Content);
                text.AppendLine("Attachment: " + Path.GetFileName(file));
            }
            text.AppendLine().AppendLine(body);
            File.WriteAllText(stem + "-mail.txt", text.ToString());
            return stem + "-mail.txt";
        }

        /// <summary>Writes the push message for the devices under these tags and returns the file's path.</summary>
        public string SendPush(IEnumerable<string> tags, string message)
        {
            var file = Path.Combine(Dir, (++_sequence).ToString("0000") + "-push.txt");
            File.WriteAllText(file, new StringBuilder()
                .AppendLine("Tags: " + string.Join(", ", tags))
                .AppendLine("Date: " + DateTime.UtcNow.ToString("R"))
                .AppendLine().AppendLine(message).ToString());
            return file;
        }
    }
}
