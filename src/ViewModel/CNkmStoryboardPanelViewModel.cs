/*
 * Backs one storyboard panel's bindings: it holds the panel's thumbnails and display strings, and
 * raises PropertyChanged when a bound value changes. Length and trim are not stored here.
 * SetDispDuration and CheckIsTrimmed read the clip from the shared model by PanelGuid, so they
 * must be called again after the model's trim changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using moviecreatormodel;

namespace NkmMovieCreator.ViewModel
{
    /// <summary>
    /// What one StoryboardPanel shows. Its clip's length and trim are kept in the model by
    /// PanelGuid.
    /// </summary>
    public class CNkmStoryboardPanelViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Holds the list passed to SetThumbnails, not a copy; index 0 is the head image that
        /// SetHeadThumbnailImage replaces.
        /// </summary>
        private List<ImageSource> Thumbnails;
        private string _FileFullPath;
        private string _DispEditedText;
        private string _DispDuration;
        private bool _IsSelected;
        private bool _IsShowSeparateFileName;
        private Visibility _IconMovieVisibility;
        private Visibility _IconEditedVisibility;

        public Guid PanelGuid { get; set; }
        public eMediaType MediaType { get; set; }
        public eTextClipKind TextClipKind { get; set; }
        public string OrgFilePathOfCache { get; set; }
        public bool IsCacheFileUsing { get; set; }
        public eTextDispRange ImageTextRange { get; set; }
        public long ImageTextDuration { get; set; }
        public bool IsPlayingPanel { get; set; }
        public bool IsMouseoverNow { get; set; }

        public string FileFullPath
        {
            get { return _FileFullPath; }
            set
            {
                _FileFullPath = value;
                // Notifies the three name properties, which are computed from the path on each
                // read, instead of FileFullPath itself.
                Notify("DispFileName");
                Notify("DispOnlyFileName");
                Notify("DispFileExtension");
            }
        }
        public string DispFileName { get { return Path.GetFileName(_FileFullPath); } }
        public string DispOnlyFileName { get { return Path.GetFileNameWithoutExtension(_FileFullPath); } }
        public string DispFileExtension { get { return Path.GetExtension(_FileFullPath); } }

        public string DispEditedText { get { return _DispEditedText; } set { _DispEditedText = value; Notify("DispEditedText"); } }
        public string DispDuration { get { return _DispDuration; } private set { _DispDuration = value; Notify("DispDuration"); } }
        public bool IsSelected { get { return _IsSelected; } set { _IsSelected = value; Notify("IsSelected"); } }
        public bool IsShowSeparateFileName
        {
            get { return _IsShowSeparateFileName; }
            set { _IsShowSeparateFileName = value; Notify("IsShowSeparateFileName"); }
        }
        public Visibility IconMovieVisibility
        {
            get { return _IconMovieVisibility; }
            private set { _IconMovieVisibility = value; Notify("IconMovieVisibility"); }
        }
        public Visibility IconEditedVisibility
        {
            get { return _IconEditedVisibility; }
            private set { _IconEditedVisibility = value; Notify("IconEditedVisibility"); }
        }

        private void Notify(string strPropertyName)
        {
            // Does nothing when no binding has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strPropertyName));
        }

        public void SetThumbnails(List<ImageSource> thumbnails) { Thumbnails = thumbnails; }

        public List<ImageSource> GetThumbnails() { return Thumbnails; }

        /// <summary>
        /// Requires SetThumbnails to have supplied a non-empty list first.
        /// </summary>
        public void SetHeadThumbnailImage(BitmapSource image) { Thumbnails[0] = image; }

        /// <summary>
        /// The clip's length after trimming, as m:ss.
        /// </summary>
        public void SetDispDuration()
        {
            // Example: a 90000 ms clip trimmed to 10000–70000 gives 60000 ms, shown as 1:00.
            DispDuration = CNkmMovieCreatorModel.FormatTime(App.GetAbsoluteModel().GetClip(PanelGuid).GetTrimmedLength());
        }

        public void CheckIsTrimmed()
        {
            // Visible when the in point is past 0 or the out point is before the clip's end.
            IconEditedVisibility = App.GetAbsoluteModel().GetClip(PanelGuid).IsTrimmed() ? Visibility.Visible : Visibility.Collapsed;
        }

        public void InitializeVisiblity()
        {
            // The movie icon shows only for movie panels; every other type collapses it.
            IconMovieVisibility = MediaType == eMediaType.eMediaTypeMovie ? Visibility.Visible : Visibility.Collapsed;
        }

        public string MakeCacheFilePath(Guid guid)
        {
            // A file in the temp folder named by the Guid string, with no extension.
            return Path.Combine(Path.GetTempPath(), guid.ToString());
        }

        public void Dispose()
        {
            // Drops the reference to the thumbnail list, so later GetThumbnails calls return null.
            Thumbnails = null;
        }
    }
}
