/*
 * Drives the video analytics page: it lists recorded videos from the local database, plays the
 * selected one through LibVLC, and runs face detection, plus license-plate detection when enabled,
 * over it in a background worker. Detections become thumbnails and are cached on disk per video as
 * serialized files keyed by timestamp. A serialized progress record lets a later run skip frames
 * already processed. Selecting a thumbnail pauses playback, seeks to its time and shows the
 * annotated frame, which can be saved as a snapshot. In redaction mode, selected face thumbnails
 * drive an export that blurs detections frame by frame through ffmpeg, optionally muxing the
 * source audio back in.
 */
#define _RELEASE_

using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Threading.Tasks;
using OpenCvSharp;
using Microsoft.Win32;
using System.Drawing.Imaging;
using DPSecureApp.Pages.NewTools;
using FirstFloor.ModernUI.Windows.Controls;
using System.Diagnostics;
using System.IO;
using AForge;
using DPSecureApp.Pages.FileManager;
using FFmpeg.NET;
using MediaBrush = System.Windows.Media.Brush;
using NumSharp;
using DPSecureApp.Pages.VideoAnalytics.Utility;
using DPSecureApp.Pages.FileManage;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Windows.Threading;
using OpenCvSharp.Extensions;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using DPSecureApp.BackUpProc;
using LibVLCSharp.Shared.Structures;
using System.Windows.Documents;
using System.Windows.Media.TextFormatting;
using DPSecureApp.Pages.Preference;
using System.Runtime.Serialization.Formatters.Binary;
using LibVLCSharp.WPF;
using LibVLCSharp.Shared;
using System.Globalization;
using MediaPlayer = LibVLCSharp.Shared.MediaPlayer;
using DPSecureApp.Resources;

namespace DPSecureApp.Pages.VideoAnalytics
{
    /// <summary>
    /// Interaction logic for VideoAnalyticsPanel.xaml
    /// </summary>   
    public partial class VideoAnalyticsPanel : UserControl
    {
        #region Init
        /// <summary>
        /// Row of the video currently selected in DG; its URL feeds playback, analysis, snapshots
        /// and redaction, and its camera and dates fill the detail panels.
        /// </summary>
        private VideoInfoTable currentVideoInfo;
        /// <summary>
        /// Playback position split into hours, minutes, seconds and milliseconds, recomputed from
        /// the progress bar value whenever the bar is clicked or dragged or the timer ticks.
        /// </summary>
        private PlayingTimeSpan currentPlayerTime;
        /// <summary>
        /// This and totalVideoTimeText are both mm:ss strings, joined with a slash to form
        /// durationTimeText.
        /// </summary>
        private String currentPlayerTimeText;
        private String totalVideoTimeText;
        /// <summary>
        /// Polls the player position for the progress bar; its interval is one frame time (1000 /
        /// Fps ms), or one second when the frame rate is reported as zero.
        /// </summary>
        private DispatcherTimer videoPlayTimer;
        /// <summary>
        /// Static, so every instance of the panel reads the same flag; it switches the face list to
        /// multiple selection and changes border colors and selection handling.
        /// </summary>
        public static bool isRedactionMode = false;
        /// <summary>
        /// Set in the constructor to CancelAnalyzeBackgroundWorker so code outside this panel can
        /// cancel a running analysis; the most recently constructed panel is the one it cancels.
        /// </summary>
        public static Action StopVideoAnalyze;
        public event EventHandler DataEventHandler;
        /// <summary>
        /// Holds the face and plate models loaded once by LoadModel_DoWork; analysis and redaction
        /// both read frames and predictions through it.
        /// </summary>
        private Model model;
        /// <summary>
        /// Video path handed to the analysis worker; the completion handler rebuilds the cache
        /// folder from it to write the progress record.
        /// </summary>
        private String detectedVideoPath;
        /// <summary>
        /// Entries last shown on each tab; their OriginImage bitmaps are disposed before being
        /// replaced and when another video is chosen.
        /// </summary>
        private ExtractFrameInfo<FacePredictResult> currentFaceInfo;
        private ExtractFrameInfo<LPPredictResult> currentPlateInfo;
        /// <summary>
        /// Progress record for the video being analyzed: last processed face and plate frame
        /// positions and the end frame. It is passed by ref into BuildPredictResults and serialized
        /// to the "complete" file when a run ends or is cancelled.
        /// </summary>
        private Complete completeState;
        /// <summary>
        /// Navigation source of this page; Window_StateChanged ignores window state changes while
        /// another page is shown.
        /// </summary>
        private String selfpath = "/Pages/VideoAnalytics/VideoAnalyticsEntry.xaml";
        private LibVLC _libVLC;
        private MediaPlayer _mediaPlayer;
        /// <summary>
        /// Set after a run is cancelled while the panel is still loaded, and cleared when a new run
        /// starts. While it is true, BuildPredictResults returns at once and the predict loops stop
        /// adding items.
        /// </summary>
        private bool AnalyzeSrcChanged;
        /// <summary>
        /// Set by UnLoaded before it cancels a run, so the completion handler leaves
        /// AnalyzeSrcChanged false.
        /// </summary>
        private bool isUnloaded;
        /// <summary>
        /// Result of the Visual C++ runtime check; OnLoaded stops before loading models while it is
        /// false.
        /// </summary>
        private bool isVCInstalled;
        /// <summary>
        /// Token source for the running redaction export; replaced for each export and cancelled by
        /// BtnCancelRedaction_Click.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Set when the main window is minimized, so the next Normal or Maximized state rebuilds
        /// the player at its saved position.
        /// </summary>
        private bool restoreFromMinimized;
        /// <summary>
        /// Copy of the global plate detection setting, taken on load and on each video selection;
        /// plate prediction, plate caching and the plate tab all follow it.
        /// </summary>
        private bool isOpenPlateDetect;
        private List<VideoInfoTable> currentVideoInfoTable = new List<VideoInfoTable>();
        private DatabaseStructure DB = new DatabaseStructure();
        /// <summary>
        /// Index of the last accepted DG row, used to restore the selection after a declined
        /// confirmation, a failed reload or a page reload; -1 means none.
        /// </summary>
        private int previousSelectedIndex = -1;
        /// <summary>
        /// Detections in the order their thumbnails were added. Thumbnail number N (one-based) maps
        /// to element N-1, so items must go into a list and its ListBox in the same order, and both
        /// must be cleared together.
        /// </summary>
        private List<ExtractFrameInfo<FacePredictResult>> extractedFaceInfoList = new List<ExtractFrameInfo<FacePredictResult>>();
        private List<ExtractFrameInfo<LPPredictResult>> extractedPlateInfoList = new List<ExtractFrameInfo<LPPredictResult>>();
        /// <summary>
        /// Held for the whole of Predict_DoWork and during Predict_RunWorkerCompleted, so the two
        /// never use completeState and the result lists at the same time.
        /// </summary>
        private readonly object lockKey = new object();
        /// <summary>
        /// These two file names are created in the source video's folder during an export with
        /// audio, and are deleted when RunRedactAsync finishes.
        /// </summary>
        private readonly string tempAudioName = "temp_audio.mp3";
        private readonly string redactedVideoName = "redacted_video.mp4";
        /// <summary>
        /// Loads the models off the UI thread on the first load only; its completion handler
        /// finishes the page setup.
        /// </summary>
        private BackgroundWorker LoadModelBackgroundWorker = new BackgroundWorker();
        /// <summary>
        /// Runs detection over the selected video, with progress reporting and cancellation.
        /// </summary>
        private BackgroundWorker VideoAnalyzeBackgroundWorker = new BackgroundWorker();
        private BackgroundWorker AWSBackgroundworker = new BackgroundWorker();
        /// <summary>
        /// True until the models have loaded successfully; later loads skip model loading and only
        /// refresh the list.
        /// </summary>
        private bool isFirstLoad = true;
        /// <summary>
        /// Largest number of face thumbnails that may be selected for one redaction export.
        /// </summary>
        private readonly int redactionItemsLimit = 10;
        /// <summary>
        /// Sentinel returned by CheckVCx64InstalledVersion when no matching runtime entry is found.
        /// </summary>
        private static string VCRedistNotInstall = "NONE";
        /// <summary>
        /// GDI handle release used after Bitmap.GetHbitmap in ConvertBitmapToBitmapSource; each
        /// handle from GetHbitmap stays allocated until it is deleted.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Wires the workers, the playback timer and the window state handler. The volume slider
        /// starts at 100 on a 0 to 100 scale, matching the player volume set later in
        /// InitializeVLCPlayer.
        /// </summary>
        public VideoAnalyticsPanel()
        {
            InitializeComponent();
            // LibVLCSharp needs Core.Initialize to load its native library before any LibVLC
            // instance is created.
            LibVLCSharp.Shared.Core.Initialize();

            currentPlayerTime = new PlayingTimeSpan();
            videoPlayTimer = new DispatcherTimer();

            videoVolumeSlider.Maximum = 100;
            videoVolumeSlider.Value = 100;
            videoPlayTimer.Tick += VideoPlayTimer_Tick;

            VideoAnalyzeBackgroundWorker.WorkerSupportsCancellation = true;
            VideoAnalyzeBackgroundWorker.WorkerReportsProgress = true;
            VideoAnalyzeBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(Predict_DoWork);
            VideoAnalyzeBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(Predict_Progress);
            VideoAnalyzeBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(Predict_RunWorkerCompleted);
            LoadModelBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(LoadModel_DoWork);
            LoadModelBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(LoadModel_RunWorkerCompleted);
            // Subscribes to the main window rather than to this control so minimize and restore
            // reach the player; the handler then checks which page is shown.
            Application.Current.MainWindow.StateChanged += Window_StateChanged;
            StopVideoAnalyze = CancelAnalyzeBackgroundWorker;
        }
        #endregion

        #region Set UI

        /// <summary>
        /// Localizes both date pickers to the user's language and sets their placeholder text;
        /// called once after the models load.
        /// </summary>
        private void InitializeDatePicker()
        {
            StartDatePicker.Language = XmlLanguage.GetLanguage(global_var.UserLanguage);
            EndDatePicker.Language = XmlLanguage.GetLanguage(global_var.UserLanguage);
            SetPickWaterMark(StartDatePicker, DPSecureApp.Resources.Resources.strSelectDate);
            SetPickWaterMark(EndDatePicker, DPSecureApp.Resources.Resources.strSelectDate);
        }

        /// <summary>
        /// Replaces a DatePicker's placeholder by finding the PART_Watermark ContentControl in its
        /// inner text box template; does nothing when either the text box or that part is not
        /// found.
        /// </summary>
        private void SetPickWaterMark(DatePicker picker, String content)
        {
            var datePickerTextBox = Common.GetChildOfType<System.Windows.Controls.Primitives.DatePickerTextBox>(picker);
            if (datePickerTextBox != null)
            {
                var watermark = datePickerTextBox.Template.FindName("PART_Watermark", datePickerTextBox) as ContentControl;
                if (watermark != null)
                {
                    watermark.Content = content;
                }
            }
        }

