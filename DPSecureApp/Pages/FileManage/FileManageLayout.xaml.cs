using DPSecureApp.BackUpProc;
using DPSecureApp.Content;
using DPSecureApp.Pages.FileManager;
using DPSecureApp.Pages.NewTools;
using DPSecureApp.Pages.Preference;
using DPSecureApp.Resources;
using FirstFloor.ModernUI.Windows.Controls;
using GPS;
using LibVLCSharp.Shared;
using LibVLCSharp.WPF;
using Microsoft.AppCenter.Crashes;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using PaddleOCRSharp;
using Sentry;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TesseractOCR;
using Window = System.Windows.Window;
using System.Text;
using DataTable = System.Data.DataTable;
using System.Windows.Controls.Primitives;
using DialogResult = System.Windows.Forms.DialogResult;

namespace DPSecureApp.Pages.FileManage
{
	/// <summary>
	/// Interaction logic for FileManageLayout.xaml
	/// </summary>
	public partial class FileManageLayout : UserControl
	{
        #region Variable
        /// <summary>
        /// Static, so shared by every instance. When it is true and bInitial is set, the next
        /// UserControl_LayoutUpdated clears it, reloads DG's items and calls UpdateUI. Background
        /// threads set it directly (refresh, delete, the refresh worker), which defers the UI work
        /// to the next layout pass on the UI thread.
        /// </summary>
        private static Boolean bRefresh = false;
        /// <summary>
        /// Set to true at the end of the constructor. Until then the RefreshUI setter stores false
        /// whatever it is given, and LayoutUpdated does not reload.
        /// </summary>
        private static Boolean bInitial = false;
        /// <summary>
        /// Records whether the selected entry has usable coordinates; it gates the show-map button
        /// and the branch MapOnOff_Click takes.
        /// </summary>
        private static Boolean isContainGps = true;
        /// <summary>
        /// True while the map panel is shown in place of the edit panel. DG_SelectionChanged sets
        /// it for each selection and MapOnOff_Click flips it.
        /// </summary>
        private static Boolean isshowgps = true;
        /// <summary>
        /// Read only by UpdateUI, which shows EditPanel for a selected entry while this is true.
        /// </summary>
        private static Boolean bEditAll = true;

        /// <summary>
        /// Compared with LoremIpsumList.NowSelectedSource, so Window_StateChanged only reacts to
        /// minimise and restore while this page is the selected source.
        /// </summary>
        string selfpath = "/FileManage.xaml";
        /// <summary>
        /// Static and shared, and each constructor adds another DoWork handler to it. Its handler
        /// only sets bRefresh, so running it asks for a reload on the next layout pass.
        /// </summary>
        public static BackgroundWorker refreshDataListViewBackgroundWorker = new System.ComponentModel.BackgroundWorker();
        /// <summary>
        /// Drives the progress bar and the map marker. Its interval is one frame of the current
        /// media, or one second for WAV or when no frame rate is known.
        /// </summary>
        DispatcherTimer videoPlayTimer;
        /// <summary>
        /// Interval of 1 ms. Its tick calls BtnPlayPauseVideo_Click once and then stops itself, so
        /// starting it toggles playback on the next dispatcher pass.
        /// </summary>
        DispatcherTimer stealPlayTimer;
        
        private Uri playIconUri = new Uri("/Images/FileManager_Play.png", UriKind.Relative);
        private Uri pauseIconUri = new Uri("/Images/FileManager_Pause.png", UriKind.Relative);
        /// <summary>
        /// URL of the file last loaded by showThumbnail or by the cabinet's Closed handler. The
        /// play button and videoPlayTimer_Tick build a new Media from it when the player has
        /// stopped or ended.
        /// </summary>
        private string playVideoFilePath = "";
        /// <summary>
        /// One-shot, 2 s. SetGoogleMap starts it after adding the route points, and its tick stops
        /// it and centres the map again on mapCenterPosition.
        /// </summary>
        private DispatcherTimer setCenterTimer = new DispatcherTimer();
        /// <summary>
        /// Latitude and longitude of the first point of the first route segment, as stored by
        /// SetGoogleMap.
        /// </summary>
        object[] mapCenterPosition = new object[2];
        /// <summary>
        /// Started with a 5 ms interval by DG_SelectionChanged when a multi-selection includes
        /// files that are gone. Its Tag carries the positions in DG.SelectedItems to remove.
        /// </summary>
        private DispatcherTimer removeRowFocusTimer = new DispatcherTimer();
        /// <summary>
        /// Set before each removal made by removeRowFocusTimer_Tick, so the SelectionChanged that
        /// removal raises returns at once. DG_SelectionChanged clears it on that early return.
        /// </summary>
        private bool removeRowFocusFlag = false;
        private long totoalSelectedFilesSize = 0;
        /// <summary>
        /// True from the opening of a header filter menu until it closes, so
        /// DataGridTextColumn_MouseLeave keeps the header button visible while the menu is open.
        /// </summary>
        private bool isContextMenuOpen = false;

        /// <summary>
        /// Static; filled from LayoutList.GetGoogleKey by each constructor.
        /// </summary>
        public static string googlemapKey = "";

        /// <summary>
        /// Result of the last query. showVideoInfo checks DG.SelectedIndex against its Count before
        /// reading the selection.
        /// </summary>
        List<VideoInfoTable> nowVideoInfoTable = new List<VideoInfoTable> { };
        /// <summary>
        /// FileName of the entry being edited or acted on. After the edit dialog the reload uses it
        /// to find the same file again, since the reload replaces every item.
        /// </summary>
        string nowSelectedFileName = "";
        /// <summary>
        /// The selected item remembered across reloads. AddNewItemsToGD swaps it for the rebuilt
        /// item with the same FileName, so IndexOf can find it in the new list; it is null after a
        /// query that returns nothing.
        /// </summary>
        object previousDG_SelectedItem = null;
        /// <summary>
        /// Its tick puts previousDG_SelectedItem back as DG.SelectedItem and then stops.
        /// </summary>
        DispatcherTimer updateDGSelectedIndexTimer = new DispatcherTimer();

        /// <summary>
        /// Header buttons remembered when their filter menu opens, so ContextMenu_Closed and
        /// ResetBtn_Click can hide them. Each stays null until its menu has been opened once, which
        /// is why ResetBtn_Click checks for null.
        /// </summary>
        private ModernButton typeMdBtn;
        private ModernButton ownerMdBtn;
        private ModernButton categoryMdBtn;
        /// <summary>
        /// Window and content for full-size viewing. They are created when showVideoOrPhoto opens
        /// the cabinet and reused through VideoPlayer_ShowAnother while MediaCabinetContent.isOpen
        /// is true.
        /// </summary>
        private ModernWindow mediaCabinetWnd;
        private MediaCabinetContent mediaCabinetContent;
        /// <summary>
        /// Set when the main window is minimised. The next restore to Normal or Maximized reloads
        /// the player and clears it.
        /// </summary>
        private bool restoreFromMinimized = false;

        /// <summary>
        /// Replaced on the worker thread by parseGPSBackgroundWorker_DoWork and read on the UI
        /// thread afterwards. Segments holds start indices into the parallel latitude and longitude
        /// lists.
        /// </summary>
        private GPSInfo gpsInfo = new GPSInfo();
        private DatabaseStructure DB = new DatabaseStructure();
        /// <summary>
        /// False from the start of each selection change until NavigationCompleted succeeds. Map
        /// messages and marker moves are ignored while it is false.
        /// </summary>
        private bool isWebBrowserLoaded = false;

        /// <summary>
        /// Created by InitializeVlcPlayer about a second after the first load. Every Media given to
        /// the player is built from _libVLC.
        /// </summary>
        private LibVLC _libVLC;
        private LibVLCSharp.Shared.MediaPlayer _mediaPlayer;
        /// <summary>
        /// Toggled by BtnFullSizeExit_Click; only the change back to false resizes anything.
        /// </summary>
        private Boolean isFullScreenPlayVideo = false;

        // First Time Check
        private Boolean isFirstTimeCheckVC = true;
        /// <summary>
        /// Sentinel returned by the registry lookups when no matching runtime is found or when the
        /// lookup fails.
        /// </summary>
        public static string VCRedistNotInstall = "NONE";
        /// <summary>
        /// Parses the selected entry's route off the UI thread. showGPS ignores new requests while
        /// it is busy.
        /// </summary>
        BackgroundWorker parseGPSBackgroundWorker = new BackgroundWorker();

        // Control Load WebView2
        private Boolean isfirstLoadMap = true;
        /// <summary>
        /// The first Loaded does the full setup in InitializeUserControl. Later loads only clean
        /// the database and reload.
        /// </summary>
        private Boolean isFirstLoadUserControl = true;
        /// <summary>
        /// Starts at count 0 with a maximum of 1. The route drawing waits on it for up to 10 s and
        /// WebView2Route_NavigationCompleted releases it, so the map page has loaded before the
        /// points are added.
        /// </summary>
        SemaphoreSlim semaphore = new SemaphoreSlim(0, 1);

        #endregion End Of Variable

        #region Initialize
        /// <summary>
        /// Write-only. True is kept only once bInitial is set, and false cancels a pending reload.
        /// Example: RefreshUI = true before any constructor has finished leaves bRefresh false.
        /// </summary>
        public static bool RefreshUI
        {
            set
            {
                bRefresh = value && bInitial;
            }
        }

