/*
 * Plays one clip from the panel's video list in a maximized window, with a LibVLC player, a seek
 * bar, a 16-column strip of extracted frames and buttons to step to the previous or next clip. The
 * panel passes in the clip list, the selected index, a start position and the frame list. Once the
 * window has rendered, the clip is started and seeked, and a DispatcherTimer keeps the bar and
 * time text in step with the player. A BackgroundWorker fills the frame strip as frames arrive,
 * and it is restarted whenever the panel raises its status event. Switching clips and closing the
 * window both report the current path and position back through DataEventHandler; closing also
 * disposes the player objects.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DPSecureApp.Pages.FileManager;
using DPSecureApp.Pages.FileManage;
using System.Windows.Threading;
using DPSecureApp.BackUpProc;
using System.Linq;
using System.Resources;
using System.Data.SQLite;
using Newtonsoft.Json;
using static DPSecureApp.Pages.VideoAnalytics.VideoAnalyticsPanel;
using LibVLCSharp.Shared;
using LibVLCSharp.WPF;

namespace DPSecureApp.Pages.VideoAnalytics
{
    /// <summary>
    /// Interaction logic for FullScreenContent.xaml
    /// </summary>
    public partial class FullScreenContent : UserControl
    {
        /// <summary>
        /// Database helper, used here to delete the rows of clips whose file no longer exists on
        /// disk.
        /// </summary>
        DatabaseStructure DB = new DatabaseStructure();
        /// <summary>
        /// Number of thumbnail columns in the frame strip; selectRange always spans this many
        /// indices.
        /// </summary>
        private int imgGalleryCount = 16;
        private PlayingTimeSpan currentPlayerTime;
        private string currentPlayerTimeText;
        private string totalVideoTimeText;
        /// <summary>
        /// Window of indices into objImageDataList shown in the strip, starting at 0..15; the
        /// gallery buttons slide it by one in either direction.
        /// </summary>
        private SelectRange selectRange;
        /// <summary>
        /// Ticks on the UI thread to copy player state into the seek bar and time text; its
        /// interval is derived from the clip's frame rate when playback is restarted.
        /// </summary>
        private DispatcherTimer videoPlayTimer;
        private string selectFilePath;
        private string selectFileName;
        /// <summary>
        /// Player position as a fraction from 0 to 1 of the clip, as LibVLC's Position uses it; it
        /// is taken from the panel and reset to 0 when the clip changes.
        /// </summary>
        private float currentPlayerPos;
        private List<VideoInfoTable> dataList;
        private int selectedIndex;
        /// <summary>
        /// The caller's list object is stored, so frames the panel adds to it later become visible
        /// to the thumbnail worker.
        /// </summary>
        private List<ExtractFrameInfo<FacePredictResult>> objImageDataList;
        private BackgroundWorker UpdateThumbnailsWorker = new BackgroundWorker();
        /// <summary>
        /// When true, VideoPlayer_ChangeSrc stops the old clip but does not start the new one.
        /// </summary>
        private bool isVlcStopFailed;
        /// <summary>
        /// Both flags are set by DataReceiver from the panel's status arguments and cleared when
        /// the worker starts; isPredictStop also ends the worker loop.
        /// </summary>
        private bool isVideoSrcChanged;
        private bool isPredictStop;

        private LibVLC _libVLC;
        private LibVLCSharp.Shared.MediaPlayer _mediaPlayer;
        private VideoAnalyticsPanel parent;
        /// <summary>
        /// Set to true once the rendered window has found its file, and back to false on Unloaded.
        /// </summary>
        public static bool isOpen;

        /// <summary>
        /// Raised toward the panel with DataEventArgs holding the path and position, plus the index
        /// when the clip is switched.
        /// </summary>
        public event EventHandler DataEventHandler;

        /// <summary>
        /// comboboxIndex must be a valid index into dataTable, since the path and name of that
        /// entry are read before anything else. LibVLC objects are created here, but playback only
        /// begins in FullScreenContent_Rendered.
        /// </summary>
        public FullScreenContent(VideoAnalyticsPanel parent, float currentPlayerPos,
            int comboboxIndex, ref List<VideoInfoTable> dataTable, ref List<ExtractFrameInfo<FacePredictResult>> objImageDataList)
        {
            InitializeComponent();

            selectFilePath = dataTable[comboboxIndex].URL;
            selectFileName = dataTable[comboboxIndex].FileName;
            this.currentPlayerPos = currentPlayerPos;
            dataList = dataTable;
            selectedIndex = comboboxIndex;
            this.objImageDataList = objImageDataList;
            this.parent = parent;

            selectRange = new SelectRange
            {
                Start = 0,
                End = imgGalleryCount - 1
            };

            currentPlayerTime = new PlayingTimeSpan();
            videoPlayTimer = new DispatcherTimer();

            // This subscription is removed again in FullScreenContent_Closing.
            parent.DataEventHandler += new EventHandler(DataReceiver);
            UpdateThumbnailsWorker.WorkerSupportsCancellation = true;
            UpdateThumbnailsWorker.DoWork += UpdateThumbnails_DoWork;
            UpdateThumbnailsWorker.RunWorkerCompleted += UpdateThumbnails_RunWorkerCompleted;

            // LibVLCSharp needs Core.Initialize to load its native libraries before a LibVLC
            // instance can be created.
            Core.Initialize();
            _libVLC = new LibVLC();
            _mediaPlayer = new LibVLCSharp.Shared.MediaPlayer(_libVLC);
            vlcPlayer.MediaPlayer = _mediaPlayer;
        }

        /// <summary>
        /// Expects AnalyzeStatusEventArgs; any other argument type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        private void DataReceiver(object sender, EventArgs e)
        {
            isVideoSrcChanged = ((AnalyzeStatusEventArgs)e).isSrcChanged;
            isPredictStop = ((AnalyzeStatusEventArgs)e).isStopped;
            if (isVideoSrcChanged || isPredictStop)
            {
                // RunWorkerAsync throws on a busy worker, so a running worker is left alone; it
                // already picks up new frames as the list grows.
                if (!UpdateThumbnailsWorker.IsBusy)
                {
                    UpdateThumbnailsWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Hooks the host window's events and maximizes it; the real start-up work waits for
        /// ContentRendered.
        /// </summary>
        private void FullScreenContent_Loaded(object sender, EventArgs e)
        {
            Window.GetWindow(this).Title = "";
            Window.GetWindow(this).Closing += FullScreenContent_Closing;
            Window.GetWindow(this).Closed += FullScreenContent_Closed;
            Window.GetWindow(this).SizeChanged += FullScreenContent_SizeChanged;
            Window.GetWindow(this).ContentRendered += FullScreenContent_Rendered;
            Window.GetWindow(this).WindowState = WindowState.Maximized;
        }

        private void FullScreenContent_Unloaded(object sender, EventArgs e)
        {
            isOpen = false;
        }

        /// <summary>
        /// Runs once the window has drawn: it sets the clip buttons, handles a missing file, then
        /// plays, seeks and starts the worker and timer.
        /// </summary>
        private void FullScreenContent_Rendered(object sender, EventArgs e)
        {
            ShowSelectVideoBtn();

            // The file is gone, so its database rows are removed. Single quotes are doubled to
            // keep the path inside the SQL literal, e.g. C:\a'b.mp4 becomes C:\a''b.mp4.
            if (!File.Exists(selectFilePath))
            {
                string deleteQuery = "DELETE FROM " + global_var.DATA_TABLE + " WHERE URL = '" + selectFilePath.Replace("'", "''") + "'";
                DB.SQLiteCmdExecution(global_var.DB_Name, deleteQuery);
                DialogText content = new DialogText();
                content.MsgText.Text = DPSecureApp.Resources.Resources.Msg_FileDeleted;
                ModernDialog dialogError = new ModernDialog
                {
                    Title = DPSecureApp.Resources.Resources.strError,
                    Content = content,
                    SizeToContent = SizeToContent.WidthAndHeight
                };
                Button btnOk = new Button { Content = FindResource("strOK"), Style = new Style(typeof(Button), FindResource("PawButton") as Style) };
                dialogError.Buttons = new Button[] { btnOk };
                btnOk.Click += (ss, ee) => { dialogError.Close(); };
                dialogError.Owner = Window.GetWindow(this);
                dialogError.ShowDialog();
                return;
            }

            isOpen = true;
            string fileExtension = Path.GetExtension(selectFilePath).ToUpper();
            // Only .MOV and .MP4 are played, compared in upper case; any other extension leaves
            // the player idle.
            if (fileExtension == ".MOV" || fileExtension == ".MP4")
            {
                VideoTitle.Text = selectFileName;
                Console.WriteLine(selectFilePath);
                using (var media = new Media(_libVLC, selectFilePath))
                {
                    vlcPlayer.MediaPlayer.Play(media);
                }

                vlcPlayer.Visibility = Visibility.Visible;

                // Polls every 50 ms until the state is Playing. It gives up on Error, or once
                // stopTime exceeds 1000, which is after the 21st sleep (about 1.05 s).
                int stopTime = 0;
                while (vlcPlayer.MediaPlayer.State != VLCState.Playing)
                {
                    if (vlcPlayer.MediaPlayer.State == VLCState.Error || stopTime > 1000)
                    {
                        DisableButtons();
                        DialogText content = new DialogText();
                        content.MsgText.Text = DPSecureApp.Resources.Resources.Msg_FileBroken;
                        ModernDialog dialogError = new ModernDialog
                        {
                            Title = DPSecureApp.Resources.Resources.strError,
                            Content = content,
                            SizeToContent = SizeToContent.WidthAndHeight
                        };
                        Button btnOk = new Button { Content = FindResource("strOK"), Style = new Style(typeof(Button), FindResource("PawButton") as Style) };
                        dialogError.Buttons = new Button[] { btnOk };
                        btnOk.Click += (ss, ee) => { dialogError.Close(); };
                        dialogError.Owner = Window.GetWindow(this);
                        dialogError.ShowDialog();
                        return;
                    }
                    Thread.Sleep(50);
                    stopTime += 50;
                }

                // Length is in milliseconds, so the bar's Value and Maximum are milliseconds too.
                SetProgressBarMaximum(vlcPlayer.MediaPlayer.Length);

                // The panel's position is applied only after playback has started.
                vlcPlayer.MediaPlayer.Position = currentPlayerPos;

                BtnPlayPauseVideo.IconData = (Geometry)FindResource("VideoPause");

                // Starts filling the thumbnail strip from the first frames of objImageDataList.
                UpdateThumbnailsWorker.RunWorkerAsync();

                videoPlayTimer.Tick += VideoPlayTimer_Tick;
                videoPlayTimer.Start();
            }
        }

        /// <summary>
        /// Length is -1 when unknown. A fallback maximum of 1 keeps the seek handlers, which divide
        /// by Maximum, away from zero or negative divisors.
        /// </summary>
        private void SetProgressBarMaximum(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value) || value <= 0)
            {
                videoTimeProgressBar.Maximum = 1d;
                return;
            }

            videoTimeProgressBar.Maximum = value;
        }

        /// <summary>
        /// Shuts down in order: stop the worker, report the final position, stop and dispose the
        /// player, unhook the panel, stop the timer.
        /// </summary>
        private void FullScreenContent_Closing(object sender, CancelEventArgs e)
        {
            // Unhooked before cancelling, so a cancellation that finishes after closing does not
            // clear the grid, notify the panel or touch the buttons.
            UpdateThumbnailsWorker.RunWorkerCompleted -= UpdateThumbnails_RunWorkerCompleted;
            if (UpdateThumbnailsWorker.IsBusy)
            {
                UpdateThumbnailsWorker.CancelAsync();
            }
            // The position is read from the player before it is stopped, so the panel can resume
            // from the same point.
            DataEventArgs argument = new DataEventArgs()
            {
                currentVideoPath = selectFilePath,
                currentPlayerPos = vlcPlayer.MediaPlayer.Position
            };
            DataEventHandler.Invoke(this, argument);
            vlcPlayer.MediaPlayer.Stop();
            // The view is disposed first, then the player, then the LibVLC instance the player was
            // created from.
            vlcPlayer.Dispose();
            _mediaPlayer.Dispose();
            _libVLC.Dispose();
            parent.DataEventHandler -= DataReceiver;

            videoPlayTimer.Stop();
        }

        private void FullScreenContent_Closed(object sender, EventArgs e) { }

        /// <summary>
        /// The free height is the control's height minus the control bar, the title and the
        /// thumbnail strip. The player gets that height and 16/9 of it as width, e.g. 1080 - 100 -
        /// 40 - 160 = 780 gives a 780 x 1386.7 box. Both window states use the same sizing.
        /// </summary>
        private void FullScreenContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Window.GetWindow(this).WindowState == WindowState.Maximized)
            {
                PlayerBorder.Height = (RenderSize.Height - VideoPlayControlGrid.ActualHeight - VideoTitleGrid.ActualHeight - ThumbnailsControlContainer.ActualHeight) / 9 * 9;
                PlayerBorder.Width = (RenderSize.Height - VideoPlayControlGrid.ActualHeight - VideoTitleGrid.ActualHeight - ThumbnailsControlContainer.ActualHeight) / 9 * 16;
            }
            else
            {
                PlayerBorder.Height = (RenderSize.Height - VideoPlayControlGrid.ActualHeight - VideoTitleGrid.ActualHeight - ThumbnailsControlContainer.ActualHeight) / 9 * 9;
                PlayerBorder.Width = (RenderSize.Height - VideoPlayControlGrid.ActualHeight - VideoTitleGrid.ActualHeight - ThumbnailsControlContainer.ActualHeight) / 9 * 16; ;
            }
        }

        /// <summary>
        /// Toggles on the player's state: Playing pauses, Paused resumes, and Stopped reloads the
        /// clip from its start.
        /// </summary>
        private void BtnPlayPauseVideo_Click(object sender, EventArgs e)
        {
            if (vlcPlayer.MediaPlayer.State == VLCState.Playing)
            {
                BtnPlayPauseVideo.IconData = (Geometry)FindResource("VideoPlay");
                vlcPlayer.MediaPlayer.Pause();
            }
            else if (vlcPlayer.MediaPlayer.State == VLCState.Paused)
            {
                // The path test matches .MOV or .MP4 anywhere in the upper-cased path, not only at
                // the end.
                if (selectFilePath.ToUpper().Contains(".MOV") || selectFilePath.ToUpper().Contains(".MP4"))
                {
                    imageViewer.Visibility = Visibility.Hidden;
                    vlcPlayer.Visibility = Visibility.Visible;
                }

                BtnPlayPauseVideo.IconData = (Geometry)FindResource("VideoPause");
                vlcPlayer.MediaPlayer.Play();
            }
            else if (vlcPlayer.MediaPlayer.State == VLCState.Stopped)
            {
                // Same start-up as VideoPlayer_ChangeSrc: play, poll up to about 1.05 s for
                // Playing, and stop again on Error or timeout.
                using (var media = new Media(_libVLC, selectFilePath))
                {
                    vlcPlayer.MediaPlayer.Play(media);
                }

                int stopTime = 0;
                while (vlcPlayer.MediaPlayer.State != VLCState.Playing)
                {
                    if (vlcPlayer.MediaPlayer.State == VLCState.Error || stopTime > 1000)
                    {
                        vlcPlayer.MediaPlayer.Stop();
                        return;
                    }
                    Thread.Sleep(50);
                    stopTime += 50;
                }
                imageViewer.Visibility = Visibility.Hidden;
                vlcPlayer.Visibility = Visibility.Visible;

                BtnPlayPauseVideo.IconData = (Geometry)FindResource("VideoPause");

                TimeSpan time = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length);

                SetProgressBarMaximum(vlcPlayer.MediaPlayer.Length);
                videoTimeProgressBar.Value = 0;
                // One tick per frame, e.g. 25 fps gives 40 ms; a frame rate of 0 falls back to one
                // tick per second.
                if (vlcPlayer.MediaPlayer.Fps != 0)
                {
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000.0 / vlcPlayer.MediaPlayer.Fps);
                }
                else
                {
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000);
                }
                videoPlayTimer.Start();
            }
        }

        /// <summary>
        /// Drag-seek maps the pointer's X to bar units. For example, with a width of 800, a Maximum
        /// of 60000 and X at 200, Value becomes 15000 and the player position becomes 0.25.
        /// </summary>
        private void ProgressBar_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // Dragging only seeks while the pointer is between 0 and the bar's Width.
                if (e.GetPosition(videoTimeProgressBar).X >= 0 && e.GetPosition(videoTimeProgressBar).X <= videoTimeProgressBar.Width)
                {
                    double fWidth = videoTimeProgressBar.ActualWidth;
                    double fSource = videoTimeProgressBar.Maximum;
                    videoTimeProgressBar.Value = (fSource * e.GetPosition(videoTimeProgressBar).X) / fWidth;

                    double fTargetFile = videoTimeProgressBar.Value / fSource;
                    vlcPlayer.MediaPlayer.Position = (float)fTargetFile;

                    UpdateCurrentTimeText();
                    durationTimeText.Text = currentPlayerTimeText + "/" + totalVideoTimeText;
                }
            }
        }

        /// <summary>
        /// Applies the same X-to-position mapping as dragging, but on the first press, with no
        /// range test.
        /// </summary>
        private void ProgressBar_PreviewMouseDown(object sender, System.Windows.Input.MouseEventArgs e)
        {
            double fWidth = videoTimeProgressBar.ActualWidth;
            double fSource = videoTimeProgressBar.Maximum;
            videoTimeProgressBar.Value = (fSource * e.GetPosition(videoTimeProgressBar).X) / fWidth;

            double fTargetFile = videoTimeProgressBar.Value / fSource;
            vlcPlayer.MediaPlayer.Position = (float)fTargetFile;

            UpdateCurrentTimeText();
            durationTimeText.Text = currentPlayerTimeText + "/" + totalVideoTimeText;
        }

        private void BtnFullSizeExit_Click(object sender, EventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        private void BtnVideoVolume_Click(object sender, EventArgs e)
        {

        }

        private void BtnVideoVolume_Move(object sender, EventArgs e)
        {

        }

        private void VlcPlayer_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Each tick handles one of three states. Stopped or Ended rewinds the clip and leaves it
        /// paused; Paused keeps the timer alive; Playing copies position and time into the bar and
        /// text.
        /// </summary>
        private void VideoPlayTimer_Tick(object sender, EventArgs e)
        {
            // Shows the image viewer, then reloads the clip and waits for Playing so its length
            // and frame rate are known.
            if (vlcPlayer.MediaPlayer.State == VLCState.Stopped || vlcPlayer.MediaPlayer.State == VLCState.Ended)
            {
                imageViewer.Visibility = Visibility.Visible;
                vlcPlayer.Visibility = Visibility.Hidden;

                BtnPlayPauseVideo.IconData = (Geometry)FindResource("VideoPlay");
                videoTimeProgressBar.Value = 0;
                durationTimeText.Text = "00:00/" + totalVideoTimeText;

                videoPlayTimer.Stop();
                using (var media = new Media(_libVLC, selectFilePath))
                {
                    vlcPlayer.MediaPlayer.Play(media);
                }
                int stopTime = 0;
                while (vlcPlayer.MediaPlayer.State != VLCState.Playing)
                {
                    if (vlcPlayer.MediaPlayer.State == VLCState.Error || stopTime > 1000)
                    {
                        vlcPlayer.MediaPlayer.Stop();
                        return;
                    }
                    Thread.Sleep(50);
                    stopTime += 50;
                }

                if (vlcPlayer.MediaPlayer.Fps != 0)
                {
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000.0 / vlcPlayer.MediaPlayer.Fps);
                }
                else
                {
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000);
                }

                // Lets about 100 ms play before pausing, so the player sits paused near the start
                // instead of stopped. The next tick then takes the Paused branch.
                Thread.Sleep(100);
                vlcPlayer.MediaPlayer.Pause();

                vlcPlayer.Visibility = Visibility.Visible;
                videoPlayTimer.Start();
            }
            else if (vlcPlayer.MediaPlayer.State == VLCState.Paused)
            {
                if (!videoPlayTimer.IsEnabled)
                {
                    videoPlayTimer.Start();
                }
            }
            else if (vlcPlayer.MediaPlayer.State == VLCState.Playing)
            {
                // Position times Maximum gives milliseconds, e.g. 0.25 x 60000 = 15000.
                videoTimeProgressBar.Value = vlcPlayer.MediaPlayer.Position * videoTimeProgressBar.Maximum;

                TimeSpan time = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length);
                // Shows the total length as minutes:seconds, e.g. 95000 ms becomes "01:35".
                totalVideoTimeText = time.Minutes.ToString("D2") + ":" + time.Seconds.ToString("D2");

                UpdateCurrentTimeText();
                durationTimeText.Text = currentPlayerTimeText + "/" + totalVideoTimeText;
            }
        }

        /// <summary>
        /// Index bounds rely on ShowSelectVideoBtn, which hides Previous at index 0; the button
        /// pair is disabled for the duration of the switch.
        /// </summary>
        private void BtnPreviousVideo_Click(object sender, EventArgs e)
        {
            DisableButtons();
            // Lets the disabled buttons repaint before the blocking media reload.
            VideoAnalyticsPanel.DoEvents();

            selectedIndex--;
            ShowSelectVideoBtn();
            VideoPlayer_ChangeSrc();

            // A busy worker is cancelled instead, and UpdateThumbnails_RunWorkerCompleted then
            // clears the grid, notifies the panel and re-enables the buttons.
            if (UpdateThumbnailsWorker.IsBusy)
            {
                UpdateThumbnailsWorker.CancelAsync();
                return;
            }
            ExtractImgGrid.Children.Clear();
            SendUpdatedStatusToParent();
            EnableButtons();
        }

        /// <summary>
        /// Mirror of BtnPreviousVideo_Click; Next is hidden on the last index by
        /// ShowSelectVideoBtn.
        /// </summary>
        private void BtnNextVideo_Click(object sender, EventArgs e)
        {
            DisableButtons();
            VideoAnalyticsPanel.DoEvents();

            selectedIndex++;
            ShowSelectVideoBtn();
            VideoPlayer_ChangeSrc();

            if (UpdateThumbnailsWorker.IsBusy)
            {
                UpdateThumbnailsWorker.CancelAsync();
                return;
            }
            ExtractImgGrid.Children.Clear();
            SendUpdatedStatusToParent();
            EnableButtons();
        }

        /// <summary>
        /// After a clip switch currentPlayerPos is 0, so the panel receives the new index and path
        /// with a start position.
        /// </summary>
        private void SendUpdatedStatusToParent()
        {
            DataEventArgs argument = new DataEventArgs()
            {
                currentPlayerPos = currentPlayerPos,
                currentVideoPath = selectFilePath,
                comboboxIndex = selectedIndex
            };
            DataEventHandler.Invoke(this, argument);
        }

        /// <summary>
        /// Loads dataList[selectedIndex]. It resets the strip range and the time display, stops the
        /// old clip and, if the file exists, plays the new one. It returns false for a missing or
        /// unplayable file.
        /// </summary>
        private bool VideoPlayer_ChangeSrc()
        {
            selectFilePath = dataList[selectedIndex].URL;
            selectFileName = dataList[selectedIndex].FileName;
            currentPlayerPos = 0;
            selectRange.Start = 0;
            selectRange.End = imgGalleryCount - 1;
            BtnPhotoPageNext.Visibility = Visibility.Hidden;
            BtnPhotoPagePrevious.Visibility = Visibility.Hidden;

            VideoTitle.Text = selectFileName;
            vlcPlayer.Visibility = Visibility.Hidden;

            BtnPlayPauseVideo.IconData = (Geometry)FindResource("VideoPlay");
            videoTimeProgressBar.Value = 0;
            durationTimeText.Text = "00:00/00:00";
            videoPlayTimer.Stop();
            vlcPlayer.MediaPlayer.Stop();

            // Waits at most 500 ms for the old clip to report Stopped before the new media is
            // loaded.
            SpinWait.SpinUntil(() => vlcPlayer.MediaPlayer.State == VLCState.Stopped, 500);

            // Same handling as on first render: the rows of the missing file are deleted and an
            // error dialog is shown.
            if (!File.Exists(selectFilePath))
            {
                string deleteQuery = "DELETE FROM " + global_var.DATA_TABLE + " WHERE URL = '" + selectFilePath.Replace("'", "''") + "'";
                DB.SQLiteCmdExecution(global_var.DB_Name, deleteQuery);
                DialogText content = new DialogText();
                content.MsgText.Text = DPSecureApp.Resources.Resources.Msg_FileDeleted;
                ModernDialog dialogError = new ModernDialog
                {
                    Title = DPSecureApp.Resources.Resources.strError,
                    Content = content,
                    SizeToContent = SizeToContent.WidthAndHeight
                };
                Button btnOk = new Button { Content = FindResource("strOK"), Style = new Style(typeof(Button), FindResource("PawButton") as Style) };
                dialogError.Buttons = new Button[] { btnOk };
                btnOk.Click += (ss, ee) => { dialogError.Close(); };
                dialogError.Owner = Window.GetWindow(this);
                dialogError.ShowDialog();
                return false;
            }

            if (!isVlcStopFailed)
            {
                vlcPlayer.Focus();
                using (var media = new Media(_libVLC, selectFilePath))
                {
                    vlcPlayer.MediaPlayer.Play(media);
                }

                // Polls every 50 ms, up to about 1.05 s; on Error or timeout the buttons stay
                // disabled and an error dialog is shown.
                int stopTime = 0;
                while (vlcPlayer.MediaPlayer.State != VLCState.Playing)
                {
                    if (vlcPlayer.MediaPlayer.State == VLCState.Error || stopTime > 1000)
                    {
                        DisableButtons();
                        DialogText content = new DialogText();
                        content.MsgText.Text = DPSecureApp.Resources.Resources.Msg_FileBroken;
                        ModernDialog dialogError = new ModernDialog
                        {
                            Title = DPSecureApp.Resources.Resources.strError,
                            Content = content,
                            SizeToContent = SizeToContent.WidthAndHeight
                        };
                        Button btnOk = new Button { Content = FindResource("strOK"), Style = new Style(typeof(Button), FindResource("PawButton") as Style) };
                        dialogError.Buttons = new Button[] { btnOk };
                        btnOk.Click += (ss, ee) => { dialogError.Close(); };
                        dialogError.Owner = Window.GetWindow(this);
                        dialogError.ShowDialog();
                        return false;
                    }
                    Thread.Sleep(50);
                    stopTime += 50;
                }

                SetProgressBarMaximum(vlcPlayer.MediaPlayer.Length);

                vlcPlayer.Visibility = Visibility.Visible;

                BtnPlayPauseVideo.IconData = (Geometry)FindResource("VideoPause");
                TimeSpan fileTime = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length);
                // Only minutes and seconds are shown, e.g. 3725000 ms gives "02:05".
                totalVideoTimeText = fileTime.Minutes.ToString("D2") + ":" + fileTime.Seconds.ToString("D2");

                durationTimeText.Text = "00:00/" + totalVideoTimeText;
                if (vlcPlayer.MediaPlayer.Fps != 0)
                {
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000.0 / vlcPlayer.MediaPlayer.Fps);
                }
                else
                {
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000);
                }
                videoPlayTimer.Start();
            }

            return true;
        }

        /// <summary>
        /// Slides the strip one frame back, e.g. range 3..18 becomes 2..17. The last column is
        /// dropped and the new Start frame is inserted at column 0.
        /// </summary>
        private void BtnImgGalleryPrevious_Clicked(object sender, EventArgs e)
        {
            selectRange.Start--;
            selectRange.End--;

            if (selectRange.Start <= 0)
            {
                BtnPhotoPagePrevious.Visibility = Visibility.Hidden;
            }
            // Sliding back always leaves a later frame, so Next is shown while End is before the
            // last index.
            if (selectRange.End < objImageDataList.Count - 1)
            {
                BtnPhotoPageNext.Visibility = Visibility.Visible;
            }
            ExtractImgGrid.Children.RemoveAt(imgGalleryCount - 1);

            InsertExtractedImg(objImageDataList[selectRange.Start], 0);

            // Children are renumbered so each child's column equals its position after the remove
            // and insert.
            for (int i = 0; i < imgGalleryCount; i++)
            {
                Grid.SetColumn(ExtractImgGrid.Children[i], i);
            }
        }

        /// <summary>
        /// Slides the strip one frame forward: child 0 is dropped and the frame at the new End is
        /// inserted into the last column.
        /// </summary>
        private void BtnImgGalleryNext_Clicked(object sender, EventArgs e)
        {
            selectRange.Start++;
            selectRange.End++;
            if (selectRange.Start > 0)
            {
                BtnPhotoPagePrevious.Visibility = Visibility.Visible;
            }
            // Next is hidden once End reaches the last frame of objImageDataList.
            if (selectRange.End == objImageDataList.Count - 1)
            {
                BtnPhotoPageNext.Visibility = Visibility.Hidden;
            }
            ExtractImgGrid.Children.RemoveAt(0);
            InsertExtractedImg(objImageDataList[selectRange.End], imgGalleryCount - 1);
            for (int i = 0; i < imgGalleryCount; i++)
            {
                Grid.SetColumn(ExtractImgGrid.Children[i], i);
            }
        }

        /// <summary>
        /// Seeks to a thumbnail's "mm:ss" time. For example, "01:30" is 90000 ms, which in a 180000
        /// ms clip gives position 0.5 and half of the bar's Maximum.
        /// </summary>
        public void OnExtractPhotoClick(object sender, MouseButtonEventArgs e)
        {
            string videoTimeText = (sender as PhotoGrid).FrameTime.Text;

            TimeSpan timeSpan = TimeSpan.ParseExact(videoTimeText, "mm\\:ss", null);
            double fileTime = timeSpan.TotalMilliseconds;

            // Length is -1 while no media length is known, so no seek is made.
            if (vlcPlayer.MediaPlayer.Length == -1)
            {
                return;
            }

            double targetFilePos = fileTime / vlcPlayer.MediaPlayer.Length;
            videoTimeProgressBar.Value = videoTimeProgressBar.Maximum * targetFilePos;
            vlcPlayer.MediaPlayer.Position = (float)targetFilePos;

            UpdateCurrentTimeText();
            durationTimeText.Text = videoTimeText + "/" + totalVideoTimeText;
        }

        private void InsertExtractedImg(ExtractFrameInfo<FacePredictResult> imageData, int columnNum)
        {
        }

        /// <summary>
        /// Loops until cancelled or isPredictStop is set. It places each frame of objImageDataList
        /// into the strip in turn, waiting 100 ms whenever it has caught up with the list.
        /// </summary>
        private void UpdateThumbnails_DoWork(object sender, DoWorkEventArgs e)
        {
            isVideoSrcChanged = false;
            isPredictStop = false;
            BackgroundWorker worker = sender as BackgroundWorker;
            int imgIndex = 0;
            while (true)
            {
                if (worker.CancellationPending)
                {
                    // Marks the run as cancelled so UpdateThumbnails_RunWorkerCompleted does the
                    // clip-switch cleanup.
                    e.Cancel = true;
                    return;
                }

                if (isPredictStop)
                {
                    // Ends the loop normally; the completed handler does nothing when the run was
                    // not cancelled.
                    break;
                }

                if (imgIndex >= objImageDataList.Count)
                {
                    SpinWait.SpinUntil(() => false, 100);
                }
                else
                {
                    // Dispatcher.Invoke runs synchronously, so the lambda sees imgIndex before the
                    // increment below.
                    this.Dispatcher.Invoke(() =>
                    {
                        // Frames 0..15 each fill the column of the same number; later frames only
                        // reveal the Next page button.
                        if (imgIndex < imgGalleryCount)
                        {
                            if (imgIndex >= objImageDataList.Count)
                            {
                                return;
                            }
                            InsertExtractedImg(objImageDataList[imgIndex], imgIndex);
                            return;
                        }

                        if (selectRange.End < objImageDataList.Count - 1)
                        {
                            BtnPhotoPageNext.Visibility = Visibility.Visible;
                        }

                    });
                    imgIndex++;
                    SpinWait.SpinUntil(() => false, 10);
                }
            }
        }

        /// <summary>
        /// Acts only on cancellation, which comes from a clip switch while the worker was busy.
        /// </summary>
        private void UpdateThumbnails_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                ExtractImgGrid.Children.Clear();
                SendUpdatedStatusToParent();
                EnableButtons();
            }
        }

        /// <summary>
        /// The previous/next pair is disabled during a clip switch and re-enabled once the strip
        /// has been cleared.
        /// </summary>
        private void DisableButtons()
        {
            BtnNextVideo.IsEnabled = false;
            BtnPreviousVideo.IsEnabled = false;
        }

        private void EnableButtons()
        {
            BtnNextVideo.IsEnabled = true;
            BtnPreviousVideo.IsEnabled = true;
        }

        /// <summary>
        /// Middle indices show both buttons, index 0 shows only Next, and the last index shows only
        /// Previous; e.g. with 5 clips, index 4 takes the last branch.
        /// </summary>
        private void ShowSelectVideoBtn()
        {
            // With a single clip, index 0 takes the second branch, where Next stays hidden as no
            // next clip exists.
            if (selectedIndex > 0 && selectedIndex < dataList.Count - 1)
            {
                BtnNextVideo.Visibility = Visibility.Visible;
                BtnPreviousVideo.Visibility = Visibility.Visible;
            }
            else if (selectedIndex == 0)
            {
                BtnNextVideo.Visibility = dataList.Count > 1 ? Visibility.Visible : Visibility.Hidden;
                BtnPreviousVideo.Visibility = Visibility.Hidden;
            }
            else
            {
                BtnNextVideo.Visibility = Visibility.Hidden;
                BtnPreviousVideo.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Splits the bar value in milliseconds into parts. For example, 125400 gives 400 ms, 5 s
        /// and 2 min, shown as "02:05". Hours are computed but are not part of the text.
        /// </summary>
        private void UpdateCurrentTimeText()
        {
            currentPlayerTime.Milliseconds = (int)Math.Round(videoTimeProgressBar.Value, MidpointRounding.AwayFromZero) % 1000;
            currentPlayerTime.Seconds = (int)((videoTimeProgressBar.Value / 1000) % 60);
            currentPlayerTime.Minutes = (int)((videoTimeProgressBar.Value / (1000 * 60)) % 60);
            currentPlayerTime.Hours = (int)((videoTimeProgressBar.Value / (1000 * 60 * 60)) % 60);

            currentPlayerTimeText = currentPlayerTime.Minutes.ToString("D2") + ":" + currentPlayerTime.Seconds.ToString("D2");
        }

        /// <summary>
        /// Covers the control with BlockGrid and spins the progress ring; HideLoading reverses
        /// both.
        /// </summary>
        private void ShowLoading()
        {
            BlockGrid.Visibility = Visibility.Visible;
            UserControlProgressRing.IsActive = true;
        }

        private void HideLoading()
        {
            BlockGrid.Visibility = Visibility.Hidden;
            UserControlProgressRing.IsActive = false;
        }
    }
}
