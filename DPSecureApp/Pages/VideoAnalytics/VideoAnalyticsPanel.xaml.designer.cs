#pragma warning disable 1591

namespace DPSecureApp.Pages.VideoAnalytics {
    
    
    /// <summary>
    /// VideoAnalyticsPanel
    /// </summary>
    public partial class VideoAnalyticsPanel : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector, global::System.Windows.Markup.IStyleConnector {
        
        
        #line 108 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Grid BlockGrid;
        
        #line default
        #line hidden
        
        
        #line 109 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal FirstFloor.ModernUI.Windows.Controls.ModernProgressRing UserControlProgressRing;
        
        #line default
        #line hidden
        
        
        #line 116 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Grid PlayerGrid;
        
        #line default
        #line hidden
        
        
        #line 118 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Grid ImageViewer;
        
        #line default
        #line hidden
        
        
        #line 124 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Image ImageBox;
        
        #line default
        #line hidden
        
        
        #line 129 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Grid PlayerViewer;
        
        #line default
        #line hidden
        
        
        #line 136 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal LibVLCSharp.WPF.VideoView vlcPlayer;
        
        #line default
        #line hidden
        
        
        #line 157 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Canvas CanvasBlock;
        
        #line default
        #line hidden
        
        
        #line 161 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.StackPanel VideoPlayControl;
        
        #line default
        #line hidden
        
        
        #line 162 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Grid VideoPlayControlGrid;
        
        #line default
        #line hidden
        
        
        #line 163 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal FirstFloor.ModernUI.Windows.Controls.ModernButton BtnPlayPauseVideo;
        
        #line default
        #line hidden
        
        
        #line 186 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.ProgressBar videoTimeProgressBar;
        
        #line default
        #line hidden
        
        
        #line 190 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock durationTimeText;
        
        #line default
        #line hidden
        
        
        #line 192 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal FirstFloor.ModernUI.Windows.Controls.ModernButton BtnVideoVolume;
        
        #line default
        #line hidden
        
        
        #line 200 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Slider videoVolumeSlider;
        
        #line default
        #line hidden
        
        
        #line 229 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Grid SearchPanel;
        
        #line default
        #line hidden
        
        
        #line 245 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBox keyWordSearch;
        
        #line default
        #line hidden
        
        
        #line 254 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.DatePicker StartDatePicker;
        
        #line default
        #line hidden
        
        
        #line 269 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.DatePicker EndDatePicker;
        
        #line default
        #line hidden
        
        
        #line 289 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal FirstFloor.ModernUI.Windows.Controls.ModernButton ResetBtn;
        
        #line default
        #line hidden
        
        
        #line 295 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal FirstFloor.ModernUI.Windows.Controls.ModernButton RefreshBtn;
        
        #line default
        #line hidden
        
        
        #line 300 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal FirstFloor.ModernUI.Windows.Controls.ModernProgressRing DataGridProgressRing;
        
        #line default
        #line hidden
        
        
        #line 301 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.DataGrid DG;
        
        #line default
        #line hidden
        
        
        #line 355 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TabItem TabFace;
        
        #line default
        #line hidden
        
        
        #line 358 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Grid GridFace;
        
        #line default
        #line hidden
        
        
        #line 364 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Grid GridFaceDetect;
        
        #line default
        #line hidden
        
        
        #line 366 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.ProgressBar detectProgress;
        
        #line default
        #line hidden
        
        
        #line 369 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.StackPanel VideoAnalyzingFace;
        
        #line default
        #line hidden
        
        
        #line 370 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal FirstFloor.ModernUI.Windows.Controls.ModernProgressRing AnalyzeFaceProgressRing;
        
        #line default
        #line hidden
        
        
        #line 376 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock NoFaceText;
        
        #line default
        #line hidden
        
        
        #line 382 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.ListBox facePhotoList;
        
        #line default
        #line hidden
        
        
        #line 383 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Shapes.Rectangle HRule1;
        
        #line default
        #line hidden
        
        
        #line 393 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Grid GeneralInfoSession;
        
        #line default
        #line hidden
        
        
        #line 400 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Button StartAnalysisBtn;
        
        #line default
        #line hidden
        
        
        #line 405 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock NoSelectedFaceText;
        
