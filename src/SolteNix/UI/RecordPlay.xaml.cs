/*
 * Downloads the recording at the record's RP URL to a temporary file and plays it with a
 * MediaPlayer, keeping a slider and a time label in step through a 200 ms timer. The download runs
 * on a background task, and its completion goes back to the UI thread before the player is
 * touched; MediaOpened then sizes the slider and starts the timer. Dragging the slider suspends
 * the timer until the new position is applied. Closing disposes the timer, closes the player and
 * deletes the temporary file.
 */
using SystemHelper.Entity.InsidePart;
using SystemHelper.Helper;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SolteNix.UI
{
    /// <summary>
    /// RecordPlay.xaml 的交互逻辑
    /// </summary>
    public partial class RecordPlay : Window
    {
        ShowCallHistoryInfo SCHI;
        MediaPlayer player = new MediaPlayer();
        Timer T;
        string TempFile;

        string TotalTime = "00:00";
        public RecordPlay(ShowCallHistoryInfo SCHI)
        {
            if (SCHI != null)
            {
                this.SCHI = SCHI;
            }

            InitializeComponent();

            LoadData();
        }

        public void LoadData()
        {
            player.MediaOpened += ME_Player_MediaOpened;
            player.MediaEnded += ME_Player_MediaEnded;
            player.MediaFailed += ME_Player_MediaFailed;


            Task.Run(() =>
            {
                // The temp file keeps the recording's extension, taken after the last '.'; for
                // example, a URL ending in 'call.wav' gives a random name plus '.wav'.
                string Extension = SCHI.RP.Split('.').LastOrDefault();
                TempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + "." + Extension);

                System.Net.WebClient webClient = new System.Net.WebClient();
                webClient.DownloadFileCompleted += (object sender, System.ComponentModel.AsyncCompletedEventArgs e) =>
                {
                    // The completed event also fires when the download fails; a failure is shown
                    // as a failed playback.
                    if (e.Error == null && File.Exists(TempFile))
                    {
                        // MediaPlayer belongs to the UI thread, so opening and playing it from the
                        // download callback goes through the dispatcher.
                        Dispatcher.Invoke(() =>
                        {
                            player.Open(new Uri(TempFile));
                            player.Play();
                        });
                    }
                    else
                    {
                        Dispatcher.Invoke(() => ME_Player_MediaFailed(player, EventArgs.Empty));
                    }
                };

                webClient.DownloadFileAsync(new Uri(SCHI.RP), TempFile);
            });
        }

        private void B_Play_Click(object sender, RoutedEventArgs e)
        {
            player.Play();
        }

        private void ME_Player_MediaOpened(object sender, EventArgs e)
        {

            if (player.NaturalDuration.HasTimeSpan)
            {
                string NT = player.NaturalDuration.TimeSpan.ToString("mm\\:ss");

                TotalTime = NT;
                // Slider units are milliseconds, so a 95-second recording gives a maximum of
                // 95000, and the timer can copy Position.TotalMilliseconds straight into Value.
                S_TimeLine.Maximum = player.NaturalDuration.TimeSpan.TotalMilliseconds;
                S_TimeLine.Value = 0;
                TB_Time.Text = "00:00 / " + NT;

                // Pipes in the first field become dashes; fields 'a|b', 'x' and 'y' give
                // 'a-b-x-y.mp3'.
                TB_RecodInfo.Text = SCHI.CIN.Replace('|', '-') + "-" + SCHI.SS + "-" + SCHI.CD + ".mp3";

                S_TimeLine.IsEnabled = true;
                B_Play.IsEnabled = true;
                B_Pause.IsEnabled = true;

                T = new Timer((state) =>
                {
                    string Now = "";
                    Dispatcher.Invoke(() =>
                    {
                        Now = player.Position.ToString("mm\\:ss");
                        TB_Time.Text = Now + " / " + TotalTime;
                        S_TimeLine.Value = player.Position.TotalMilliseconds;
                    });
                }, null, 0, 200);
            }
        }

        private void ME_Player_MediaEnded(object sender, EventArgs e)
        {
            // Stop returns the position to the start, so pressing Play replays from the beginning.
            player.Stop();
            TB_Time.Text = "00:00 / " + TotalTime;
        }

        /// <summary>
        /// 加载出错
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ME_Player_MediaFailed(object sender, EventArgs e)
        {
            HandyControl.Controls.MessageBox.Error("播放失败！", "失败");
            Close();
            return;
        }

        /// <summary>
        /// Pauses rather than stops, so Play resumes from the current position.
        /// </summary>
        private void B_Stop_Click(object sender, RoutedEventArgs e)
        {
            player.Pause();
        }

        private void B_CloseWindow_Click(object sender, RoutedEventArgs e)
        {
            player.Stop();
            player.Close();

            player.MediaOpened -= ME_Player_MediaOpened;
            player.MediaEnded -= ME_Player_MediaEnded;
            player.MediaFailed -= ME_Player_MediaFailed;

            Close();
        }

        private void EQWindow_Closed(object sender, EventArgs e)
        {
            // The timer is disposed first so its callback stops reading the player. File.Delete
            // does not throw if the download never created the file.
            T?.Dispose();
            player.Stop();
            player.Close();
            if (TempFile != null)
            {
                File.Delete(TempFile);
            }
        }

        private void S_TimeLine_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Seeks to the dropped position, then restarts the 200 ms updates that DragStarted
            // suspended.
            player.Position = TimeSpan.FromMilliseconds(S_TimeLine.Value);
            T.Change(0, 200);
        }

        private void S_TimeLine_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // An infinite due time and period halt the timer, so it does not pull the thumb back
            // while the user moves it.
            T.Change(-1, -1);
        }


        private void S_TimeLine_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            TimeSpan Span = TimeSpan.FromMilliseconds(S_TimeLine.Value);
            TB_Time.Text = Span.ToString("mm\\:ss") + " / " + TotalTime;
        }
    }
}
