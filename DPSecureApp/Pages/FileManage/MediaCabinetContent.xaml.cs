using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LibVLCSharp.Shared;

namespace DPSecureApp.Pages.FileManage
{
    /// <summary>
    /// The full-size viewer: the File Manager's videos and photos (PlayList, PlayIndex) in its own
    /// player, starting where the page's player was. When its window closes, the position, volume
    /// and play state go to global_var for the page to take back, the player and its LibVLC are
    /// disposed, and PlayIndex tells the page which item was shown last.
    /// </summary>
    public partial class MediaCabinetContent : UserControl
    {
        public static bool isMediaCabinetContentCloseClick = false;
        public static bool isOpen = false;
        public static List<VideoInfoTable> PlayList = new List<VideoInfoTable>();
        public static int PlayIndex = -1;

        private LibVLC _libVLC;
        private LibVLCSharp.Shared.MediaPlayer _mediaPlayer;
        private double volume;
        private float startPosition;
        private bool isNewMedia = false;

        public MediaCabinetContent(VideoInfoTable item, long index, FileManageLayout parent, float position, double volume)
        {
            InitializeComponent();
            isOpen = true;
            this.volume = volume;
            _libVLC = new LibVLC();
            _mediaPlayer = new LibVLCSharp.Shared.MediaPlayer(_libVLC);
            _mediaPlayer.Playing += MediaPlayer_Playing;
            vlcPlayer.MediaPlayer = _mediaPlayer;
            ShowItem(item, position);
        }

        private void MediaCabinetContent_Loaded(object sender, RoutedEventArgs e)
        {
            // Closing comes before the Closed handler of FileManageLayout, which reads the state.
            Window.GetWindow(this).Closing += (s, ee) =>
            {
                global_var.vlcPosition = _mediaPlayer.Position;
                global_var.vlcVolume = volume;
                global_var.vlcState = _mediaPlayer.State;
                _mediaPlayer.Stop();
                vlcPlayer.MediaPlayer = null;
                _mediaPlayer.Dispose();
                _libVLC.Dispose();
            };
        }

        public void VideoPlayer_ShowAnother(VideoInfoTable item, long index)
        {
            ShowItem(item, 0);
        }

        private void ShowItem(VideoInfoTable item, float position)
        {
            VideoTitle.Text = item.FileName;
            _mediaPlayer.Stop();
            if (Path.GetExtension(item.URL).ToUpper() == ".JPG")
            {
                // Loaded at once, so the file stays free to be deleted.
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = new Uri(item.URL);
                bitmap.EndInit();
                imageViewer.Source = bitmap;
                imageViewer.Visibility = Visibility.Visible;
                vlcPlayer.Visibility = Visibility.Hidden;
                BtnPlayPause.Visibility = Visibility.Hidden;
            }
            else
            {
                imageViewer.Source = null;
                imageViewer.Visibility = Visibility.Hidden;
                vlcPlayer.Visibility = Visibility.Visible;
                BtnPlayPause.Visibility = Visibility.Visible;
                BtnPlayPause.IconData = FindResource("VideoPause") as Geometry;
                startPosition = position;
                isNewMedia = true;
                using (var media = new Media(_libVLC, item.URL, FromType.FromPath))
                {
                    _mediaPlayer.Play(media);
                }
            }
        }

        /// <summary>
        /// VLC takes a volume and a position only once the media plays, and not from its own event
        /// thread.
        /// </summary>
        private void MediaPlayer_Playing(object sender, EventArgs e)
        {
            if (!isNewMedia)
            {
                return;
            }
            isNewMedia = false;
            ThreadPool.QueueUserWorkItem(o =>
            {
                _mediaPlayer.Volume = (int)volume;
                if (startPosition > 0)
                {
                    _mediaPlayer.Position = startPosition;
                }
            });
        }

        private void BtnPlayPause_Click(object sender, RoutedEventArgs e)
        {
            if (_mediaPlayer.IsPlaying)
            {
                _mediaPlayer.Pause();
                BtnPlayPause.IconData = FindResource("VideoPlay") as Geometry;
            }
            else
            {
                // An ended media plays again from the start.
                if (_mediaPlayer.State == VLCState.Ended)
                {
                    _mediaPlayer.Stop();
                }
                _mediaPlayer.Play();
                BtnPlayPause.IconData = FindResource("VideoPause") as Geometry;
            }
        }

        private void BtnPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (PlayIndex > 0)
            {
                PlayIndex--;
                ShowItem(PlayList[PlayIndex], 0);
            }
        }

        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            if (PlayIndex < PlayList.Count - 1)
            {
                PlayIndex++;
                ShowItem(PlayList[PlayIndex], 0);
            }
        }
    }
}