        #line default
        #line hidden
        
        
        #line 411 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Grid FrameDetailGrid;
        
        #line default
        #line hidden
        
        
        #line 414 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Image CroppedFrame;
        
        #line default
        #line hidden
        
        
        #line 417 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock FrameName;
        
        #line default
        #line hidden
        
        
        #line 420 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock FrameCamera;
        
        #line default
        #line hidden
        
        
        #line 423 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock FrameDate;
        
        #line default
        #line hidden
        
        
        #line 426 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock FrameTime;
        
        #line default
        #line hidden
        
        
        #line 429 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Button BtnSaveFrame;
        
        #line default
        #line hidden
        
        
        #line 438 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Button BtnRedactMode;
        
        #line default
        #line hidden
        
        
        #line 446 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Grid RedactionInfoSession;
        
        #line default
        #line hidden
        
        
        #line 462 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Button BtnClearSelection;
        
        #line default
        #line hidden
        
        
        #line 466 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock NumOfItemsToRedact;
        
        #line default
        #line hidden
        
        
        #line 472 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.StackPanel RedactionProgressPanel;
        
        #line default
        #line hidden
        
        
        #line 476 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock ExportStatus;
        
        #line default
        #line hidden
        
        
        #line 477 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.ProgressBar ExportProgressBar;
        
        #line default
        #line hidden
        
        
        #line 482 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Button BtnCancelRedaction;
        
        #line default
        #line hidden
        
        
        #line 483 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Button BtnStartRedaction;
        
        #line default
        #line hidden
        
        
        #line 493 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TabItem TabLP;
        
        #line default
        #line hidden
        
        
        #line 495 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock PlateRecogTxt;
        
        #line default
        #line hidden
        
        
        #line 502 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Grid GridLicensePlate;
        
        #line default
        #line hidden
        
        
        #line 505 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Grid GridLicensePlateDetect;
        
        #line default
        #line hidden
        
        
        #line 508 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.StackPanel VideoAnalyzingPlate;
        
        #line default
        #line hidden
        
        
        #line 512 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal FirstFloor.ModernUI.Windows.Controls.ModernProgressRing AnalyzePlateProgressRing;
        
        #line default
        #line hidden
        
        
        #line 513 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock NoPlateText;
        
        #line default
        #line hidden
        
        
        #line 518 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.ListBox platePhotoList;
        
        #line default
        #line hidden
        
        
        #line 527 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Grid GeneralLPInfoSession;
        
        #line default
        #line hidden
        
        
        #line 534 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock NoSelectedLPText;
        
        #line default
        #line hidden
        
        
        #line 541 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Grid LPFrameDetailGrid;
        
        #line default
        #line hidden
        
        
        #line 544 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Image LPCroppedFrame;
        
        #line default
        #line hidden
        
        
        #line 548 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock LPFrameResult;
        
        #line default
        #line hidden
        
        
        #line 551 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock LPFrameDate;
        
        #line default
        #line hidden
        
        
        #line 554 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock LPFrameTime;
        
        #line default
        #line hidden
        
        
        #line 559 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock LPFrameName;
        
        #line default
        #line hidden
        
        
        #line 562 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.TextBlock LPFrameCamera;
        