        /// <summary>
        /// Fills the detail panel of the visible tab. The face tab reads currentFaceInfo; the plate
        /// tab reads currentPlateInfo and also shows the recognized plate text, so the info for
        /// that tab must be set before this runs.
        /// </summary>
        private void DisplayImageInfo()
        {
            if (TabFace.IsSelected)
            {
                FrameName.Text = currentVideoInfo.FileName;
                FrameCamera.Text = currentVideoInfo.Camera;
                FrameDate.Text = currentVideoInfo.CreateDate;
                FrameTime.Text = currentFaceInfo.TimeText;
                FrameDetailGrid.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                LPFrameName.Text = currentVideoInfo.FileName;
                LPFrameCamera.Text = currentVideoInfo.Camera;
                LPFrameDate.Text = currentVideoInfo.CreateDate;
                LPFrameResult.Text = currentPlateInfo.Result.LicensePlate;
                LPFrameTime.Text = currentPlateInfo.TimeText;
                LPFrameDetailGrid.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// The bar's range is in milliseconds. LibVLC reports -1 as the length when nothing is
        /// loaded, and a zero range would turn the later ratio math into a division by zero, so any
        /// non-positive, NaN or infinite value gives a range of 1.
        /// </summary>
        private void SetProgressBarMaximum(double value)
        {
            if (Double.IsNaN(value) || Double.IsInfinity(value) || value <= 0)
            {
                this.videoTimeProgressBar.Maximum = 1;
                return;
            }
            this.videoTimeProgressBar.Maximum = value;
        }

        /// <summary>
        /// Seeks the player to a thumbnail's mm:ss time. Example: "01:30" in a 120000 ms video
        /// gives ratio 90000 / 120000 = 0.75, so the bar goes to 75% of its range and Position to
        /// 0.75. Text that does not parse as mm:ss leaves everything unchanged.
        /// </summary>
        private void SetVideoPosByTimeText(string timeStampText)
        {
            if (TimeSpan.TryParseExact(timeStampText, @"mm\:ss", null, out TimeSpan timeSpan))
            {
                var ratio = timeSpan.TotalMilliseconds / vlcPlayer.MediaPlayer.Length;
                var maxVal = videoTimeProgressBar.Maximum;
                videoTimeProgressBar.Value = maxVal * ratio;
                vlcPlayer.MediaPlayer.Position = (float)ratio;
                // Milliseconds and hours are always zero here, because the parsed text carries
                // only minutes and seconds.
                currentPlayerTime.Milliseconds = timeSpan.Milliseconds;
                currentPlayerTime.Seconds = timeSpan.Seconds;
                currentPlayerTime.Minutes = timeSpan.Minutes;
                currentPlayerTime.Hours = timeSpan.Hours;

                currentPlayerTimeText = timeStampText;
                durationTimeText.Text = timeStampText + "/" + totalVideoTimeText;
            }
        }

        /// <summary>
        /// Adds a thumbnail to the face or plate list according to T; other types are ignored. The
        /// number given is the current item count plus one, so it is one-based and later indexes
        /// the extracted info list. The first thumbnail of each kind stops that tab's analysis
        /// spinner.
        /// </summary>
        private void AddExtractedImage<T>(ExtractFrameInfo<T> imageData)
        {
            var type = typeof(T);
            if (type == typeof(FacePredictResult))
            {
                PhotoGrid grid = new PhotoGrid(imageData.ImageSource, imageData.TimeText, facePhotoList.Items.Count + 1, imageData.Result as FacePredictResult);
                // Binds each face thumbnail's checkbox visibility to the redaction panel, so the
                // checkboxes appear only while redaction mode shows that panel.
                Binding binding = new Binding { Path = new PropertyPath("Visibility"), Mode = BindingMode.OneWay, Source = RedactionInfoSession };
                grid.checkBox.SetBinding(Grid.VisibilityProperty, binding);
                facePhotoList.Items.Add(grid);
                if (this.AnalyzeFaceProgressRing.IsActive)
                {
                    this.AnalyzeFaceProgressRing.IsActive = false;
                    VideoAnalyzingFace.Visibility = Visibility.Hidden;
                }

            }
            else if (type == typeof(LPPredictResult))
            {
                LPPhotoGrid grid = new LPPhotoGrid(imageData.ImageSource, imageData.TimeText, platePhotoList.Items.Count + 1, imageData.Result as LPPredictResult);
                platePhotoList.Items.Add(grid);
                if (this.AnalyzePlateProgressRing.IsActive)
                {
                    this.AnalyzePlateProgressRing.IsActive = false;
                    VideoAnalyzingPlate.Visibility = Visibility.Hidden;
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Acts only in redaction mode: it shows the selection count and enables export when at
        /// least one face is chosen. Selecting an eleventh item removes the newest selection, which
        /// raises this handler again and brings the count back to 10, then shows a warning.
        /// </summary>
        private void PhotoListBox_SelectedIndexChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (isRedactionMode)
            {
                int num_of_selected = facePhotoList.SelectedItems.Count;
                NumOfItemsToRedact.Text = num_of_selected.ToString();
                if (num_of_selected == 0)
                {
                    BtnStartRedaction.IsEnabled = false;
                }
                else
                {
                    BtnStartRedaction.IsEnabled = true;
                }
                if (facePhotoList.SelectedItems.Count > redactionItemsLimit)
                {
                    facePhotoList.SelectedItems.RemoveAt(facePhotoList.SelectedItems.Count - 1);
                    System.Windows.MessageBox.Show(DPSecureApp.Resources.Resources.strSelectedPhotoMax);
                }
            }
        }

        /// <summary>
        /// Mouse-up and mouse-leave on the volume slider need no action, because the value is
        /// already set on press and drag.
        /// </summary>
        private void VideoVolumeSlider_PreviewMouseUp(Object sender, MouseButtonEventArgs e)
        {
            return;
        }


        /// <summary>
        /// Jumps the volume to the clicked point: with Width 200 and Maximum 100, a click at x = 50
        /// sets 50 / 200 * 100 = 25, and the two-way binding passes it to the player.
        /// </summary>
        private void VideoVolumeSlider_PreviewMouseDown(Object sender, MouseButtonEventArgs e)
        {
            videoVolumeSlider.Value = Math.Abs(e.GetPosition(videoVolumeSlider).X) / videoVolumeSlider.Width * videoVolumeSlider.Maximum;
        }

        /// <summary>
        /// Changes the volume while dragging with the left button held; positions outside 0..Width
        /// are ignored, so the value stays in range.
        /// </summary>
        private void VideoVolumeSlider_PreviewMouseMove(Object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (e.GetPosition(videoVolumeSlider).X >= 0 && e.GetPosition(videoVolumeSlider).X <= videoVolumeSlider.Width)
                {
                    videoVolumeSlider.Value = Math.Abs(e.GetPosition(videoVolumeSlider).X) / videoVolumeSlider.Width * videoVolumeSlider.Maximum;
                }
            }
        }

        private void VideoVolumeSlider_MouseLeave(Object sender, MouseEventArgs e)
        {
            return;
        }


        /// <summary>
        /// The volume button handlers are wired in XAML but take no action.
        /// </summary>
        private void BtnVideoVolume_Click(Object sender, EventArgs e)
        {
        }

        private void BtnVideoVolume_Move(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Acts by player state. Playing pauses. Paused resumes and swaps the still frame for the
        /// live view. Stopped loads the current video again and restarts the timer. Any other state
        /// does nothing here.
        /// </summary>
        private void BtnPlayPauseVideo_Click(Object sender, EventArgs e)
        {
            if (vlcPlayer.MediaPlayer.State == VLCState.Playing)
            {
                BtnPlayPauseVideo.IconData = FindResource("VideoPlay") as System.Windows.Media.Geometry;
                vlcPlayer.MediaPlayer.Pause();
            }
            else if (vlcPlayer.MediaPlayer.State == VLCState.Paused)
            {
                ImageBox.Visibility = System.Windows.Visibility.Hidden;
                PlayerViewer.Visibility = System.Windows.Visibility.Visible;
                CanvasBlock.Visibility = System.Windows.Visibility.Visible;
                BtnPlayPauseVideo.IconData = FindResource("VideoPause") as System.Windows.Media.Geometry;
                vlcPlayer.MediaPlayer.Play();
            }
            else if (vlcPlayer.MediaPlayer.State == VLCState.Stopped)
            {
                // checkSuccessPlay waits until the player reports Playing or gives up; on failure
                // the player is stopped and the UI is left as it was.
                vlcPlayer.MediaPlayer.Play(new Media(_libVLC, currentVideoInfo.URL));
                if(!checkSuccessPlay())
                {
                    return;
                }
                ImageBox.Visibility = System.Windows.Visibility.Hidden;
                PlayerViewer.Visibility = System.Windows.Visibility.Visible;
                CanvasBlock.Visibility = System.Windows.Visibility.Visible;
                BtnPlayPauseVideo.IconData = FindResource("VideoPause") as System.Windows.Media.Geometry;
                var timeSpan = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length);
                // Range in ms: a video of 1 min 23.456 s gives (0*3600 + 1*60 + 23) * 1000 + 456 =
                // 83456.
                this.SetProgressBarMaximum((timeSpan.Hours * 60 * 60 + timeSpan.Minutes * 60 + timeSpan.Seconds) * 1000 + timeSpan.Milliseconds);
                videoTimeProgressBar.Value = 0;
                if (vlcPlayer.MediaPlayer.Fps != 0)
                {
                    // The timer ticks once per frame: 25 fps gives 40 ms; a zero frame rate falls
                    // back to one second.
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000 / vlcPlayer.MediaPlayer.Fps);
                }
                else
                {
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000);
                }
                videoPlayTimer.Start();
            }
        }

        /// <summary>
        /// Seeks to the clicked point. Example: ActualWidth 400, range 60000 ms and a click at x =
        /// 100 give value 15000, Position 0.25 and text 00:15. The still image is hidden so the
        /// player view shows the new position.
        /// </summary>
        private void ProgressBar_PreviewMouseDown(Object sender, MouseButtonEventArgs e)
        {
            double proWidth = this.videoTimeProgressBar.ActualWidth;
            double maxVal = videoTimeProgressBar.Maximum;
            videoTimeProgressBar.Value = maxVal * e.GetPosition(videoTimeProgressBar).X / proWidth;
            double ratio = videoTimeProgressBar.Value / maxVal;
            vlcPlayer.MediaPlayer.Position = (float)ratio;

            currentPlayerTime.Milliseconds = (int)Math.Round(videoTimeProgressBar.Value, MidpointRounding.AwayFromZero) % 1000;
            // Splits the ms value into parts; the mm:ss text leaves out hours, so 3725000 ms shows
            // as 02:05.
            currentPlayerTime.Seconds = (int)((videoTimeProgressBar.Value / 1000) % 60);
            currentPlayerTime.Minutes = (int)((videoTimeProgressBar.Value / 1000 / 60) % 60);
            currentPlayerTime.Hours = (int)((videoTimeProgressBar.Value / 1000 / 60 / 60) % 60);
            currentPlayerTimeText = currentPlayerTime.Minutes.ToString("D2") + ":" + currentPlayerTime.Seconds.ToString("D2");
            durationTimeText.Text = currentPlayerTimeText + "/" + totalVideoTimeText;

            ImageBox.Visibility = System.Windows.Visibility.Hidden;
            PlayerViewer.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// Same seek as the mouse-down handler, applied while dragging with the left button held; x
        /// outside 0..Width is ignored.
        /// </summary>
        private void ProgressBar_PreviewMouseMove(Object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && (e.GetPosition(videoTimeProgressBar).X >= 0 && e.GetPosition(videoTimeProgressBar).X <= videoTimeProgressBar.Width))
            {
                if (e.GetPosition(videoTimeProgressBar).X >= 0 && e.GetPosition(videoTimeProgressBar).X <= videoTimeProgressBar.Width)
                {
                    double proWidth = this.videoTimeProgressBar.ActualWidth;
                    double maxVal = videoTimeProgressBar.Maximum;
                    videoTimeProgressBar.Value = maxVal * e.GetPosition(videoTimeProgressBar).X / proWidth;
                    double ratio = videoTimeProgressBar.Value / maxVal;
                    vlcPlayer.MediaPlayer.Position = (float)ratio;

                    currentPlayerTime.Milliseconds = (int)Math.Round(videoTimeProgressBar.Value, MidpointRounding.AwayFromZero) % 1000;
                    currentPlayerTime.Seconds = (int)((videoTimeProgressBar.Value / 1000) % 60);
                    currentPlayerTime.Minutes = (int)((videoTimeProgressBar.Value / 1000 / 60) % 60);
                    currentPlayerTime.Hours = (int)((videoTimeProgressBar.Value / 1000 / 60 / 60) % 60);
                    currentPlayerTimeText = currentPlayerTime.Minutes.ToString("D2") + ":" + currentPlayerTime.Seconds.ToString("D2");
                    durationTimeText.Text = currentPlayerTimeText + "/" + totalVideoTimeText;
                }
            }
        }

        /// <summary>
        /// The playback controls show only while the pointer is over the video area.
        /// </summary>
        private void Canvas_MouseEnter(Object sender, MouseEventArgs e)
        {
            this.VideoPlayControl.Visibility = System.Windows.Visibility.Visible;
        }

        private void Canvas_MouseLeave(Object sender, MouseEventArgs e)
        {
            this.VideoPlayControl.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Shows the second child of the hovered cell's Grid; leaving the cell does nothing.
        /// </summary>
        private void DataGridTextColumn_MouseEnter(Object sender, MouseEventArgs e)
        {
            (sender as Grid).Children[1].Visibility = System.Windows.Visibility.Visible;
        }

        private void DataGridTextColumn_MouseLeave(Object sender, MouseEventArgs e)
        {

        }
        /// <summary>
        /// Runs the database query again with the current filters. If analysis is running, the user
        /// must confirm first, and confirming cancels it.
        /// </summary>
        private void BtnSearch_Click(Object sender, RoutedEventArgs e)
        {
            bool ans = true;
            if (VideoAnalyzeBackgroundWorker.IsBusy)
            {
                ans = ShowStopVideoAnalyticDialog();
            }
            if (ans)
            {
                CancelAnalyzeBackgroundWorker();
                FetchDataWithCondition();
            }
        }

        /// <summary>
        /// Clears all filters, cancels analysis after confirmation, stops playback and hides the
        /// player, then reloads the unfiltered list with no row selected.
        /// </summary>
        private void ResetBtn_Click(Object sender, RoutedEventArgs e)
        {
            bool ans = true;
            if (VideoAnalyzeBackgroundWorker.IsBusy)
            {
                ans = ShowStopVideoAnalyticDialog();
            }
            if (ans)
            {
                StartDatePicker.SelectedDate = null;
                EndDatePicker.SelectedDate = null;
                keyWordSearch.Text = String.Empty;
                ResetBtn.IsEnabled = false;
                CancelAnalyzeBackgroundWorker();
                videoPlayTimer.Stop();
                vlcPlayer.MediaPlayer.Stop();
                PlayerViewer.Visibility = System.Windows.Visibility.Hidden;
                CanvasBlock.Visibility = System.Windows.Visibility.Hidden;
                FetchDataWithCondition();
                DG.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Removes database rows whose files no longer exist, reloads the list with the current
        /// filters, and hides the face detail panel.
        /// </summary>
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            bool ans = true;
            if (VideoAnalyzeBackgroundWorker.IsBusy)
            {
                ans = ShowStopVideoAnalyticDialog();
            }
            if (ans)
            {
                this.BlockGrid.Background = System.Windows.Media.Brushes.Transparent;
                BlockGrid.Visibility = System.Windows.Visibility.Visible;
                this.DataGridProgressRing.IsActive = true;
                CancelAnalyzeBackgroundWorker();
                DeleteDBNotExistFiles();
                FetchDataWithCondition();
                BlockGrid.Visibility = System.Windows.Visibility.Hidden;
                this.DataGridProgressRing.IsActive = false;
                FrameDetailGrid.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Serves both the face and the plate save buttons; the visible tab decides whose image is
        /// saved. The JPEG is named from the current local time with a _Clip suffix, placed in the
        /// source video's folder, hashed, and added as a new row in the DATA table.
        /// </summary>
        private async void BtnSaveFrame_Click(object sender, RoutedEventArgs e)
        {
            string filePath = Path.GetDirectoryName(currentVideoInfo.URL);
            DateTime saveTime = DateTime.Now;
            string saveFileName = saveTime.ToString("yyyy_MMdd_HHmmss_Clip") + ".JPG";
            string saveFilePath = Path.Combine(filePath, saveFileName);
            try
            {
                // The tab state is read here because UI properties cannot be read from the
                // thread-pool task that writes the file.
                bool isTabFace = this.TabFace.IsSelected;
                await Task.Run(() => SaveFrame(saveFilePath, isTabFace));
                // The hash is computed after the file is fully written, so the stored value
                // matches the saved bytes.
                string SHA2_value = DPSecureApp.BackUpProc.Backup_Thread.computeSHA2(saveFilePath);
                // Single quotes in the camera name and path are doubled so they stay inside the
                // SQL string literals; the other text columns are empty and both dates are the
                // save time.
                string query_data = "INSERT INTO DATA (FileName, Camera,AgentID,GPSLatitude,GPSLongitude, UploadDate, URL, Category, Description, Retention, SHA2, CreateDate) " +
            "VALUES ('" + Path.GetFileNameWithoutExtension(saveFileName) + "', '" + currentVideoInfo.Camera?.Replace("'", "''") + "', '', '', '', " +
            "'" + saveTime.ToString("yyyy/MM/dd HH:mm:ss") + "', '" + saveFilePath.Replace("'", "''") + "', '', '', '', '" + SHA2_value + "', '" + saveTime.ToString("yyyy/MM/dd HH:mm:ss") + "')  ";

                DB.SQLiteCmdExecution(global_var.DB_Name, query_data);

                MsgDialog content = new MsgDialog();
                content.setResultIcon(true);
                content.finishButton_Click();
                content.MsgText.Text = DPSecureApp.Resources.Resources.strSnapshotSuccess;

                var btn_OK = new Button() { Content = DPSecureApp.Resources.Resources.strConfirm, Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as System.Windows.Style) };
                ModernDialog ResultDialog = new ModernDialog
                {
                    Title = DPSecureApp.Resources.Resources.str_ExportVideo,
                    Content = content,
                    Buttons = new[] { btn_OK },
                    SizeToContent = SizeToContent.WidthAndHeight
                };
                // Success is tracked only when the user confirms the result dialog.
                btn_OK.Click += (ss, ee) =>
                {
                    ResultDialog.Close();
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.SmartDetection, TrackingClasses.Action.SD_Snapshot, TrackingClasses.Action.SD_Action_Success);
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                    {
                        { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.Snapshot + " " + TrackingClasses_GA4.Setting.Success }
                    }, TrackingClasses_GA4.EventName.SmartDetection);
                };
                ResultDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any failure while writing, hashing or inserting shows one message and is tracked
                // with the exception text.
                MessageBox.Show(DPSecureApp.Resources.Resources.Msg_SnapshotError);
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.SmartDetection, TrackingClasses.Action.SD_Snapshot, TrackingClasses.Action.SD_Action_Fail, ex.Message);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { TrackingClasses_GA4.EventParameter.ExcSmartDetection, TrackingClasses_GA4.ExcSmartDetection.Snapshot + " " + TrackingClasses_GA4.Setting.Fail + " " + ex.Message }
                }, TrackingClasses_GA4.EventName.Exception);
                return;
            }
        }
        /// <summary>
        /// Enters redaction mode and records the click in both trackers.
        /// </summary>
        private void BtnRedactMode_Click(object sender, RoutedEventArgs e)
        {
            SetRedactMode(true);
            global_var.Gtracker.trackEventAsync(TrackingClasses.Category.SmartDetection, TrackingClasses.Action.SD_Redaction, null, null);
            global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.Redaction }
                }, TrackingClasses_GA4.EventName.SmartDetection);
        }
        /// <summary>
        /// Switches the face list between single selection for browsing and multiple selection for
        /// redaction, resetting the export progress either way. The selected index is taken before
        /// UnselectAll and applied again afterwards, so the item being viewed stays selected across
        /// the switch. Leaving with nothing selected shows the no-selection hint.
        /// </summary>
        private void SetRedactMode(bool open)
        {
            ExportProgressBar.Value = 0;
            BtnCancelRedaction.IsEnabled = true;
            RedactionProgressPanel.Visibility = Visibility.Hidden;
            int prevIndex = this.facePhotoList.SelectedIndex;
            facePhotoList.UnselectAll();
            if (open)
            {
                isRedactionMode = true;
                GeneralInfoSession.Visibility = Visibility.Hidden;
                RedactionInfoSession.Visibility = Visibility.Visible;
                facePhotoList.SelectionMode = System.Windows.Controls.SelectionMode.Multiple;
                facePhotoList.IsEnabled = true;
                NumOfItemsToRedact.Text = facePhotoList.SelectedItems.Count.ToString();
                facePhotoList.SelectedIndex = prevIndex;
                (facePhotoList.SelectedItem as PhotoGrid)?.SetOpacity();
            }
            else
            {
                isRedactionMode = false;
                GeneralInfoSession.Visibility = Visibility.Visible;
                RedactionInfoSession.Visibility = Visibility.Hidden;
                facePhotoList.SelectionMode = System.Windows.Controls.SelectionMode.Single;
                facePhotoList.IsEnabled = true;
                facePhotoList.SelectedIndex = prevIndex;
                if (prevIndex == -1)
                {
                    this.FrameDetailGrid.Visibility = Visibility.Hidden;
                    this.NoSelectedFaceText.Visibility = Visibility.Visible;
                }

            }
        }

        /// <summary>
        /// Writes, as a JPEG, the annotated frame kept by the last thumbnail selection, creating
        /// the folder first; exceptions pass on to BtnSaveFrame_Click.
        /// </summary>
        private void SaveFrame(string saveFilePath, bool isTabFace)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(saveFilePath));
                if (isTabFace)
                {
                    currentFaceInfo.OriginImage.Save(saveFilePath, ImageFormat.Jpeg);
                }
                else
                {
                    currentPlateInfo.OriginImage.Save(saveFilePath, ImageFormat.Jpeg);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Runs on a worker thread; both models must load before the completion handler continues
        /// the setup.
        /// </summary>
        private void LoadModel_DoWork(object sender, DoWorkEventArgs e)
        {
            model = new Model();
            model.LoadFaceModel();
            model.LoadPlateModel();
        }
        /// <summary>
        /// Runs on the UI thread after model loading. Any error stops the setup with a message;
        /// otherwise the player is created, the list filled and the overlay removed. isFirstLoad is
        /// cleared only on success, so a failed load is tried again on the next OnLoaded.
        /// </summary>
        private void LoadModel_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show("Initialize failed");
                return;
            }
            InitializeVLCPlayer();
            FetchDataWithCondition();
            if (DG.Items.Count > 0)
            {
                DG.IsEnabled = true;
            }
            InitializeDatePicker();
            BlockGrid.Visibility = System.Windows.Visibility.Hidden;
            UserControlProgressRing.IsActive = false;
            isFirstLoad = false;
        }
        /// <summary>
        /// Creates the LibVLC engine and the one MediaPlayer that later play calls reuse, and binds
        /// the slider two-way to its Volume so each follows the other.
        /// </summary>
        private void InitializeVLCPlayer()
        {
            _libVLC = new LibVLC();
            _mediaPlayer = new MediaPlayer(_libVLC);
            vlcPlayer.MediaPlayer = _mediaPlayer;

            // Bind VolumeSlider to _mediaPlayer.Volume
            var binding = new Binding("Volume")
            {
                Source = vlcPlayer.MediaPlayer,
                Mode = BindingMode.TwoWay // Ensures two-way communication
            };
            videoVolumeSlider.SetBinding(Slider.ValueProperty, binding);
            vlcPlayer.MediaPlayer.Volume = 100;
        }

        /// <summary>
        /// Resets both tabs to the state before analysis: empty-result hints shown, detail panels
        /// hidden, progress at zero, and the start button visible but disabled until a video loads.
        /// </summary>
        private void InitilalizeAnalyticState()
        {
            NoFaceText.Visibility = Visibility.Visible;
            NoPlateText.Visibility = Visibility.Visible;
            NoSelectedFaceText.Visibility = Visibility.Collapsed;
            NoSelectedLPText.Visibility = Visibility.Collapsed;
            FrameDetailGrid.Visibility = Visibility.Hidden;
            LPFrameDetailGrid.Visibility = Visibility.Hidden;
            detectProgress.Value = 0;
            StartAnalysisBtn.Visibility = Visibility.Visible;
            StartAnalysisBtn.IsEnabled = false;
        }
        /// <summary>
        /// Runs each time the page is shown. It covers the page with a gray overlay and spinner,
        /// clears the list and result caches, and requires the x64 Visual C++ runtime; if that is
        /// still absent after the install dialog, the spinner stops and nothing else loads. The
        /// first load hands off to the model worker; later loads refresh the list and reselect the
        /// previous row.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Color col = (Color)ColorConverter.ConvertFromString("#C3C3C3");
            BlockGrid.Background = new SolidColorBrush(col);
            BlockGrid.Visibility = System.Windows.Visibility.Visible;
            UserControlProgressRing.IsActive = true;
            isUnloaded = false;
            isOpenPlateDetect = global_var.PlateDetect;
            TabLP.IsEnabled = isOpenPlateDetect;
            ((ToolTip)PlateRecogTxt.ToolTip).Visibility = IsTextTrimmed(PlateRecogTxt) ? Visibility.Visible : Visibility.Collapsed;
            DG.Items.Clear();
            extractedFaceInfoList.Clear();
            extractedPlateInfoList.Clear();
            currentVideoInfoTable.Clear();
            InitilalizeAnalyticState();

            // The install dialog is modal and sets isVCInstalled itself, so the check right after
            // it sees the outcome.
            if (CheckVCx64InstalledVersion() == VCRedistNotInstall)
            {
                ShowVCx64InstallDialog();
            }
            else
            {
                isVCInstalled = true;
            }

            if (!isVCInstalled)
            {
                UserControlProgressRing.IsActive = false;
                return;
            }

            if (isFirstLoad)
            {
                if (!LoadModelBackgroundWorker.IsBusy)
                {
                    LoadModelBackgroundWorker.RunWorkerAsync();
                }
            }
            else
            {
                FetchDataWithCondition();
                if (DG.Items.Count > 0)
                {
                    // Setting SelectedItem raises DG_SelectionChanged, which reloads the video for
                    // that row.
                    if (previousSelectedIndex > -1 && previousSelectedIndex < DG.Items.Count)
                    {
                        DG.SelectedItem = DG.Items[previousSelectedIndex];
                        currentVideoInfo = (VideoInfoTable)DG.SelectedItem;
                    }
                    // SelectedIndex larger than number of items
                    else if (previousSelectedIndex >= DG.Items.Count)
                    {
                        // If rows were removed since the last visit, the last row is chosen
                        // instead: with 3 rows and a saved index of 5, row 2 is selected.
                        DG.SelectedItem = DG.Items[DG.Items.Count - 1];
                        previousSelectedIndex = DG.Items.Count - 1;
                        currentVideoInfo = (VideoInfoTable)DG.SelectedItem;
                    }
                    DG.IsEnabled = true;
                }
                BlockGrid.Visibility = System.Windows.Visibility.Hidden;
                UserControlProgressRing.IsActive = false;
            }
        }
        /// <summary>
        /// Stops playback and the timer, cancels a running analysis after marking the panel
        /// unloaded, and cancels any redaction export, which also leaves redaction mode.
        /// </summary>
        private void UnLoaded(object sender, RoutedEventArgs e)
        {
            videoPlayTimer.Stop();

            if (vlcPlayer != null && vlcPlayer.MediaPlayer != null)
            {
                vlcPlayer.MediaPlayer.Stop();
            }


            if (VideoAnalyzeBackgroundWorker.IsBusy)
            {
                AnalyzeSrcChanged = false;
                isUnloaded = true;
                VideoAnalyzeBackgroundWorker.CancelAsync();
            }
            BtnCancelRedaction_Click(null, null);
        }

        /// <summary>
        /// LayoutUpdated fires often, so work happens only when the preferences page has flagged a
        /// language change, and the flag is cleared first.
        /// </summary>
        private void UserControl_LayoutUpdated(object sender, EventArgs e)
        {
            if (Pages.Preference.Preference.isLangChangedForVideoAnalytics)
            {
                Pages.Preference.Preference.isLangChangedForVideoAnalytics = false;
                ((ToolTip)PlateRecogTxt.ToolTip).Visibility = IsTextTrimmed(PlateRecogTxt) ? Visibility.Visible : Visibility.Hidden;
                StartDatePicker.Language = XmlLanguage.GetLanguage(global_var.UserLanguage);
                EndDatePicker.Language = XmlLanguage.GetLanguage(global_var.UserLanguage);
                if (!string.IsNullOrEmpty(StartDatePicker.Text))
                {
                    // Clearing and resetting the date raises the selection change again, so the
                    // picker formats its text under the new Language.
                    DateTime? startdate = StartDatePicker.SelectedDate;
                    StartDatePicker.SelectedDate = null;
                    StartDatePicker.SelectedDate = startdate;

                }
                else
                {
                    // An empty picker is given today's date and cleared again for the same
                    // reformat; SetPickWaterMark then restores its placeholder.
                    StartDatePicker.SelectedDate = DateTime.Today;
                    StartDatePicker.SelectedDate = null;
                }

                if (!string.IsNullOrEmpty(EndDatePicker.Text))
                {
                    DateTime? enddate = EndDatePicker.SelectedDate;
                    EndDatePicker.SelectedDate = null;
                    EndDatePicker.SelectedDate = enddate;
                }
                else
                {
                    EndDatePicker.SelectedDate = DateTime.Today;
                    EndDatePicker.SelectedDate = null;
                }
                SetPickWaterMark(StartDatePicker, DPSecureApp.Resources.Resources.strSelectDate);
                SetPickWaterMark(EndDatePicker, DPSecureApp.Resources.Resources.strSelectDate);

            }
        }

        /// <summary>
        /// Measures the text in the block's own font and compares it with the width of the plate
        /// tab, not of the block; wider text counts as trimmed and turns the tooltip on.
        /// </summary>
        private bool IsTextTrimmed(TextBlock tb)
        {
            var typeface = new Typeface(tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch);
            var formattedText = new FormattedText(
                tb.Text,
                CultureInfo.CurrentCulture,
                FlowDirection,
                typeface,
                tb.FontSize,
                tb.Foreground);

            return formattedText.Width > TabLP.ActualWidth;
        }
        /// <summary>
        /// Fits the player and control bar into a 16:9 box inside PlayerGrid. Example: 1600 x 720
        /// gives 1600/16*9 = 900 &gt; 720, so height limits it to 720 high by 1280 wide. 1280 x 900
        /// gives 720 &lt; 900, so width limits it to 1280 x 720. An exact 16:9 grid uses the height
        /// branch.
        /// </summary>
        private void UserControl_SizeChanged(Object sender, SizeChangedEventArgs e)
        {
            if ((PlayerGrid.ActualWidth / 16 * 9) > PlayerGrid.ActualHeight)
            {
                PlayerViewer.Height = PlayerGrid.ActualHeight / 9 * 9;
                PlayerViewer.Width = PlayerGrid.ActualHeight / 9 * 16;
                VideoPlayControl.Width = PlayerGrid.ActualHeight / 9 * 16;
            }
            else if ((PlayerGrid.ActualWidth / 16 * 9) < PlayerGrid.ActualHeight)
            {
                PlayerViewer.Height = PlayerGrid.ActualWidth / 16 * 9;
                PlayerViewer.Width = PlayerGrid.ActualWidth / 16 * 16;
                VideoPlayControl.Width = PlayerGrid.ActualWidth / 16 * 16;
            }
            else
            {
                PlayerViewer.Height = PlayerGrid.ActualHeight / 9 * 9;
                PlayerViewer.Width = PlayerGrid.ActualHeight / 9 * 16;
                VideoPlayControl.Width = PlayerGrid.ActualHeight / 9 * 16;
            }
        }
        /// <summary>
        /// Acts only while this page is selected. Minimizing pauses a playing video, stops the
        /// timer and sets restoreFromMinimized. The next Normal or Maximized state stops and
        /// replays the current media, seeks back to the saved position and pauses. If playback
        /// cannot restart, it shows an error message and refreshes the list.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (DPSecureApp.Content.LoremIpsumList.NowSelectedSource != selfpath)
            {
                return;
            }
            if (Application.Current.MainWindow.WindowState == WindowState.Normal || Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                if (restoreFromMinimized)
                {
                    if (vlcPlayer.MediaPlayer != null && vlcPlayer.MediaPlayer.Media != null)
                    {
                        // The position is saved before Stop so the player can seek back to it
                        // after the replay.
                        float nowPos = vlcPlayer.MediaPlayer.Position;
                        var state = vlcPlayer.MediaPlayer.State;
                        vlcPlayer.MediaPlayer.Stop();
                        vlcPlayer.MediaPlayer.Play();
                        if (!checkSuccessPlay())
                        {
                            MessageBox.Show(DPSecureApp.Resources.Resources.Msg_FileBroken);
                            RefreshBtn_Click(null, null);
                            restoreFromMinimized = false;
                            return;
                        }
                        vlcPlayer.MediaPlayer.Position = nowPos;
                        BtnPlayPauseVideo.IconData = FindResource("VideoPlay") as System.Windows.Media.Geometry;
                        vlcPlayer.MediaPlayer.Pause();
                        videoPlayTimer.Start();
                    }
                    restoreFromMinimized = false;
                }
            }
            else if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                restoreFromMinimized = true;
                if (vlcPlayer.MediaPlayer != null)

                {
                    if (vlcPlayer.MediaPlayer.State == VLCState.Playing)
                    {
                        BtnPlayPauseVideo.IconData = FindResource("VideoPlay") as System.Windows.Media.Geometry;
                        vlcPlayer.MediaPlayer.Pause();
                    }
                }
                videoPlayTimer.Stop();
            }
            else
            {
                restoreFromMinimized = false;
            }
        }

        /// <summary>
        /// Enables Reset while any filter is set: a start date, an end date, or keyword text of any
        /// kind, spaces included.
        /// </summary>
        private void keyWordSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (StartDatePicker.SelectedDate.HasValue || EndDatePicker.SelectedDate.HasValue || !String.IsNullOrEmpty(keyWordSearch.Text) || !String.IsNullOrWhiteSpace(keyWordSearch.Text))
                ResetBtn.IsEnabled = true;
            else
                ResetBtn.IsEnabled = false;
        }

        /// <summary>
        /// Same rule as for the keyword box, applied when either date changes.
        /// </summary>
        private void DatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (StartDatePicker.SelectedDate.HasValue || EndDatePicker.SelectedDate.HasValue || !String.IsNullOrEmpty(keyWordSearch.Text) || !String.IsNullOrWhiteSpace(keyWordSearch.Text))
                ResetBtn.IsEnabled = true;
            else
                ResetBtn.IsEnabled = false;

        }

        /// <summary>
        /// Handles a newly selected video row. If analysis is running the user must confirm; if
        /// they decline, the old selection is restored with this handler detached, so the restore
        /// does not run it again. On confirm, redaction mode is left and a running analysis is
        /// cancelled; with none running, the result lists are cleared here. The grid stays disabled
        /// while the video reloads and the cancelled worker finishes.
        /// </summary>
        private void DG_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DG.SelectedIndex > -1)
            {
                bool ans = true;
                if (VideoAnalyzeBackgroundWorker.IsBusy && !VideoAnalyzeBackgroundWorker.CancellationPending)
                {
                    ans = ShowStopVideoAnalyticDialog();
                }
                if (ans)
                {
                    if (isRedactionMode)
                    {
                        BtnCancelRedaction_Click(null, null);
                    }
                    // When a run is being cancelled, the lists are cleared by the cancelled branch
                    // of Predict_RunWorkerCompleted instead of here.
                    if (VideoAnalyzeBackgroundWorker.IsBusy)
                    {
                        VideoAnalyzeBackgroundWorker.CancelAsync();
                    }
                    else // No in progress
                    {
                        facePhotoList.Items.Clear();
                        platePhotoList.Items.Clear();
                        extractedFaceInfoList.Clear();
                        extractedPlateInfoList.Clear();
                        InitilalizeAnalyticState();
                    }
                    isOpenPlateDetect = global_var.PlateDetect;
                    TabLP.IsEnabled = isOpenPlateDetect;
                    // With plate detection off, the face tab is forced, since the plate tab is
                    // disabled.
                    TabFace.IsSelected = isOpenPlateDetect ? TabFace.IsSelected : true;
                    DG.IsEnabled = false;
                    int selectedIndex = DG.SelectedIndex;
                    currentVideoInfo = (VideoInfoTable)DG.SelectedItem;
                    // The bitmaps of the previous selections belong to the old video and are freed
                    // here.
                    if (currentFaceInfo != null)
                    {
                        currentFaceInfo.OriginImage.Dispose();
                        currentFaceInfo = null;
                    }
                    if (currentPlateInfo != null)
                    {
                        currentPlateInfo.OriginImage.Dispose();
                        currentPlateInfo = null;
                    }
                    previousSelectedIndex = selectedIndex;
                    bool reloadSuccessfully = this.ReloadVideo();
                    // Pumps the dispatcher until the cancelled worker finishes. Its completion
                    // handler runs on this same thread, so it can clear the old results before
                    // analysis is offered for the new video.
                    while (VideoAnalyzeBackgroundWorker.IsBusy)
                    {
                        DoEvents();
                    }
                    if (reloadSuccessfully)
                    {
                        StartAnalysisBtn.IsEnabled = true;
                    }
                    DG.IsEnabled = true;
                }
                else
                {
                    DG.SelectionChanged -= new SelectionChangedEventHandler(DG_SelectionChanged);
                    DG.SelectedIndex = previousSelectedIndex;
                    DG.SelectionChanged += new SelectionChangedEventHandler(DG_SelectionChanged);
                }
            }
            // Keeps the grid selection equal to previousSelectedIndex. A failed ReloadVideo sets
            // that index to -1, so this clears the selection and the handler runs again with
            // nothing selected.
            if (DG.SelectedIndex != previousSelectedIndex)
            {
                DG.SelectedIndex = previousSelectedIndex;
            }

        }
        /// <summary>
        /// Worker body. It prepares a cache folder named after the video file (without extension)
        /// under the videos folder of the application directory, with faces and license_plates
        /// subfolders, and loads or creates the progress record. It then walks model.GetRawFrame,
        /// passing each non-null frame to BuildPredictResults and disposing it, and checks for
        /// cancellation once per frame.
        /// </summary>
        private void Predict_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            string rootPath = AppDomain.CurrentDomain.BaseDirectory + "\\videos";
            lock (lockKey)
            {
                try
                {
                    // Cleared at the start so this run accepts results again after a cancelled run
                    // set it.
                    AnalyzeSrcChanged = false;
                    detectedVideoPath = (string)e.Argument;
                    model.videoPath = detectedVideoPath;
                    // Paired with CoverTabControl(false) at the end of Predict_RunWorkerCompleted.
                    DPSecureApp.Content.LoremIpsumList.CoverTabControl(true);
                    string _savePath = Path.Combine(rootPath, Path.GetFileNameWithoutExtension(detectedVideoPath));
                    if (!Directory.Exists(Path.Combine(_savePath, "faces")))
                    {
                        Directory.CreateDirectory(Path.Combine(_savePath, "faces"));
                    }
                    if (!Directory.Exists(Path.Combine(_savePath, "license_plates")))
                    {
                        Directory.CreateDirectory(Path.Combine(_savePath, "license_plates"));
                    }

                    string completeFile = Path.Combine(_savePath, "complete");
                    FileInfo fileInfo = new FileInfo(completeFile);

                    // A missing or empty "complete" file starts a fresh record.
                    completeState = File.Exists(completeFile) && fileInfo.Length > 0 ? ReadFromBinaryFile<Complete>(completeFile) : new Complete();
                    Dispatcher.Invoke(() =>
                    {
                        AnalyzeFaceProgressRing.IsActive = true;
                        AnalyzePlateProgressRing.IsActive = true;
                        VideoAnalyzingFace.Visibility = Visibility.Visible;
                        VideoAnalyzingPlate.Visibility = Visibility.Visible;
                    });

                    // Reporting 0 first resets the bar before any frame is read.
                    worker.ReportProgress(0);
                    double fps = 30;
                    double wait_time = 30;
                    double interval = 0;
                    double totalFrames = 0;
                    using (VideoCapture capture = new VideoCapture(detectedVideoPath))
                    {
                        fps = capture.Get(VideoCaptureProperties.Fps);
                        // Progress is measured against totalFrames / (fps / 2.3). Example: 30 fps
                        // gives 30 / 2.3 ≈ 13.04, and 900 frames then give an interval of about
                        // 69, so each item from GetRawFrame adds about 1.45 percent.
                        wait_time = fps / 2.3;
                        totalFrames = capture.Get(VideoCaptureProperties.FrameCount);
                    }

                    interval = totalFrames / wait_time;
                    completeState.EndFramePos = totalFrames;
                    double count = 0;
                    // The frames come from the model after model.videoPath is set above; null
                    // items still count toward progress.
                    foreach (var result in model.GetRawFrame())
                    {
                        if (worker.CancellationPending)
                        {
                            e.Cancel = true;
                            break;
                        }

                        if (result != null)
                        {
                            BuildPredictResults(result, _savePath, ref completeState);
                            result.Frame.Dispose();
                        }

                        count++;

                        int progressPercentage = (int)(count / interval * 100);
                        worker.ReportProgress(progressPercentage);
                    }
                    if (!worker.CancellationPending)
                    {
                        worker.ReportProgress(100);
                        // Adding fps puts the markers beyond the last frame position, so a later
                        // run on this video only reloads cached results. With plate detection off,
                        // the plate marker keeps its old value, so a later run with plates on
                        // still scans for them.
                        double prevFace = totalFrames + fps;
                        double prevPlate = isOpenPlateDetect ? totalFrames + fps : completeState.PlateLastFramePos;
                        completeState = new Complete
                        {
                            FaceLastFramePos = prevFace,
                            PlateLastFramePos = prevPlate,
                            EndFramePos = totalFrames,
                        };
                    }
                }
                catch (Exception) { throw; }
            }
        }

        /// <summary>
        /// Runs on the UI thread for each ReportProgress call.
        /// </summary>
        private void Predict_Progress(object sender, ProgressChangedEventArgs e)
        {
            this.detectProgress.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Handles one frame for each detector. The timestamp is framePos / fps with six decimals,
        /// used as the file-name prefix: frame 450 at 30 fps gives 15.000000. If cached files with
        /// that prefix load, the frame is not predicted again. Otherwise it is predicted only while
        /// that detector is unfinished and the frame is at or past its last recorded position. The
        /// markers then advance to this frame in a new Complete, which the caller sees through ref.
        /// </summary>
        private void BuildPredictResults(RawPredictResult input_frame, string videoPath, ref Complete completeState)
        {
            var _frame = input_frame.Frame;
            double framePos = input_frame.FramePos;
            double fps = input_frame.Fps;
            double timeStamp = 0;
            timeStamp = framePos * 1.0 / fps;
            double prevFace = completeState.FaceLastFramePos;
            double prevPlate = completeState.PlateLastFramePos;


            if (AnalyzeSrcChanged)
            {
                return;
            }

            bool isLoaded = false;
            string facesPath = Path.Combine(videoPath, "faces");
            // Any file name starting with the prefix counts, so one cached detection from this
            // frame is enough to load all of that frame's cached detections.
            if (Directory.Exists(facesPath) && Directory.EnumerateFiles(facesPath).Any(f => Path.GetFileName(f).StartsWith(timeStamp.ToString("F6"))))
            {
                isLoaded = this.LoadPredictResults(timeStamp, extractedFaceInfoList, facesPath);
            }

            if (!isLoaded && (!completeState.isFaceFinished) && framePos >= prevFace)
            {
                FacePredict(input_frame, facesPath);
            }

            if (isOpenPlateDetect)
            {
                isLoaded = false;
                string platesPath = Path.Combine(videoPath, "license_plates");
                if (Directory.Exists(platesPath) && Directory.EnumerateFiles(platesPath).Any(f => Path.GetFileName(f).StartsWith(timeStamp.ToString("F6"))))
                    isLoaded = this.LoadPredictResults(timeStamp, extractedPlateInfoList, platesPath);
                if (!isLoaded && (!completeState.isPlateFinished) && framePos >= prevPlate)
                {
                    LPPredict(input_frame, platesPath);
                }
            }

            // The record only moves forward: a frame behind both markers leaves it unchanged.
            if (prevFace < framePos || (isOpenPlateDetect && prevPlate < framePos))
            {
                prevFace = prevFace < framePos ? framePos : prevFace;
                if (isOpenPlateDetect)
                {
                    prevPlate = prevPlate < framePos ? framePos : prevPlate;
                }
                completeState = new Complete
                {
                    FaceLastFramePos = prevFace,
                    PlateLastFramePos = prevPlate,
                    EndFramePos = completeState.EndFramePos,
                };
            }

        }

        /// <summary>
        /// Runs the face model on one frame and turns each detection above Model.MIN_SCORE into a
        /// thumbnail. Output [1] holds four coordinates per detection, as fractions of height and
        /// width in y0, x0, y1, x1 order; [2] holds the scores; [3] holds the label ids. Example on
        /// a 1920 x 1080 frame: 0.1, 0.2, 0.5, 0.6 gives y0 108, x0 384, y1 540, x1 1152, so
        /// Rect(384, 108, 768, 432).
        /// </summary>
        private void FacePredict(RawPredictResult input_frame, string SavePath)
        {
            RawPredictResult result = model.PredictFace(input_frame);
            var raw_result = result.RawResult;
            double timeStamp = 0;
            timeStamp = result.FramePos * 1.0 / result.Fps;
            var scores = raw_result[2].AsIterator<float>();
            var boxes = raw_result[1].GetData<float>();
            var labels = np.squeeze(raw_result[3]).GetData<float>();
            for (int i = 0; i < scores.size; i++)
            {
                float score = scores.MoveNext();
                if (score > Model.MIN_SCORE)
                {
                    float y0 = boxes[i * 4] * result.Frame.Height;
                    float x0 = boxes[i * 4 + 1] * result.Frame.Width;
                    float y1 = boxes[i * 4 + 2] * result.Frame.Height;
                    float x1 = boxes[i * 4 + 3] * result.Frame.Width;

                    var label_name = "Null";
                    if (model.pbTxtItems != null)
                    {
                        // The label comes from pbTxtItems by id; with no item list it stays
                        // "Null", and with no matching id it becomes null.
                        label_name = model.pbTxtItems.items.Where(w => w.id == labels[i]).Select(s => s.display_name).FirstOrDefault();
                    }
                    var label_info = string.Format("{0}:{1}%", label_name, (int)(score * 100));
                    var box = new OpenCvSharp.Rect { X = (int)x0, Y = (int)y0, Width = (int)(x1 - x0), Height = (int)(y1 - y0) };
                    FacePredictResult resultFormat = new FacePredictResult()
                    {
                        Score = score,
                        Label = label_name,
                        BoxId = i,
                        TimeStamp = timeStamp,
                        Boundary = box,
                        FrameIndex = result.FramePos,
                    };

                    if (AnalyzeSrcChanged)
                    {
                        break;
                    }

                    // Crop creation returns null for results that are not a
                    // FormattedPredictResult; those are skipped, as are results equal to one
                    // already collected.
                    ExtractFrameInfo<FacePredictResult> imageData = CreateExtractFrameInfo<FacePredictResult>(resultFormat, result.Frame);
                    if (imageData == null)
                    {
                        continue;
                    }
                    else if (extractedFaceInfoList.Any(e => e.Result.Equals(imageData.Result)))
                    {
                        continue;
                    }
                    else
                    {
                        extractedFaceInfoList.Add(imageData);
                    }

                    // The cache file is named <timestamp F6>_<BoxId> in the faces folder, which is
                    // the prefix BuildPredictResults and LoadPredictResults search for.
                    WriteToBinaryFile<ExtractFrameInfo<FacePredictResult>>(Path.Combine(SavePath, imageData.Result.TimeStamp.ToString("F6")) + "_" + imageData.Result.BoxId, imageData);
                    // Invoke waits for the UI thread to add the thumbnail, keeping the list and
                    // the ListBox in the same order.
                    Dispatcher.Invoke(() =>
                    {
                        AddExtractedImage<FacePredictResult>(imageData);
                    });
                }
            }

        }

        /// <summary>
        /// Runs plate detection; if prediction throws, the message goes to the console and the
        /// frame yields no plates. For each returned index, the OCR text is kept only if it is
        /// non-empty, at most 10 characters long and free of the "#TS#" marker, and its box comes
        /// from the OCR result.
        /// </summary>
        private void LPPredict(RawPredictResult input_frame, string SavePath)
        {
            int[] Target_result = null;
            try
            {
                Target_result = model.PredictPlate(input_frame);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return;
            }

            double timeStamp = 0;
            timeStamp = input_frame.FramePos * 1.0 / input_frame.Fps;
            if (Target_result != null && Target_result.Length != 0)
            {
                foreach (var index in Target_result)
                {

                    var ocr_text = model.GetOCRResult(index, input_frame.Frame);
                    if (!string.IsNullOrEmpty(ocr_text.Item1) && ocr_text.Item1.Length <= 10 && !ocr_text.Item1.Contains("#TS#"))
                    {

                        LPPredictResult result = new LPPredictResult()
                        {
                            LicensePlate = ocr_text.Item1,
                            Boundary = new OpenCvSharp.Rect { X = ocr_text.Item2.X, Y = ocr_text.Item2.Y, Width = ocr_text.Item2.Width, Height = ocr_text.Item2.Height },
                            TimeStamp = timeStamp,
                            FrameIndex = input_frame.FramePos
                        };

                        if (AnalyzeSrcChanged)
                        {
                            break;
                        }

                        ExtractFrameInfo<LPPredictResult> imageData = CreateExtractFrameInfo<LPPredictResult>(result, input_frame.Frame);
                        if (imageData == null)
                        {
                            continue;
                        }
                        else if (extractedPlateInfoList.Any(e => e.Result.Equals(imageData.Result)))
                        {
                            continue;
                        }
                        else
                        {
                            extractedPlateInfoList.Add(imageData);
                        }
                        // The cache file is named <timestamp F6>_<plate text>; append is false, so
                        // a second write to the same name overwrites the first.
                        WriteToBinaryFile(Path.Combine(SavePath, imageData.Result.TimeStamp.ToString("F6")) + "_" + imageData.Result.LicensePlate, imageData, false);
                        Dispatcher.Invoke(() =>
                        {
                            AddExtractedImage<LPPredictResult>(imageData);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Deserializes every cached file for a timestamp into the list and the UI, skipping
        /// results already present and any path containing "complete". It returns false at the
        /// first file that cannot be read, keeping the files added before it, and
        /// BuildPredictResults may then predict the frame again. Otherwise it returns true.
        /// </summary>
        private bool LoadPredictResults<T>(double timeStamp, List<ExtractFrameInfo<T>> extractedList, string dataPath)
        {
            foreach (string s in Directory.EnumerateFiles(dataPath).Where(f => Path.GetFileName(f).StartsWith(timeStamp.ToString("F6")) && !f.Contains("complete")))
            {
                ExtractFrameInfo<T> imageData = ReadFromBinaryFile<ExtractFrameInfo<T>>(s);
                if (imageData != null)
                {
                    if (!extractedList.Any(e => e.Result.Equals(imageData.Result)))
                    {
                        extractedList.Add(imageData);
                        Dispatcher.Invoke(() => AddExtractedImage<T>(imageData));
                    }

                }
                else
                {
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Serializes one object with BinaryFormatter; Create mode replaces any existing file, and
        /// Append mode writes another serialized object after the existing bytes.
        /// </summary>
        public static void WriteToBinaryFile<T>(string filePath, T objectToWrite, bool append = false)
        {
            using (Stream stream = System.IO.File.Open(filePath, append ? FileMode.Append : FileMode.Create))
            {
                // Construct a BinaryFormatter and use it to serialize the data to the stream.
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(stream, objectToWrite);
            }
        }

        /// <summary>
        /// Reads one object written by WriteToBinaryFile. Any failure, such as an absent file or
        /// bytes that do not deserialize to T, is printed and returns default(T), which is null for
        /// reference types.
        /// </summary>
        public static T ReadFromBinaryFile<T>(string filePath)
        {
            try
            {
                using (Stream stream = System.IO.File.Open(filePath, FileMode.Open))
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    return (T)binaryFormatter.Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return default;
            }
        }
        /// <summary>
        /// Runs on the UI thread when the worker ends. An error only clears AnalyzeSrcChanged. A
        /// cancellation clears all results, writes the progress record so the next run resumes, and
        /// sets AnalyzeSrcChanged unless the panel was unloaded. A normal end shows the empty hint
        /// for any list with no items, writes the record, and tracks the video length and face
        /// count.
        /// </summary>
        private void Predict_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lock (lockKey)
            {
                string videoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "\\videos", Path.GetFileNameWithoutExtension(detectedVideoPath));
                if (e.Error != null)
                {
                    AnalyzeSrcChanged = false;
                }
                else if (e.Cancelled)
                {
                    extractedFaceInfoList.Clear();
                    extractedPlateInfoList.Clear();
                    facePhotoList.Items.Clear();
                    platePhotoList.Items.Clear();
                    InitilalizeAnalyticState();
                    // Saved even on cancel, so the next run on this video starts from the last
                    // processed frame.
                    WriteToBinaryFile<Complete>(Path.Combine(videoPath, "complete"), completeState);
                    if (!isUnloaded)
                    {
                        AnalyzeSrcChanged = true;
                    }
                }
                else
                {
                    AnalyzeSrcChanged = false;
                    if (facePhotoList.Items.Count == 0)
                    {
                        NoFaceText.Visibility = Visibility.Visible;
                    }
                    if (platePhotoList.Items.Count == 0)
                    {
                        NoPlateText.Visibility = Visibility.Visible;
                    }
                    WriteToBinaryFile<Complete>(Path.Combine(videoPath, "complete"), completeState);

                    // Length is in milliseconds; the tracked text is mm:ss, or 00:00 when there is
                    // no player.
                    var Videotime = TimeSpan.FromSeconds(0).ToString(@"mm\:ss");
                    if (vlcPlayer.MediaPlayer != null)
                    {
                        Videotime = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length).ToString(@"mm\:ss");
                    }
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.SmartDetectionAnalyze, Videotime, facePhotoList.Items.Count.ToString(), null);
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                    {
                        { TrackingClasses_GA4.EventParameter.Detection, "video_length: " +Videotime + ", num:" + facePhotoList.Items.Count.ToString() }
                    }, TrackingClasses_GA4.EventName.SmartDetection);
                }
            }
            // These run after the lock is released, for every outcome, removing the tab cover and
            // overlay and stopping all spinners.
            DPSecureApp.Content.LoremIpsumList.CoverTabControl(false);
            BlockGrid.Visibility = System.Windows.Visibility.Hidden;
            UserControlProgressRing.IsActive = false;
            AnalyzeFaceProgressRing.IsActive = false;
            AnalyzePlateProgressRing.IsActive = false;
            VideoAnalyzingFace.Visibility = Visibility.Hidden;
            VideoAnalyzingPlate.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Requests cancellation only once per run; the worker sees it at its next frame.
        /// </summary>
        private void CancelAnalyzeBackgroundWorker()
        {
            if (VideoAnalyzeBackgroundWorker.IsBusy && !VideoAnalyzeBackgroundWorker.CancellationPending)
            {
                VideoAnalyzeBackgroundWorker.CancelAsync();
            }
        }

        /// <summary>
        /// Crops the detection box out of the frame and stores it as JPEG bytes with an mm:ss time,
        /// so 75.5 s gives 01:15. The bitmaps are disposed once the bytes are made, and the
        /// BitmapSource is frozen before encoding. Results that are not a FormattedPredictResult
        /// give null.
        /// </summary>
        public ExtractFrameInfo<T> CreateExtractFrameInfo<T>(T res, Mat frame)
        {
            if (res is FormattedPredictResult fm_res)
            {
                // A Mat built from a frame and a Rect is a region view on the frame's pixels;
                // ToBitmap below copies them out.
                Mat crop = new Mat(frame, fm_res.Boundary);
                System.Drawing.Bitmap image = BitmapConverter.ToBitmap(crop);
                BitmapSource imageSource = ConvertBitmapToBitmapSource(image);
                crop.Dispose();
                imageSource.Freeze();
                ExtractFrameInfo<T> imageData = new ExtractFrameInfo<T>()
                {
                    ImageSource = BitmapToByte(imageSource),
                    TimeText = TimeSpan.FromSeconds(fm_res.TimeStamp).ToString(@"mm\:ss"),
                    Result = res
                };
                image.Dispose();
                return imageData;
            }
            return null;
        }

        /// <summary>
        /// Encodes at JPEG quality 100 into a memory stream and returns its bytes.
        /// </summary>
        private byte[] BitmapToByte(BitmapSource bitmapSource)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.QualityLevel = 100;
            byte[] imageData = new byte[0];
            MemoryStream ms = new MemoryStream();
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            encoder.Save(ms);
            imageData = ms.ToArray();
            ms.Close();
            return imageData;
        }

        /// <summary>
        /// Removes database entries whose URL is set but whose file does not exist; entries with an
        /// empty URL are kept.
        /// </summary>
        private void DeleteDBNotExistFiles()
        {
            List<VideoInfoTable> dataList = DatabaseMethod.getVideoInfoMembers();
            foreach (VideoInfoTable item in dataList)
            {
                if (!String.IsNullOrEmpty(item.URL) && !File.Exists(item.URL))
                {
                    //Delete items in DB that the files are not exists in the local folder.
                    DatabaseMethod.removeFile(item.URL);
                }
            }
        }

        /// <summary>
        /// Rebuilds DG from the database using the date range and keyword; the selected-row style
        /// is applied only when rows are found.
        /// </summary>
        private void FetchDataWithCondition()
        {
            DG.Items.Clear();
            currentVideoInfoTable = DatabaseMethod.getVideoInfoMembersToListWithConditions(StartDatePicker.SelectedDate, EndDatePicker.SelectedDate, keyWordSearch.Text);
            if (currentVideoInfoTable.Count > 0)
            {
                var rowStyle = new System.Windows.Style { TargetType = typeof(DataGridRow) };
                var rowTrigger = new Trigger { Property = DataGridRow.IsSelectedProperty, Value = true };
                rowTrigger.Setters.Add(new Setter(Control.BackgroundProperty, new BrushConverter().ConvertFrom("#8E8E93") as SolidColorBrush));
                rowStyle.Triggers.Add(rowTrigger);
                rowStyle.Setters.Add(new Setter(IsHitTestVisibleProperty, true));
                DG.RowStyle = rowStyle;
                DG.GridLinesVisibility = DataGridGridLinesVisibility.Horizontal;
                foreach (VideoInfoTable item in currentVideoInfoTable)
                {
                    AddNewItemsToGD(item);
                }
            }
        }
        /// <summary>
        /// Adds a grid row for a database entry whose upper-cased extension contains MOV, MP4 or
        /// AVI; any other extension is skipped. The type is appended to the shown name, GPS fields
        /// are blanked and the hash is upper-cased. Any exception while building the row skips that
        /// entry.
        /// </summary>
        private void AddNewItemsToGD(VideoInfoTable item)
        {
            try
            {
                string strLatitude = string.Empty;
                string strLongitude = string.Empty;
                string strType = string.Empty;
                string strExtension = Path.GetExtension(item.URL).ToUpper();
                if (strExtension.Contains("MOV"))
                {
                    strType = "MOV";
                }
                else if (strExtension.Contains("MP4"))
                {
                    strType = "MP4";
                }
                else if (strExtension.Contains("AVI"))
                {
                    strType = "AVI";
                }
                else
                {
                    return;
                }
                VideoInfoTable new_items = new VideoInfoTable
                {
                    FileName = item.FileName + "." + strType,
                    FileExtension = strExtension,
                    Type = strType,
                    UploadDate = item.UploadDate,
                    CreateDate = item.CreateDate,
                    Camera = item.Camera,
                    AgentID = item.AgentID,
                    GPSLatitude = strLatitude,
                    GPSLongitude = strLongitude,
                    SHA2 = item.SHA2.ToUpper(),
                    Category = item.Category,
                    Retention = item.Retention,
                    Description = item.Description,
                    URL = item.URL
                };
                DG.Items.Add(new_items);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Loads the current video into the player and leaves it paused at the start, with the
        /// timer running. Playback is started so length and frame rate become available, then the
        /// UI is set up and the player paused. Returns false when there is no video or no URL, or
        /// when the file never reaches Playing; in that case previousSelectedIndex becomes -1 so
        /// DG_SelectionChanged clears the selection.
        /// </summary>
        private bool ReloadVideo()
        {
            if (currentVideoInfo == null)
            {
                return false;
            }
            if (String.IsNullOrEmpty(currentVideoInfo.URL))
            {
                return false;
            }
            videoPlayTimer.Stop();
            if (vlcPlayer.MediaPlayer.IsPlaying)
            {
                vlcPlayer.MediaPlayer.Stop();
            }

            try
            {
                BtnPlayPauseVideo.IconData = FindResource("VideoPlay") as System.Windows.Media.Geometry;
                videoTimeProgressBar.Value = 0;
                using (var media = new Media(_libVLC, currentVideoInfo.URL))
                {
                    vlcPlayer.MediaPlayer.Play(media);   
                }
                if (!checkSuccessPlay())
                {
                    MessageBox.Show(DPSecureApp.Resources.Resources.Msg_FileBroken);
                    previousSelectedIndex = -1;
                    return false;
                }
                PlayerViewer.Visibility = System.Windows.Visibility.Visible;
                CanvasBlock.Visibility = System.Windows.Visibility.Visible;
                BtnPlayPauseVideo.IconData = FindResource("VideoPause") as System.Windows.Media.Geometry;
                var timeSpan = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length);
                this.SetProgressBarMaximum((timeSpan.Hours * 60 * 60 + timeSpan.Minutes * 60 + timeSpan.Seconds) * 1000 + timeSpan.Milliseconds);
                videoTimeProgressBar.Value = 0;

                // Total time as mm:ss; hours are not part of the text.
                totalVideoTimeText = timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");
                durationTimeText.Text = "00:00/" + totalVideoTimeText;
                BtnPlayPauseVideo.IconData = FindResource("VideoPlay") as System.Windows.Media.Geometry;
                vlcPlayer.MediaPlayer.Pause();
                videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000 / vlcPlayer.MediaPlayer.Fps);
                videoPlayTimer.Start();
                return true;
            }
            catch (Exception)
            {

            }
            return true;
        }
        /// <summary>
        /// Keeps the bar and time text in step with the player. When the player reaches Stopped or
        /// Ended, it reopens the same file and pauses at the start, so the next Play press starts
        /// from the beginning. While playing, the time text is refreshed. The bar is set from
        /// Position once more at the end so it reflects any reload.
        /// </summary>
        private void VideoPlayTimer_Tick(Object sender, EventArgs e)
        {
            videoTimeProgressBar.Value = vlcPlayer.MediaPlayer.Position * videoTimeProgressBar.Maximum;
            currentPlayerTime.Milliseconds = (int)Math.Round(videoTimeProgressBar.Value, MidpointRounding.AwayFromZero) % 1000;
            currentPlayerTime.Seconds = (int)((videoTimeProgressBar.Value / 1000) % 60);
            currentPlayerTime.Minutes = (int)((videoTimeProgressBar.Value / 1000 / 60) % 60);
            currentPlayerTime.Hours = (int)((videoTimeProgressBar.Value / 1000 / 60 / 60) % 60);
            currentPlayerTimeText = currentPlayerTime.Minutes.ToString("D2") + ":" + currentPlayerTime.Seconds.ToString("D2");
            if (vlcPlayer.MediaPlayer.State == VLCState.Stopped || vlcPlayer.MediaPlayer.State == VLCState.Ended)
            {
                BtnPlayPauseVideo.IconData = FindResource("VideoPlay") as System.Windows.Media.Geometry;
                videoTimeProgressBar.Value = 0;
                videoPlayTimer.Stop();
                using (var media = new Media(_libVLC, currentVideoInfo.URL))
                {
                    vlcPlayer.MediaPlayer.Play(media);
                }
                if (!checkSuccessPlay())
                {
                    return;
                }
                if (vlcPlayer.MediaPlayer.Fps != 0)
                {
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000 / vlcPlayer.MediaPlayer.Fps);
                }
                else
                {
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000);
                }
                BtnPlayPauseVideo.IconData = FindResource("VideoPlay") as System.Windows.Media.Geometry;
                vlcPlayer.MediaPlayer.Pause();
                videoPlayTimer.Start();
            }
            else if (vlcPlayer.MediaPlayer.State == VLCState.Playing)
            {
                durationTimeText.Text = currentPlayerTimeText + "/" + totalVideoTimeText;
            }
            videoTimeProgressBar.Value = vlcPlayer.MediaPlayer.Position * videoTimeProgressBar.Maximum;
        }

        /// <summary>
        /// Processes pending dispatcher work. A Background-priority callback that ends the nested
        /// frame is queued, so every higher-priority item already queued runs before PushFrame
        /// returns.
        /// </summary>
        public static void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Ends the nested frame pushed by DoEvents.
        /// </summary>
        private static Object ExitFrame(Object state)
        {
            ((DispatcherFrame)state).Continue = false;
            return null;
        }


        /// <summary>
        /// Waits for the player to reach Playing, sleeping 50 ms on the calling thread between
        /// checks. count grows by 50 per sleep and the wait fails once it exceeds 1000, so it gives
        /// up after 21 sleeps, about 1.05 s, or at once on Error. On failure the player is stopped
        /// and false is returned.
        /// </summary>
        private bool checkSuccessPlay()
        {
            int count = 0;
            while (vlcPlayer.MediaPlayer.State != VLCState.Playing)
            {
                if (vlcPlayer.MediaPlayer.State == VLCState.Error || count>1000)
                {
                    vlcPlayer.MediaPlayer.Stop();
                    return false;
                }
                Thread.Sleep(50);
                count += 50;
            }
            return true;
        }
        #endregion

        #region Install VC dependency packages Methods
        /// <summary>
        /// Modal prompt to install the bundled x64 runtime. OK disables both buttons, runs the
        /// installer from the VCRedistributable folder relative to the working directory, waits for
        /// it to exit, then checks the registry again and shows a failure dialog if the runtime is
        /// still absent. Cancel, or any exception, leaves isVCInstalled false.
        /// </summary>
        private void ShowVCx64InstallDialog()
        {
            DialogText content = new DialogText();
            content.MsgText.Text = DPSecureApp.Resources.Resources.strVideoAnalyticsVCInstall;

            var btn_OK = new Button() { Content = DPSecureApp.Resources.Resources.strVCInstallOK, Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as System.Windows.Style) };
            var btn_Cancel = new Button() { Content = DPSecureApp.Resources.Resources.strCancel, Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as System.Windows.Style) };
            ModernDialog dialogInfo = new ModernDialog
            {
                Title = DPSecureApp.Resources.Resources.str_info,
                Content = content,
                Buttons = new[] { btn_OK, btn_Cancel },
                SizeToContent = SizeToContent.WidthAndHeight
            };

            btn_OK.Click += (ss, ee) =>
            {
                try
                {
                    btn_OK.IsEnabled = false;
                    btn_Cancel.IsEnabled = false;
                    Process tProcess = new Process();
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.FileName = "VCRedistributable\\vcredist_x64.exe";

                    tProcess.StartInfo = psi;
                    tProcess.Start();
                    tProcess.WaitForExit();
                    dialogInfo.Close();
                    if (CheckVCx64InstalledVersion() == VCRedistNotInstall)
                    {
                        ShowInstallFailResult();
                        isVCInstalled = false;
                    }
                    else
                    {
                        isVCInstalled = true;
                    }
                }
                catch
                {
                    dialogInfo.Close();
                    ShowInstallFailResult();
                    isVCInstalled = false;
                }
            };
            btn_Cancel.Click += (ss, ee) =>
            {
                dialogInfo.DialogResult = false;
                dialogInfo.Close();
                isVCInstalled = false;
            };
            dialogInfo.Owner = System.Windows.Window.GetWindow(this);
            dialogInfo.ShowDialog();

        }
        /// <summary>
        /// Searches the installer dependency keys under HKLM for entries whose DisplayName contains
        /// both "2015-2022 Redistributable" and "x64", keeping the highest Version found according
        /// to IsUpgradeVCRequired. Entries without a name or version are skipped. Returns
        /// VCRedistNotInstall when nothing matches.
        /// </summary>
        private string CheckVCx64InstalledVersion()
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Dependencies");
            string installedVCx64Version = string.Empty;
            if (registryKey != null)
            {
                foreach (string subKeyName in registryKey.GetSubKeyNames())
                {
                    using (RegistryKey subKey = registryKey.OpenSubKey(subKeyName))
                    {
                        string subKeyDescription = subKey.GetValue("DisplayName") as string;
                        if (string.IsNullOrEmpty(subKeyDescription))
                        {
                            continue;
                        }
                        else
                        {
                            if (subKeyDescription.Contains("2015-2022 Redistributable") && subKeyDescription.Contains("x64"))
                            {
                                string subKeyVersion = subKey.GetValue("Version") as string;
                                if (string.IsNullOrEmpty(subKeyVersion))
                                {
                                    continue;
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(installedVCx64Version) || IsUpgradeVCRequired(subKeyVersion, installedVCx64Version))
                                    {
                                        installedVCx64Version = subKeyVersion;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (string.IsNullOrEmpty(installedVCx64Version))
            {
                installedVCx64Version = VCRedistNotInstall;
            }
            return installedVCx64Version;
        }
        /// <summary>
        /// Compares the ten parsed parts position by position and returns true at the first
        /// position where the part of newVersion is larger. Example: 14.40.1 against 14.38.2
        /// returns true at the second part.
        /// </summary>
        private bool IsUpgradeVCRequired(string newVersion, string curVersion)
        {
            int[] newVer = CaculateVCVer(newVersion);
            int[] curVer = CaculateVCVer(curVersion);
            for (int i = 0; i < 10; i++)
            {
                if (newVer[i] > curVer[i])
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Parses a dotted version into ten integers, with unused positions zero. Example: for
        /// "14.2.7" the loop reads 14 and 2 at the dots and the part after the last dot gives 7, so
        /// the result is [14, 2, 7, 0, ...]. A string with no dot, a non-numeric part or more than
        /// ten parts ends in the catch and gives all zeros.
        /// </summary>
        private int[] CaculateVCVer(string version)
        {
            int[] ver = new int[10];
            int iVerPart = 0;
            int iVerStart = 0;
            int iVerEnd = version.IndexOf(".");
            int i = 0;
            try
            {
                Array.Clear(ver, 0, ver.Length);
                do
                {
                    iVerPart = int.Parse(version.Substring(iVerStart, (iVerEnd - iVerStart)));
                    ver[i] = iVerPart;
                    i++;
                    iVerStart = iVerEnd + 1;
                    iVerEnd = version.IndexOf(".", iVerEnd + 1);
                }
                while (iVerEnd != -1);
                int iVerEndPart = version.LastIndexOf(".");
                iVerPart = int.Parse(version.Substring(iVerEndPart + 1));
                ver[i] = iVerPart;
            }
            catch
            {
                Array.Clear(ver, 0, ver.Length);
            }
            return ver;
        }
        /// <summary>
        /// Single-button error dialog shown when the runtime is still absent after the installer.
        /// </summary>
        private void ShowInstallFailResult()
        {
            DialogText content = new DialogText();
            content.MsgText.Text = DPSecureApp.Resources.Resources.strFail;

            var btn_OK = new Button() { Content = DPSecureApp.Resources.Resources.strOK, Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as System.Windows.Style) };
            ModernDialog dialogResult = new ModernDialog
            {
                Title = DPSecureApp.Resources.Resources.strError,
                Content = content,
                Buttons = new[] { btn_OK },
                SizeToContent = SizeToContent.WidthAndHeight
            };
            btn_OK.Click += (ss, ee) =>
            {
                dialogResult.Close();
                return;
            };
            dialogResult.ShowDialog();
        }
        #endregion

        #region Redact Methods
        /// <summary>
        /// Produces the redacted file in up to two ffmpeg stages. First, frames from model.Predict
        /// are blurred wherever a detection scores above Model.MIN_SCORE_REDACT, piped as BMP
        /// images to ffmpeg, and encoded at the source frame rate and video bitrate without audio.
        /// When audio is requested and the source has any, that output goes to an intermediate
        /// file. The audio is then extracted to a mono MP3 at the source bitrate and stream-copied
        /// with it into savePath.
        /// </summary>
        private async Task RunRedactAsync(DataForRedact data, IProgress<int> progress, CancellationToken ct, bool isAudioEnabled)
        {
            string filePath = Path.GetDirectoryName(currentVideoInfo.URL);
            string savePath = data.savePath;
            string tempAudioPath = Path.Combine(filePath, tempAudioName);
            string redactedVideoPath = Path.Combine(filePath, redactedVideoName);
            FFmpeg.NET.MetaData metaData = data.metaData;
            List<double> startFramePositions = data.startFramePositions;
            string ffmpegExMsg = String.Empty;
            ct.ThrowIfCancellationRequested();
            try
            {
                // Without an audio stage, the first pass writes the final file directly.
                string processedVideoPath = isAudioEnabled && metaData.AudioData != null ? redactedVideoPath : savePath;
                using (VideoCapture capture = new VideoCapture(currentVideoInfo.URL))
                using (Process pipeProcess = new Process())
                {
                    double totalFrames = capture.Get(VideoCaptureProperties.FrameCount);
                    double fps = capture.Fps;
                    string eOut = string.Empty;
                    pipeProcess.StartInfo.FileName = @"FFmpeg/ffmpeg.exe";
                    pipeProcess.StartInfo.Arguments = $"-hide_banner -loglevel error -f image2pipe -r {fps} -i pipe:.bmp -vb {metaData.VideoData.BitRateKbs}k -r {fps} -an -y {"\"" + processedVideoPath + "\""}";
                    pipeProcess.StartInfo.UseShellExecute = false;
                    pipeProcess.StartInfo.CreateNoWindow = true;
                    pipeProcess.StartInfo.RedirectStandardError = true;
                    pipeProcess.StartInfo.RedirectStandardInput = true;
                    pipeProcess.StartInfo.RedirectStandardOutput = true;
                    // Standard error is collected so a non-zero exit code can be reported with
                    // ffmpeg's own message.
                    pipeProcess.ErrorDataReceived += (sender, e) =>
                    {
                        eOut += e.Data;
                    };
                    pipeProcess.Start();
                    pipeProcess.BeginErrorReadLine();
                    foreach (RawPredictResult result in model.Predict(startFramePositions))
                    {
                        // Closing standard input lets ffmpeg finish before the cancellation
                        // exception leaves the method.
                        if (ct.IsCancellationRequested)
                        {
                            pipeProcess.StandardInput.Close();
                            pipeProcess.WaitForExit();
                            ct.ThrowIfCancellationRequested();
                        }
                        NDArray[] raw_result = result.RawResult;
                        Mat frame = result.Frame;
                        // Progress is the frame position over the total: frame 450 of 900 reports
                        // 50.
                        int progressValue = (int)((result.FramePos / totalFrames) * 100);
                        if (raw_result != null)
                        {
                            NDIterator<float> scores = raw_result[2].AsIterator<float>();
                            var boxes = raw_result[1].GetData<float>();
                            NDArray labels = np.squeeze(raw_result[3]);
                            for (int i = 0; i < scores.size; i++)
                            {
                                float score = scores.MoveNext();
                                if (score > Model.MIN_SCORE_REDACT)
                                {
                                    // Same box layout as in FacePredict: fractions in y0, x0, y1,
                                    // x1 order, scaled by frame height and width.
                                    float y0 = boxes[i * 4] * frame.Height;
                                    float x0 = boxes[i * 4 + 1] * frame.Width;
                                    float y1 = boxes[i * 4 + 2] * frame.Height;
                                    float x1 = boxes[i * 4 + 3] * frame.Width;
                                    var box = new OpenCvSharp.Rect { X = (int)x0, Y = (int)y0, Width = (int)(x1 - x0), Height = (int)(y1 - y0) };
                                    VideoUtil.BlurConverter(frame, box);
                                }
                            }
                        }
                        // Each frame is disposed once its BMP bytes are written to the pipe.
                        using (frame)
                        using (MemoryStream memory = frame.ToMemoryStream(".bmp"))
                        {
                            memory.WriteTo(pipeProcess.StandardInput.BaseStream);
                        }
                        progress.Report(progressValue);
                    }
                    pipeProcess.StandardInput.Close();
                    pipeProcess.WaitForExit();
                    if (pipeProcess.ExitCode != 0)
                    {
                        throw new InvalidOperationException(eOut);
                    }
                }
                if (!isAudioEnabled || metaData.AudioData == null)
                {
                    return;
                }
                FFmpeg.NET.Engine ffmpeg = new FFmpeg.NET.Engine(@"FFmpeg/ffmpeg.exe");
                string arguments = string.Empty;
                // Subscribe to the error event.
                ffmpeg.Error += (ss, ee) =>
                {
                    ffmpegExMsg = ee.Exception.Message;
                };
                // Cancellation is checked before each ffmpeg run, so a cancelled export stops
                // between the stages.
                if (ct.IsCancellationRequested)
                {
                    ct.ThrowIfCancellationRequested();
                }
                // Handle extracting audio
                arguments = $"-i {"\"" + currentVideoInfo.URL + "\""} -f mp3 -ab {metaData.AudioData.BitRateKbs}k -ac 1 -vn {"\"" + tempAudioPath + "\""}";
                // The error handler stores the message; a non-empty message after the call fails
                // the export.
                await ffmpeg.ExecuteAsync(arguments, cancellationTokenSource.Token);
                if (ffmpegExMsg != string.Empty)
                {
                    throw new InvalidOperationException(ffmpegExMsg);
                }
                if (ct.IsCancellationRequested)
                {
                    ct.ThrowIfCancellationRequested();
                }
                // Handle mux video and audio
                arguments = $"-i {"\"" + processedVideoPath + "\""} -i {"\"" + tempAudioPath + "\""} -c copy {"\"" + savePath + "\""}";
                // -c copy joins the encoded video and the MP3 without re-encoding either.
                await ffmpeg.ExecuteAsync(arguments, cancellationTokenSource.Token);
                if (ffmpegExMsg != string.Empty)
                {
                    throw new InvalidOperationException(ffmpegExMsg);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success, failure and cancellation alike, so only savePath can remain
                // afterwards.
                Common.DeleteFile(redactedVideoPath);
                Common.DeleteFile(tempAudioPath);
            }
        }

        /// <summary>
        /// A Progress&lt;int&gt; created on the UI thread posts each report back to that thread, so
        /// this can set the bar directly.
        /// </summary>
        private void ReportRedactProgress(int value)
        {
            ExportProgressBar.Value = value;
        }


        /// <summary>
        /// Exports the selected faces as a new MP4 in the source folder, named from the current
        /// local time with a _Redacted suffix. AVI sources skip the audio question and are exported
        /// without audio. Metadata is read with FFmpeg.NET, the selected thumbnails give the frame
        /// positions, and RunRedactAsync runs on the thread pool with a fresh token. On success the
        /// file is hashed, inserted into DATA, added to the grid and tracked; a cancellation
        /// deletes the partial file without a message.
        /// </summary>
        private async void BtnStartRedaction_Click(object sender, RoutedEventArgs e)
        {
            string filePath = Path.GetDirectoryName(currentVideoInfo.URL);
            string InputExtension = Path.GetExtension(currentVideoInfo.URL).ToUpper();
            DateTime _exportTime = DateTime.Now;
            string saveFileName = _exportTime.ToString("yyyy_MMdd_HHmmss") + "_Redacted.MP4";
            string saveFilePath = Path.Combine(filePath, saveFileName);
            bool enableAudio = false;

            BtnStartRedaction.IsEnabled = false;
            if (InputExtension != ".AVI")
            {
                // ShowRemoveAudioDialog returns true only when the user chooses to keep the audio.
                enableAudio = ShowRemoveAudioDialog();
            }
            RedactionProgressPanel.Visibility = Visibility.Visible;
            ExportStatus.Text = DPSecureApp.Resources.Resources.strRedactProgress;
            BtnClearSelection.IsEnabled = false;
            facePhotoList.IsEnabled = false;
            try
            {
                MediaFile mediaFile = new MediaFile(currentVideoInfo.URL);
                var metaData = await new Engine(@"FFmpeg/ffmpeg.exe").GetMetaDataAsync(mediaFile);

                if (metaData == null)
                {
                    throw new Exception(DPSecureApp.Resources.Resources.strVideoMetaError);
                }
                DataForRedact data = new DataForRedact()
                {
                    savePath = saveFilePath,
                    startFramePositions = new List<double>(),
                    boxes = new List<OpenCvSharp.Rect>(),
                    metaData = metaData
                };
                foreach (PhotoGrid photoGrid in facePhotoList.SelectedItems)
                {
                    data.startFramePositions.Add(photoGrid.framePos);
                    data.boxes.Add(photoGrid.box);
                }
                var progressIndicator = new Progress<int>(ReportRedactProgress);

                // The previous export's token source is disposed before a new one is created.
                if (this.cancellationTokenSource != null)
                {
                    this.cancellationTokenSource.Dispose();
                }
                this.cancellationTokenSource = new CancellationTokenSource();
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                await Task.Run(() => this.RunRedactAsync(data, progressIndicator, cancellationTokenSource.Token, enableAudio));

                stopwatch.Stop();
                var ts = TimeSpan.FromMilliseconds(stopwatch.ElapsedMilliseconds);
                var times = ts.TotalSeconds;
                var timestring = String.Empty;
                ts = TimeSpan.FromMilliseconds(stopwatch.ElapsedMilliseconds);
                Console.WriteLine(ts.ToString(@"mm\:ss"));
                // Elapsed time is put into a bucket for tracking: 250 s gives "<3mins" and 400 s
                // gives ">=5mins".
                if (times >= 600)
                {
                    timestring = ">=10mins";
                }
                else if (times >= 300)
                {
                    timestring = ">=5mins";
                }
                else if (times >= 180)
                {
                    timestring = ">=3mins";
                }
                else
                {
                    timestring = "<3mins";
                }
                ts = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length);
                string Videotime = ts.ToString(@"mm\:ss");
                string SHA2_value = DPSecureApp.BackUpProc.Backup_Thread.computeSHA2(saveFilePath);
                var createTime = _exportTime.ToString("yyyy/MM/dd HH:mm:ss");
                // Same insert as for snapshots: quotes doubled in camera and path, and both dates
                // set to the export time.
                string query_data = "INSERT INTO DATA (FileName, Camera,AgentID,GPSLatitude,GPSLongitude, UploadDate, URL, Category, Description, Retention, SHA2, CreateDate) " +
            "VALUES ('" + Path.GetFileNameWithoutExtension(saveFileName) + "', '" + currentVideoInfo.Camera?.Replace("'", "''") + "', '', '', '', " +
            "'" + createTime + "', '" + saveFilePath.Replace("'", "''") + "', '', '', '', '" + SHA2_value + "', '" + createTime + "')  ";

                DB.SQLiteCmdExecution(global_var.DB_Name, query_data);

                VideoInfoTable new_items = new VideoInfoTable
                {
                    FileName = saveFileName,
                    FileExtension = Path.GetExtension(saveFileName),
                    Type = Path.GetExtension(saveFileName),
                    UploadDate = createTime,
                    CreateDate = createTime,
                    Camera = currentVideoInfo.Camera,
                    AgentID = String.Empty,
                    GPSLatitude = String.Empty,
                    GPSLongitude = String.Empty,
                    SHA2 = SHA2_value.ToUpper(),
                    Category = String.Empty,
                    Retention = String.Empty,
                    Description = String.Empty,
                    URL = saveFilePath
                };
                DG.Items.Add(new_items);
                ExportStatus.Text = DPSecureApp.Resources.Resources.strExportVideoOK;
                MsgDialog content = new MsgDialog();
                content.setResultIcon(true);
                content.finishButton_Click();
                content.MsgText.Text = DPSecureApp.Resources.Resources.strRedactionSuccess;

                var btn_OK = new Button() { Content = DPSecureApp.Resources.Resources.strConfirm, Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as System.Windows.Style) };
                ModernDialog ResultDialog = new ModernDialog
                {
                    Title = DPSecureApp.Resources.Resources.str_ExportVideo,
                    Content = content,
                    Buttons = new[] { btn_OK },
                    SizeToContent = SizeToContent.WidthAndHeight
                };
                btn_OK.Click += (s, evt) =>
                {
                    ResultDialog.Close();
                };
                ResultDialog.ShowDialog();
                global_var.Gtracker.trackEventAsync(TrackingClasses.Action.SD_Redaction, timestring + ", nums:" + data.startFramePositions.Count, Videotime, null);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { TrackingClasses_GA4.EventParameter.Redaction, timestring + ", nums:" + data.startFramePositions.Count + ", " + Videotime}
                }, TrackingClasses_GA4.EventName.SmartDetection);
            }
            catch (Exception ex)
            {
                // Only an exception of exactly this type counts as a user cancel.
                if (ex.GetType() == typeof(OperationCanceledException))
                {
                    Common.DeleteFile(saveFilePath);
                    return;
                }
                MessageBox.Show(DPSecureApp.Resources.Resources.strExportVideoError + "\n" + ex.Message);
                global_var.Gtracker.trackEventAsync(TrackingClasses.Action.SD_Redaction, TrackingClasses.Action.SD_Action_Fail, ex.Message);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { TrackingClasses_GA4.EventParameter.ExcSmartDetection, TrackingClasses_GA4.ExcSmartDetection.Redaction + " " + TrackingClasses_GA4.Setting.Fail + " " + ex.Message }
                }, TrackingClasses_GA4.EventName.Exception);
                return;
            }
            finally
            {
                // Controls disabled for the export are enabled again on every outcome.
                facePhotoList.IsEnabled = true;
                BtnStartRedaction.IsEnabled = true;
                BtnCancelRedaction.IsEnabled = true;
                BtnClearSelection.IsEnabled = true;
                RedactionProgressPanel.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Asks whether to stop the running analysis. Returns true only for the confirm button;
        /// closing the dialog any other way returns false.
        /// </summary>
        public bool ShowStopVideoAnalyticDialog()
        {
            MsgDialog content = new MsgDialog();
            content.waringButton_Click();
            content.MsgText.Text = DPSecureApp.Resources.Resources.strCancelAnalysis;

            var btn_Yes = new Button() { Content = DPSecureApp.Resources.Resources.strConfirm, Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as System.Windows.Style) };
            var btn_No = new Button() { Content = DPSecureApp.Resources.Resources.strCancel, Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as System.Windows.Style) };
            ModernDialog ResultDialog = new ModernDialog
            {
                Title = DPSecureApp.Resources.Resources.strWarning,
                Content = content,
                Buttons = new[] { btn_Yes, btn_No },
                SizeToContent = SizeToContent.WidthAndHeight
            };
            btn_Yes.Click += (ss, ee) =>
            {
                ResultDialog.DialogResult = true;
                ResultDialog.Close();
            };
            btn_No.Click += (ss, ee) =>
            {
                ResultDialog.DialogResult = false;
                ResultDialog.Close();
            };
            ResultDialog.ShowDialog();

            if (ResultDialog.DialogResult == null)
            {
                return false;
            }
            return (bool)ResultDialog.DialogResult;
        }
        /// <summary>
        /// Yes means remove the audio, so it returns false; No keeps the audio and returns true.
        /// Closing the dialog without either button also returns false. Each answer is tracked.
        /// </summary>
        private bool ShowRemoveAudioDialog()
        {
            bool enableAudio = false;
            MsgDialog content = new MsgDialog();
            content.setResultIcon(true);
            content.finishButton_Click();
            content.MsgText.Text = DPSecureApp.Resources.Resources.strRemoveAudio;

            var btn_Yes = new Button() { Content = DPSecureApp.Resources.Resources.strYes, Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as System.Windows.Style) };
            var btn_No = new Button() { Content = DPSecureApp.Resources.Resources.strNo, Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as System.Windows.Style) };
            ModernDialog disableAudioDialog = new ModernDialog
            {
                Title = DPSecureApp.Resources.Resources.str_ExportVideo,
                Content = content,
                Buttons = new[] { btn_Yes, btn_No },
                SizeToContent = SizeToContent.WidthAndHeight
            };
            // Check whether the yes button is checked.
            btn_Yes.Click += (s, evt) =>
            {
                enableAudio = false;
                global_var.Gtracker.trackEventAsync(TrackingClasses.Action.SD_Redaction, TrackingClasses.Action.SD_RemoveAudio, "True", null);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.RemoveAudio + " " + TrackingClasses_GA4.Setting.True }
                }, TrackingClasses_GA4.EventName.SmartDetection);
                disableAudioDialog.Close();

            };
            // Check whether the no button is checked.
            btn_No.Click += (s, evt) =>
            {

                enableAudio = true;
                global_var.Gtracker.trackEventAsync(TrackingClasses.Action.SD_Redaction, TrackingClasses.Action.SD_RemoveAudio, "False", null);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.RemoveAudio + " " + TrackingClasses_GA4.Setting.False }
                }, TrackingClasses_GA4.EventName.SmartDetection);
                disableAudioDialog.Close();
            };
            disableAudioDialog.ShowDialog();
            return enableAudio;
        }

        /// <summary>
        /// Cancels a running export, if any, and leaves redaction mode; UnLoaded and
        /// DG_SelectionChanged call it with null arguments.
        /// </summary>
        private void BtnCancelRedaction_Click(object sender, RoutedEventArgs e)
        {
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
            }
            SetRedactMode(false);
        }

        /// <summary>
        /// Clears the redaction selection; PhotoListBox_SelectedIndexChanged then disables the
        /// export button.
        /// </summary>
        private void BtnClearSelection_Click(object sender, RoutedEventArgs e)
        {
            facePhotoList.UnselectAll();
        }

        #endregion
        /// <summary>
        /// Serves the start buttons on both tabs: it swaps the hints to the waiting-for-selection
        /// text and starts the worker with the selected video's URL.
        /// </summary>
        private void StartAnalysisBtn_Click(object sender, RoutedEventArgs e)
        {
            StartAnalysisBtn.Visibility = Visibility.Collapsed;
            NoFaceText.Visibility = Visibility.Hidden;
            NoPlateText.Visibility = Visibility.Hidden;
            NoSelectedFaceText.Visibility = Visibility.Visible;
            NoSelectedLPText.Visibility = Visibility.Visible;
            VideoAnalyzeBackgroundWorker.RunWorkerAsync(currentVideoInfo.URL);
        }

        /// <summary>
        /// Hover border: white in redaction mode, accent blue otherwise.
        /// </summary>
        private void ListBoxItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is ListBoxItem item)
            {
                if (isRedactionMode)
                {
                    item.BorderBrush = Brushes.White;
                    
                }
                else
                {
                    item.BorderBrush = (MediaBrush)new BrushConverter().ConvertFrom("#007AFF");
                }
            }
        }

        /// <summary>
        /// Restores the white border when the pointer leaves an unselected item outside redaction
        /// mode, so the selected item keeps its highlight.
        /// </summary>
        private void ListBoxItem_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is ListBoxItem item)
            {
                if (!isRedactionMode && !item.IsSelected)
                {
                    item.BorderBrush = Brushes.White;
                }

            }
        }
        private void ListBoxItem_Unselected(object sender, RoutedEventArgs e)
        {
            if (sender is ListBoxItem item)
            {
                if (!isRedactionMode)
                {
                    item.BorderBrush = Brushes.White;
                }
            }

        }
        /// <summary>
        /// Attached both as a Selected handler and as a PreviewMouseLeftButtonDown handler in the
        /// item styles. A length of -1 means no media is loaded, so nothing happens. Otherwise the
        /// item is highlighted, the matching detail view is filled, playback pauses, and the still
        /// frame replaces the live view.
        /// </summary>
        private void ListBoxItem_Selected(object sender, RoutedEventArgs e)
        {
            if (sender is ListBoxItem item)
            {
                if (vlcPlayer.MediaPlayer.Length == -1)
                {
                    return;
                }
                else if (item.DataContext is PhotoGrid)
                {
                    if (isRedactionMode)
                    {
                        item.BorderBrush = Brushes.White;
                    }
                    else
                    {
                        item.BorderBrush = (MediaBrush)new BrushConverter().ConvertFrom("#007AFF");
                    }
                    this.FaceBoxItem_Selected(item.DataContext as PhotoGrid);
                }
                else if (item.Content is LPPhotoGrid)
                {
                    item.BorderBrush = (MediaBrush)new BrushConverter().ConvertFrom("#007AFF");
                    this.PlateBoxItem_Selected(item.DataContext as LPPhotoGrid);
                }
                if (vlcPlayer.MediaPlayer.State == VLCState.Playing)
                {
                    BtnPlayPauseVideo.IconData = FindResource("VideoPlay") as System.Windows.Media.Geometry;
                    vlcPlayer.MediaPlayer.Pause();
                }
                ImageBox.Visibility = System.Windows.Visibility.Visible;
                PlayerViewer.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Shows a face detection. It seeks the player to the detection's time, looks up its entry
        /// by the one-based index, and shows the crop and details. It then reads the detection's
        /// frame from the file with a separate capture and draws a 2-pixel aqua box. The annotated
        /// frame becomes both ImageBox's image and OriginImage, which snapshots save. Exceptions
        /// are written to the console.
        /// </summary>
        private void FaceBoxItem_Selected(PhotoGrid photoGrid)
        {
            try
            {
                // Frees the bitmap of the previously shown detection before it is replaced below.
                if (currentFaceInfo != null)
                {
                    currentFaceInfo.OriginImage.Dispose();
                }

                string timeStampText = photoGrid.FrameTime.Text;

                this.SetVideoPosByTimeText(timeStampText);

                currentFaceInfo = extractedFaceInfoList[photoGrid.index - 1];
                CroppedFrame.Source = ByteToBitmap(currentFaceInfo.ImageSource);
                DisplayImageInfo();
                using (VideoCapture capture = new VideoCapture(currentVideoInfo.URL))
                {
                    Mat frame = new Mat();
                    capture.Set(VideoCaptureProperties.PosFrames, photoGrid.framePos);
                    capture.Read(frame);
                    Cv2.Rectangle(frame, currentFaceInfo.Result.Boundary, OpenCvSharp.Scalar.Aqua, 2);

                    System.Drawing.Bitmap bitmap = BitmapConverter.ToBitmap(frame);
                    BitmapSource bitmapSource = ConvertBitmapToBitmapSource(bitmap);
                    bitmap.Dispose();

                    ImageBox.Source = bitmapSource;
                    currentFaceInfo.OriginImage = BitmapConverter.ToBitmap(frame);
                    frame.Dispose();
                }
                NoSelectedFaceText.Visibility = Visibility.Hidden;

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Plate counterpart of FaceBoxItem_Selected, using the plate list and the plate detail
        /// panel.
        /// </summary>
        private void PlateBoxItem_Selected(LPPhotoGrid photoGrid)
        {
            try
            {
                if (currentPlateInfo != null)
                {
                    currentPlateInfo.OriginImage.Dispose();
                }

                string timeStampText = photoGrid.FrameTime.Text;
                this.SetVideoPosByTimeText(timeStampText);

                currentPlateInfo = extractedPlateInfoList[photoGrid.index - 1];
                LPCroppedFrame.Source = ByteToBitmap(currentPlateInfo.ImageSource);
                DisplayImageInfo();
                using (VideoCapture capture = new VideoCapture(currentVideoInfo.URL))
                {
                    Mat frame = new Mat();
                    capture.Set(VideoCaptureProperties.PosFrames, photoGrid.framePos);
                    capture.Read(frame);
                    Cv2.Rectangle(frame, currentPlateInfo.Result.Boundary, OpenCvSharp.Scalar.Aqua, 2);

                    System.Drawing.Bitmap bitmap = BitmapConverter.ToBitmap(frame);
                    BitmapSource bitmapSource = ConvertBitmapToBitmapSource(bitmap);
                    bitmap.Dispose();
                    ImageBox.Source = bitmapSource;
                    currentPlateInfo.OriginImage = BitmapConverter.ToBitmap(frame);
                    frame.Dispose();
                }
                NoSelectedLPText.Visibility = Visibility.Hidden;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// SelectionChanged bubbles up from the lists and grid inside the tabs, so only events
        /// raised by the TabControl itself are handled. When both tabs have a shown detection,
        /// switching tabs shows that tab's annotated frame again, seeks to its time and pauses.
        /// </summary>
        private void AnalyticsTab_SelectionChangeed(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is System.Windows.Controls.TabControl)
            {
                System.Drawing.Bitmap displayedFrame = null;
                string timeStampText = null;
                if (currentFaceInfo != null && currentPlateInfo != null)
                {

                    if (TabFace.IsSelected)
                    {
                        displayedFrame = currentFaceInfo.OriginImage;
                        timeStampText = currentFaceInfo.TimeText;
                    }
                    else
                    {
                        displayedFrame = currentPlateInfo.OriginImage;
                        timeStampText = currentPlateInfo.TimeText;
                    }

                    BitmapSource bitmapSource = ConvertBitmapToBitmapSource(displayedFrame);
                    ImageBox.Source = bitmapSource;
                    this.SetVideoPosByTimeText(timeStampText);
                    if (vlcPlayer.MediaPlayer.State == VLCState.Playing)
                    {
                        BtnPlayPauseVideo.IconData = FindResource("VideoPlay") as System.Windows.Media.Geometry;
                        vlcPlayer.MediaPlayer.Pause();
                    }
                    ImageBox.Visibility = System.Windows.Visibility.Visible;
                    PlayerViewer.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// GetHbitmap creates a GDI bitmap that WPF copies from; DeleteObject frees it once the
        /// BitmapSource exists.
        /// </summary>
        private BitmapSource ConvertBitmapToBitmapSource(System.Drawing.Bitmap bitmatImg)
        {
            IntPtr hBitmap = bitmatImg.GetHbitmap();
            BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(bitmatImg.Width, bitmatImg.Height));
            DeleteObject(hBitmap);
            return bitmapSource;
        }

        /// <summary>
        /// Decodes JPEG bytes into a frozen BitmapImage; OnLoad reads the whole stream during
        /// EndInit so the stream can be closed right after, and freezing allows use across threads.
        /// Null or empty input returns null.
        /// </summary>
        private static BitmapImage ByteToBitmap(byte[] imageData)
        {
            if (imageData == null || imageData.Length == 0) return null;
            var image = new BitmapImage();
            using (var mem = new MemoryStream(imageData))
            {
                mem.Position = 0;
                image.BeginInit();
                image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = null;
                image.StreamSource = mem;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }
    }
}
