// Stand-in for the program's GA4 tracker (global_var.GA4tracker; the analytics service is not
// rebuilt): each event and its parameters are written to System.Diagnostics.Trace instead of being sent.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Analytics
{
    public class GA4Tracker
    {
        public Task trackEventAsync(Dictionary<string, object> parameters, string eventName, string model = null)
        {
            string text = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            Trace.WriteLine("GA4 event: " + eventName + ", model=" + model + ", " + text);
            return Task.CompletedTask;
        }
    }
}