        #line default
        #line hidden
        
        
        #line 565 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
        internal global::System.Windows.Controls.Button BtnSaveLPFrame;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Uri resourceLocater = new global::System.Uri("/DriveProBodyToolbox;component/pages/videoanalytics/videoanalyticspanel.xaml", global::System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 7 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            ((DPSecureApp.Pages.VideoAnalytics.VideoAnalyticsPanel)(target)).Loaded += new System.Windows.RoutedEventHandler(this.OnLoaded);
            
            #line default
            #line hidden
            
            #line 7 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            ((DPSecureApp.Pages.VideoAnalytics.VideoAnalyticsPanel)(target)).Unloaded += new System.Windows.RoutedEventHandler(this.UnLoaded);
            
            #line default
            #line hidden
            
            #line 7 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            ((DPSecureApp.Pages.VideoAnalytics.VideoAnalyticsPanel)(target)).SizeChanged += new System.Windows.SizeChangedEventHandler(this.UserControl_SizeChanged);
            
            #line default
            #line hidden
            
            #line 7 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            ((DPSecureApp.Pages.VideoAnalytics.VideoAnalyticsPanel)(target)).LayoutUpdated += new System.EventHandler(this.UserControl_LayoutUpdated);
            
            #line default
            #line hidden
            return;
            case 2:
            this.BlockGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.UserControlProgressRing = ((FirstFloor.ModernUI.Windows.Controls.ModernProgressRing)(target));
            return;
            case 4:
            this.PlayerGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 5:
            this.ImageViewer = ((System.Windows.Controls.Grid)(target));
            return;
            case 6:
            this.ImageBox = ((System.Windows.Controls.Image)(target));
            return;
            case 7:
            this.PlayerViewer = ((System.Windows.Controls.Grid)(target));
            return;
            case 8:
            this.vlcPlayer = ((LibVLCSharp.WPF.VideoView)(target));
            return;
            case 9:
            this.CanvasBlock = ((System.Windows.Controls.Canvas)(target));
            
            #line 158 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.CanvasBlock.MouseEnter += new System.Windows.Input.MouseEventHandler(this.Canvas_MouseEnter);
            
            #line default
            #line hidden
            
            #line 158 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.CanvasBlock.MouseLeave += new System.Windows.Input.MouseEventHandler(this.Canvas_MouseLeave);
            
            #line default
            #line hidden
            return;
            case 10:
            this.VideoPlayControl = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 11:
            this.VideoPlayControlGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 12:
            this.BtnPlayPauseVideo = ((FirstFloor.ModernUI.Windows.Controls.ModernButton)(target));
            
            #line 163 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.BtnPlayPauseVideo.Click += new System.Windows.RoutedEventHandler(this.BtnPlayPauseVideo_Click);
            
            #line default
            #line hidden
            return;
            case 13:
            this.videoTimeProgressBar = ((System.Windows.Controls.ProgressBar)(target));
            
            #line 186 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.videoTimeProgressBar.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(this.ProgressBar_PreviewMouseDown);
            
            #line default
            #line hidden
            
            #line 186 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.videoTimeProgressBar.PreviewMouseMove += new System.Windows.Input.MouseEventHandler(this.ProgressBar_PreviewMouseMove);
            
            #line default
            #line hidden
            return;
            case 14:
            this.durationTimeText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 15:
            this.BtnVideoVolume = ((FirstFloor.ModernUI.Windows.Controls.ModernButton)(target));
            
            #line 192 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.BtnVideoVolume.Click += new System.Windows.RoutedEventHandler(this.BtnVideoVolume_Click);
            
            #line default
            #line hidden
            
            #line 192 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.BtnVideoVolume.MouseMove += new System.Windows.Input.MouseEventHandler(this.BtnVideoVolume_Move);
            
            #line default
            #line hidden
            return;
            case 16:
            this.videoVolumeSlider = ((System.Windows.Controls.Slider)(target));
            
            #line 200 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.videoVolumeSlider.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(this.VideoVolumeSlider_PreviewMouseUp);
            
            #line default
            #line hidden
            
            #line 200 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.videoVolumeSlider.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(this.VideoVolumeSlider_PreviewMouseDown);
            
            #line default
            #line hidden
            
            #line 200 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.videoVolumeSlider.PreviewMouseMove += new System.Windows.Input.MouseEventHandler(this.VideoVolumeSlider_PreviewMouseMove);
            
            #line default
            #line hidden
            return;
            case 17:
            this.SearchPanel = ((System.Windows.Controls.Grid)(target));
            return;
            case 18:
            this.keyWordSearch = ((System.Windows.Controls.TextBox)(target));
            
            #line 245 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.keyWordSearch.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.keyWordSearch_TextChanged);
            
            #line default
            #line hidden
            return;
            case 19:
            this.StartDatePicker = ((System.Windows.Controls.DatePicker)(target));
            
            #line 254 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.StartDatePicker.SelectedDateChanged += new System.EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(this.DatePicker_SelectedDateChanged);
            
            #line default
            #line hidden
            return;
            case 20:
            this.EndDatePicker = ((System.Windows.Controls.DatePicker)(target));
            
            #line 269 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.EndDatePicker.SelectedDateChanged += new System.EventHandler<System.Windows.Controls.SelectionChangedEventArgs>(this.DatePicker_SelectedDateChanged);
            
            #line default
            #line hidden
            return;
            case 21:
            
            #line 282 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            ((FirstFloor.ModernUI.Windows.Controls.ModernButton)(target)).Click += new System.Windows.RoutedEventHandler(this.BtnSearch_Click);
            
            #line default
            #line hidden
            return;
            case 22:
            this.ResetBtn = ((FirstFloor.ModernUI.Windows.Controls.ModernButton)(target));
            
            #line 289 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.ResetBtn.Click += new System.Windows.RoutedEventHandler(this.ResetBtn_Click);
            
            #line default
            #line hidden
            return;
            case 23:
            this.RefreshBtn = ((FirstFloor.ModernUI.Windows.Controls.ModernButton)(target));
            
            #line 295 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.RefreshBtn.Click += new System.Windows.RoutedEventHandler(this.RefreshBtn_Click);
            
            #line default
            #line hidden
            return;
            case 24:
            this.DataGridProgressRing = ((FirstFloor.ModernUI.Windows.Controls.ModernProgressRing)(target));
            return;
            case 25:
            this.DG = ((System.Windows.Controls.DataGrid)(target));
            
            #line 306 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.DG.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.DG_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 26:
            
            #line 320 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            ((System.Windows.Controls.TabControl)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.AnalyticsTab_SelectionChangeed);
            
            #line default
            #line hidden
            return;
            case 27:
            this.TabFace = ((System.Windows.Controls.TabItem)(target));
            return;
            case 28:
            this.GridFace = ((System.Windows.Controls.Grid)(target));
            return;
            case 29:
            this.GridFaceDetect = ((System.Windows.Controls.Grid)(target));
            return;
            case 30:
            this.detectProgress = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 31:
            this.VideoAnalyzingFace = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 32:
            this.AnalyzeFaceProgressRing = ((FirstFloor.ModernUI.Windows.Controls.ModernProgressRing)(target));
            return;
            case 33:
            this.NoFaceText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 34:
            this.facePhotoList = ((System.Windows.Controls.ListBox)(target));
            
            #line 383 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.facePhotoList.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.PhotoListBox_SelectedIndexChanged);
            
            #line default
            #line hidden
            return;
            case 36:
            this.HRule1 = ((System.Windows.Shapes.Rectangle)(target));
            return;
            case 37:
            this.GeneralInfoSession = ((System.Windows.Controls.Grid)(target));
            return;
            case 38:
            this.StartAnalysisBtn = ((System.Windows.Controls.Button)(target));
            
            #line 400 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.StartAnalysisBtn.Click += new System.Windows.RoutedEventHandler(this.StartAnalysisBtn_Click);
            
            #line default
            #line hidden
            return;
            case 39:
            this.NoSelectedFaceText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 40:
            this.FrameDetailGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 41:
            this.CroppedFrame = ((System.Windows.Controls.Image)(target));
            return;
            case 42:
            this.FrameName = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 43:
            this.FrameCamera = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 44:
            this.FrameDate = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 45:
            this.FrameTime = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 46:
            this.BtnSaveFrame = ((System.Windows.Controls.Button)(target));
            
            #line 429 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.BtnSaveFrame.Click += new System.Windows.RoutedEventHandler(this.BtnSaveFrame_Click);
            
            #line default
            #line hidden
            return;
            case 47:
            this.BtnRedactMode = ((System.Windows.Controls.Button)(target));
            
            #line 438 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.BtnRedactMode.Click += new System.Windows.RoutedEventHandler(this.BtnRedactMode_Click);
            
            #line default
            #line hidden
            return;
            case 48:
            this.RedactionInfoSession = ((System.Windows.Controls.Grid)(target));
            return;
            case 49:
            this.BtnClearSelection = ((System.Windows.Controls.Button)(target));
            
            #line 462 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.BtnClearSelection.Click += new System.Windows.RoutedEventHandler(this.BtnClearSelection_Click);
            
            #line default
            #line hidden
            return;
            case 50:
            this.NumOfItemsToRedact = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 51:
            this.RedactionProgressPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 52:
            this.ExportStatus = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 53:
            this.ExportProgressBar = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 54:
            this.BtnCancelRedaction = ((System.Windows.Controls.Button)(target));
            
            #line 482 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.BtnCancelRedaction.Click += new System.Windows.RoutedEventHandler(this.BtnCancelRedaction_Click);
            
            #line default
            #line hidden
            return;
            case 55:
            this.BtnStartRedaction = ((System.Windows.Controls.Button)(target));
            
            #line 483 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.BtnStartRedaction.Click += new System.Windows.RoutedEventHandler(this.BtnStartRedaction_Click);
            
            #line default
            #line hidden
            return;
            case 56:
            this.TabLP = ((System.Windows.Controls.TabItem)(target));
            return;
            case 57:
            this.PlateRecogTxt = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 58:
            this.GridLicensePlate = ((System.Windows.Controls.Grid)(target));
            return;
            case 59:
            this.GridLicensePlateDetect = ((System.Windows.Controls.Grid)(target));
            return;
            case 60:
            this.VideoAnalyzingPlate = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 61:
            this.AnalyzePlateProgressRing = ((FirstFloor.ModernUI.Windows.Controls.ModernProgressRing)(target));
            return;
            case 62:
            this.NoPlateText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 63:
            this.platePhotoList = ((System.Windows.Controls.ListBox)(target));
            return;
            case 65:
            this.GeneralLPInfoSession = ((System.Windows.Controls.Grid)(target));
            return;
            case 66:
            
            #line 531 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.StartAnalysisBtn_Click);
            
            #line default
            #line hidden
            return;
            case 67:
            this.NoSelectedLPText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 68:
            this.LPFrameDetailGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 69:
            this.LPCroppedFrame = ((System.Windows.Controls.Image)(target));
            return;
            case 70:
            this.LPFrameResult = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 71:
            this.LPFrameDate = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 72:
            this.LPFrameTime = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 73:
            this.LPFrameName = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 74:
            this.LPFrameCamera = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 75:
            this.BtnSaveLPFrame = ((System.Windows.Controls.Button)(target));
            
            #line 565 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            this.BtnSaveLPFrame.Click += new System.Windows.RoutedEventHandler(this.BtnSaveFrame_Click);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 35:
            
            #line 35 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            ((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.UIElement.PreviewMouseMoveEvent, new System.Windows.Input.MouseEventHandler(this.ListBoxItem_MouseMove)));
            
            #line default
            #line hidden
            
            #line 36 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            ((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.UIElement.MouseLeaveEvent, new System.Windows.Input.MouseEventHandler(this.ListBoxItem_MouseLeave)));
            
            #line default
            #line hidden
            
            #line 37 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            ((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.Controls.ListBoxItem.UnselectedEvent, new System.Windows.RoutedEventHandler(this.ListBoxItem_Unselected)));
            
            #line default
            #line hidden
            
            #line 38 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            ((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.Controls.ListBoxItem.SelectedEvent, new System.Windows.RoutedEventHandler(this.ListBoxItem_Selected)));
            
            #line default
            #line hidden
            return;
            case 64:
            
            #line 551 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            ((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.UIElement.PreviewMouseMoveEvent, new System.Windows.Input.MouseEventHandler(this.ListBoxItem_MouseMove)));
            
            #line default
            #line hidden
            
            #line 552 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            ((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.UIElement.MouseLeaveEvent, new System.Windows.Input.MouseEventHandler(this.ListBoxItem_MouseLeave)));
            
            #line default
            #line hidden
            
            #line 553 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            ((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.Controls.ListBoxItem.UnselectedEvent, new System.Windows.RoutedEventHandler(this.ListBoxItem_Unselected)));
            
            #line default
            #line hidden
            
            #line 556 "..\..\..\..\..\Pages\VideoAnalytics\VideoAnalyticsPanel.xaml"
            ((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.UIElement.PreviewMouseLeftButtonDownEvent, new System.Windows.Input.MouseButtonEventHandler(this.ListBoxItem_Selected)));
            
            #line default
            #line hidden
            return;
            }
        }
    }
}

#pragma warning restore 1591
