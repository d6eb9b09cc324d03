/*
 * Lets the user pick an output folder and export the config's usable movies, either converting
 * each one or joining them, as the export type passed in decides. The movie list and the default
 * folder come from the model at construction. The export itself runs the model's Export on a
 * worker task and reports the outcome in the status text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using moviecreatormodel;

namespace NkmMovieCreator.View
{
    /// <summary>
    /// Converts the config's usable movies one by one, or joins them into one file.
    /// </summary>
    public partial class ExportWindow : Window
    {
        private CNkmMovieCreatorModel Model;
        private eExportType ExportType;

        public ExportWindow(eExportType exportType)
        {
            InitializeComponent();
            this.Model = App.GetAbsoluteModel();
            this.ExportType = exportType;
            this.Title = this.Model.GetString(exportType == eExportType.eExportConvert
                ? "IDS_DIALOG_SELECT_PURPOSE_CONVERT" : "IDS_DIALOG_SELECT_PURPOSE_JOINING");
            this.btnBrowse.Content = this.Model.GetString("IDS_DIALOG_EXPORT_BROWSE");
            this.btnExport.Content = this.Model.GetString("IDS_DIALOG_EXPORT_EXPORT");

            // StartUpWindow opens this only when there is at least one usable movie.
            List<string> movies = this.Model.GetUsableMoviePaths();
            this.lstMovies.ItemsSource = movies;
            // The output folder defaults to the folder of the first usable movie.
            this.txtOutputFolder.Text = Path.GetDirectoryName(movies[0]);
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderDialog.SelectedPath = this.txtOutputFolder.Text;
                if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.txtOutputFolder.Text = folderDialog.SelectedPath;
                }
            }
        }

        private async void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // Read on the UI thread before the task starts, because the text box cannot be touched
            // from the worker.
            string outputFolder = this.txtOutputFolder.Text;
            // Stays disabled for the whole run, so a second click cannot start an overlapping
            // export. It is enabled again after both success and failure.
            this.btnExport.IsEnabled = false;
            this.txtStatus.Text = this.Model.GetString("IDS_DIALOG_EXPORT_RUNNING");
            try
            {
                // ffmpeg runs off the UI thread, so the window stays responsive.
                await Task.Run(() => this.Model.Export(this.ExportType, outputFolder));
                this.txtStatus.Text = this.Model.GetString("IDS_DIALOG_EXPORT_DONE");
            }
            catch (Exception ex)
            {
                // Any failure ends here with the exception's message after the prefix, including a
                // missing folder or an output that would overwrite a source.
                this.txtStatus.Text = this.Model.GetString("IDS_DIALOG_EXPORT_FAILED") + ex.Message;
            }
            this.btnExport.IsEnabled = true;
        }
    }
}
