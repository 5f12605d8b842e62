namespace DPSecureApp.Pages.FileManage
{
    /// <summary>
    /// One entry of the File Manager's type / owner / category header filters.
    /// </summary>
    public class ComboBoxQueryItem
    {
        public string ItemName { get; set; }
        public bool IsChecked { get; set; }
    }
}