        /// <summary>
        /// Wires the timers and workers to their handlers, subscribes to the main window's
        /// StateChanged, and sets bInitial so RefreshUI starts taking effect. Named elements are
        /// used right after InitializeComponent, so it must come first. The VLC player is not
        /// created here; InitializeVlcPlayer runs later from InitializeUserControl.
        /// </summary>
        public FileManageLayout()
        {
			InitializeComponent();
            refreshDataListViewBackgroundWorker.DoWork += new DoWorkEventHandler(refreshDataListViewBackgroundWorker_DoWork);
            videoPlayTimer = new DispatcherTimer();
            stealPlayTimer = new DispatcherTimer();
            removeRowFocusTimer.Tick += new EventHandler(removeRowFocusTimer_Tick);
            Application.Current.MainWindow.StateChanged += new EventHandler(Window_StateChanged);
            stealPlayTimer.Interval = TimeSpan.FromMilliseconds(1);
            videoPlayTimer.Tick += new EventHandler(videoPlayTimer_Tick);
            stealPlayTimer.Tick += new EventHandler(stealPlayTimer_Tick);
            updateDGSelectedIndexTimer.Tick += new EventHandler(updateDGSelectedIndexTimer_Tick);
            // Volume scale of 0 to 100. The slider is later bound two-way to the player's Volume.
            videoVolumeSlider.Maximum = 100;
            videoVolumeSlider.Value = 100;
            bInitial = true;
            // Edit, delete and export stay hidden until a selection makes them usable.
            EditBtn.Visibility = Visibility.Hidden;
            parseGPSBackgroundWorker.DoWork += parseGPSBackgroundWorker_DoWork;
            parseGPSBackgroundWorker.RunWorkerCompleted += parseGPSBackgroundWorker_RunWorkerCompleted;
            mapHideBtn.ImageLocation = "Images/Video_Inform.png";

            // Two seconds after SetGoogleMap runs, the map is centred again on the start of the
            // route.
            setCenterTimer.Interval = TimeSpan.FromMilliseconds(2000);
            setCenterTimer.Tick += new EventHandler(setCenterTimerTick);

            googlemapKey = LayoutList.GetGoogleKey();

            DeleteBtn.Visibility = Visibility.Hidden;
            VideoExportButton.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// Core.Initialize loads the native libvlc before any LibVLC object is made. The slider's
        /// Value is bound two-way to MediaPlayer.Volume, so dragging the slider changes the volume
        /// and the volume set here shows on the slider. It is called on the UI thread through
        /// Dispatcher.Invoke.
        /// </summary>
        private void InitializeVlcPlayer()
        {
            Core.Initialize();
            _libVLC = new LibVLC();
            _mediaPlayer = new LibVLCSharp.Shared.MediaPlayer(_libVLC);
            vlcPlayer.MediaPlayer = _mediaPlayer;
            var binding = new Binding
            {
                Path = new PropertyPath("Volume"),
                Mode = BindingMode.TwoWay,
                Source = vlcPlayer.MediaPlayer
            };
            videoVolumeSlider.SetBinding(Slider.ValueProperty, binding);
            vlcPlayer.Visibility = Visibility.Hidden;
            vlcPlayer.MediaPlayer.Volume = 100;
        }

        /// <summary>
        /// Async void, started from Loaded. A grey overlay with a progress ring blocks the control
        /// until the work ends. On the first load, one thread removes entries whose files are gone
        /// while another waits 1 s and creates the player on the UI thread, and meanwhile the UI
        /// thread awaits the runtime and browser check. A third thread joins both before setting
        /// RefreshUI and hiding the overlay, so the reload runs after the cleanup and with a player
        /// in place. Later loads only run the cleanup and then ask for a reload.
        /// </summary>
        private async void InitializeUserControl()
        {
            System.Windows.Media.Color grayColor32 = (Color)ColorConverter.ConvertFromString("#C3C3C3");
            BlockGrid.Background = new SolidColorBrush(grayColor32);
            BlockGrid.Visibility = Visibility.Visible;
            UserControlProgressRing.IsActive = true;

            // Suit For Dispatcher
            if (isFirstLoadUserControl)
            {
                var deleteDBFilesThread = new System.Threading.Thread(() =>
                {
                    DeleteDBNotExistFiles();
                });

                var InitializeThread = new System.Threading.Thread(() =>
                {
                    // Waits 1 s, then creates the player on the UI thread, because vlcPlayer and
                    // the slider binding belong to that thread.
                    System.Threading.Thread.Sleep(1000);
                    Dispatcher.Invoke(() =>
                    {
                        InitializeVlcPlayer();
                    });
                });
                deleteDBFilesThread.Start();
                InitializeThread.Start();
                // May show the modal install dialog; the two threads keep running meanwhile.
                await CheckIfNeedEmbedBrowser();

                var MainThread = new System.Threading.Thread(() =>
                {
                    // Join blocks this third thread, not the UI thread.
                    deleteDBFilesThread.Join();
                    InitializeThread.Join();
                    
                    // Set from a background thread; UserControl_LayoutUpdated picks it up on the
                    // UI thread.
                    RefreshUI = true;
                    Dispatcher.Invoke(() =>
                    {
                        BlockGrid.Visibility = Visibility.Hidden;
                        UserControlProgressRing.IsActive = false;
                    });
                });
                MainThread.Start();

                InitializeDatePicker();
                // The header filters list the empty value and the names of the owner and category
                // tables (as getOwner / getCategory give them), and the file types.
                DPSecureApp.global_var.totalCategoryQueryItemList = DatabaseMethod.getCategory().Select(name => new ComboBoxQueryItem { ItemName = name }).ToList();
                DPSecureApp.global_var.totalOwnerQueryItemList = DatabaseMethod.getOwner().Select(name => new ComboBoxQueryItem { ItemName = name }).ToList();
                DPSecureApp.global_var.totalFileTypeQueryItemList = new List<string> { "MOV", "JPG", "MP4", "AVI", "WAV" }.Select(name => new ComboBoxQueryItem { ItemName = name }).ToList();
                
                // Cleared only after the filter lists exist, since Unloaded and the header menus
                // read those lists.
                isFirstLoadUserControl = false;
            }
            else
            {
                // Later loads skip the player, the browser and the filter lists. The lists keep
                // the check states that Unloaded cleared.
                var MainThread = new System.Threading.Thread(() =>
                {
                    DeleteDBNotExistFiles();
                    RefreshUI = true;
                    Dispatcher.Invoke(() =>
                    {
                        BlockGrid.Visibility = Visibility.Hidden;
                        UserControlProgressRing.IsActive = false;
                    });
                });
                MainThread.Start();
            }
        }

        /// <summary>
        /// Sets both pickers' Language to the user's language so dates are formatted for it. It
        /// then replaces the watermark text by finding PART_Watermark inside each picker's
        /// DatePickerTextBox template. When the picker's visual tree or that part is not there yet,
        /// the watermark is left unchanged.
        /// </summary>
        void InitializeDatePicker()
        {
            StartDatePicker.Language = XmlLanguage.GetLanguage(DPSecureApp.global_var.UserLanguage);
            EndDatePicker.Language = XmlLanguage.GetLanguage(DPSecureApp.global_var.UserLanguage);

            var StartDatePickerTextBox = GetChildOfType<DatePickerTextBox>(StartDatePicker);
            if (StartDatePickerTextBox != null)
            {
                var contentControl = StartDatePickerTextBox.Template.FindName("PART_Watermark", StartDatePickerTextBox) as ContentControl;
                if (contentControl != null)
                {
                    contentControl.Content = DPSecureApp.Resources.Resources.strSelectDate;
                }
            }

            var EndDatePickerTextBox = GetChildOfType<DatePickerTextBox>(EndDatePicker);
            if (EndDatePickerTextBox != null)
            {
                var contentControl = EndDatePickerTextBox.Template.FindName("PART_Watermark", EndDatePickerTextBox) as ContentControl;
                if (contentControl != null)
                {
                    contentControl.Content = DPSecureApp.Resources.Resources.strSelectDate;
                }
            }
        }
        #endregion Initialize

        #region Support CC Funcions

        /// <summary>
        /// Creates the CoreWebView2 once, with its user data folder at
        /// DriveProBody\WebView2UserData_routeWebView2; ShowConnectionLost uses the same folder.
        /// Success sets global_var.isSupportJavaScriptApi and reports the runtime version. Any
        /// exception clears that flag, shows the message, reports the version, exception type and
        /// message, and returns before InitializeMapElement, so on failure this call does not
        /// attach the map host.
        /// </summary>
        public async Task InitializeMapBrowser(string VCRedistVersion)
        {
            try
            {
                if (MapBrowser.routeWebView2.CoreWebView2 == null)
                {
                    string userData = Path.Combine("DriveProBody", "WebView2UserData_routeWebView2");
                    await DPSecureApp.Util.SettingCoreWebView2(MapBrowser.routeWebView2, userData);
                    MapBrowser.routeWebView2.CoreWebView2.Settings.AreDevToolsEnabled = false;
                }

                string strExePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                DPSecureApp.global_var.isSupportJavaScriptApi = true;
                DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.IniBrowser, TrackingClasses.Action.IniBrowser_Success, VCRedistVersion);
                DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.IniStatus, TrackingClasses_GA4.IniStatus.BrowserSucess + " " +VCRedistVersion } },TrackingClasses_GA4.EventName.Initialize);

            }
            catch (Exception ex)
            {
                DPSecureApp.global_var.isSupportJavaScriptApi = false;
                MessageBox.Show(ex.Message + DPSecureApp.global_var.isSupportJavaScriptApi.ToString());

                string extraMessage = VCRedistVersion + Environment.NewLine + ex.GetType().ToString() + Environment.NewLine + ex.Message;
                DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.IniBrowser, TrackingClasses.Action.IniBrowser_Fail, extraMessage);
                DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.IniStatus, TrackingClasses_GA4.IniStatus.BrowserFail + " " + extraMessage } }, TrackingClasses_GA4.EventName.Exception);
                return;
            }

            InitializeMapElement();
        }

        /// <summary>
        /// learn it from https://stackoverflow.com/questions/19882961/assigning-events-to-dynamically-created-user-controls-in-wpf-userc
        /// 
        /// 若UserControl是動態加入,與事件之間的訂閱與取消訂閱需考慮的切入點
        /// 
        /// 因為一開始做WPF的動態加入,事件訂閱
        /// 是寫在UserControl的Loaded與Unloaded中
        /// 但是加入兩三個UserControl之後,
        /// 之後的UserControl發生事件卻會卡住
        /// 後來是把事件的訂閱與取消直接放在主程式端去執行
        /// 不再使用UserControl內部的Contructor()及Dispose()
        /// 以及使用上述網頁的建議
        /// </summary>

        public void InitializeMapElement()
        {
            // Acts only when the browser works. Each call adds the two WebView2 handlers again, so
            // it is paired with deInitialMapElement: showVideoOrPhoto detaches them before the
            // cabinet opens, and the cabinet's Closed handler calls this again.
            if (DPSecureApp.global_var.isSupportJavaScriptApi)
            {
                MapBrowser.routeWebView2.NavigationCompleted += WebView2Route_NavigationCompleted;
                MapBrowser.routeWebView2.WebMessageReceived += WebView2Route_WebMessageReceived;
                // The WebView2 is hosted inside routeWebViewWinForm.
                routeWebViewWinForm.Child = MapBrowser.routeWebView2;

                // Clearing first lets the host and showDescription be added again on repeated
                // calls; adding an element that is still a child of the panel would throw.
                MapPanel.Children.Clear();
                MapPanel.Children.Add(routeWebViewWinForm);
                MapPanel.Children.Add(showDescription);
            }
        }

        /// <summary>
        /// Removing a handler that is not attached has no effect, so extra calls change nothing.
        /// </summary>
        public void deInitialMapElement()
        {
            MapBrowser.routeWebView2.NavigationCompleted -= WebView2Route_NavigationCompleted;
            MapBrowser.routeWebView2.WebMessageReceived -= WebView2Route_WebMessageReceived;
        }

        /// <summary>
        /// Shows a modal warning with one confirm button when the map browser is not available;
        /// otherwise it does nothing.
        /// </summary>
        private void CheckIfSupportJavaScriptApi()
        {
            if (!DPSecureApp.global_var.isSupportJavaScriptApi)
            {
                DialogText DT = new DialogText();
                DT.MsgText.Text = DPSecureApp.Resources.Resources.Msg_Install_HigherIEVersion;
                ModernDialog dialogError = new ModernDialog
                {
                    Title = DPSecureApp.Resources.Resources.strWarning,
                    Content = DT,
                    SizeToContent = SizeToContent.WidthAndHeight
                };
                Button buttonErrorOK = new Button()
                {
                    Content = DPSecureApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(Button), (Style)this.FindResource("PawButton"))
                };
                dialogError.Buttons = new Button[] { buttonErrorOK };
                buttonErrorOK.Click += (ss, ee) => { dialogError.Close(); };
                dialogError.Owner = Window.GetWindow(this);
                dialogError.ShowDialog();
            }
        }

        // 檢查是否有含有GPS標記的檔案
        private bool CheckIfContainGPSFile()
        {
            // Counts entries whose latitude and longitude are both non-empty. The bool result is
            // whatever DB.SQLiteCmdResult gives for this count query.
            var GPSquerySql = $@"SELECT COUNT(*) FROM DATA WHERE GPSLatitude != '' AND GPSLongitude != '';";
            return DB.SQLiteCmdResult(DPSecureApp.global_var.DB_Name, GPSquerySql);
        }

        /// <summary>
        /// Check If Need Browser
        /// </summary>
        /// <returns></returns>
        private async Task CheckIfNeedEmbedBrowser()
        {
            // The browser is needed only when at least one entry has coordinates. Otherwise
            // nothing is checked and isSupportJavaScriptApi keeps its current value.
            if (CheckIfContainGPSFile())
            {
                DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_ContainGPSFile);
                DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.IniStatus, TrackingClasses_GA4.IniStatus.ContainGPSFile } }, TrackingClasses_GA4.EventName.Initialize);
                if (isFirstTimeCheckVC)
                {
                    isFirstTimeCheckVC = false;
                    string VCRedistVersion = VCRedistInstalledVersion();
                    // With no runtime found, the map is marked unavailable and the install dialog
                    // offers the bundled installer. If that install works, the dialog sets up the
                    // browser itself.
                    if (VCRedistVersion == VCRedistNotInstall)
                    {
                        DPSecureApp.global_var.isSupportJavaScriptApi = false;
                        ShowInstallDialog();
                    }
                    else
                    {
                        await InitializeMapBrowser(VCRedistVersion);
                    }
                }
            }
        }
        #endregion End Of Support CC Funcions
        #region Support Functions
        /// <summary>
        /// Splits a dotted version into up to ten integers, with the rest filled with zeros.
        /// Example "1.2.3": the loop takes "1" and "2", stops when no dot follows, and the last
        /// piece "3" is read after the loop, giving [1,2,3,0,...]. A string with no dot, a
        /// non-numeric piece, or more than ten pieces throws inside and comes back as all zeros.
        /// </summary>
        private int[] caculateVer(string version)
        {
            int[] VerArray = new int[10];
            int preoff = 0;
            int curoff = version.IndexOf('.');
            int outputoff = 0;
            int i = 0;

            try
            {
                System.Array.Clear(VerArray, 0, VerArray.Length);
                do
                {
                    outputoff = Convert.ToInt32(version.Substring(preoff, curoff - preoff));
                    VerArray[i] = outputoff;
                    i++;
                    preoff = curoff + 1;
                    curoff = version.IndexOf('.', curoff + 1);
                } while (curoff != -1);
                // The loop ends as soon as no further dot exists, so the last piece is read here.
                int lastDotIndex = version.LastIndexOf('.');
                outputoff = Convert.ToInt32(version.Substring(lastDotIndex + 1));
                VerArray[i] = outputoff;
            }
            catch
            {
                System.Array.Clear(VerArray, 0, VerArray.Length);
            }
            return VerArray;
        }

        /// <summary>
        /// Compares the two arrays element by element and returns true only when NewVersion is
        /// strictly higher; equal versions give false. The comparison is numeric, so "1.10" against
        /// "1.9" becomes [1,10] against [1,9] and gives true. An unparsable version counts as all
        /// zeros.
        /// </summary>
        private bool UpdateVersionCompare(string NewVersion, string curVersion)
        {
            int[] NewVer = caculateVer(NewVersion);
            int[] CurVer = caculateVer(curVersion);

            for (int i = 0; i < 10; i++)
            {
                if (NewVer[i] > CurVer[i])
                    return true;
                if (NewVer[i] < CurVer[i])
                    return false;
            }
            return false;
        }


        /// <summary>
        /// Only the x64 runtime is consulted.
        /// </summary>
        private string VCRedistInstalledVersion()
        {
            return VCRedistX64InstalledVersion();
        }

        /// <summary>
        /// Same scan as VCRedistX64InstalledVersion, but it matches DisplayName entries that
        /// contain x86.
        /// </summary>
        private string VCRedistX86InstalledVersion()
        {
            string versionToReturn = "";
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Dependencies");
                if (rk == null)
                {
                    versionToReturn = VCRedistNotInstall;
                    return versionToReturn;
                }
                foreach (string subkey_name in rk.GetSubKeyNames())
                {
                    RegistryKey subkey = rk.OpenSubKey(subkey_name);

                    var displayName = (string)subkey.GetValue("DisplayName");

                    if (displayName != null && displayName.Contains("2015-2022 Redistributable") && displayName.Contains("x86"))
                    {
                        var version = (string)subkey.GetValue("Version");
                        if (version != null)
                        {
                            if (versionToReturn != "")
                            {
                                if (UpdateVersionCompare(version, versionToReturn))
                                {
                                    versionToReturn = version;
                                }
                            }
                            else
                            {
                                versionToReturn = version;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                versionToReturn = VCRedistNotInstall;
                return versionToReturn;
            }
            if (versionToReturn == "")
            {
                versionToReturn = VCRedistNotInstall;
            }
            return versionToReturn;
        }

        /// <summary>
        /// Reads HKLM\SOFTWARE\Classes\Installer\Dependencies and keeps the highest Version among
        /// subkeys whose DisplayName contains "2015-2022 Redistributable" and "x64". It returns
        /// VCRedistNotInstall when the key is missing, when nothing matches, or when any exception
        /// occurs; an exception discards matches already found.
        /// </summary>
        private string VCRedistX64InstalledVersion()
        {
            string versionToReturn = "";
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Dependencies");
                if (rk == null)
                {
                    versionToReturn = VCRedistNotInstall;
                    return versionToReturn;
                }
                foreach (string subkey_name in rk.GetSubKeyNames())
                {
                    // If a subkey cannot be opened, the next call on it throws and the whole
                    // lookup returns VCRedistNotInstall.
                    RegistryKey subkey = rk.OpenSubKey(subkey_name);

                    var displayName = (string)subkey.GetValue("DisplayName");
                    // A Version value that is not a string makes the cast throw, with the same
                    // result.
                    var version = (string)subkey.GetValue("Version");
                    if (!string.IsNullOrEmpty(displayName) && displayName.Contains("2015-2022 Redistributable") &&
                        displayName.Contains("x64") && !string.IsNullOrEmpty(version))
                    {
                        // The first match is taken as it is; later ones replace it only when
                        // UpdateVersionCompare finds them higher.
                        if (string.IsNullOrEmpty(versionToReturn))
                        {
                            versionToReturn = version;
                        }
                        else if (UpdateVersionCompare(version, versionToReturn))
                        {
                            versionToReturn = version;
                        }
                    }
                }
            }
            catch (Exception)
            {
                versionToReturn = VCRedistNotInstall;
                return versionToReturn;
            }
            if (versionToReturn == "")
            {
                versionToReturn = VCRedistNotInstall;
            }
            return versionToReturn;
        }

        /// <summary>
        /// Moves to the UI thread through Dispatcher.Invoke and shows a modal OK/Cancel dialog. OK
        /// runs the bundled installer, waits for it, and then checks the registry again rather than
        /// the exit code. A runtime found there leads to InitializeMapBrowser; no runtime or an
        /// exception marks the map unavailable and shows the failure dialog. Cancel only marks the
        /// map unavailable.
        /// </summary>
        private void ShowInstallDialog()
        {
            Dispatcher.Invoke(() =>
            {
                DialogText DT = new DialogText();
                DT.MsgText.Text = DPSecureApp.Resources.Resources.Msg_Install_VCRedistributable;
                ModernDialog dialogInfo = new ModernDialog
                {
                    Title = DPSecureApp.Resources.Resources.str_info,
                    Content = DT,
                    SizeToContent = SizeToContent.WidthAndHeight
                };
                Button btn_OK = new Button()
                {
                    Content = DPSecureApp.Resources.Resources.strOK,
                    Style = new Style(typeof(Button), (Style)this.FindResource("PawButton"))
                };
                Button btn_Cancel = new Button()
                {
                    Content = DPSecureApp.Resources.Resources.strCancel,
                    Style = new Style(typeof(Button), (Style)this.FindResource("PawButton"))
                };
                dialogInfo.Buttons = new Button[] { btn_OK, btn_Cancel };
                btn_OK.Click += async (ss, ee) =>
                {
                    try
                    {
                        // Both buttons are disabled so a second click cannot start another
                        // installer while this one runs.
                        btn_OK.IsEnabled = false;
                        btn_Cancel.IsEnabled = false;

                        Process process = new Process();
                        // Configure the process using the StartInfo properties.
                        process.StartInfo.FileName = "VCRedistributable\\vcredist_x64.exe";
                        process.Start();
                        // WaitForExit blocks the UI thread inside this handler until the installer
                        // ends.
                        process.WaitForExit();// Waits here for the process to exit.

                        string VCRedistVersion = VCRedistInstalledVersion();
                        if (VCRedistVersion == VCRedistNotInstall)
                        {
                            DPSecureApp.global_var.isSupportJavaScriptApi = false;
                            dialogInfo.Close();
                            ShowInstallFailResult();
                            return;
                        }
                        await InitializeMapBrowser(VCRedistVersion);
                        // Closed only now, so the caller's ShowDialog returns with the browser set up.
                        dialogInfo.Close();
                    }
                    catch (Exception)
                    {
                        // Reached when the installer cannot be started or waited on. The registry
                        // lookup and InitializeMapBrowser handle their own exceptions.
                        DPSecureApp.global_var.isSupportJavaScriptApi = false;
                        dialogInfo.Close();
                        ShowInstallFailResult();
                    }
                };
                btn_Cancel.Click += (ss, ee) =>
                {
                    DPSecureApp.global_var.isSupportJavaScriptApi = false;
                    dialogInfo.Close();
                };
                // Owned by the main window. ShowDialog returns only after one of the button
                // handlers closes the dialog.
                dialogInfo.Owner = Window.GetWindow(this);
                dialogInfo.ShowDialog();
            });
        }

        /// <summary>
        /// Modal error dialog with one OK button that closes it.
        /// </summary>
        private void ShowInstallFailResult()
        {
            DialogText DT = new DialogText();
            DT.MsgText.Text = DPSecureApp.Resources.Resources.strFail;
            ModernDialog dialogResult = new ModernDialog
            {
                Title = DPSecureApp.Resources.Resources.strError,
                Content = DT,
                SizeToContent = SizeToContent.WidthAndHeight
            };

            Button btn_OK = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strOK,
                Style = new Style(typeof(Button), (Style)this.FindResource("PawButton"))
            };
            dialogResult.Buttons = new Button[] { btn_OK };
            btn_OK.Click += (ss, ee) =>
            {
                dialogResult.Close();
            };
            dialogResult.ShowDialog();
        }


		#endregion End Of Support Functions

		/// <summary>
		/// InitializeUserControl is async void and not awaited, so the icons below are set as soon
		/// as it returns or yields at its first await.
		/// </summary>
		private void FileManageLayout_Loaded(object sender, RoutedEventArgs e)
		{
            InitializeUserControl();
            BtnPlayPauseVideo.IconData = this.FindResource("VideoPlay") as Geometry;
            BtnVideoVolume.IconData = this.FindResource("VideoVolume") as Geometry;
            BtnFullSize.IconData = this.FindResource("FullScreen") as Geometry;
            BtnFullSizeExit.IconData = this.FindResource("FullScreenExit") as Geometry;
            // The control bar takes the player's width.
            VideoPlayControlGrid.Width = PlayerBorder.Width;
        }

        /// <summary>
        /// Stopping first makes the timer fire once per start. Exceptions from the map call are
        /// reported through HandleException.
        /// </summary>
        private async void setCenterTimerTick(object sender, EventArgs e)
        {
            try
            {
                setCenterTimer.Stop();
                MapBrowser.WebViewRoute.SetCenter(mapCenterPosition);
            }
            catch(Exception ex) { HandleException(ex); }
        }

		/// <summary>
		/// Pauses playback and clears the three filter flags and every checkmark in the filter
		/// lists. The condition strings in global_var are not cleared here.
		/// </summary>
		private void FileManageLayout_Unloaded(object sender, RoutedEventArgs e)
		{
            if (vlcPlayer?.MediaPlayer?.IsPlaying == true)
            {
                vlcPlayer.MediaPlayer.Pause();
            }

            DPSecureApp.global_var.isImageVideoQuery = false;
            DPSecureApp.global_var.isCategoryQuery = false;
            DPSecureApp.global_var.isOwnerQuery = false;
            DPSecureApp.global_var.totalFileTypeQueryItemList.ForEach(item => { item.IsChecked = false; });
            DPSecureApp.global_var.totalCategoryQueryItemList.ForEach(item => { item.IsChecked = false; });
            DPSecureApp.global_var.totalOwnerQueryItemList.ForEach(item => { item.IsChecked = false; });
        }

        /// <summary>
        /// Keeps each coordinate string only when it parses as a float other than zero, and empties
        /// it otherwise. It returns true when at least one of the two survives. Example: ("25.03",
        /// "0") gives strLat "25.03", an empty strLng and true; (null, "abc") gives both empty and
        /// false.
        /// </summary>
        private bool checkCurrentGPSDataValid(string srcLat, string srcLng,ref string strLat,ref string strLng)
        {
            strLat = string.Empty;
            strLng = string.Empty;
            try
            {
                float fTempValue;
                strLat = Single.TryParse(srcLat, out fTempValue) && fTempValue != 0 ? srcLat : string.Empty;
                strLng = Single.TryParse(srcLng, out fTempValue) && fTempValue != 0 ? srcLng : string.Empty;
                if (string.IsNullOrWhiteSpace(strLat) && string.IsNullOrWhiteSpace(strLng))
                {
                    return false;
                }
                else return true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            return false;
        }

        /// <summary>
        /// Async void. It is also called directly with null arguments after a modal install or a
        /// row removal. DG is disabled for the whole run, and DoEvents lets that show before the
        /// work starts. The cases are: an early return for flag-driven removals or a cabinet close;
        /// no selection, which clears the preview; several selected entries, which show only delete
        /// and export; and one entry, which loads the player and then chooses between the map and
        /// the edit panel.
        /// </summary>
        private async void DG_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Map clicks and marker moves are ignored until the new map page reports
            // NavigationCompleted.
            isWebBrowserLoaded = false;
            DG.IsEnabled = false;
            DoEvents();

            // DG is left disabled here; removeRowFocusTimer_Tick enables it again after its last
            // removal.
            if (removeRowFocusFlag)
            {
                removeRowFocusFlag = false;
                return;
            }

            // After the cabinet closes, its Closed handler selects the entry and
            // Window_StateChanged reloads the player, so this pass only enables DG again.
            if (MediaCabinetContent.isMediaCabinetContentCloseClick)
            {
                DG.IsEnabled = true;
                return;
            }

            // No selection, for example after the query returned nothing or the last entry was
            // removed: clear the details and hide all actions.
            if (DG.SelectedIndex < 0)
            {
                clearVideoInfo();
                EditBtn.Visibility = Visibility.Hidden;
                PlayerBorder.Background = Brushes.Black;
                imageViewer.Source = null;
                EditPanel.Visibility = Visibility.Hidden;
                DeleteBtn.Visibility = Visibility.Hidden;
                VideoExportButton.Visibility = Visibility.Hidden;
                DG.IsEnabled = true;
            }
            else
            {
                // With several entries selected, the preview is cleared and only delete and export
                // act, on the whole selection.
                if (DG.SelectedItems.Count > 1)
                {
                    DeleteBtn.Visibility = Visibility.Visible;
                    VideoExportButton.Visibility = Visibility.Visible;
                    totoalSelectedFilesSize = 0;
                    int index = 0;
                    List<int> remove_row_no_focus_indexs = new List<int> { };
                    // index is the entry's position within DG.SelectedItems, which is the position
                    // removeRowFocusTimer_Tick removes by.
                    foreach (VideoInfoTable item in DG.SelectedItems)
                    {
                        var rowIndex = DG.Items.IndexOf(item);
                        if (!File.Exists(item.URL))
                        {
                            remove_row_no_focus_indexs.Add(index);
                        }
                        index += 1;
                    }
                    if (remove_row_no_focus_indexs.Count != 0)
                    {
                        // The removals are made from a timer tick after this handler returns. Each
                        // one then raises its own SelectionChanged instead of changing the
                        // selection inside this one.
                        removeRowFocusTimer.Interval = TimeSpan.FromMilliseconds(5);
                        removeRowFocusTimer.Tag = remove_row_no_focus_indexs;
                        removeRowFocusTimer.Start();
                    }
                    else
                    {
                        // All selected files exist: stop and hide the preview.
                        clearVideoInfo();
                        PlayerBorder.Background = Brushes.Black;
                        vlcPlayer.Visibility = Visibility.Hidden;
                        CanvasBlock.Visibility = Visibility.Hidden;
                        imageViewer.Visibility = Visibility.Hidden;
                        PhotoControl.Visibility = Visibility.Hidden;
                        VideoPlayControl.Visibility = Visibility.Hidden;
                        MapGrid.Visibility = Visibility.Collapsed;
                        videoPlayTimer.Stop();
                        vlcPlayer.MediaPlayer.Pause();
                        EditPanel.Visibility = Visibility.Hidden;
                    }

                    DG.IsEnabled = true;
                    return;
                }

                // Single selection from here on.
                EditBtn.Visibility = Visibility.Visible;
                PlayerBorder.Background = null;
                imageViewer.Source = null;
                // Waits 200 ms with DG still disabled before loading the player, so the selection
                // cannot change during that time.
                await Task.Delay(200);

                // showThumbnail returns false for no selection, a missing file, video that fails
                // to start, or an unknown extension; delete and export are then hidden.
                if (!showThumbnail())
                {
                    DG.IsEnabled = true;
                    DeleteBtn.Visibility = Visibility.Hidden;
                    VideoExportButton.Visibility = Visibility.Hidden;
                }
                else
                {
                    DeleteBtn.Visibility = Visibility.Visible;
                    VideoExportButton.Visibility = Visibility.Visible;

                    VideoInfoTable item_gps = null;
                    item_gps = (VideoInfoTable)DG.SelectedItem;
                    string s_Latitude = string.Empty;
                    string s_Longitude = string.Empty;
                    // SupportGPS is set on the selected item itself, so the cabinet's Closed
                    // handler can later decide from it whether to show the map.
                    if (checkCurrentGPSDataValid(item_gps.GPSLatitude, item_gps.GPSLongitude, ref s_Latitude, ref s_Longitude))
                    {
                        (DG.SelectedItem as VideoInfoTable).SupportGPS = true;
                        // The route is drawn only when the browser is ready. With coordinates but
                        // no browser, the map stays closed and the show-map button stays hidden
                        // below.
                        if (DPSecureApp.global_var.isSupportJavaScriptApi)
                        {
                            showGPS();
                            isshowgps = true;
                            isContainGps = true;
                        }
                        else
                        {
                            isshowgps = false;
                            isContainGps = true;
                            MapGrid.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        isshowgps = false;
                        isContainGps = false;
                        MapGrid.Visibility = Visibility.Collapsed;
                    }

                    // The edit panel is shown. The show-map button appears only when the browser
                    // works and the entry has coordinates.
                    if (!isshowgps)
                    {
                        isshowgps = false;
                        EditPanel.Visibility = Visibility.Visible;
                        mapShowBtn.Visibility = Visibility.Hidden;
                        MapPanel.Visibility = Visibility.Hidden;
                        if (DPSecureApp.global_var.isSupportJavaScriptApi && isContainGps)
                            mapShowBtn.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        EditPanel.Visibility = Visibility.Hidden;
                        mapShowBtn.Visibility = Visibility.Hidden;
                        showDescription.Visibility = Visibility.Visible;
                        MapPanel.Visibility = Visibility.Visible;
                    }

                    // Pumps the dispatcher until the route parse finishes, so the selection is
                    // remembered and DG enabled again only after gpsInfo belongs to this entry.
                    // Other UI events run during the wait.
                    while (parseGPSBackgroundWorker.IsBusy)
                    {
                        DoEvents();
                    }
                    previousDG_SelectedItem = DG.SelectedItem;
                    DG.IsEnabled = true;
                }
            }
            Console.WriteLine("DG.SelectedIndex = {0}", DG.SelectedIndex);
            Console.WriteLine("Previous select index = {0}", previousDG_SelectedItem);
        }

        /// <summary>
        /// Parse driving trace without waiting by asynchronize
        /// </summary>
        public void showGPS()
        {
            if (!parseGPSBackgroundWorker.IsBusy)
            {
                parseGPSBackgroundWorker.RunWorkerAsync(DG.SelectedItem);
            }
        }

        /// <summary>
        /// Runs on background threads. Each entry with a non-empty URL whose file no longer exists
        /// is removed from the database; entries without a URL stay.
        /// </summary>
        private void DeleteDBNotExistFiles()
        {
            foreach (VideoInfoTable item in DatabaseMethod.getVideoInfoMembers())
            {
                if (item.URL is not null && !string.IsNullOrEmpty(item.URL) && !File.Exists(item.URL))
                {
                    DatabaseMethod.removeFile(item.URL);
                }
            }
        }

        /// <summary>
        /// Rebuilds DG's items from a query bounded by the two date pickers and the keyword. An
        /// empty result adds one blank placeholder item with hit testing off and no grid lines, and
        /// forgets the remembered selection. Otherwise each result is added through
        /// AddNewItemsToGD, the remembered item is selected again, and the first item is taken when
        /// the remembered one is no longer listed. Setting SelectedIndex raises
        /// DG_SelectionChanged.
        /// </summary>
        private void GetDatabaseWithCondition()
        {
            DG.Items.Clear();
            nowVideoInfoTable = DatabaseMethod.getVideoInfoMembersToListWithConditions(StartDatePicker.SelectedDate, EndDatePicker.SelectedDate, keyWordSearch.Text);
            if (nowVideoInfoTable.Count == 0)
            {
                previousDG_SelectedItem = null;
                // The placeholder style turns off hit testing, so the blank item cannot be
                // clicked.
                Style rowStyle = new Style { TargetType = typeof(DataGridRow) };
                rowStyle.Setters.Add(new Setter(IsHitTestVisibleProperty, false));
                DG.RowStyle = rowStyle;
                DG.GridLinesVisibility = DataGridGridLinesVisibility.None;
                VideoInfoTable row = new VideoInfoTable();
                DG.Items.Add(row);
            }
            else
            {
                Style rowStyle = new Style { TargetType = typeof(DataGridRow) };
                // Selected items get a light grey background, and hit testing is turned back on.
                Trigger trigger = new Trigger { Property = DataGridRow.IsSelectedProperty, Value = true };
                trigger.Setters.Add(new Setter(BackgroundProperty, new BrushConverter().ConvertFrom("#FFEAEAEA")));
                rowStyle.Triggers.Add(trigger);
                rowStyle.Setters.Add(new Setter(IsHitTestVisibleProperty, true));
                DG.RowStyle = rowStyle;
                DG.GridLinesVisibility = DataGridGridLinesVisibility.Horizontal;

                foreach (var item in nowVideoInfoTable)
                {
                    AddNewItemsToGD(item);
                }
                // IndexOf gives -1 when the remembered file is not in the new result; the check
                // below then selects the first item.
                if (previousDG_SelectedItem != null)
                    DG.SelectedIndex = DG.Items.IndexOf(previousDG_SelectedItem as VideoInfoTable);

                if (DG.SelectedIndex < 0)
                {
                    DG.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Same rebuild, but it returns the position of the item whose FileName equals needFileName
        /// instead of restoring the remembered selection. It gives -1 when nothing matches or the
        /// result is empty. With items A, B, C and needFileName "B" it returns 1; if several items
        /// share the name, the last one wins. The caller assigns the result to SelectedIndex.
        /// </summary>
        private int GetDatabaseWithCondition(string needFileName)
        {
            DG.Items.Clear();
            int now_index = 0;
            int nowDgSelectedIndex = -1;
            nowVideoInfoTable = DatabaseMethod.getVideoInfoMembersToListWithConditions(StartDatePicker.SelectedDate, EndDatePicker.SelectedDate, keyWordSearch.Text);
            if (nowVideoInfoTable.Count == 0)
            {
                previousDG_SelectedItem = null;
                Style rowStyle = new Style { TargetType = typeof(DataGridRow) };
                rowStyle.Setters.Add(new Setter(IsHitTestVisibleProperty, false));
                DG.RowStyle = rowStyle;
                DG.GridLinesVisibility = DataGridGridLinesVisibility.None;
                VideoInfoTable row = new VideoInfoTable();
                DG.Items.Add(row);
            }
            else
            {
                Style rowStyle = new Style { TargetType = typeof(DataGridRow) };
                Trigger trigger = new Trigger { Property = DataGridRow.IsSelectedProperty, Value = true };
                trigger.Setters.Add(new Setter(BackgroundProperty, new BrushConverter().ConvertFrom("#FFEAEAEA")));
                rowStyle.Triggers.Add(trigger);
                rowStyle.Setters.Add(new Setter(IsHitTestVisibleProperty, true));
                DG.RowStyle = rowStyle;
                DG.GridLinesVisibility = DataGridGridLinesVisibility.Horizontal;

                foreach (var item in nowVideoInfoTable)
                {
                    AddNewItemsToGD(item);
                    if (item.FileName == needFileName)
                    {
                        nowDgSelectedIndex = now_index;
                    }
                    now_index++;
                }
            }
            return nowDgSelectedIndex;
        }

        /// <summary>
        /// Adds a copy of a query result with Type derived from the upper-cased extension: one
        /// containing MOV, JPG, MP4 or AVI maps to that name, and any other, such as ".PNG", maps
        /// to WAV. Example: "clip.mp4" gives FileExtension ".MP4" and Type "MP4". Coordinates are
        /// replaced by the strings checkCurrentGPSDataValid kept, so zero or unparsable ones become
        /// empty. Any exception, such as from a null SHA2 or URL, is reported and the entry is left
        /// out.
        /// </summary>
        private void AddNewItemsToGD(VideoInfoTable item)
        {
            try
            {
                string s_Latitude=string.Empty;
                string s_Longitude = string.Empty;
                var isSupportGPS = checkCurrentGPSDataValid(item.GPSLatitude, item.GPSLongitude, ref s_Latitude, ref s_Longitude);
                string temp_extension = Path.GetExtension(item.URL).ToUpper();
                string temp_type = "WAV";
                if (temp_extension.Contains("MOV"))
                {
                    temp_type = "MOV";
                }
                else if (temp_extension.Contains("JPG"))
                {
                    temp_type = "JPG";
                }
                else if (temp_extension.Contains("MP4"))
                {
                    temp_type = "MP4";
                }
                else if (temp_extension.Contains("AVI"))
                {
                    temp_type = "AVI";
                }
                VideoInfoTable row2 = new VideoInfoTable
                {
                    FileName = item.FileName,
                    FileExtension = temp_extension,
                    Type = temp_type,
                    UploadDate = item.UploadDate,
                    CreateDate = item.CreateDate,
                    Camera = item.Camera,
                    AgentID = item.AgentID,
                    GPSLatitude = s_Latitude,
                    GPSLongitude = s_Longitude,
                    SHA2 = item.SHA2.ToUpper(),
                    Category = item.Category,
                    Retention = item.Retention,
                    Description = item.Description,
                    URL = item.URL,
                    SupportGPS = isSupportGPS
                };
                // Points the remembered selection at the instance now in DG, matched by FileName,
                // so IndexOf can find it after the reload.
                if (previousDG_SelectedItem != null && (previousDG_SelectedItem as VideoInfoTable).FileName == item.FileName)
                    previousDG_SelectedItem = row2;
                DG.Items.Add(row2);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Reloads with the current dates and keyword, then reports the search to both trackers.
        /// </summary>
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            GetDatabaseWithCondition();
            string keyWord = keyWordSearch.Text.ToString();
            if (!StartDatePicker.SelectedDate.HasValue && !EndDatePicker.SelectedDate.HasValue && !string.IsNullOrEmpty(keyWord) && !string.IsNullOrWhiteSpace(keyWord))
            {
                string GA4searchString = string.Join(",", string.Empty, keyWord);
            }
            else if (StartDatePicker.SelectedDate.HasValue && EndDatePicker.SelectedDate.HasValue && (string.IsNullOrEmpty(keyWord) || string.IsNullOrWhiteSpace(keyWord)))
            {
                string GA4searchString = string.Join(",", StartDatePicker.SelectedDate.Value.ToShortDateString() + " to " + EndDatePicker.SelectedDate.Value.ToShortDateString(), string.Empty);
            }
            else if (StartDatePicker.SelectedDate.HasValue && EndDatePicker.SelectedDate.HasValue && !string.IsNullOrEmpty(keyWord) && !string.IsNullOrWhiteSpace(keyWord))
            {
                string GA4searchString = string.Join(",", StartDatePicker.SelectedDate.Value.ToShortDateString() + " to " + EndDatePicker.SelectedDate.Value.ToShortDateString(), keyWord);
            }

            DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Search);
            DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.Search } }, TrackingClasses_GA4.EventName.FileManagerLayout);

        }

        /// <summary>
        /// Loads the selected entry into the preview and returns whether it is usable. A missing
        /// file shows a warning, removes its database entry and reloads DG. JPG shows the shell's
        /// extra-large thumbnail. MOV, MP4 and AVI start playback and wait for the Playing state;
        /// they then pause at the start, or, after the cabinet has closed, restore its position,
        /// volume and state from global_var. WAV plays straight away. Other extensions show an
        /// error message and give false.
        /// </summary>
        private bool showThumbnail()
        {
            VideoInfoTable videoInfoRow = null;
            BtnFullSize.Visibility = Visibility.Visible;

            if (DG.SelectedIndex >= 0)
            {
                videoInfoRow = (VideoInfoTable)DG.SelectedItem;
            }

            if (videoInfoRow == null)
            {
                return false;
            }

            // Upper-casing makes ".jpg" and ".JPG" take the same branch.
            string extension = System.IO.Path.GetExtension(videoInfoRow.URL).ToUpper();
            playVideoFilePath = videoInfoRow.URL;
            imageViewer.Source = null;

            // 將影片的基本資料show出來
            this.showVideoInfo();

            // 停止video計時器
            videoPlayTimer.Stop();

            // 判斷檔案是否還存在
            if (!File.Exists(playVideoFilePath))
            {
                DialogText DT = new DialogText();
                DT.MsgText.Text =  DPSecureApp.Resources.Resources.Msg_FileDeleted;
                ModernDialog dialogWarning = new ModernDialog
                {
                    Title = DPSecureApp.Resources.Resources.strWarning,
                    Content = DT,
                    SizeToContent = SizeToContent.WidthAndHeight
                };
                Button buttonWarningOK = new Button()
                {
                    Content = DPSecureApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(Button), (Style)this.FindResource("PawButton"))
                };
                dialogWarning.Buttons = new Button[] { buttonWarningOK };
                buttonWarningOK.Click += (ss, ee) => { dialogWarning.Close(); };
                dialogWarning.ShowDialog();
                
                // After the warning the entry is removed and DG reloaded. The reload selects
                // another entry, which raises DG_SelectionChanged again.
                DatabaseMethod.removeFile(playVideoFilePath);
                GetDatabaseWithCondition();
                return false;
            }

            // 判斷要秀出甚麼圖片
            if (extension == ".JPG")
            {
                // Stops audio or video left from a previous selection; a paused player is left as
                // it is.
                if (vlcPlayer.MediaPlayer.State == VLCState.Playing || vlcPlayer.MediaPlayer.State == VLCState.Ended)
                {
                    vlcPlayer.MediaPlayer.Stop();
                }

                VideoPlayControl.Visibility = Visibility.Hidden;
                AudioImageGrid.Visibility = Visibility.Hidden;
                PhotoControl.Visibility = Visibility.Visible;
                // Uses the shell thumbnail rather than decoding the whole image.
                imageViewer.Source = ShellFile.FromFilePath(playVideoFilePath).Thumbnail.ExtraLargeBitmapSource;
                imageViewer.Visibility = Visibility.Visible;
                vlcPlayer.Visibility = Visibility.Hidden;
                CanvasBlock.Visibility = Visibility.Hidden;
                PlayerBorder.Background = Brushes.Transparent;
            }
            else if (extension == ".MOV" || extension == ".MP4" || extension == ".AVI")
            {
                try
                {
                    // 切換播放鈕及暫停鈕的顯示
                    PhotoControl.Visibility = Visibility.Hidden;
                    AudioImageGrid.Visibility = Visibility.Hidden;
                    VideoPlayControl.Visibility = Visibility.Visible;

                    CanvasBlock.Visibility = Visibility.Collapsed;
                    PlayerBorder.Background = Brushes.Black;

                    // Stop before Play so the previous media does not carry on.
                    vlcPlayer.MediaPlayer.Stop();
                    using (var media = new Media(_libVLC, playVideoFilePath, FromType.FromPath))
                    {
                        vlcPlayer.MediaPlayer.Play(media);
                    }
                    var waittime = 0;
                    // Polls on the UI thread. waittime grows by 50 per pass while each pass sleeps
                    // 100 ms, so the 1000 limit trips on the 22nd pass, after about 2.15 s of
                    // sleep; an Error state seen at the check trips it sooner. Either way the file
                    // is reported broken and false is returned.
                    while (vlcPlayer.MediaPlayer.State != VLCState.Playing)
                    {
                        Thread.Sleep(50);
                        if (vlcPlayer.MediaPlayer.State == VLCState.Error || waittime > 1000)
                        {
                            MessageBox.Show(DPSecureApp.Resources.Resources.Msg_FileBroken);
                            vlcPlayer.MediaPlayer.Stop();
                            return false;
                        }
                        Thread.Sleep(50);
                        waittime += 50;
                    }
                    // isMediaCabinetContentCloseClick is true after the cabinet window has closed.
                    // The position, volume and state kept in global_var are then applied instead
                    // of a reset.
                    if (!MediaCabinetContent.isMediaCabinetContentCloseClick)
                    {
                        // 載入時先暫停
                        vlcPlayer.MediaPlayer.Pause();
                        vlcPlayer.MediaPlayer.Position = 0;
                    }
                    else
                    {
                        vlcPlayer.MediaPlayer.Position = DPSecureApp.global_var.vlcPosition;
                        videoVolumeSlider.Value = DPSecureApp.global_var.vlcVolume;
                        if (DPSecureApp.global_var.vlcState == VLCState.Playing)
                        {
                            BtnPlayPauseVideo.IconData = this.FindResource("VideoPause") as Geometry;
                            vlcPlayer.MediaPlayer.Play();
                        }
                        else if (DPSecureApp.global_var.vlcState == VLCState.Paused)
                        {
                            BtnPlayPauseVideo.IconData = this.FindResource("VideoPlay") as Geometry;
                            vlcPlayer.MediaPlayer.Pause();
                        }
                        else if (DPSecureApp.global_var.vlcState == VLCState.Stopped)
                        {
                            BtnPlayPauseVideo.IconData = this.FindResource("VideoPlay") as Geometry;
                            vlcPlayer.MediaPlayer.Stop();
                        }
                    }
                    // Total length in milliseconds, rebuilt from the TimeSpan parts, which drops
                    // whole days. Example: Length 90500 gives (0·3600 + 1·60 + 30)·1000 + 500 =
                    // 90500. An unknown length of -1 gives -1, and SetProgressBarMaximum then uses
                    // 1.
                    var time = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length);
                    SetProgressBarMaximum(((time.Hours * 60 * 60) + (time.Minutes * 60) + time.Seconds) * 1000 + time.Milliseconds);
                    videoTimeProgressBar.Value = 0;
                    // The timer ticks once per frame; at 30 fps the interval is 33 ms. While no
                    // frame rate is known yet it ticks once a second.
                    videoPlayTimer.Interval = System.TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Fps != 0 ? 1000 / vlcPlayer.MediaPlayer.Fps : 1000);

                    videoPlayTimer.Start();
                    vlcPlayer.Visibility = Visibility.Visible;
                    CanvasBlock.Visibility = Visibility.Visible;
				}
				catch (Exception ex)
				{
					System.Console.WriteLine(ex.Message);
                    HandleException(ex);
                    return false;
				}
            }
            else if (extension == ".WAV")
            {
                // The full-size button is hidden because showVideoOrPhoto leaves .wav files out of
                // the cabinet's play list.
                BtnFullSize.Visibility = Visibility.Collapsed;
                PhotoControl.Visibility = Visibility.Hidden;
                AudioImageGrid.Visibility = Visibility.Visible;
                imageViewer.Source = null;
                imageViewer.Visibility = Visibility.Collapsed;


                PlayerBorder.Background = Brushes.Black;

                try
                {
                    vlcPlayer.MediaPlayer.Stop();
                    VideoPlayControl.Visibility = Visibility.Visible;
                    BtnPlayPauseVideo.IconData = this.FindResource("VideoPlay") as Geometry;
                    videoTimeProgressBar.Value = 0;
                    using (var media = new Media(_libVLC, playVideoFilePath, FromType.FromPath))
                    {
                        vlcPlayer.MediaPlayer.Play(media);
                    }
                    var waittime = 0;
                    // Checks before sleeping 50 ms, so the limit trips on the 22nd pass, after
                    // about 1.05 s.
                    while (vlcPlayer.MediaPlayer.State != VLCState.Playing)
                    {
                        if (vlcPlayer.MediaPlayer.State == VLCState.Error || waittime > 1000)
                        {
                            MessageBox.Show(DPSecureApp.Resources.Resources.Msg_FileBroken);
                            vlcPlayer.MediaPlayer.Stop();
                            return false;
                        }
                        Thread.Sleep(50);
                        waittime += 50;
                    }
                    vlcPlayer.Visibility = Visibility.Visible;
                    CanvasBlock.Visibility = Visibility.Visible;

                    // Audio keeps playing, so the button shows Pause.
                    BtnPlayPauseVideo.IconData = this.FindResource("VideoPause") as Geometry;
                    var time = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length);
                    SetProgressBarMaximum(((time.Hours * 60 * 60) + (time.Minutes * 60) + time.Seconds) * 1000 + time.Milliseconds);
                    videoTimeProgressBar.Value = 0;
                    // For audio the timer ticks once a second.
                    videoPlayTimer.Interval = System.TimeSpan.FromMilliseconds(1000);
                    videoPlayTimer.Start();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    // A failure here is reported, and the method still returns true.
                    HandleException(ex);
                }
            }
            else
            {
                MessageBox.Show("Error type");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps the progress maximum finite and positive, using 1 for NaN, infinity, zero or
        /// negative values. This keeps the ratio in SetProgressBarValueByMousePosition and the
        /// tick's Position × Maximum finite.
        /// </summary>
        private void SetProgressBarMaximum(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value) || value <= 0)
            {
                videoTimeProgressBar.Maximum = 1;
            }
            else
            {
                videoTimeProgressBar.Maximum = value;
            }
        }

        /// <summary>
        /// Async void, started by showVideoInfo when the entry has no usable coordinates. It reads
        /// the file's metadata, and when that yields a latitude, the in-memory entry gets both
        /// values and the DATA row with the same URL is updated on a pool thread. Single quotes are
        /// doubled for the SQL literals. The location text on screen is not updated by this call.
        /// </summary>
        private async void updateMetaData(VideoInfoTable videoInfo)
        {
            VelvoVia.VideoMetaData metaData = new VelvoVia.VideoMetaData();
            metaData.ParseMetaData(videoInfo.URL);
            if (!string.IsNullOrEmpty(metaData.GPSLatitude))
            {
                videoInfo.GPSLatitude = metaData.GPSLatitude;
                videoInfo.GPSLongitude = metaData.GPSLongitude;
                await Task.Factory.StartNew(() =>
                {
                    // The same lock object guards SQLite commands elsewhere, so this write does
                    // not run alongside them.
                    lock (Backup_Thread.lockerForSqliteCmd)
                    {
                        string upgradeSql = $@"UPDATE DATA SET GPSLatitude = '{metaData.GPSLatitude?.Replace("'", "''")}' , GPSLongitude = '{metaData.GPSLongitude?.Replace("'", "''")}' WHERE URL = '{videoInfo.URL?.Replace("'", "''")}';";
                        DB.SQLiteCmdExecution(DPSecureApp.global_var.DB_Name, upgradeSql);
                    }
                });
            }        
        }

        /// <summary>
        /// Fills the detail fields from the selected entry. The index check against
        /// nowVideoInfoTable returns early both for no selection and for the placeholder item shown
        /// on an empty result.
        /// </summary>
        private void showVideoInfo()
        {
            int index = DG.SelectedIndex;
            if (index >= nowVideoInfoTable.Count || index < 0)
            {
                return;
            }

            VideoInfoTable item = DG.SelectedItem as VideoInfoTable;
            videoInfo_fileName.Text =item.FileName.Substring(0, item.FileName.Length);
            videoInfo_createDate.Text = item.CreateDate.ToString();
            videoInfo_uploadDate.Text = item.UploadDate.ToString();
            videoInfo_camera.Text = item.Camera;
            videoInfo_agentID.Text = item.AgentID;
            string latitude = string.Empty;
            string longitude = string.Empty;
            // Without usable coordinates the text reads "No GPS Data" and the file's metadata is
            // read to fill them for next time. Otherwise it reads "lat ,lng", for example "25.03
            // ,121.56".
            if (!checkCurrentGPSDataValid(item.GPSLatitude, item.GPSLongitude, ref latitude, ref longitude))
            {
                videoInfo_location.Text = "No GPS Data";
                updateMetaData(item);
            }
            else
            {
                videoInfo_location.Text = string.Join(" ,", latitude, longitude);
            }
            videoInfo_category.Text = item.Category;
            videoInfo_retention.Text = item.Retention;
            DescTextBox.Text = item.Description;
        }

        private void clearVideoInfo()
        {
            videoInfo_fileName.Text = "";
            videoInfo_createDate.Text = "";
            videoInfo_uploadDate.Text = "";
            videoInfo_camera.Text = "";
            videoInfo_agentID.Text = "";
            videoInfo_location.Text = "";
            videoInfo_category.Text = "";
            videoInfo_retention.Text = "";
            DescTextBox.Text = "";
        }

        /// <summary>
        /// Removes, in reverse order, the positions in DG.SelectedItems collected by
        /// DG_SelectionChanged, so earlier removals do not shift later ones. Example: positions [0,
        /// 2] of [A, B, C] remove C and then A, leaving B. Each removal raises SelectionChanged,
        /// which the flag turns into an early return. If exactly one entry is left and PlayerBorder
        /// has a background, that entry is selected and the handler is run again by hand; otherwise
        /// the preview is cleared.
        /// </summary>
        private void removeRowFocusTimer_Tick(object sender, EventArgs e)
        {
            removeRowFocusTimer.Stop();
            DispatcherTimer dispatcherTimer = (DispatcherTimer)sender;
            removeRowFocusTimer.Stop();
            var remove_row_no_focus_indexs = (List<int>)dispatcherTimer.Tag;
            for (int i = remove_row_no_focus_indexs.Count - 1; i >= 0; i--)
            {
                removeRowFocusFlag = true;
                DG.SelectedItems.RemoveAt(remove_row_no_focus_indexs[i]);
            }
            // Each removal's SelectionChanged returned at the flag with the grid disabled.
            DG.IsEnabled = true;

            if (DG.SelectedItems.Count == 1)
            {
                if (PlayerBorder.Background is not null)
                {
                    DG.SelectedIndex = DG.Items.IndexOf(DG.SelectedItems[0]);
                    DG_SelectionChanged(null, null);
                }
            }
            else
            {
                clearVideoInfo();
                PlayerBorder.Background = Brushes.Black;
                vlcPlayer.Visibility = Visibility.Hidden;
                CanvasBlock.Visibility = Visibility.Hidden;
                imageViewer.Visibility = Visibility.Hidden;
                PhotoControl.Visibility = Visibility.Hidden;
                VideoPlayControl.Visibility = Visibility.Hidden;
                MapGrid.Visibility = Visibility.Collapsed;
                videoPlayTimer.Stop();
                vlcPlayer.MediaPlayer.Stop();
                EditPanel.Visibility = Visibility.Hidden;
                DG.IsEnabled = true;
            }
        }

        /// <summary>
        /// One-shot: restores the remembered selection and stops.
        /// </summary>
        private void updateDGSelectedIndexTimer_Tick(object sender, EventArgs e)
        {
            DG.SelectedItem = previousDG_SelectedItem;
            updateDGSelectedIndexTimer.Stop();
        }

        private void stealPlayTimer_Tick(object sender, EventArgs e)
        {
            BtnPlayPauseVideo_Click(null, null);
            stealPlayTimer.Stop();
        }

        /// <summary>
        /// Each tick sets the progress bar from the player's 0–1 Position times the bar maximum, so
        /// 0.25 of 90500 gives 22625, and then moves the map marker. When playback has stopped or
        /// ended, the same file is loaded again and waited on for about a second. It is then
        /// paused, and rewound to 0 if it had ended, and the timer is stopped, so the next Play
        /// starts from a loaded file.
        /// </summary>
        private void videoPlayTimer_Tick(object sender, EventArgs e)
        {
            if (vlcPlayer.MediaPlayer.State == VLCState.Stopped || vlcPlayer.MediaPlayer.State == VLCState.Ended)
            {
                bool isStopStateMedia = (vlcPlayer.MediaPlayer.State == VLCState.Ended);
                BtnPlayPauseVideo.IconData = this.FindResource("VideoPlay") as Geometry;
                videoTimeProgressBar.Value = 0;
                videoPlayTimer.Stop();
                using (var media = new Media(_libVLC, playVideoFilePath, FromType.FromPath))
                {
                    vlcPlayer.MediaPlayer.Play(media);
                }
                var waittime = 0;
                // Breaks out after about 1.05 s whatever the state is.
                while (vlcPlayer.MediaPlayer.State != VLCState.Playing)
                {
                    if (waittime > 1000)
                        break;

                    Thread.Sleep(50);
                    waittime += 50;
                }

                if (isStopStateMedia)
                {
                    vlcPlayer.MediaPlayer.Pause();
                    vlcPlayer.MediaPlayer.Position = 0;
                }
                // Here the maximum is Length in milliseconds directly, the same total the other
                // paths build from the TimeSpan parts.
                SetProgressBarMaximum(vlcPlayer.MediaPlayer.Length);
                videoTimeProgressBar.Value = 0;
                if (vlcPlayer.MediaPlayer.Fps != 0)
                {
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000 / vlcPlayer.MediaPlayer.Fps);
                }
                else
                {
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000);
                }
                vlcPlayer.MediaPlayer.Pause();
                videoPlayTimer.Stop();
            }

            videoTimeProgressBar.Value = (vlcPlayer.MediaPlayer.Position) * videoTimeProgressBar.Maximum;
            setPositionWithPlayProgress();
        }

        /// <summary>
        /// Acts on the player's state. Playing pauses. Paused resumes and restarts the timer.
        /// Stopped or Ended loads playVideoFilePath again, waits about a second for Playing
        /// (stopping on Error or timeout), and then sets up the bar and the timer as showThumbnail
        /// does. Other states, such as Opening or Buffering, do nothing. Each action is reported to
        /// both trackers.
        /// </summary>
        private void BtnPlayPauseVideo_Click(object sender, EventArgs e)
        {
            if (vlcPlayer.MediaPlayer.State == VLCState.Playing)
            {
                BtnPlayPauseVideo.IconData = this.FindResource("VideoPlay") as Geometry;
                vlcPlayer.MediaPlayer.Pause();
                DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Pause);
                DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.Pause } }, TrackingClasses_GA4.EventName.FileManagerLayout); 
            }
            else if (vlcPlayer.MediaPlayer.State == VLCState.Paused)
            {
                string extension = Path.GetExtension(playVideoFilePath).ToUpper();
                if (extension == ".MOV" || extension == ".MP4" || extension == ".WAV")
                {
                    imageViewer.Visibility = Visibility.Hidden;
                    vlcPlayer.Visibility = Visibility.Visible;
                    CanvasBlock.Visibility = Visibility.Visible;
                }
                BtnPlayPauseVideo.IconData = this.FindResource("VideoPause") as Geometry;
                vlcPlayer.MediaPlayer.Play();
                DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Play);
                DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.Play } }, TrackingClasses_GA4.EventName.FileManagerLayout);
                if (!videoPlayTimer.IsEnabled)
                {
                    videoPlayTimer.Start();
                }
            }
            else if (vlcPlayer.MediaPlayer.State == VLCState.Stopped || vlcPlayer.MediaPlayer.State == VLCState.Ended)
            {
                using (var media = new Media(_libVLC, playVideoFilePath, FromType.FromPath))
                {
                    vlcPlayer.MediaPlayer.Play(media);
                }
                DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Play);
                DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.Play } }, TrackingClasses_GA4.EventName.FileManagerLayout);
                var waittime = 0;
                // Same 50 ms polling as in showThumbnail's WAV branch: about 1.05 s before giving
                // up.
                while (vlcPlayer.MediaPlayer.State != VLCState.Playing)
                {
                    if (vlcPlayer.MediaPlayer.State == VLCState.Error || waittime > 1000)
                    {
                        vlcPlayer.MediaPlayer.Stop();
                        return;
                    }

                    Thread.Sleep(50);
                    waittime += 50;
                }
                imageViewer.Visibility = Visibility.Hidden;
                vlcPlayer.Visibility = Visibility.Visible;
                CanvasBlock.Visibility = Visibility.Visible;

                BtnPlayPauseVideo.IconData = this.FindResource("VideoPause") as Geometry;
                var time = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length);
                SetProgressBarMaximum(((time.Hours * 60 * 60) + (time.Minutes * 60) + time.Seconds) * 1000 + time.Milliseconds);
                videoTimeProgressBar.Value = 0;
                if (vlcPlayer.MediaPlayer.Fps != 0)
                {
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000 / vlcPlayer.MediaPlayer.Fps);
                }
                else
                {
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000);
                }
                if (!videoPlayTimer.IsEnabled)
                {
                    videoPlayTimer.Start();
                }
            }
        }

        /// <summary>
        /// Seeks to the clicked point and moves the map marker to match.
        /// </summary>
        private void ProgressBar_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            SetProgressBarValueByMousePosition(e);
            setPositionWithPlayProgress();
        }

        /// <summary>
        /// Drag seeking works only while the left button is down and the pointer is within the
        /// bar's width.
        /// </summary>
        private void ProgressBar_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (e.GetPosition(videoTimeProgressBar).X >= 0 && e.GetPosition(videoTimeProgressBar).X <= videoTimeProgressBar.ActualWidth)
                {
                    SetProgressBarValueByMousePosition(e);
                    setPositionWithPlayProgress();
                }
            }
        }

        private void VideoVolumeSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Volume from the pointer position: |x| ÷ Width × Maximum, so x = 30 on a slider 60 wide
        /// gives 50. The two-way binding passes the value on to the player's Volume.
        /// </summary>
        private void VideoVolumeSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            videoVolumeSlider.Visibility = Visibility.Visible;
            videoVolumeSlider.Value = (Math.Abs(e.GetPosition(videoVolumeSlider).X) / videoVolumeSlider.Width) * videoVolumeSlider.Maximum;
        }

        /// <summary>
        /// Same mapping while dragging inside the slider's width.
        /// </summary>
        private void VideoVolumeSlider_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (e.GetPosition(videoVolumeSlider).X >= 0 && e.GetPosition(videoVolumeSlider).X <= videoVolumeSlider.Width)
                {
                    videoVolumeSlider.Visibility = Visibility.Visible;
                    videoVolumeSlider.Value = (Math.Abs(e.GetPosition(videoVolumeSlider).X) / videoVolumeSlider.Width) * videoVolumeSlider.Maximum;
                }
            }
        }

        private void VideoVolumeSlider_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void BtnVideoVolume_Click(object sender, EventArgs e)
        {
            videoVolumeSlider.Visibility = Visibility.Visible;
        }

        private void BtnVideoVolume_Move(object sender, EventArgs e)
        {
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Runs on a pool thread and only sets bRefresh. The reload happens on the next
        /// LayoutUpdated, which also requires bInitial.
        /// </summary>
        private void refreshDataListViewBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            bRefresh = true;
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of type T,
        /// testing each child before its own children. It returns null for a null start or when
        /// nothing matches, for example before the template has been applied.
        /// </summary>
        private T GetChildOfType<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null) return null;

            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(depObj, i);

                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }
            return null;
        }

        #region Function
        /// <summary>
        /// LayoutUpdated fires often on the UI thread, so it serves as the place where flags set by
        /// other threads and pages are acted on. The flag is cleared before the reload, so the
        /// layout passes the reload causes do not repeat it. The same pass applies a language
        /// change made on the preferences page.
        /// </summary>
        private void UserControl_LayoutUpdated(object sender, EventArgs e)
        {
            if (bRefresh && bInitial)
            {
                bRefresh = false;
                GetDatabaseWithCondition();
                UpdateUI();
            }

            // language changed
            if (Preference.Preference.isLangChangedForFileManage)
            {
                Preference.Preference.isLangChangedForFileManage = false; // turn it off

                StartDatePicker.Language = XmlLanguage.GetLanguage(DPSecureApp.global_var.UserLanguage);
                EndDatePicker.Language = XmlLanguage.GetLanguage(DPSecureApp.global_var.UserLanguage);

                // update watermark
                if (StartDatePicker.Text != "")
                {
                    // Setting the date to null and back makes the picker format its text again in
                    // the new language.
                    DateTime? tmp = StartDatePicker.SelectedDate;
                    StartDatePicker.SelectedDate = null;
                    StartDatePicker.SelectedDate = tmp;
                }
                else
                {
                    // Same round trip for an empty picker, which ends empty again.
                    StartDatePicker.SelectedDate = DateTime.Today;
                    StartDatePicker.SelectedDate = null;
                }

                if (EndDatePicker.Text != "")
                {
                    DateTime? tmp = EndDatePicker.SelectedDate;
                    EndDatePicker.SelectedDate = null;
                    EndDatePicker.SelectedDate = tmp;
                }
                else
                {
                    EndDatePicker.SelectedDate = DateTime.Today;
                    EndDatePicker.SelectedDate = null;
                }

                // The watermark text is set again in the new language, as InitializeDatePicker
                // does.
                var StartDatePickerTextBox = GetChildOfType<DatePickerTextBox>(StartDatePicker);
                if (StartDatePickerTextBox != null)
                {
                    var contentControl = StartDatePickerTextBox.Template.FindName("PART_Watermark", StartDatePickerTextBox) as ContentControl;
                    if (contentControl != null)
                    {
                        contentControl.Content = DPSecureApp.Resources.Resources.strSelectDate;
                    }
                }

                var EndDatePickerTextBox = GetChildOfType<DatePickerTextBox>(EndDatePicker);
                if (EndDatePickerTextBox != null)
                {
                    var contentControl = EndDatePickerTextBox.Template.FindName("PART_Watermark", EndDatePickerTextBox) as ContentControl;
                    if (contentControl != null)
                    {
                        contentControl.Content = DPSecureApp.Resources.Resources.strSelectDate;
                    }
                }
            }

        }

        /// <summary>
        /// Resets the preview controls after a reload or an edit, and shows EditPanel for a
        /// selected entry when bEditAll is true. It also enables DG and the search panel again
        /// after EditBtn_Click disabled them. An exception is reported and the rest of the method
        /// is skipped.
        /// </summary>
        private void UpdateUI()
        {
            try
            {
                VideoPlayControl.Visibility = Visibility.Hidden;
                RetentionComboBox.Visibility = Visibility.Collapsed;
                CategoryComboBox.Visibility = Visibility.Collapsed;

                if (DG.SelectedIndex < 0)
                {
                    imageViewer.Source = null;
                    EditPanel.Visibility = Visibility.Hidden;
                    vlcPlayer.Visibility = Visibility.Hidden;
                    CanvasBlock.Visibility = Visibility.Hidden;
                }
                else
                {
                    if (bEditAll)
                    {
                        EditPanel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        EditPanel.Visibility = Visibility.Hidden;
                    }
                }
                DG.IsEnabled = true;
                SearchPanel.IsEnabled = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                HandleException(ex);
            }
        }

        /// <summary>
        /// Modal edit dialog for the selected entry. The owner and category lists come from the
        /// database with the current values preselected. The new-description field follows the
        /// "VideoDescription" entry of EnableList and is left as the dialog made it when that key
        /// is missing. DG and the search panel stay disabled until UpdateUI runs. OK saves through
        /// SaveBtn_Click, reloads, and selects the same file again by name, which raises
        /// DG_SelectionChanged; Cancel reloads the player with showThumbnail.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            if (DG.SelectedIndex == -1)
            {
                return;
            }
            nowSelectedFileName = (DG.SelectedItem as VideoInfoTable).FileName;
            ModernDialog dialog = new ModernDialog();
            ModifyVideoInfo content = new ModifyVideoInfo();
            content.fileName.Text = nowSelectedFileName;
            Boolean enable = false;
            setOwnerComboBoxWithDB(content.OwnerComboBox);
            setCategoryComboBoxWithDB(content.CategoryComboBox);
            content.DescTextBox.Text = (DG.SelectedItem as VideoInfoTable).Description;
            // The existing-description box is shown only when there is text to show.
            if (content.DescTextBox.Text != string.Empty)
            {
                content.DescTextBox.Visibility = Visibility.Visible;
            }
            if (DPSecureApp.global_var.EnableList.TryGetValue("VideoDescription", out enable))
            {
                if (enable)
                {
                    content.VideoDescription.Visibility = Visibility.Visible;
                }
                else
                {
                    content.VideoDescription.Visibility = Visibility.Collapsed;
                }
            }
            Button btn_OK = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), (Style)this.FindResource("PawButton"))
            };
            Button btn_Cancel = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), (Style)this.FindResource("PawButton"))
            };
            dialog.Buttons = new Button[] { btn_OK, btn_Cancel };
            dialog.Title = DPSecureApp.Resources.Resources.str_Edit;
            dialog.Content = content;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            btn_Cancel.Click += (ss, ee) =>
            {
                dialog.DialogResult = false;
                dialog.Close();
            };
            btn_OK.Click += (ss, ee) =>
            {
                SaveBtn_Click(content, ee);
                dialog.DialogResult = true;
                DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Edit);
                DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.Edit } }, TrackingClasses_GA4.EventName.FileManagerLayout);
                dialog.Close();
            };
            DG.IsEnabled = false;
            SearchPanel.IsEnabled = false;
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                UpdateUI();
                EditBtn.Visibility = Visibility.Visible;
                // -1 when the file is no longer in the result, which leaves nothing selected.
                DG.SelectedIndex = GetDatabaseWithCondition(nowSelectedFileName);
            }
            else
            {
                UpdateUI();
                EditBtn.Visibility = Visibility.Visible;
                showThumbnail();
            }
            showVideoInfo();
        }

        /// <summary>
        /// Toggles between the map and the edit panel. When the map is hidden and the entry has
        /// coordinates but the browser is not ready, the install dialog is shown instead. If the
        /// browser works once that dialog closes, the selection is handled again to draw the route,
        /// and the method returns without toggling. Otherwise the panels swap and the change is
        /// reported to both trackers.
        /// </summary>
        private void MapOnOff_Click(object sender, EventArgs e)
        {
            if (!isshowgps & isContainGps)
            {
                if (!DPSecureApp.global_var.isSupportJavaScriptApi)
                {
                    ShowInstallDialog();
                    // ShowInstallDialog blocks until its dialog closes, and its OK handler sets up
                    // the browser before closing, so this check sees the outcome.
                    if (DPSecureApp.global_var.isSupportJavaScriptApi)
                    {
                        DG_SelectionChanged(null, null);
                    }
                    return;
                }
                MapPanel.Visibility = Visibility.Visible;
                EditPanel.Visibility = Visibility.Collapsed;
                showDescription.Visibility = Visibility.Visible;
                mapShowBtn.Visibility = Visibility.Collapsed;
                DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_ShowMap);
                DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.ShowMap } }, TrackingClasses_GA4.EventName.FileManagerLayout);
            }
            else
            {
                MapPanel.Visibility = Visibility.Collapsed;
                EditPanel.Visibility = Visibility.Visible;
                mapShowBtn.Visibility = Visibility.Visible;
                showDescription.Visibility = Visibility.Collapsed;
                DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_HideMap);
                DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.HideMap } }, TrackingClasses_GA4.EventName.FileManagerLayout);
            }
            isshowgps = !isshowgps;
        }

		/// <summary>
		/// Fills the combo box with the category names from the database and preselects the
		/// selected entry's category.
		/// </summary>
		void setCategoryComboBoxWithDB(ComboBox comboBox)
		{
			List<string> categoryDataList = DatabaseMethod.getCategory();
			comboBox.Items.Clear();
			foreach (var data in categoryDataList)
			{
				comboBox.Items.Add(data);
			}
			comboBox.SelectedItem = (DG.SelectedItem as VideoInfoTable).Category;
		}

        /// <summary>
        /// Fills the combo box with the owner names from the database and preselects the selected
        /// entry's AgentID.
        /// </summary>
        void setOwnerComboBoxWithDB(ComboBox comboBox)
        {
            List<string> OwnerDataList = DatabaseMethod.getOwner();
            comboBox.Items.Clear();
            foreach (var data in OwnerDataList)
            {
                comboBox.Items.Add(data);
            }

            comboBox.SelectedItem = (DG.SelectedItem as VideoInfoTable).AgentID;
        }

		/// <summary>
		/// sender is the dialog's ModifyVideoInfo content, not a button. An empty combo selection
		/// is saved as an empty string. A new description line is appended to the existing text as
		/// "[yyyy-MM-dd HH:mm:ss] text" followed by a newline, using local time; with no new text,
		/// the existing description is saved unchanged. The values are written for DG's selected
		/// entry through editVideoInfoMember.
		/// </summary>
		private void SaveBtn_Click(Object sender, RoutedEventArgs e)
        {
            ModifyVideoInfo modifyVideoInfo = (ModifyVideoInfo)sender;
            string s_Cate="";
            string s_Owner="";
            if(modifyVideoInfo.CategoryComboBox.SelectedValue == null)
			{
                s_Cate = "";
            }
			else
			{
                s_Cate = modifyVideoInfo.CategoryComboBox.SelectedValue.ToString();
            }
            var old_Cate = (DG.SelectedItem as VideoInfoTable).Category;
            if (old_Cate != s_Cate)
            {
                string GA4customCategory = string.Join(",", (DG.SelectedItem as VideoInfoTable).FileName, old_Cate, s_Cate);
            }

            if (modifyVideoInfo.OwnerComboBox.SelectedValue == null)
            {
                s_Owner = "";
            }
            else
            {
                s_Owner = modifyVideoInfo.OwnerComboBox.SelectedValue.ToString();
            }
            var old_Owner = (DG.SelectedItem as VideoInfoTable).AgentID;
            if (old_Owner != s_Owner)
            {
                string GA4customOwner = string.Join(",", (DG.SelectedItem as VideoInfoTable).FileName, old_Owner, s_Owner) ;
            }

            string s_Desc = modifyVideoInfo.DescTextBox.Text;
            if (modifyVideoInfo.VideoDescription.Text.ToString() != string.Empty)
            {
                s_Desc = s_Desc + "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "] " + modifyVideoInfo.VideoDescription.Text.ToString() + "\n";
                string GA4customDescription = string.Join(",", (DG.SelectedItem as VideoInfoTable).FileName, modifyVideoInfo.VideoDescription.Text.ToString());
            }
            DatabaseMethod.editVideoInfoMember((VideoInfoTable)DG.SelectedItem, s_Cate, s_Owner, s_Desc);
        }

		/// <summary>
		/// Keeps the player at 16:9. When PlayerGrid is wider than 16:9 (width ÷ 16 × 9 above its
		/// height), the size comes from VideoViewer's height; when it is narrower, from
		/// VideoViewer's width. Example: a 1600×600 grid is wide (900 &gt; 600), so a viewer 600
		/// high gives a 1066.7×600 border. An exact 16:9 grid takes the height branch.
		/// </summary>
		private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (PlayerGrid.ActualWidth / 16 * 9 > PlayerGrid.ActualHeight)
			{
                PlayerBorder.Height = VideoViewer.ActualHeight / 9 * 9;
                PlayerBorder.Width = VideoViewer.ActualHeight / 9 * 16;
                VideoPlayControlGrid.Width = VideoViewer.ActualHeight / 9 * 16;
            }
			else if (PlayerGrid.ActualWidth / 16 * 9 < PlayerGrid.ActualHeight)
			{
                PlayerBorder.Height = VideoViewer.ActualWidth / 16 * 9;
                PlayerBorder.Width = VideoViewer.ActualWidth / 16 * 16;
                VideoPlayControlGrid.Width = VideoViewer.ActualWidth / 16 * 16;
            }
			else
			{
                PlayerBorder.Height = VideoViewer.ActualHeight / 9 * 9;
                PlayerBorder.Width = VideoViewer.ActualHeight / 9 * 16;
                VideoPlayControlGrid.Width = VideoViewer.ActualHeight / 9 * 16;
            }
        }

        /// <summary>
        /// Clears the dates, the keyword and all header filters (flags, condition strings and
        /// checkmarks), hides any header filter buttons that were opened, disables itself, and asks
        /// for a reload through bRefresh.
        /// </summary>
        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            StartDatePicker.SelectedDate = null;
            EndDatePicker.SelectedDate = null;
			keyWordSearch.Text = string.Empty;

            DPSecureApp.global_var.isCategoryQuery = false;
            DPSecureApp.global_var.isOwnerQuery = false;
            DPSecureApp.global_var.isImageVideoQuery = false;
            DPSecureApp.global_var.categoryQueryCondition = "";
            DPSecureApp.global_var.ownerQueryCondition = "";
            DPSecureApp.global_var.imageVideoQueryCondition = "";
            for (int i = 0; i < DPSecureApp.global_var.totalCategoryQueryItemList.Count; i++)
            {
                DPSecureApp.global_var.totalCategoryQueryItemList[i].IsChecked = false;
            }
            for (int i = 0; i < DPSecureApp.global_var.totalOwnerQueryItemList.Count; i++)
            {
                DPSecureApp.global_var.totalOwnerQueryItemList[i].IsChecked = false;
            }
            for (int i = 0; i < DPSecureApp.global_var.totalFileTypeQueryItemList.Count; i++)
            {
                DPSecureApp.global_var.totalFileTypeQueryItemList[i].IsChecked = false;
            }

            if (typeMdBtn != null) typeMdBtn.Visibility = Visibility.Hidden;
            if (ownerMdBtn != null) ownerMdBtn.Visibility = Visibility.Hidden;
            if (categoryMdBtn != null) categoryMdBtn.Visibility = Visibility.Hidden;
            // Set after the field changes, whose own handlers also update this button.
            ResetBtn.IsEnabled = false;
            bRefresh = true;
            DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Reset);
            DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.Reset } }, TrackingClasses_GA4.EventName.FileManagerLayout);

        }

		/// <summary>
		/// Reset is enabled when either date or the keyword is set. The two keyword tests together
		/// are true for any non-empty text. Header filters are not considered here; MenuItem_Click
		/// sets the button from them.
		/// </summary>
		private void DatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
		{
            if (StartDatePicker.SelectedDate.HasValue
                || EndDatePicker.SelectedDate.HasValue 
                || !string.IsNullOrEmpty(keyWordSearch.Text) || !string.IsNullOrWhiteSpace(keyWordSearch.Text))
            {
                ResetBtn.IsEnabled = true;
            }
            else
            {
                ResetBtn.IsEnabled = false;
            }
        }

		/// <summary>
		/// Same rule as DatePicker_SelectedDateChanged, run when the keyword changes.
		/// </summary>
		private void keyWordSearch_TextChanged(object sender, TextChangedEventArgs e)
		{
            if (StartDatePicker.SelectedDate.HasValue
                || EndDatePicker.SelectedDate.HasValue
                || !string.IsNullOrEmpty(keyWordSearch.Text) || !string.IsNullOrWhiteSpace(keyWordSearch.Text))
            {
                ResetBtn.IsEnabled = true;
            }
            else
            {
                ResetBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Opens the cabinet for the selected entry. The extra deInitialMapElement has no effect
        /// when showVideoOrPhoto has already detached the handlers.
        /// </summary>
        private void BtnFullSize_Click(object sender, RoutedEventArgs e)
        {
            showVideoOrPhoto();

            deInitialMapElement();
            DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_FullSize);
            DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.FullSize } }, TrackingClasses_GA4.EventName.FileManagerLayout);
        }

        /// <summary>
        /// Rebuilds the cabinet's static PlayList from every item in DG except .wav files, matched
        /// without regard to case, and sets PlayIndex to the selected entry, or -1 if it is not in
        /// the list. When no cabinet is open, one is created with the player's current position and
        /// volume, the local player is stopped, and the main window is minimised. Otherwise the
        /// open cabinet is focused and shown the new entry.
        /// </summary>
        private void showVideoOrPhoto()
        {
            var tempselectedDGIndex = -1;
            MediaCabinetContent.PlayList = new List<VideoInfoTable>();
            foreach (var item in DG.Items)
            {
                VideoInfoTable videoInfo = item as VideoInfoTable;
                var fileName = new FileInfo(videoInfo.URL).Name.ToLower();
                if (fileName.Contains(".wav")) { continue; }
                MediaCabinetContent.PlayList.Add(videoInfo);
            }
            // The list is replaced even when nothing is selected.
            if (DG.SelectedIndex == -1)
            {
                return;
            }
            VideoInfoTable videoInfoRow = DG.SelectedItem as VideoInfoTable;
            MediaCabinetContent.PlayIndex = MediaCabinetContent.PlayList.IndexOf(videoInfoRow);
            if (!MediaCabinetContent.isOpen)
            {
                // tempselectedDGIndex is still -1 here.
                mediaCabinetContent = new MediaCabinetContent(videoInfoRow, tempselectedDGIndex, this, vlcPlayer.MediaPlayer.Position, videoVolumeSlider.Value);
                vlcPlayer.MediaPlayer.Stop();
                videoPlayTimer.Stop();
                mediaCabinetWnd = new MediaCabinetModernWindow();
                mediaCabinetWnd.Content = mediaCabinetContent;

                // Escape closes the cabinet window.
                mediaCabinetWnd.PreviewKeyDown += (o, ee) =>
                {
                    if (ee.Key == Key.Escape)
                    {
                        mediaCabinetWnd.Close();
                    }
                };

                // The map events are detached while the cabinet is open, whichever click opened it,
                // because its Closed handler attaches them again.
                deInitialMapElement();
                mediaCabinetWnd.Closed += (o, ee) =>
                {
                    // This flag makes DG_SelectionChanged ignore the reselection below, and it
                    // lets Window_StateChanged and showThumbnail restore the cabinet's playback
                    // state.
                    MediaCabinetContent.isMediaCabinetContentCloseClick = true;
                    InitializeMapElement();
                    Console.WriteLine("videoPlayerWnd close dataListView item = {0}", DG.SelectedIndex);
                    Window.GetWindow(this).Show();
                    foreach (VideoInfoTable photoVideoInfo in DG.Items)
                    {
                        // The item whose FileName equals the PlayList entry at PlayIndex is
                        // selected and scrolled into view.
                        if (photoVideoInfo.FileName == MediaCabinetContent.PlayList[MediaCabinetContent.PlayIndex].FileName)
                        {
                            DG.SelectedItem = DG.Items.GetItemAt(DG.Items.IndexOf(photoVideoInfo));
                            DG.ScrollIntoView(photoVideoInfo);
                            break;
                        }
                    }
                    videoInfoRow = DG.SelectedItem as VideoInfoTable;

                    // The route is shown when the entry was marked SupportGPS and the browser
                    // works; otherwise the edit panel is shown.
                    if (videoInfoRow.SupportGPS && DPSecureApp.global_var.isSupportJavaScriptApi)
                    {
                        showGPS();

                        EditPanel.Visibility = Visibility.Hidden;
                        mapShowBtn.Visibility = Visibility.Hidden;
                        showDescription.Visibility = Visibility.Visible;
                        MapPanel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        EditPanel.Visibility = Visibility.Visible;
                        mapShowBtn.Visibility = Visibility.Hidden;
                        MapPanel.Visibility = Visibility.Hidden;
                        mapShowBtn.Visibility = Visibility.Hidden;
                    }

                    playVideoFilePath = videoInfoRow.URL;
                    // Restoring the window raises Window_StateChanged, which reloads the player
                    // because restoreFromMinimized was set when the window was minimised.
                    Window.GetWindow(this).WindowState = WindowState.Normal;

                    global_var.isMapPlayer = false;
                    DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_NormalSize);
                    DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.NormalSize } }, TrackingClasses_GA4.EventName.FullScreen);
                };
                // Clears isOpen so the next full-size request builds a new cabinet.
                mediaCabinetWnd.Unloaded += (s, e) =>
                {
                    MediaCabinetContent.isOpen = false;
                };

                try
                {
                    // isMapPlayer stays true until the Closed handler clears it.
                    DPSecureApp.global_var.isMapPlayer = true;
                    mediaCabinetWnd.Show();
                    // Minimising raises Window_StateChanged, which pauses local playback and sets
                    // restoreFromMinimized.
                    Window.GetWindow(this).WindowState = WindowState.Minimized;
                }
                catch (Exception ex)
                {
                    // A failure to show the cabinet is reported and then shown in an error dialog.
                    HandleException(ex);
                    DialogText DT = new DialogText();
                    DT.MsgText.Text = DPSecureApp.Resources.Resources.Msg_CabientFail;
                    ModernDialog dialogError = new ModernDialog
                    {
                        Title = DPSecureApp.Resources.Resources.strError,
                        Content = DT,
                        SizeToContent = SizeToContent.WidthAndHeight
                    };
                    Button buttonErrorOK = new Button() { Content = this.FindResource("strOK") };
                    dialogError.Buttons = new Button[] { buttonErrorOK };
                    buttonErrorOK.Click += (ss, ee) => { dialogError.Close(); };
                    dialogError.Owner = Window.GetWindow(this);
                    dialogError.ShowDialog();
                }
            }
            else
            {
                mediaCabinetContent.Focus();
                mediaCabinetContent.VideoPlayer_ShowAnother(videoInfoRow, tempselectedDGIndex);
            }
        }

        /// <summary>
        /// Flips isFullScreenPlayVideo, and only when it becomes false does anything change. The
        /// player grid then spans one row and column again, and the border is sized 16:9 from
        /// FirstRow's height: a height of 450 gives 800×450. Maximized and Normal windows are sized
        /// the same way.
        /// </summary>
        private void BtnFullSizeExit_Click(object sender, RoutedEventArgs e)
        {
            isFullScreenPlayVideo = !isFullScreenPlayVideo;
            if (!isFullScreenPlayVideo)
            {
                BtnFullSizeExit.Visibility = Visibility.Collapsed;
                BtnFullSize.Visibility = Visibility.Visible;
                Grid grid = new Grid();
                Grid.SetRowSpan(PlayerGrid, 1);
                Grid.SetColumnSpan(PlayerGrid, 1);
                PlayerGrid.Background = Brushes.Transparent;
                if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
                {
                    PlayerBorder.Height = FirstRow.ActualHeight / 9 * 9;
                    PlayerBorder.Width = FirstRow.ActualHeight / 9 * 16;
                }
                else if (Application.Current.MainWindow.WindowState == WindowState.Normal)
                {
                    PlayerBorder.Height = FirstRow.ActualHeight / 9 * 9;
                    PlayerBorder.Width = FirstRow.ActualHeight / 9 * 16;
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread. gpsInfo is reset first, so a null argument leaves an empty result
        /// for which the completion handler draws nothing. Otherwise the GPS.GPS object built from
        /// the entry supplies gpsInfo.
        /// </summary>
        private void parseGPSBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            gpsInfo = new GPSInfo();
            if (e.Argument is null)
                return;
            GPS.GPS gps = new GPS.GPS(e.Argument as VideoInfoTable);
            gpsInfo = gps.gpsInfo;
        }

        /// <summary>
        /// Runs on the UI thread. The map page is loaded centred on the first point of the first
        /// segment, and the route is drawn only after NavigationCompleted releases the semaphore or
        /// 10 s pass. Without a network, a connection-lost page is shown instead, with the hide
        /// button that leads to the edit panel.
        /// </summary>
        private async void parseGPSBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (gpsInfo.Segments.Count > 0)
            {
                // The polyline script covers segments 0 to Count − 1.
                GoogleMapScript.GeneratePolylineScriptText(gpsInfo.Segments.Count, 0, gpsInfo.Segments.Count - 1);
            }
            // All three lists must be non-empty, since the first segment's start index is read.
            if (gpsInfo.latitude.Count > 0 && gpsInfo.longitude.Count > 0 && gpsInfo.Segments.Count > 0)
            {
                if (DPSecureApp.global_var.NetWorkStatus && DPSecureApp.global_var.isSupportJavaScriptApi)
                {
                    LoadGoogleMap(gpsInfo.latitude[gpsInfo.Segments[0]], gpsInfo.longitude[gpsInfo.Segments[0]]);
                    try
				    {
                        double timeWait = 10;
                        // WaitAsync returns false after 10 s rather than throwing, so the route is
                        // drawn whether or not the page reported that it loaded.
                        await semaphore.WaitAsync(TimeSpan.FromSeconds(timeWait));
                        Console.WriteLine("wait loadComplete");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        HandleException(ex);
                    }
                    SetGoogleMap(false);
                    MapGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    double timeWait = 10;
                    ShowConnectionLost();
                    MapGrid.Visibility = Visibility.Visible;
                    // This wait takes the release that the connection-lost page's
                    // NavigationCompleted gives, which keeps the count at zero for the next route.
                    await semaphore.WaitAsync(TimeSpan.FromSeconds(timeWait));
                }
            }
        }

        // 作用:交由MapBrowser.WebViewRoute載入有包含GPS路徑資訊及標記的GoogleMap
        // 輸入:(double x,double y)代表Google Map中央點的經緯度
        private void LoadGoogleMap(double x, double y)
        {
            // NavigateToString loads the generated page. Completion arrives later through
            // WebView2Route_NavigationCompleted, which releases the semaphore.
            try
            {
                string scriptText = GoogleMapScript.LoadGoogleMapScriptText(x, y);
                MapBrowser.routeWebView2.NavigateToString(scriptText);
                Console.WriteLine("NavigateToString = {0}", DateTime.Now.ToString("hh.mm.ss.ffffff"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace.ToString());
                HandleException(ex);
            }
        }

        /// <summary>
        /// Async void, so the caller goes on before it finishes. It creates the CoreWebView2 if
        /// needed and maps the host name ImgSourceFiles to the Images folder next to the
        /// executable, so the page can load files from that folder. It then loads the
        /// connection-lost page. Errors are only written to the console.
        /// </summary>
        private async void ShowConnectionLost()
        {
            try
            {
                string scriptText = GoogleMapScript.connectionLostScriptText();
                if (MapBrowser.routeWebView2.CoreWebView2 == null)
                {
                    string userData = Path.Combine("DriveProBody", "WebView2UserData_routeWebView2");
                    await DPSecureApp.Util.SettingCoreWebView2(MapBrowser.routeWebView2, userData);
                    MapBrowser.routeWebView2.CoreWebView2.Settings.AreDevToolsEnabled = false;
                }

                var strExePath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),"Images");
                MapBrowser.routeWebView2.CoreWebView2.SetVirtualHostNameToFolderMapping("ImgSourceFiles", strExePath, CoreWebView2HostResourceAccessKind.Allow);
                MapBrowser.routeWebView2.NavigateToString(scriptText);
                Console.WriteLine("NavigateToString = {0}", DateTime.Now.ToString("hh.mm.ss.ffffff"));
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
           
        }

        /// <summary>
        /// Centres the map on the first point of the first segment, stores that centre for
        /// setCenterTimer, and calls LoseSignal when the first segment does not start at index 0.
        /// It then adds the points of each segment i, from Segments[i] up to but not including
        /// Segments[i + 1], with the last segment running to the end. Points for which
        /// GPS.GPS.isEqualAbs10K is true are skipped. Example: Segments [0, 5, 9] over 12 points
        /// adds 0–4, 5–8 and 9–11.
        /// </summary>
        private void SetGoogleMap(bool drawGroupPath)
        {
            Console.WriteLine("isWebBrowserLoaded = {0}", isWebBrowserLoaded);
            if (gpsInfo.latitude.Count > 0 && gpsInfo.longitude.Count > 0 && gpsInfo.Segments.Count > 0)
            {
                if (gpsInfo.Segments.Count > 0)
                {
                    var xy = new object[2];
                    List<double> X = new List<double>();
                    List<double> Y = new List<double>();
                    double latitudeValue = 0, longitudeValue = 0;
                    for (int i = 0; i < gpsInfo.latitude.Count; i++)
                    {
                        if (GPS.GPS.isEqualAbs10K(gpsInfo.latitude[i]))
                        {
                            continue;
                        }

                        if (GPS.GPS.isEqualAbs10K(gpsInfo.longitude[i]))
                        {
                            continue;
                        }

                        latitudeValue = gpsInfo.latitude[i];
                        longitudeValue = gpsInfo.longitude[i];
                        X.Add(latitudeValue);
                        Y.Add(longitudeValue);
                    }

                    mapCenterPosition[0] = gpsInfo.latitude[gpsInfo.Segments[0]];
                    mapCenterPosition[1] = gpsInfo.longitude[gpsInfo.Segments[0]];
                    xy[0] = gpsInfo.latitude[gpsInfo.Segments[0]];
                    xy[1] = gpsInfo.longitude[gpsInfo.Segments[0]];
                    MapBrowser.WebViewRoute.SetCenter(xy);
                    if (gpsInfo.Segments[0] != 0)
                    {
                        MapBrowser.WebViewRoute.LoseSignal();
                    }
                }
                else
                {
                    MapBrowser.WebViewRoute.LoseSignal();
                }
            }

            for (int i = 0; i < gpsInfo.Segments.Count; i++)
            {
                for (int j = gpsInfo.Segments[i]; j < gpsInfo.latitude.Count; j++)
                {
                    // Only segments before the last one have an upper bound.
                    if ((gpsInfo.Segments.Count - 1) > i)
                    {
                        if (j >= gpsInfo.Segments[i + 1])
                        {
                            break;
                        }
                    }

                    var xy = new object[2];
                    xy[0] = gpsInfo.latitude[j];
                    xy[1] = gpsInfo.longitude[j];

                    if (GPS.GPS.isEqualAbs10K((double)xy[0]))
                    {
                        continue;
                    }

                    if (GPS.GPS.isEqualAbs10K((double)xy[1]))
                    {
                        continue;
                    }

                    MapBrowser.WebViewRoute.AddPoint(i, xy);
                }
            }
            // A second centring follows 2 s later through setCenterTimer.
            setCenterTimer.Start();
        }

        /// <summary>
        /// Ignores events with no CoreWebView2 and failed navigations; the route drawing then waits
        /// the full 10 s. On success it releases the semaphore and marks the map as loaded.
        /// </summary>
        private void WebView2Route_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (MapBrowser.routeWebView2.CoreWebView2 == null) {  return; }
            if (!e.IsSuccess) { return; }
            Console.WriteLine("complete = {0}", DateTime.Now.ToString("hh.mm.ss.ffffff"));

            Thread.Sleep(10);
            semaphore.Release();
            isWebBrowserLoaded = true;
        }
        
        // 處理來自於MapBrowser.WebViewRoute的事件通知
        private async void WebView2Route_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            JObject jObject = JObject.Parse(e.WebMessageAsJson);
            Console.WriteLine("jObject = " + jObject.ToString());
            if (!isWebBrowserLoaded) { return; }
            if (!DPSecureApp.global_var.NetWorkStatus) { return; }
            if (!jObject.ContainsKey("Action") || !jObject.ContainsKey("Value")) { return; }
            if (jObject["Action"].ToString() == "polylineClick")
            {
                try
                {
                    await Task.Delay(10);
                    Console.WriteLine("ClickEventHandler");

                    // POINT 不再拿螢幕的座標，而是拿經緯度
                    string[] mapMousePos = jObject["Value"].ToString().Split(',');
                    double mapMousePosX = Convert.ToDouble(mapMousePos[0]);
                    double mapMousePosY = Convert.ToDouble(mapMousePos[1]);
                    Console.WriteLine("mapMousePosX = {0}, mapMousePosY = {1}", mapMousePosX, mapMousePosY);
                    // GetDistance returns kilometres, so 0.1 is 100 m, and only points closer than
                    // that can match.
                    double minDistance = 0.1;
                    int index = 0;
                    if (gpsInfo.latitude != null)
                    {
                        for (int i = 0; i < gpsInfo.latitude.Count; i++)
                        {
                            double tempDistance = GetDistance(mapMousePosX, mapMousePosY, gpsInfo.latitude[i], gpsInfo.longitude[i]);
                            if (tempDistance < minDistance)
                            {
                                minDistance = tempDistance;
                                index = i;
                            }
                        }
                        if (minDistance < 0.1)
                        {
                            Console.WriteLine("index = {0}", index);
                            // Index over the length in seconds: index 30 in a 120000 ms file gives
                            // 30 ÷ 120 = 0.25.
                            float positionPerSec = Convert.ToSingle(index) / ((float)vlcPlayer.MediaPlayer.Length / 1000);
                            vlcPlayer.MediaPlayer.Position = positionPerSec;
                            MapBrowser.WebViewRoute.SetVehicle(new object[] { gpsInfo.latitude[index], gpsInfo.longitude[index] });
                        }
                    }
                    MapBrowser.WebViewRoute.ResetMarker();

                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Great-circle distance in kilometres by the spherical law of cosines, with an earth
        /// radius of 6371 km. Example: (0, 0) to (0, 1) gives acos(cos 1°) ≈ 0.01745 rad, about
        /// 111.2 km.
        /// </summary>
        public double GetDistance(double Lat1, double Long1, double Lat2, double Long2)
        {
            double dLat1InRad = ConvertDegreeToRadians(Lat1);
            double dLong1InRad = ConvertDegreeToRadians(Long1);
            double dLat2InRad = ConvertDegreeToRadians(Lat2);
            double dLong2InRad = ConvertDegreeToRadians(Long2);
            double dEarthRadius = 6371;
            return System.Math.Acos(System.Math.Sin(dLat1InRad) * System.Math.Sin(dLat2InRad) + System.Math.Cos(dLat1InRad) * System.Math.Cos(dLat2InRad) * System.Math.Cos(dLong2InRad - dLong1InRad)) * dEarthRadius;
        }
        private double ConvertDegreeToRadians(double degrees)
        {
            return (System.Math.PI / 180) * degrees;
        }

        /// <summary>
        /// Moves the map marker to the route point for the current playback second, floor(Position
        /// × Length ÷ 1000); 0.5 of a 60000 ms file gives point 30. Past the end of the route the
        /// last point is used. Nothing is done offline or before the map page has loaded.
        /// </summary>
        private void setPositionWithPlayProgress()
        {
            if (!DPSecureApp.global_var.NetWorkStatus) { return; }
            if (gpsInfo.latitude != null && isWebBrowserLoaded)
            {
                int index = Convert.ToInt32(System.Math.Floor(vlcPlayer.MediaPlayer.Position * vlcPlayer.MediaPlayer.Length / 1000));
                try
                {
                    if (index < gpsInfo.latitude.Count)
                    {
                        MapBrowser.WebViewRoute.SetVehicle(new object[] { gpsInfo.latitude[index], gpsInfo.longitude[index] });
                    }
                    else
                    {
                        MapBrowser.WebViewRoute.SetVehicle(new object[] { gpsInfo.latitude[gpsInfo.latitude.Count - 1], gpsInfo.longitude[gpsInfo.latitude.Count - 1] });
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            } 
        }

        /// <summary>
        /// Maps the pointer's x, clamped to the bar width, to a bar value and a player Position.
        /// Example: width 400, x 100 and maximum 90500 give 22625 and Position 0.25. A zero width
        /// makes the ratio NaN, and the method returns without seeking.
        /// </summary>
        private void SetProgressBarValueByMousePosition(MouseEventArgs e)
        {
            var SliderWidth = videoTimeProgressBar.ActualWidth;
            var SliderMaximum = videoTimeProgressBar.Maximum;
            var CurrentPointX = e.GetPosition(videoTimeProgressBar).X;          //得到鼠标位置的横坐标  
            if (CurrentPointX < 0) { CurrentPointX = 0; }
            if (CurrentPointX > SliderWidth) { CurrentPointX = SliderWidth; }
            var Value = SliderMaximum * (CurrentPointX / SliderWidth);
            // Check for NaN or infinite  
            if (double.IsNaN(Value) || double.IsInfinity(Value))
            {
                return;
            }

            // Ensure Value stays within acceptable range  
            Value = Math.Max(0, Math.Min(SliderMaximum, Value));

            videoTimeProgressBar.Value = Value;

            // Calculate new value for VLC  
            var newValueForVlc = videoTimeProgressBar.Value / SliderMaximum;
            // Set media position  
            vlcPlayer.MediaPlayer.Position = (float)newValueForVlc;
        }

        /// <summary>
        /// Synchronously runs an empty delegate at Background priority on the UI dispatcher, so
        /// queued work of higher priority, such as input and rendering, is processed first. Called
        /// on the UI thread, it pumps messages, so other handlers can run before it returns.
        /// </summary>
        public void DoEvents()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }

        /// <summary>
        /// A transparent overlay and progress ring block DG while a thread removes entries whose
        /// files are gone. The reload itself happens on the next layout pass through bRefresh.
        /// </summary>
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            BlockGrid.Background = System.Windows.Media.Brushes.Transparent;
            BlockGrid.Visibility = Visibility.Visible;
            DataGridProgressRing.IsActive = true;

            var MainThread = new System.Threading.Thread(() =>
            {
                DeleteDBNotExistFiles();
                bRefresh = true;
                Dispatcher.Invoke(() =>
                {
                    BlockGrid.Visibility = Visibility.Hidden;
                    DataGridProgressRing.IsActive = false;
                });
            });
            MainThread.Start();
            DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Refresh);
            DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.Refresh } }, TrackingClasses_GA4.EventName.FileManagerLayout);

        }

        /// <summary>
        /// Opens the settings-link dialog modally with isOwnerTab cleared and isSettingsLinkShow
        /// set; its confirm button only closes it.
        /// </summary>
        private void BtnAddCategory_Click(object sender, RoutedEventArgs e)
        {
            DPSecureApp.global_var.isOwnerTab = false;
            SettingLinkDialog dialogSetting = new SettingLinkDialog
            {
                Content = new SettingLink(),
                SizeToContent = SizeToContent.WidthAndHeight
            };
            Button btnSettingOK = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strSettingsOK,
                Style = new Style(typeof(Button), (Style)this.FindResource("PawButton"))
            };
            btnSettingOK.Click += (ss, ee) => { dialogSetting.Close(); };
            dialogSetting.Buttons = new Button[] { btnSettingOK };
            DPSecureApp.global_var.isSettingsLinkShow = true;
            DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.View, TrackingClasses.Action.View_AddOwnerCategory);
            DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.Value, TrackingClasses_GA4.Value.OwnerCategory } }, TrackingClasses_GA4.EventName.View);
            dialogSetting.ShowDialog();
        }

        /// <summary>
        /// Double-clicking the player opens the same cabinet as the full-size button.
        /// </summary>
        private void vlcDoubleClick(object sender, MouseButtonEventArgs e)
		{
            showVideoOrPhoto();
        }

        /// <summary>
        /// The three header buttons share one handler; the string chooses the filter list.
        /// </summary>
        private void TypeImage_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            HandleContextMenuPreviewMouseDown(sender, e, "Type");
        }

        private void OwnerImage_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            HandleContextMenuPreviewMouseDown(sender, e, "Owner");
        }

        private void OwnerCategory_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            HandleContextMenuPreviewMouseDown(sender, e, "Category");
        }

        /// <summary>
        /// The menu opens as GetContextMenu creates it. The button is remembered per header so the
        /// Closed handler can hide it again.
        /// </summary>
        private void HandleContextMenuPreviewMouseDown(object sender, RoutedEventArgs e, string headerTag)
        {
            isContextMenuOpen = true;
            var contextMenu = GetContextMenu(headerTag);
            ModernButton imgBtn = sender as ModernButton;
            contextMenu.PlacementTarget = imgBtn;
            switch (headerTag)
            {
                case "Type":
                    typeMdBtn = imgBtn;
                    break;
                case "Owner":
                    ownerMdBtn = imgBtn;
                    break;
                case "Category":
                    categoryMdBtn = imgBtn;
                    break;
            }
        }

        /// <summary>
        /// Builds a menu that is already open and tagged with its header name. For Category and
        /// Owner, the first list entry is renamed to the localised empty-value label each time, so
        /// it follows the current language; the Type list has no such entry. Each menu item is
        /// tagged with its index in the list.
        /// </summary>
        private ContextMenu GetContextMenu(string Tag)
        {
            // MenuItem_Click compares checked names with this label to build the empty-value
            // condition.
            DPSecureApp.global_var.emptyStringItemName = "(" + DPSecureApp.Resources.Resources.strEmpty + ")";
            var contextMenu = new ContextMenu()
            {
                IsEnabled = true,
                Placement = PlacementMode.Bottom,
                IsOpen = true,
                Tag = Tag
            };
            contextMenu.Closed += ContextMenu_Closed;
            List<ComboBoxQueryItem> queryItemList=null;
            switch (Tag)
            {
                case "Category":
                    queryItemList = DPSecureApp.global_var.totalCategoryQueryItemList;
                    if (queryItemList.Count > 0) queryItemList[0].ItemName = DPSecureApp.global_var.emptyStringItemName;
                    break;
                case "Owner":
                    queryItemList = DPSecureApp.global_var.totalOwnerQueryItemList;
                    if (queryItemList.Count > 0) queryItemList[0].ItemName = DPSecureApp.global_var.emptyStringItemName;
                    break;
                case "Type":
                    queryItemList = DPSecureApp.global_var.totalFileTypeQueryItemList;
                    break;
            }
            if (queryItemList != null && queryItemList.Count > 0)
            {
                for (int i = 0; i < queryItemList.Count; i++)
                {
                    contextMenu.Items.Add(CreateMenuItems(queryItemList[i], i));
                }
            }
            return contextMenu;
        }

        /// <summary>
        /// Checkable items stay open on click, so several can be toggled in one visit; each check
        /// mark starts from the stored state.
        /// </summary>
        private MenuItem CreateMenuItems(ComboBoxQueryItem item, int index)
        {
            MenuItem menu = new MenuItem();
            menu.Click += MenuItem_Click;
            menu.IsCheckable = true;
            menu.StaysOpenOnClick = true;
            menu.Header = item.ItemName;
            menu.IsChecked = item.IsChecked;
            menu.Tag = index;
            return menu;
        }

        /// <summary>
        /// Hides the header button unless its filter is active; an unknown tag changes nothing.
        /// </summary>
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            isContextMenuOpen = false;
            switch ((sender as ContextMenu)?.Tag?.ToString())
            {
                case "Category":
                    if (!DPSecureApp.global_var.isCategoryQuery)
                    {
                        categoryMdBtn.Visibility = Visibility.Hidden;
                    }
                    break;
                case "Owner":
                    if (!DPSecureApp.global_var.isOwnerQuery)
                    {
                        ownerMdBtn.Visibility = Visibility.Hidden;
                    }
                    break;
                case "Type":
                    if (!DPSecureApp.global_var.isImageVideoQuery)
                    {
                        typeMdBtn.Visibility = Visibility.Hidden;
                    }
                    break;
            }
        }

        /// <summary>
        /// Stores the item's check state at its list index, rebuilds that header's condition from
        /// every checked entry, and reloads DG at once. Category and Owner match a value on its
        /// own, at the start of a comma list, or after ", "; the empty-value label matches an empty
        /// field. Example, Category with A and the empty label checked: "( (Category IS 'A' OR
        /// Category LIKE 'A,%' OR Category LIKE '%, A%') OR Category LIKE '' )". Unchecking
        /// everything clears the flag and the condition.
        /// </summary>
        private void MenuItem_Click(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;
            ContextMenu cm = (sender as MenuItem).Parent as ContextMenu;
            string tag = cm.Tag.ToString();
            switch (tag)
            {
                case "Category":
                    DPSecureApp.global_var.totalCategoryQueryItemList[(int)item.Tag].IsChecked = item.IsChecked;
                    List<string> condition_category_list = DPSecureApp.global_var.totalCategoryQueryItemList.Where(item => item.IsChecked).Select(item => item.ItemName).ToList();
                    DPSecureApp.global_var.isCategoryQuery = condition_category_list.Count > 0 ? true : false;
                    DPSecureApp.global_var.categoryQueryCondition = "";
                    if (condition_category_list.Count > 0)
                    {
						List<string> criteria_category_list = new List<string> { };
						foreach (var item_str in condition_category_list)
						{
							if (item_str == DPSecureApp.global_var.emptyStringItemName)
							{
								criteria_category_list.Add("Category LIKE ''");
							}
							else
							{
								// Single quotes are doubled for the SQL literal.
								string escaped_str = item_str?.Replace("'", "''");
								criteria_category_list.Add("(Category IS '" + escaped_str + "' OR Category LIKE '" + escaped_str + ",%' OR Category LIKE '%, " + escaped_str + "%')");
							}	
						}						
						DPSecureApp.global_var.categoryQueryCondition = criteria_category_list.Count > 0 ? "( " + string.Join(" OR ", criteria_category_list) + " )" : "";
                    }
                    break;
                case "Owner":
                    DPSecureApp.global_var.totalOwnerQueryItemList[(int)item.Tag].IsChecked = item.IsChecked;
                    List<string> condition_owner_list = DPSecureApp.global_var.totalOwnerQueryItemList.Where(item => item.IsChecked).Select(item => item.ItemName).ToList();
                    DPSecureApp.global_var.isOwnerQuery = condition_owner_list.Count > 0 ? true : false;
                    DPSecureApp.global_var.ownerQueryCondition = "";
                    if (condition_owner_list.Count > 0)
                    {
						List<string> criteria_owner_list = new List<string> { };
						foreach (var item_str in condition_owner_list)
						{
							if (item_str == DPSecureApp.global_var.emptyStringItemName)
							{
								criteria_owner_list.Add("AgentID LIKE ''");
							}
							else
							{
								string escaped_str = item_str?.Replace("'", "''");
								criteria_owner_list.Add("(AgentID IS '" + escaped_str + "' OR AgentID LIKE '" + escaped_str + ",%' OR AgentID LIKE '%, " + escaped_str + "%')");
							}
						}
						DPSecureApp.global_var.ownerQueryCondition = criteria_owner_list.Count > 0 ? "( " + string.Join(" OR ", criteria_owner_list) + " )" : "";
                        
                    }
                    break;
                case "Type":
                    DPSecureApp.global_var.totalFileTypeQueryItemList[(int)item.Tag].IsChecked = item.IsChecked;
                    List<string> condition_type_list = DPSecureApp.global_var.totalFileTypeQueryItemList.Where(item => item.IsChecked).Select(item => item.ItemName).ToList();
                    DPSecureApp.global_var.isImageVideoQuery = condition_type_list.Count > 0 ? true : false;
                    DPSecureApp.global_var.imageVideoQueryCondition = "";
                    if (condition_type_list.Count > 0)
                    {
                        List<string> criteria_type_list = new List<string> { };
                        foreach (var item_str in condition_type_list)
                        {
                            // Type matches the extension anywhere in the URL, for example "URL
                            // LIKE '%.MP4%'". SQLite's LIKE ignores ASCII case by default, so
                            // ".mp4" matches too.
                            criteria_type_list.Add("URL LIKE '%." + item_str?.Replace("'", "''") + "%'");
                        }
                        DPSecureApp.global_var.imageVideoQueryCondition = criteria_type_list.Count > 0 ? "( " + string.Join(" OR ", criteria_type_list) + " )" : "";
                    }
                    break;
                default:
                    break;
            }
            GetDatabaseWithCondition();
            // Reset stays enabled while any header filter is active.
            ResetBtn.IsEnabled = (global_var.isCategoryQuery || global_var.isOwnerQuery || global_var.isImageVideoQuery);
            Console.WriteLine(item.IsChecked);
            Console.WriteLine(item.Header);
            Console.WriteLine(cm.Tag);
        }

        /// <summary>
        /// Shows the header's filter button, the second child of the header grid, on hover.
        /// </summary>
        private void DataGridTextColumn_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Grid h = sender as Grid;
            h.Children[1].Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the button again on leave unless that header's filter is active or a filter menu
        /// is open. The grid's name chooses which flag applies.
        /// </summary>
        private void DataGridTextColumn_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Grid h = sender as Grid;
            bool isQueryComdition = false;
            switch (h.Name.ToString())
            {
                case "TypeGrid":
                    isQueryComdition = DPSecureApp.global_var.isImageVideoQuery;
                    break;
                case "OwnerGrid":
                    isQueryComdition = DPSecureApp.global_var.isOwnerQuery;
                    break;
                case "CateGrid":
                    isQueryComdition = DPSecureApp.global_var.isCategoryQuery;
                    break;
            }
            if (!isQueryComdition && !isContextMenuOpen)
            {
                h.Children[1].Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Files are deleted one at a time on the thread pool while the dialog shows a waiting
        /// state. DeleteVideo never awaits, so each StartNew task finishes only once that file is
        /// gone. The reload happens later through bRefresh, so the paths are taken from deleteList,
        /// not from the grid's selection that the reload clears.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            List<string> deleteList = new List<string>();
            deleteList.Clear();
            bool resDel = false;
            bool deleted = true;
            foreach (var item in DG.SelectedItems)
            {
                var newItem = item as VideoInfoTable;
                var selected_path = newItem.URL;
                deleteList.Add(selected_path);
            }
            nowSelectedFileName = (DG.SelectedItem as VideoInfoTable).FileName;
            int fileCount = 0;
            ModernDialog dialog = new ModernDialog();
            MsgDialog msgDialog = new MsgDialog();
            Button btn_OK = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), (Style)this.FindResource("PawButton"))
            };
            Button btn_Cancel = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), (Style)this.FindResource("PawButton"))
            };
            dialog.Buttons = new Button[] { btn_OK, btn_Cancel };
            dialog.Title = DPSecureApp.Resources.Resources.strDelete;
            dialog.Content = msgDialog;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            msgDialog.MsgText.Text = DPSecureApp.Resources.Resources.Msg_Delete;
            btn_Cancel.Click += (ss, ee) =>
            {
                dialog.DialogResult = false;
                dialog.Close();
            };
            // Stops playback first, so the player is not using a file that is about to be deleted.
            btn_OK.Click += async (ss, ee) =>
            {
                videoPlayTimer.Stop();
                vlcPlayer.MediaPlayer.Stop();
                resDel = true;
                btn_OK.IsEnabled = false;
                btn_OK.Visibility = Visibility.Hidden;
                btn_Cancel.IsEnabled = false;
                btn_Cancel.Visibility = Visibility.Hidden;
                msgDialog.MsgText.Text = DPSecureApp.Resources.Resources.Msg_Wait;
                msgDialog.waitingButton_Click();
                foreach (var selected_path in deleteList)
                {
                    // StartNew with an async lambda gives a task of a task, and Unwrap awaits the
                    // inner one. Files go one at a time, and deleted stays true only if every
                    // deletion succeeds.
                    deleted &= await Task.Factory.StartNew(() => DeleteVideo(selected_path)).Unwrap();
                    fileCount += 1;
                }
                // A further 1 s wait with the waiting state shown before the dialog closes.
                await Task.Delay(1000);
                DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Delete);
                DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.Delete } }, TrackingClasses_GA4.EventName.FileManagerLayout);
                dialog.Close();
            };
            dialog.ShowDialog();
            // resDel tells OK apart from Cancel or the close box.
            if (resDel)
            {
                ShowResultDialog(DPSecureApp.Resources.Resources.strDelete, deleted ? DPSecureApp.Resources.Resources.strSuccess : DPSecureApp.Resources.Resources.strFail, deleted);
            }
        }

        /// <summary>
        /// False when the file or its row could not be removed.
        /// </summary>
        private async Task<bool> DeleteVideo(string selectedPath)
        {
            try
            {
                // Clearing the attributes first lets read-only files be deleted, which File.Delete
                // otherwise refuses.
                File.SetAttributes(selectedPath, FileAttributes.Normal);
                File.Delete(selectedPath);
                DatabaseMethod.removeFile(selectedPath);
                // Set from the pool thread; the reload happens on the next layout pass.
                bRefresh = true;
                return true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                var errorMessage = ex.Message;
                DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ExcFileManager, TrackingClasses_GA4.ExcFileManager.Delete + " " + errorMessage } }, TrackingClasses_GA4.EventName.Exception);
                return false;
            }
        }
        /// <summary>
        /// Asks for a folder, and a cancelled or empty choice ends here. A waiting dialog with no
        /// buttons copies each selected file on the pool thread, one at a time, from its Loaded
        /// handler, and then closes itself by setting DialogResult. The result dialog reports
        /// failure if any copy failed.
        /// </summary>
        private async void VideoExportButton_Click(object sender, RoutedEventArgs e)
        {
            List<string> exportList = new List<string>();
            exportList.Clear();
            foreach (var item in DG.SelectedItems)
            {
                var newItem = item as VideoInfoTable;
                var selected_path = newItem.URL;
                exportList.Add(selected_path);
            }
            nowSelectedFileName = (DG.SelectedItem as VideoInfoTable).FileName;
            var outputPath = string.Empty;
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                outputPath = dialog.SelectedPath;
            }

            if (string.IsNullOrEmpty(outputPath))
            {
                return;
            }
            MsgDialog msgDialog = new MsgDialog();
            ModernDialog dialog2 = new ModernDialog();
            msgDialog.MsgText.Text = DPSecureApp.Resources.Resources.Msg_Wait;
            msgDialog.waitingButton_Click();
            dialog2.Title = DPSecureApp.Resources.Resources.str_ExportVideo;
            dialog2.SizeToContent = SizeToContent.WidthAndHeight;
            dialog2.Buttons = new Button[] { };
            dialog2.SizeToContent = SizeToContent.WidthAndHeight;
            dialog2.Content = msgDialog;
            bool exported = true;
            dialog2.Loaded += async (ss, ee) =>
            {
                // DG.SelectedItems is read at the time the dialog has loaded.
                foreach (var item in DG.SelectedItems)
                {
                    var newItem = item as VideoInfoTable;
                    var fileName = newItem.FileName;
                    var camera = newItem.Camera;
                    var url = newItem.URL;
                    exported &= await Task.Factory.StartNew(() => ExportVideo(fileName, url, outputPath, camera));
                }
                // Setting DialogResult closes the modal dialog, and ShowDialog then returns true.
                dialog2.DialogResult = true;
            };
            if (dialog2.ShowDialog() == true)
            {
                DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Export);
                DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.Export } }, TrackingClasses_GA4.EventName.FileManagerLayout);
                dialog2.Close();
            }
            ShowResultDialog(DPSecureApp.Resources.Resources.str_ExportVideo, exported ? DPSecureApp.Resources.Resources.strSuccess : DPSecureApp.Resources.Resources.strFail, exported);

        }

        /// <summary>
        /// False when the file could not be copied.
        /// </summary>
        private bool ExportVideo(string fileName, string url, string dest, string camera)
        {
            try
            {
                string fileDest = dest + "\\" + camera;
                Directory.CreateDirectory(fileDest);
                fileName += url.Substring(url.Length - 4, 4);
                string outputFilePath = System.IO.Path.Combine(fileDest, fileName);
                File.Copy(url, outputFilePath, true);
                return true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                var errorMessage = ex.Message;
                DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ExcFileManager, TrackingClasses_GA4.ExcFileManager.Export + " " + errorMessage } }, TrackingClasses_GA4.EventName.Exception);
                return false;
            }
        }
        #endregion End Of Funtion

        #region New
        /// <summary>
        /// The play controls show while the pointer is over the video area.
        /// </summary>
        private void Canvas_MouseEnter(object sender, MouseEventArgs e)
        {
            VideoPlayControl.Visibility = Visibility.Visible;
        }

        private void Canvas_MouseLeave(object sender, MouseEventArgs e)
        {
            VideoPlayControl.Visibility = Visibility.Hidden;
        }
        #endregion End Of New

        /// <summary>
        /// Acts only while this page is the selected source. Minimising pauses playback, stops the
        /// timer and sets restoreFromMinimized. On the next Normal or Maximized state, loaded media
        /// is reloaded through showThumbnail, and the saved position is put back unless the cabinet
        /// has just closed, in which case showThumbnail has already applied the cabinet's state.
        /// Both flags are then cleared.
        /// </summary>
        private void Window_StateChanged(Object sender, EventArgs e)
        {
            if (LoremIpsumList.NowSelectedSource != selfpath)
            {
                return;
            }

            WindowState ws = Application.Current.MainWindow.WindowState;
            if (ws == WindowState.Normal || ws == WindowState.Maximized)
            {
                if (restoreFromMinimized)
                {
                    // Only when media is loaded; otherwise there is nothing to reload.
                    if (vlcPlayer.MediaPlayer.Media is not null)
                    {
                        float tempPosition = vlcPlayer.MediaPlayer.Position;
                        showThumbnail();
                        if (!MediaCabinetContent.isMediaCabinetContentCloseClick)
                        {
                            vlcPlayer.MediaPlayer.Position = tempPosition;
                        }
                    }
                    restoreFromMinimized = false;
                    MediaCabinetContent.isMediaCabinetContentCloseClick = false;
                }
            }
            else if (ws == WindowState.Minimized)
            {
                restoreFromMinimized = true;
                if (vlcPlayer.MediaPlayer is not null && vlcPlayer.MediaPlayer.State == VLCState.Playing)
                {
                    BtnPlayPauseVideo.IconData = this.FindResource("VideoPlay") as Geometry;
                    vlcPlayer.MediaPlayer.Pause();
                }
                videoPlayTimer.Stop();
            }
            else
            {
                restoreFromMinimized = false;
            }
        }

        /// <summary>
        /// Centres the 80-pixel audio image: a width of 800 gives a left of (800 − 80) ÷ 2 = 360,
        /// and the top is worked out the same way from VideoViewer's height.
        /// </summary>
        private void CanvasBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var tempLeft = (VideoPlayControl.ActualWidth - 80) / 2;
            Canvas.SetLeft(AudioImageGrid, tempLeft);
            var tempTop = (VideoViewer.ActualHeight - 80) / 2;
            Canvas.SetTop(AudioImageGrid, tempTop);
        }

        /// <summary>
        /// Modal result dialog with one confirm button; isShowResultIcon chooses the icon through
        /// setResultIcon.
        /// </summary>
        private void ShowResultDialog(string resultTitle, string resultInfo, bool isShowResultIcon)
        {
            ModernDialog ResultDialog = new ModernDialog();
            Button CloseButton = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), (Style)this.FindResource("PawButton"))
            };
            ResultDialog.Buttons = new Button[] { CloseButton };
            ResultDialog.Title = resultTitle;
            MsgDialog msgDialog = new MsgDialog();
            msgDialog.setResultIcon(isShowResultIcon);
            msgDialog.finishButton_Click();
            msgDialog.MsgText.Text = resultInfo;
            ResultDialog.Content = msgDialog;
            ResultDialog.SizeToContent = SizeToContent.WidthAndHeight;
            CloseButton.Click += (ss, ee) =>
            {
                ResultDialog.Close();
            };
            ResultDialog.ShowDialog();
        }

        /// <summary>
        /// Reports the exception to App Center Crashes with the message attached as Info.txt, and
        /// to Sentry as a captured message with the same text attached. A null message becomes
        /// "Unknown error" in the attachments.
        /// </summary>
        private static void HandleException(Exception ex)
        {
            var errorMessage = ex.Message??"Unknown error";
            var errorAttachment = new[]
            {
                ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
            };
            Crashes.TrackError(ex, null, errorAttachment);
            SentrySdk.CaptureMessage(ex.Message,
               configureScope: (scope) =>
               {
                   scope.Level = SentryLevel.Warning;
                   byte[] byteArrayContent = Encoding.UTF8.GetBytes(errorMessage);
                   scope.AddAttachment(byteArrayContent, "Info.txt",AttachmentType.Default);

               },
               SentryLevel.Info);
        }
    }
}
