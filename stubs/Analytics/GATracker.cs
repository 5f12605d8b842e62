// Stand-in for the program's Google Analytics tracker (global_var.Gtracker; the analytics service
// is not rebuilt): each event is written to System.Diagnostics.Trace instead of being sent.
using System.Diagnostics;
using System.Threading.Tasks;

namespace Analytics
{
    public class GATracker
    {
        public Task trackEventAsync(string category, string action, string label = null, string value = null)
        {
            Trace.WriteLine("GA event: category=" + category + ", action=" + action + ", label=" + label + ", value=" + value);
            return Task.CompletedTask;
        }
    }
}
