// Stand-in for FirstFloor.ModernUI (not served): ModernButtonCheckBox, a member of the program's
// customised build: a check box labelled CheckBoxContent whose checked state is SettingCheckboxTag
// (a bool, read by the callers with Convert.ToBoolean).
// Namespace: its callers (Pages/NewTools/ForgotPassword.cs, NewDiskFormat.xaml.cs) are in
// DPSecureApp.Pages.NewTools and ForgotPassword.cs imports no FirstFloor namespace, so the type
// has to be found from there.
using System;
using System.Windows.Controls;

namespace DPSecureApp.Pages.NewTools
{
    public class ModernButtonCheckBox : CheckBox
    {
        public string CheckBoxContent
        {
            get { return Content as string; }
            set { Content = value; }
        }

        public object SettingCheckboxTag
        {
            get { return IsChecked == true; }
            set { IsChecked = Convert.ToBoolean(value); }
        }
    }
}
