/*
 * Builds the shared model, the registry helper and the log wrapper once at startup. It then shows
 * the start-up window at its saved position when one exists.
 */
using System.Windows;
using ifasALogForNME;
using moviecreatormodel;
using NkmMovieCreator.MiscUtility;
using NkmMovieCreator.View;

namespace NkmMovieCreator
{
    public partial class App : Application
    {
        /// <summary>
        /// Set once in Application_Startup. Every window reads it through GetAbsoluteModel, so it
        /// is null until startup has run.
        /// </summary>
        private static CNkmMovieCreatorModel AbsoluteModel;
        public static CNkmRegistryHandler RegistryHandler;
        public static IfasNMEALogWrapper IfasNMEALogWrapper;
        public static MainWindow AppMainWindow;

        public static CNkmMovieCreatorModel GetAbsoluteModel()
        {
            return AbsoluteModel;
        }

        /// <summary>
        /// The first command-line argument names the config file that lists the source files.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Without an argument the path is empty, File.Exists returns false for it, and the
            // model starts with no files.
            AbsoluteModel = new CNkmMovieCreatorModel(e.Args.Length > 0 ? e.Args[0] : "");
            RegistryHandler = new CNkmRegistryHandler();
            IfasNMEALogWrapper = new IfasNMEALogWrapper();

            StartUpWindow startUpWindow = new StartUpWindow();
            int nLeft, nTop;
            // True only when both saved coordinates are found; otherwise the window is centred on
            // the screen.
            if (RegistryHandler.GetStartWindowPos(out nLeft, out nTop))
            {
                startUpWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                startUpWindow.Left = nLeft;
                startUpWindow.Top = nTop;
            }
            else
            {
                startUpWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            startUpWindow.Show();
        }
    }
}
