using System.Windows;
using DPSecureApp.BackUpProc;

namespace DPSecureApp
{
    /// <summary>
    /// The program's start: the texts that bindings read, the catalogue's tables, the preferences, then the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            Resources["Resources"] = new DPSecureApp.Resources.Resources();
            DatabaseSchema.CreateTables();
            // The Preference page's options and the language, kept in the registry.
            new Pages.Preference.Common.Common_Function().ReadPreferences();
            base.OnStartup(e);
        }
    }
}
