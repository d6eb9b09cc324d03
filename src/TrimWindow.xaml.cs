/*
 * Shows a movie clip's first thumbnail with in and out sliders that span its whole length. When OK
 * is accepted, it returns the chosen points through TrimmedInPos and TrimmedOutPos. PrepareTrim
 * must be called before the window is shown, because it loads the clip's current trim from the
 * model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using moviecreatormodel;
using NkmMovieCreator.MiscUtility;

namespace NkmMovieCreator.View
{
    /// <summary>
    /// Sets a movie clip's in and out points, in milliseconds over the movie's whole length.
    /// Cancel (or Esc) closes it with DialogResult false.
    /// </summary>
    public partial class TrimWindow : Window
    {
        public long TrimmedInPos { get; private set; }
        public long TrimmedOutPos { get; private set; }

        public TrimWindow()
        {
            InitializeComponent();
            CNkmMovieCreatorModel model = App.GetAbsoluteModel();
            this.Title = model.GetString("IDS_DIALOG_TRIM_TITLE");
            this.txtInLabel.Text = model.GetString("IDS_DIALOG_TRIM_IN");
            this.txtOutLabel.Text = model.GetString("IDS_DIALOG_TRIM_OUT");
            this.btnOK.Content = model.GetString("IDS_BUTTON_OK");
            this.btnCancel.Content = model.GetString("IDS_BUTTON_CANCEL");
            // Attached here, not in XAML, so that no change arrives before the texts exist.
            this.sldIn.ValueChanged += this.Slider_ValueChanged;
            this.sldOut.ValueChanged += this.Slider_ValueChanged;
        }

        public void PrepareTrim(Guid panelGuid, string filePath, List<ImageSource> thumbnails)
        {
            CNkmClip clip = App.GetAbsoluteModel().GetClip(panelGuid);
            this.imageThumb.Source = thumbnails[0];
            // Maximum is set before Value because a slider clamps Value to its current range.
            this.sldIn.Maximum = clip.nLength;
            this.sldOut.Maximum = clip.nLength;
            this.sldIn.Value = clip.nTrimIn;
            this.sldOut.Value = clip.nTrimOut;
        }

        /// <summary>
        /// A change to either slider rewrites both labels; for example, 125400 ms shows as 2:05.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.txtInPos.Text = CNkmMovieCreatorModel.FormatTime((long)this.sldIn.Value);
            this.txtOutPos.Text = CNkmMovieCreatorModel.FormatTime((long)this.sldOut.Value);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // An out point equal to or before the in point shows an error and keeps the dialog
            // open.
            if (this.sldOut.Value <= this.sldIn.Value)
            {
                CNkmMiscUtil.ShowMsgBox("IDS_ERROR_MESSAGE_TRIM_RANGE", "IDS_APPLICATION_NAME", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Slider values are doubles and are truncated here to whole milliseconds.
            this.TrimmedInPos = (long)this.sldIn.Value;
            this.TrimmedOutPos = (long)this.sldOut.Value;
            this.DialogResult = true;
        }
    }
}
