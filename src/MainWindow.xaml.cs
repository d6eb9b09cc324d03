/*
 * Builds the storyboard from the config file list, one panel per file in config order, and adds
 * title and credits panels on request. Each panel's clip is registered in the model under a fresh
 * Guid before its thumbnails are made. The panels call back into this window for selection, trim
 * changes, missing files and enabling. Selecting a movie panel enables Play, which seeks the
 * preview to the clip's in point and plays until the media ends or another seek stops it. Closing
 * saves the window size to the registry and disposes every panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using moviecreatormodel;
using NkmMovieCreator.MiscUtility;

namespace NkmMovieCreator.View
{
    /// <summary>
    /// The new movie's storyboard: a panel per config file, title and credits panels, and a preview.
    /// </summary>
    public partial class MainWindow : Window
    {
        // A movie panel's flip play reads frames 0, 2, 4 and 6 of these.
        private const int MovieThumbnailCount = 8;

        private CNkmMovieCreatorModel Model;
        private List<StoryboardPanel> Panels = new List<StoryboardPanel>();
        /// <summary>
        /// The panel whose movie is playing in the preview, or null when nothing plays;
        /// ForceStopPlaying clears it.
        /// </summary>
        private StoryboardPanel PlayingPanel;

        /// <summary>
        /// Only false, a new movie, is passed.
        /// </summary>
        public MainWindow(bool bOpenProject)
        {
            InitializeComponent();
            this.Model = App.GetAbsoluteModel();
            this.Title = this.Model.GetString("IDS_APPLICATION_NAME");
            this.btnPlay.Content = this.Model.GetString("IDS_MAIN_PLAY");
            this.btnAddTitle.Content = this.Model.GetString("IDS_MAIN_ADD_TITLE");
            this.btnAddCredits.Content = this.Model.GetString("IDS_MAIN_ADD_CREDITS");

            foreach (string filePath in this.Model.GetFilePathsInConfig())
            {
                bool bMovie = CNkmMovieCreatorModel.IsMovieFile(filePath);
                // Movie files get kind Text and every other file, treated as an image, gets kind
                // Image. The kind later picks the TextSetWindow title key.
                this.AddPanel(bMovie ? eMediaType.eMediaTypeMovie : eMediaType.eMediaTypeImage, filePath,
                    bMovie ? eTextClipKind.eTextClipKindText : eTextClipKind.eTextClipKindImage);
            }
        }

        private void AddPanel(eMediaType mediaType, string filePath, eTextClipKind kind)
        {
            Guid panelGuid = Guid.NewGuid();
            // Must run first, because MakeMovieThumbnails and GetClip below find the clip by this
            // Guid.
            this.Model.AddClip(panelGuid, filePath, mediaType);

            List<ImageSource> thumbnails = new List<ImageSource>();
            if (mediaType == eMediaType.eMediaTypeMovie)
            {
                // Eight PNG frames at even steps through the movie; for a 10000 ms movie they are
                // taken at 0, 1250, 2500 ms and so on.
                thumbnails.AddRange(this.Model.MakeMovieThumbnails(panelGuid, MovieThumbnailCount).Select(png => LoadImage(new MemoryStream(png))));
            }
            else if (mediaType == eMediaType.eMediaTypeImage)
            {
                thumbnails.Add(LoadImage(File.OpenRead(filePath)));
            }
            else
            {
                // A text clip shows a 90x51 swatch of its background colour, which is black for a
                // new clip.
                thumbnails.Add(CNkmMiscUtil.MakeSolidColorBitmap(System.Drawing.Color.FromArgb(this.Model.GetClip(panelGuid).nBgColorArgb), 90, 51));
            }

            StoryboardPanel panel = new StoryboardPanel(panelGuid, mediaType, thumbnails, filePath, kind, "", false);
            panel.ParentWindow = this;
            this.Panels.Add(panel);
            this.stcStoryboard.Children.Add(panel);
        }

        private static ImageSource LoadImage(Stream stream)
        {
            // OnLoad reads the whole picture now, so the stream can be closed.
            using (stream)
            {
                return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }

        public void SeekToStoryboardPanelHead(StoryboardPanel panel)
        {
            // Stops any playback first, so the playing panel's state is reset before the preview
            // source changes.
            this.ForceStopPlaying();
            if (panel.GetMediaType() == eMediaType.eMediaTypeMovie)
            {
                this.imagePreview.Source = null;
                this.mediaPreview.Source = new Uri(Path.GetFullPath(panel.GetFilePath()));
                this.mediaPreview.Pause();
                // Starts the preview at the clip's trim-in, so a trimmed movie previews from its
                // in point.
                this.mediaPreview.Position = TimeSpan.FromMilliseconds(this.Model.GetClip(panel.GetGuid()).nTrimIn);
            }
            else
            {
                this.mediaPreview.Source = null;
                // Image and text panels show their first thumbnail as a still.
                this.imagePreview.Source = panel.GetThumbnails()[0];
            }
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            // Takes the first selected panel. First throws when none is selected, so this depends
            // on Play being enabled only while a movie panel is selected.
            StoryboardPanel panel = this.Panels.First(p => p.IsSelected());
            this.SeekToStoryboardPanelHead(panel);
            this.mediaPreview.Play();
            // Set after the seek, because the seek's ForceStopPlaying would otherwise clear it.
            this.PlayingPanel = panel;
            panel.SetPlayingState(true);
        }

        private void mediaPreview_MediaEnded(object sender, RoutedEventArgs e)
        {
            this.ForceStopPlaying();
        }

        public void ForceStopPlaying()
        {
            if (this.PlayingPanel == null)
            {
                return;
            }
            this.mediaPreview.Pause();
            this.PlayingPanel.SetPlayingState(false);
            this.PlayingPanel = null;
        }

        private void btnAddTitle_Click(object sender, RoutedEventArgs e)
        {
            this.AddPanel(eMediaType.eMediaTypeText, "", eTextClipKind.eTextClipKindTitle);
        }

        private void btnAddCredits_Click(object sender, RoutedEventArgs e)
        {
            this.AddPanel(eMediaType.eMediaTypeText, "", eTextClipKind.eTextClipKindSpecialthanks);
        }

        public void DeSelectOtherPanel(StoryboardPanel selectedPanel)
        {
            foreach (StoryboardPanel panel in this.Panels.Where(p => p != selectedPanel && p.IsSelected()))
            {
                panel.DeSelect();
            }
        }

        public void OnChangedPanelSelectState()
        {
            // Play is enabled only while some selected panel is a movie.
            this.btnPlay.IsEnabled = this.Panels.Any(p => p.IsSelected() && p.GetMediaType() == eMediaType.eMediaTypeMovie);
        }

        public void DisableWindow()
        {
            this.IsEnabled = false;
        }

        public void EnableWindow()
        {
            this.IsEnabled = true;
        }

        public void OnMissingMediaFile(Guid panelGuid)
        {
            // The message is the clip's path, a line break and the missing-file text. The title is
            // passed as a key and looked up by the helper.
            CNkmMiscUtil.ShowCustomTextMsgBox(
                this.Model.GetClip(panelGuid).strFilePath + Environment.NewLine + this.Model.GetString("IDS_ERROR_MESSAGE_MISSING_FILE"),
                "IDS_APPLICATION_NAME", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void OnChangedTrim(Guid panelGuid, long trimmedInPos, long trimmedOutPos)
        {
            // Stored in the model, where the panel view model reads the trim for its duration and
            // its edited icon.
            this.Model.SetTrim(panelGuid, trimmedInPos, trimmedOutPos);
        }

        /// <summary>
        /// Saves the size that StartUpWindow reads for the next main window, and releases the
        /// panels' files.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.ForceStopPlaying();
            // RestoreBounds gives the normal-state size even when the window is maximized; the
            // maximized flag is stored separately.
            App.RegistryHandler.SaveMainWindowSize((int)this.RestoreBounds.Width, (int)this.RestoreBounds.Height,
                this.WindowState == WindowState.Maximized);

            foreach (StoryboardPanel panel in this.Panels)
            {
                panel.Dispose();
            }
        }
    }
}
