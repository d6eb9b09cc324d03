/*
 * Displays one storyboard clip (a movie, image or text) as a thumbnail panel whose state lives in
 * a view model that serves as its DataContext. The constructor fills the view model, draws the
 * head thumbnail, and for movies builds four flip frames plus a 500 ms timer that cycles them
 * while the mouse is over the panel. For movies and images it keeps read-only FileStreams open on
 * the media file (and on the original of a cache file) until Dispose, which closes them, deletes
 * the panel's cache file and disposes the view model. The trim and text-edit buttons stop
 * playback, check that the file exists, log a count, and show a modal dialog with the parent
 * disabled before passing the results to the parent and the view model. Selection changes are
 * reported through ParentWindow, so ParentWindow must be set before any selection call or click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NkmMovieCreator.MiscUtility;
using moviecreatormodel;
using NkmMovieCreator.ViewModel;
using ifasALogForNME;
using NkmMovieCreator.View;
using System.Windows.Threading;
using System.IO;

namespace NkmMovieCreator.View
{
    /// <summary>
    /// StoryboardPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class StoryboardPanel : UserControl
    {
        /// <summary>
        /// Only the setter is public; the handlers and Select/DeSelect use the value without a null
        /// check, so it must be assigned before the panel is used.
        /// </summary>
        public MainWindow ParentWindow { private get; set; }
        private CNkmStoryboardPanelViewModel ViewModel;

        /// <summary>
        /// Opened with FileShare.Read, so while the panel holds them, other code can read the file
        /// but cannot open it for writing or delete it.
        /// </summary>
        private System.IO.FileStream FileKeeper;
        private System.IO.FileStream OrgFileOfCacheKeeper;

        private bool _IsSpecifiedFontUsing;

        /// <summary>
        /// SetThumbnailImage reads thumbnail 0, and for movies SetFlipImages reads indices 0, 2, 4
        /// and 6, so a movie panel needs at least seven thumbnails.
        /// </summary>
        public StoryboardPanel(Guid panelGuid, eMediaType mediaType, List< ImageSource > thumbnails,
            string filePath, eTextClipKind kind, string initialText, bool specifiedFontUsing, string orgFilePathOfCache = "")
        {
            InitializeComponent();
            this.ViewModel = new CNkmStoryboardPanelViewModel();
            this.DataContext = this.ViewModel;

            this.ViewModel.PanelGuid = panelGuid;
            this.ViewModel.MediaType = mediaType;
            this.ViewModel.SetThumbnails(thumbnails);
            this.ViewModel.TextClipKind = kind;
            this.ViewModel.OrgFilePathOfCache = orgFilePathOfCache;
            // An empty or null orgFilePathOfCache, including the default, means no cache file is
            // in use.
            this.ViewModel.IsCacheFileUsing = !String.IsNullOrEmpty(orgFilePathOfCache);
            this.ViewModel.FileFullPath = filePath;
            this.ViewModel.DispEditedText = initialText;
            this.ViewModel.ImageTextRange = eTextDispRange.eTextDispRangeUndefined;
            this.ViewModel.ImageTextDuration = 0;

            this.IsSpecifiedFontUsing = specifiedFontUsing;

            //一度サムネールにセットし終わったらDispを使うよう変える
            this.ViewModel.SetDispDuration();
            // Runs after the duration is set from the thumbnails, so the trimmed flag reflects
            // that duration.
            this.ViewModel.CheckIsTrimmed();
            this.ViewModel.InitializeVisiblity();

            //サムネイル画像のセットがモード設定の後になければならない
            this.SetThumbnailImage();

            if (mediaType == eMediaType.eMediaTypeMovie)
            {
                // Setting the property to true does not touch the timer, which matters here
                // because FlipTimer is created only on the next line.
                this.IsFlipPlayEnabled = true;

                this.FlipTimer = new DispatcherTimer();
                // Each frame shows for 500 ms, so the four flip frames loop every 2 seconds.
                this.FlipTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                this.FlipTimer.Tick += new EventHandler(flipTimerTick);

                this.SetFlipImages();
            }

            if ((mediaType == eMediaType.eMediaTypeMovie)
                || (mediaType == eMediaType.eMediaTypeImage))
            {
                // No stream is held when the file is missing, and the cache's original file is
                // opened only when the main file also exists and a cache is in use.
                if (File.Exists(filePath) == true)
                {
                    this.FileKeeper = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    if ((this.IsCacheFileUsing() == true)
                        && (File.Exists(orgFilePathOfCache) == true))
                    {
                        this.OrgFileOfCacheKeeper = new FileStream(orgFilePathOfCache, FileMode.Open, FileAccess.Read, FileShare.Read);
                    }
                }
            }

            // Runs the name-length adjustment once the panel is loaded; OnRender runs it again on
            // every render.
            this.Loaded += delegate(object sender, RoutedEventArgs e)
            {
                AdjustDispFileNameLength();
            };
        }

        /// <summary>
        /// Replaces the thumbnails and redraws the head image, but leaves the flip frames built by
        /// the constructor unchanged.
        /// </summary>
        public void SetThumbnails(List<ImageSource> thumbnails)
        {
            this.ViewModel.SetThumbnails(thumbnails);
            SetThumbnailImage();
        }


        #region その他処理、Windowイベント

        private void Panel_Loaded(object sender, RoutedEventArgs e)
        {

        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            AdjustDispFileNameLength();
        }

        private void AdjustDispFileNameLength()
        {
            // Example: a width of 94 leaves 90; a 120-wide name with a 20-wide extension sets the
            // name part to 70 and turns on split display.
            double gridWidth = this.LayoutRoot.Width - 4; //レイアウト上マージンを右側3ドット分開けているので、それにあわせて幅も調整する

            // This only ever turns split display on; nothing here turns it off when the name fits
            // again.
            if (this.txtFileName.ActualWidth > gridWidth)
            {
                this.txtOnlyFileName.Width = gridWidth - this.txtFileExtension.ActualWidth;
                this.ViewModel.IsShowSeparateFileName = true;
            }
        }

        #endregion

        /// <summary>
        /// Each step runs in order inside one try block; any exception is swallowed, so a failure
        /// part way through leaves the later steps undone.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (this.FileKeeper != null)
                {
                    this.FileKeeper.Close();
                }
                if (this.OrgFileOfCacheKeeper != null)
                {
                    this.OrgFileOfCacheKeeper.Close();
                }

                // The cache path is derived from the panel's Guid and deleted whenever it exists,
                // whether or not IsCacheFileUsing is true.
                string cachePath = this.ViewModel.MakeCacheFilePath(this.ViewModel.PanelGuid);
                if (File.Exists(cachePath))
                {
                    File.Delete(cachePath);
                }

                this.ViewModel.Dispose();

                // Reached only when every step above succeeded; if an exception occurred, the
                // finalizer will run Dispose again.
                GC.SuppressFinalize(this);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Runs Dispose for any panel that was never disposed or whose Dispose threw.
        /// </summary>
        ~StoryboardPanel()
        {
            //初版GUIではココでfileを閉じるので問題ないはず
            this.Dispose();
        }

        public bool IsSpecifiedFontUsing
        {
            get { return _IsSpecifiedFontUsing; }
            set { _IsSpecifiedFontUsing = value; }
        }

        #region /*パネル画像関連処理*/

        /// <summary>
        /// The number of flip frames; SetFlipImages and the timer's modulo both rely on it.
        /// </summary>
        private int FlipImageCount = 4;

        /// <summary>
        /// Always paints thumbnail 0 as the background; for movie and image panels it also shrinks
        /// the canvas to fit the image while keeping the aspect ratio.
        /// </summary>
        private void SetThumbnailImage()
        {
            //パネル作成時点で再生画像を入れる
            ImageSource headImageSource = this.ViewModel.GetThumbnails()[0];

            ImageBrush imageBrush = new ImageBrush(headImageSource);

            this.cvsThumb.Background = imageBrush;

            if (this.ViewModel.MediaType != eMediaType.eMediaTypeText)
            {
                double dWidth = 0;
                double dHeight = 0;
                // The canvas's current size is the bound, so each call fits the image within the
                // size left by the previous call.
                CNkmMiscUtil.CalcKeepAspectShrinkedImageSize(this.cvsThumb.Width, this.cvsThumb.Height,
                    headImageSource.Width, headImageSource.Height, ref dWidth, ref dHeight);

                this.cvsThumb.Width = dWidth;
                this.cvsThumb.Height = dHeight;
            }
        }

        /// <summary>
        /// Replaces the head thumbnail with a 90x51 solid bitmap instead of redrawing from the
        /// file; text panels skip the resize in SetThumbnailImage.
        /// </summary>
        public void SetNewBgColorThumbnail(System.Drawing.Color newColor)
        {
            //ファイルを元に再描画するのは無駄 thumbnailsをnewColor単色に置き換える
            System.Windows.Media.Imaging.BitmapSource bitmapColor
                = CNkmMiscUtil.MakeSolidColorBitmap(newColor, 90, 51);
            this.ViewModel.SetHeadThumbnailImage(bitmapColor);

            SetThumbnailImage();
        }

        /// <summary>
        /// マウスが乗った際にタイマーを使って4画像を切り替えて表示する
        /// </summary>
        public bool IsFlipPlayEnabled        //マウスが乗った際にタイマーを使って4画像を切り替えて表示する機能を使うか
        {
            get { return this._IsFlipPlayEnabled; }
            set
            {
                // Only movie panels can turn flip play on; any other media type forces the flag to
                // false.
                if (this.ViewModel.MediaType == eMediaType.eMediaTypeMovie)
                {
                    this._IsFlipPlayEnabled = value;
                    if (value == false)
                    {
                        // Turning the flag off also stops any running cycle and shows frame 0
                        // again.
                        this.FlipTimer.Stop();
                        this.ResetHeadThumbnail();
                    }
                }
                else
                {
                    this._IsFlipPlayEnabled = false;
                }
            }
        }
        bool _IsFlipPlayEnabled;
        DispatcherTimer FlipTimer;
        List<ImageBrush> FlipThumbImages;
        int FlipImageIndex;

        /// <summary>
        /// 再生アニメ用画像＝4枚を作成。
        /// </summary>
        private void SetFlipImages()
        {
            this.FlipThumbImages = new List<ImageBrush>();
            for (int j = 0; j < FlipImageCount; j++)
            {
                // Takes every second thumbnail: j = 0 to 3 gives indices 0, 2, 4 and 6.
                FlipThumbImages.Add(new ImageBrush(this.ViewModel.GetThumbnails()[j * 2]));
            }
        }

        /// <summary>
        /// サムネイルを戻す。
        /// </summary>
        private void ResetHeadThumbnail()
        {
            // Frame 0 was built from thumbnail 0, the same image SetThumbnailImage paints.
            this.cvsThumb.Background = this.FlipThumbImages[0];
        }

        #endregion

        //Editterやimageのクラスからも利用したいので、sboardはprivateではなく、メソッドを作る
        #region　パネルが選択されているか判定する機能
        public bool IsSelected()
        {
            return this.ViewModel.IsSelected;
        }

        public bool SetPlayingState(bool bPlaying)
        {
            // The assignment expression yields the new value, so this always returns bPlaying.
            return this.ViewModel.IsPlayingPanel = bPlaying;
        }
        #endregion


        public void Select()
        {
            // The flag is set before the parent is notified, so the parent sees the new selection
            // state.
            this.ViewModel.IsSelected = true;

            this.ParentWindow.OnChangedPanelSelectState();
        }

        public void DeSelect()
        {
            this.ViewModel.IsSelected = false;

            this.ParentWindow.OnChangedPanelSelectState();
        }

        public Guid GetGuid()
        {
            return this.ViewModel.PanelGuid;
        }

        public eMediaType GetMediaType()
        {
            return this.ViewModel.MediaType;
        }

        public eTextClipKind GetTextClipKind()
        {
            return this.ViewModel.TextClipKind;
        }

        public void UpdateDispDuration()
        {
            this.ViewModel.SetDispDuration();
        }

        public eTextDispRange GetImageTextRange()
        {
            return this.ViewModel.ImageTextRange;
        }

        public void SetImageTextRange(eTextDispRange range)
        {
            this.ViewModel.ImageTextRange = range;
        }

        public long GetImageTextDuration()
        {
            return this.ViewModel.ImageTextDuration;
        }

        public void SetImageTextDuration(long duration)
        {
            this.ViewModel.ImageTextDuration = duration;
        }

        public List<ImageSource> GetThumbnails()
        {
            return this.ViewModel.GetThumbnails();
        }

        public string GetFilePath()
        {
            return this.ViewModel.FileFullPath;
        }

        public string GetOrgFilePathOfCache()
        {
            return this.ViewModel.OrgFilePathOfCache;
        }

        public string GetDispText()
        {
            return this.ViewModel.DispEditedText;
        }

        public bool IsCacheFileUsing()
        {
            return this.ViewModel.IsCacheFileUsing;
        }

        #region トリム編集テキスト編集について
        /// <summary> トリム」ボタンが押されたときの処理 </summary>
        public void btnTrim_Click(object sender, RoutedEventArgs e)
        {
            //再生を強制的に止める
            ParentWindow.ForceStopPlaying();
            // A missing file is reported to the parent, and the method returns before anything is
            // logged or any dialog opens.
            if (CheckMediaFileMissing())
            {
                ParentWindow.OnMissingMediaFile(this.ViewModel.PanelGuid);
                return;
            }

            // Only movie panels can be trimmed; image and text panels return silently.
            if (this.ViewModel.MediaType != eMediaType.eMediaTypeMovie)
            {
                return;
            }

            App.IfasNMEALogWrapper.GLogCountUp(GLogKey.LOG_KEY_BUTTON_PUSHED_TRIM, "", 1);


            TrimWindow trimWindow = new TrimWindow();
            trimWindow.Owner = this.ParentWindow;
            //トリムウィンドウで必要な情報を渡して前準備をする。
            trimWindow.PrepareTrim(this.ViewModel.PanelGuid, this.ViewModel.FileFullPath, this.ViewModel.GetThumbnails());

            // The parent is disabled for the dialog's lifetime and re-enabled whatever the dialog
            // returns.
            ParentWindow.DisableWindow();
            if(trimWindow.ShowDialog().Value == true)
            {
                // The view model recomputes its duration and trimmed flag only after the parent
                // has recorded the new in and out positions.
                ParentWindow.OnChangedTrim(this.ViewModel.PanelGuid, trimWindow.TrimmedInPos, trimWindow.TrimmedOutPos);

                this.ViewModel.SetDispDuration();
                this.ViewModel.CheckIsTrimmed();
            }
            ParentWindow.EnableWindow();
        }

        /// <summary> 編集ボタンが押されたときの処理 </summary>
        public void btnTextEdit_Click(object sender, RoutedEventArgs e)
        {
            //再生を強制的に止める
            ParentWindow.ForceStopPlaying();

            if (CheckMediaFileMissing())
            {
                ParentWindow.OnMissingMediaFile(this.ViewModel.PanelGuid);
                return;
            }

            // Clip kinds not listed below are logged under UNKNOWN.
            GLogKey editButtonCountupkey = GLogKey.UNKNOWN;
            switch (this.GetTextClipKind())
            {
                case eTextClipKind.eTextClipKindText:               editButtonCountupkey = GLogKey.LOG_KEY_BUTTON_PUSHED_EDIT_TEXT; break;
                case eTextClipKind.eTextClipKindTitle:              editButtonCountupkey = GLogKey.LOG_KEY_BUTTON_PUSHED_EDIT_TITLE; break;
                case eTextClipKind.eTextClipKindSpecialthanks:      editButtonCountupkey = GLogKey.LOG_KEY_BUTTON_PUSHED_EDIT_CREDIT; break;
                case eTextClipKind.eTextClipKindImage:              editButtonCountupkey = GLogKey.LOG_KEY_BUTTON_PUSHED_EDIT_IMAGE; break;
                default: break;
            }
            App.IfasNMEALogWrapper.GLogCountUp(editButtonCountupkey, "", 1);

            TextSetWindow textEditWindow = new TextSetWindow(this.ParentWindow);
            textEditWindow.PrepareModifyText(this, this.ViewModel.FileFullPath, this.ViewModel.TextClipKind);

            ParentWindow.DisableWindow();
            if (textEditWindow.ShowDialog() == true)
            {
                // Every clip kind takes the new text, but only text panels also get a new solid
                // background thumbnail.
                this.ViewModel.DispEditedText = textEditWindow.NewTextInfo.strText;

                if (this.ViewModel.MediaType == eMediaType.eMediaTypeText)
                {
                    this.SetNewBgColorThumbnail(textEditWindow.GetNewBgColor());
                }
            }
            ParentWindow.EnableWindow();
        }

        private bool CheckMediaFileMissing()
        {
            bool bMissing = false;
            // Text panels have no media file, so they never count as missing.
            if (this.ViewModel.MediaType == eMediaType.eMediaTypeMovie || this.ViewModel.MediaType == eMediaType.eMediaTypeImage)
            { //テキスト以外においてはファイルを持っているため元ファイルがあるかをチェック
                if (File.Exists(this.ViewModel.FileFullPath) == false)
                {
                    bMissing = true;
                }
            }
            return bMissing;
        }
        #endregion

        #region EVT

        private void StoryboardPanel_LeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Seeks on every click, even when the panel is already selected.
            ParentWindow.SeekToStoryboardPanelHead(this);

            // 既に選択状態ならば、何もしない
            if (!this.ViewModel.IsSelected)
            {
                this.Select();
                // Runs after Select, so this panel is selected before the parent clears the
                // others.
                this.ParentWindow.DeSelectOtherPanel(this);
            }
        }

        public void Panel_MouseEnter(object sender, MouseEventArgs e)
        {
            this.ViewModel.IsMouseoverNow = true;

            if (this.IsFlipPlayEnabled)
            {
                // Starts at 1 because frame 0 is already showing; the ticks then show frames 1, 2,
                // 3, 0, 1 and so on.
                this.FlipImageIndex = 1;
                this.FlipTimer.Start();
            }
        }

        /// <summary>
        /// ビデオのパネルの1枚目のみだと、カット変化があると再生していない時に食い違うので、
        /// 4枚をパネルの追加の時に用意しておいて、マウスがのっている時に途中まで再生して来たようなデータを見せることにする。
        /// </summary>
        private void flipTimerTick(object sender, EventArgs e)
        {
            // The modulo wraps the ever-growing index onto the four frames; for example, an index
            // of 5 shows frame 1.
            this.cvsThumb.Background = this.FlipThumbImages[this.FlipImageIndex % this.FlipImageCount];
            this.FlipImageIndex++;
        }

        private void Panel_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ViewModel.IsMouseoverNow = false;

            if (this.IsFlipPlayEnabled)
            {
                // Stops the cycle and puts frame 0 back, so the panel rests on its head image.
                this.FlipTimer.Stop();
                this.ResetHeadThumbnail();
            }
        }

        #endregion
    }


}
