using System.Windows;
using DPSecureApp.BackUpProc;

namespace DPSecureApp
{
    /// <summary>
    /// The program's start: the texts that bindings read, the catalogue's tables, then the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            Resources["Resources"] = new DPSecureApp.Resources.Resources();
            DatabaseSchema.CreateTables();
            base.OnStartup(e);
        }
    }
}
