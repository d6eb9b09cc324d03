using System.Windows;
using moviecreatormodel;

namespace NkmMovieCreator.View
{
    /// <summary>
    /// Edits a panel's text and, for a text panel, its background colour. Cancel (or Esc) closes it
    /// with DialogResult false and changes nothing.
    /// </summary>
    public partial class TextSetWindow : Window
    {
        public CNkmTextInfo NewTextInfo { get; private set; }

        private CNkmMovieCreatorModel Model;
        private CNkmClip PanelClip;
        // The colour picked in this dialog, or null while none is.
        private System.Drawing.Color? PickedBgColor;

        public TextSetWindow(MainWindow owner)
        {
            InitializeComponent();
            this.Owner = owner;
            this.Model = App.GetAbsoluteModel();
            this.btnBgColor.Content = this.Model.GetString("IDS_DIALOG_TEXT_SET_BGCOLOR");
            this.btnOK.Content = this.Model.GetString("IDS_BUTTON_OK");
            this.btnCancel.Content = this.Model.GetString("IDS_BUTTON_CANCEL");
        }

        public void PrepareModifyText(StoryboardPanel panel, string filePath, eTextClipKind kind)
        {
            this.PanelClip = this.Model.GetClip(panel.GetGuid());
            this.Title = this.Model.GetString("IDS_DIALOG_TEXT_SET_" + kind);
            this.txtText.Text = panel.GetDispText();
            this.btnBgColor.Visibility = panel.GetMediaType() == eMediaType.eMediaTypeText ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnBgColor_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog())
            {
                colorDialog.Color = this.GetNewBgColor();
                if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.PickedBgColor = colorDialog.Color;
                }
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.NewTextInfo = new CNkmTextInfo { strText = this.txtText.Text };
            // The clip keeps the colour, so a later edit without a pick keeps it too.
            if (this.PickedBgColor.HasValue)
            {
                this.PanelClip.nBgColorArgb = this.PickedBgColor.Value.ToArgb();
            }
            this.DialogResult = true;
        }

        public System.Drawing.Color GetNewBgColor()
        {
            return this.PickedBgColor ?? System.Drawing.Color.FromArgb(this.PanelClip.nBgColorArgb);
        }
    }
}
