// Stand-in for Microsoft.AppCenter.Crashes (App Center crash reporting, not served; the service is
// not rebuilt): the error reports the program sends go to System.Diagnostics.Trace instead.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>A text file sent along with an error report.</summary>
    public class ErrorAttachmentLog
    {
        private ErrorAttachmentLog(string text, string fileName)
        {
            Text = text;
            FileName = fileName;
        }

        internal string Text { get; }

        internal string FileName { get; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog(text, fileName);
        }
    }

    public static class Crashes
    {
        /// <summary>Writes the error, its properties and its attachments to the trace.</summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            Trace.WriteLine("AppCenter error: " + exception);
            if (properties != null)
            {
                foreach (var property in properties)
                {
                    Trace.WriteLine("  " + property.Key + " = " + property.Value);
                }
            }
            if (attachments != null)
            {
                foreach (var attachment in attachments)
                {
                    if (attachment == null) continue;
                    Trace.WriteLine("  [" + attachment.FileName + "] " + attachment.Text);
                }
            }
        }
    }
}
