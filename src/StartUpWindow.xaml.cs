/*
 * Shows the start window, where the user picks one of three purposes (convert, join, or create a
 * new movie), with every label filled from the model's localized strings. Each purpose handler
 * logs a button count, then counts the usable movie files from the config through
 * GetAvailableMovieCountFromConfig, which also shows one error box per rejected file. Depending on
 * the count, the handler either shows an error, opens an ExportWindow, or sizes and opens the
 * MainWindow, and in most cases closes this window. Window_Closing saves the window position to
 * the registry unless Cancel was pressed, which is why CancelButton_Click sets IsCanceled before
 * calling Close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using moviecreatormodel;
using NkmMovieCreator.View;
using ifasALogForNME;
using NkmMovieCreator.MiscUtility;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;

namespace NkmMovieCreator.View
{
    public partial class StartUpWindow : Window
    {
        /// <summary>
        /// Comes from App.GetAbsoluteModel, and supplies every string, count and check that this
        /// window uses.
        /// </summary>
        private CNkmMovieCreatorModel Model;
        /// <summary>
        /// Set only by CancelButton_Click just before Close, so that Window_Closing can tell a
        /// cancel apart from a close caused by choosing a purpose.
        /// </summary>
        private bool IsCanceled = false;

        public StartUpWindow()
        {
            InitializeComponent();
            this.Model = App.GetAbsoluteModel();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The placeholder is filled with the config's source count, which is not the validated
            // movie count that the button handlers later check.
            this.SelectedFileCountText.Text = String.Format(
                this.Model.GetString("IDS_DIALOG_SELECT_PURPOSE_NUMBERS_OF_FILES"), this.Model.GetSourceCountFromConfig());
            this.Title = this.Model.GetString("IDS_APPLICATION_NAME");
            this.MovieTransText.Text = this.Model.GetString("IDS_DIALOG_SELECT_PURPOSE_CONVERT");
            this.MovieConnectText.Text = this.Model.GetString("IDS_DIALOG_SELECT_PURPOSE_JOINING");
            this.MovieCreateText.Text = this.Model.GetString("IDS_DIALOG_SELECT_PURPOSE_CREATE_NEWMOVIE");
            this.CancelButton.Content = this.Model.GetString("IDS_BUTTON_CANCEL");

            CNkmMiscUtil.TryToShow32bitWarningDialog(this, false);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only Cancel skips saving, so the position is still stored when the window closes
            // after opening another window or after an error.
            if (IsCanceled) return;

            // Casting truncates fractional positions, so a Left of 120.7 is stored as 120.
            if (App.RegistryHandler != null)
            {
                App.RegistryHandler.SetStartWindowPos((int)Left, (int)Top);
                App.RegistryHandler.SaveStartWindowPos();
            }   
        }

        private void MovieTransButton_Click(object sender, RoutedEventArgs e)
        {
            //ここで番号チェックやった方がええと思うけど元コードだとおそらくExportWindowを呼んだ後になってるの
            //ここでチェックしたからと言って本質的に変わることはないと思われまする。
            App.IfasNMEALogWrapper.GLogCountUp(GLogKey.LOG_KEY_BUTTON_PUSHED_CONVERT, "", 1);

            // Any rejected file has already shown its own error box before this returns, so the
            // user can see several boxes followed by a count error.
            int nAvailableMovieCount = this.GetAvailableMovieCountFromConfig();
            // Allowed range is 1 to 20 files: 0 gives the first error, 21 or more gives the
            // second, and the window closes in every case.
            if (nAvailableMovieCount == 0)
            {
                CNkmMiscUtil.ShowMsgBox(
                    "IDS_ERROR_MESSAGE_SELECT_PURPOSE_DIALOG_CONVERT_1",
                    "IDS_APPLICATION_NAME",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
            else if (nAvailableMovieCount > 20)
            {
                CNkmMiscUtil.ShowMsgBox(
                    "IDS_ERROR_MESSAGE_SELECT_PURPOSE_DIALOG_CONVERT_2",
                    "IDS_APPLICATION_NAME",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
            else
            {
                // Show is modeless, so the Close call that follows runs right away and does not
                // wait for the export window.
                ExportWindow convertWindow = new ExportWindow(eExportType.eExportConvert);
                convertWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                convertWindow.Show();
            }

            //OKじゃなくてもとりあえずウインドウ消す
            this.Close();
        }

        private void MovieConnectButton_Click(object sender, RoutedEventArgs e)
        {
            // Stays true on every path except the GOP check, so that failure alone leaves the
            // start window open for another choice.
            bool bClose = true;

            //この後の処理次第でここじゃダメかもしれない
            App.IfasNMEALogWrapper.GLogCountUp(GLogKey.LOG_KEY_BUTTON_PUSHED_JOINING, "", 1);

            int nAvailableMovieCount = this.GetAvailableMovieCountFromConfig();
            // Joining needs at least two files, so a single valid file already fails here.
            if (nAvailableMovieCount < 2)
            {
                CNkmMiscUtil.ShowMsgBox(
                    "IDS_ERROR_MESSAGE_SELECT_PURPOSE_DIALOG_JOINING_1",
                    "IDS_APPLICATION_NAME",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
            else if (nAvailableMovieCount > 20)
            {
                CNkmMiscUtil.ShowMsgBox(
                    "IDS_ERROR_MESSAGE_SELECT_PURPOSE_DIALOG_JOINING_3",
                    "IDS_APPLICATION_NAME",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
            else if (this.Model.CanGOPConnect() == false)
            {
                // Joins three localized strings with a blank line and a line break into literal
                // text, while the title is still passed as a resource key.
                CNkmMiscUtil.ShowCustomTextMsgBox(
                    this.Model.GetString("IDS_ERROR_MESSAGE_SELECT_PURPOSE_DIALOG_JOINING_2")
                    + Environment.NewLine + Environment.NewLine
                    + this.Model.GetString("IDS_ERROR_MESSAGE_SELECT_PURPOSE_DIALOG_JOINING_21")
                    + Environment.NewLine
                    + this.Model.GetString("IDS_ERROR_MESSAGE_SELECT_PURPOSE_DIALOG_JOINING_22")
                    ,
                    "IDS_APPLICATION_NAME", MessageBoxButton.OK, MessageBoxImage.Error
                );
                // Keeps the start window open after the GOP error, unlike the count errors above.
                bClose = false;
            }
            else
            {
                ExportWindow connectWindow = new ExportWindow(eExportType.eExportConnect);
                connectWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                connectWindow.Show();
            }

            //OKじゃなくてもとりあえずウインドウ消す
            if (bClose)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Marked unsafe because GetMainWindowSize writes its results through pointers to the local
        /// width, height and bMaximized.
        /// </summary>
        private unsafe void MovieCreateButton_Click(object sender, RoutedEventArgs e)
        {
            App.IfasNMEALogWrapper.GLogCountUp(GLogKey.LOG_KEY_BUTTON_PUSHED_NEWMOVIE, "", 1);

            int nAvailableMovieCount = GetAvailableMovieCountFromConfig();
            //ユーザーの指示によるチェック
            int imageCount = this.Model.GetImageCountFromConfig();
            // Either limit alone is enough to refuse: for example, 5 movies with 201 images shows
            // the error, and the window closes without opening the main window.
            if (nAvailableMovieCount > 20
                || imageCount > 200)
            {
                //movie数が20を超えるか、動画以外が200を超える場合
                CNkmMiscUtil.ShowMsgBox(
                    "IDS_ERROR_MESSAGE_SELECT_PURPOSE_DIALOG_CREATE_NEWMOVIE",
                    "IDS_APPLICATION_NAME",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );

                this.Close();
                return;
            }

            // Created before sizing so that its default Width and Height can serve as the fallback
            // when the registry has no saved size.
            App.AppMainWindow = new MainWindow(false);

            // The working area of the monitor under this start window becomes the bound for the
            // main window's size.
            System.Drawing.Rectangle windowRect = new System.Drawing.Rectangle((int)this.Left, (int)this.Top, (int)this.Width, (int)this.Height);
            System.Drawing.Rectangle workingRect
                = Screen.GetWorkingArea(windowRect);

            int width;
            int height = 0;
            bool bMaximized = false;
            bool bGotFromRegistry
                = App.RegistryHandler.GetMainWindowSize(&width, &height, &bMaximized);
            // When the registry read fails, the size comes from the new MainWindow's own Width and
            // Height.
            int windowWidth
                = bGotFromRegistry ?
                width : (int)(App.AppMainWindow.Width);
            int windowHeight
                = bGotFromRegistry ?
                height : (int)(App.AppMainWindow.Height);


            // If either dimension is too big, the window is placed manually to fill the working
            // area and the saved maximized flag is ignored; for example, a saved 1920x1080 on a
            // 1366x728 work area becomes 1366x728 at that area's top-left.
            if (workingRect.Width < windowWidth
                || workingRect.Height < windowHeight)
            {
                //set full-screen
                App.AppMainWindow.WindowStartupLocation = WindowStartupLocation.Manual;

                App.AppMainWindow.Left = workingRect.Left;
                App.AppMainWindow.Top = workingRect.Top;
                App.AppMainWindow.Width = workingRect.Width;
                App.AppMainWindow.Height = workingRect.Height;
            }
            else
            {
                // When the size fits, the size is applied and the maximized state is restored,
                // while the startup location stays at its default.
                App.AppMainWindow.Width = windowWidth;
                App.AppMainWindow.Height = windowHeight;

                App.AppMainWindow.WindowState = bMaximized ?
                    System.Windows.WindowState.Maximized :
                    System.Windows.WindowState.Normal;
            }

            //2016/09/12 redmine#3141 とりあえずウインドウ消して良いのか不明だが起動されない件が解決する
            this.Close();
            // Close has already run Window_Closing, so this window's position is saved before the
            // main window appears.
            App.AppMainWindow.Show();
        }   
        
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Must come before Close so that Window_Closing sees the flag and skips saving the
            // position.
            this.IsCanceled = true;
            this.Close();
        }

        private void window_PreviewLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Marking every preview lost-focus event as handled stops WPF from moving keyboard
            // focus away from the element that currently holds it.
            e.Handled = true;
        }

        #region その他処理

        /// <summary>
        /// コンフィグからの利用可能なパネル数を取得
        /// </summary>
        private int GetAvailableMovieCountFromConfig()
        {
            // Only the count of this list is used; it gathers files that exist and pass both model
            // checks.
            List<string> filepaths = new List<string>();
            //実体を確認しない filepath は絶対に入ってこない様子
            foreach (string filepath in this.Model.GetFilePathsInConfigForMovie())
            {
                // Files that do not exist are skipped without any message.
                if (File.Exists(filepath))
                {
                    // The too-small check runs first, so a file that fails both checks shows only
                    // the too-small message.
                    if(this.Model.IsContainsMovieSizeTooSmall(filepath))
                    {
                        CNkmMiscUtil.ShowCustomTextMsgBox(
                            filepath + Environment.NewLine + this.Model.GetString("IDS_ERROR_MESSAGE_TOO_SMALL_SIZE"),
                            "IDS_APPLICATION_NAME", MessageBoxButton.OK, MessageBoxImage.Error
                        );
                    }
                    else if (this.Model.IsContainsPathLengthTooLong(filepath))
                    {
                        CNkmMiscUtil.ShowCustomTextMsgBox(
                            filepath + Environment.NewLine + this.Model.GetString("IDS_ERROR_MESSAGE_TOO_LONG_FILE_NAME"),
                            "IDS_APPLICATION_NAME", MessageBoxButton.OK, MessageBoxImage.Error
                        );
                    }
                    else
                    {
                        filepaths.Add(filepath);
                    }
                }
            }

            return filepaths.Count;
        }

        #endregion
    }
}
