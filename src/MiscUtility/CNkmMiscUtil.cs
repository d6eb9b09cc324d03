using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NkmMovieCreator.MiscUtility
{
    public static class CNkmMiscUtil
    {
        private static bool bShown32bitWarning = false;

        /// <summary>
        /// Warns on a 32-bit operating system. Once shown in this run, it shows again only when
        /// bShowAgain is true.
        /// </summary>
        public static void TryToShow32bitWarningDialog(Window owner, bool bShowAgain)
        {
            if (Environment.Is64BitOperatingSystem || (bShown32bitWarning && !bShowAgain))
            {
                return;
            }
            bShown32bitWarning = true;
            MessageBox.Show(owner, App.GetAbsoluteModel().GetString("IDS_WARNING_32BIT_OS"),
                App.GetAbsoluteModel().GetString("IDS_APPLICATION_NAME"), MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static MessageBoxResult ShowMsgBox(string strKey, string strTitleKey, MessageBoxButton button, MessageBoxImage image)
        {
            return ShowCustomTextMsgBox(App.GetAbsoluteModel().GetString(strKey), strTitleKey, button, image);
        }

        public static MessageBoxResult ShowCustomTextMsgBox(string strText, string strTitleKey, MessageBoxButton button, MessageBoxImage image)
        {
            return MessageBox.Show(strText, App.GetAbsoluteModel().GetString(strTitleKey), button, image);
        }

        /// <summary>
        /// The largest size within maxWidth x maxHeight with the source's aspect ratio. A source
        /// that already fits keeps its size.
        /// </summary>
        public static void CalcKeepAspectShrinkedImageSize(double maxWidth, double maxHeight, double srcWidth, double srcHeight,
            ref double width, ref double height)
        {
            double scale = Math.Min(1.0, Math.Min(maxWidth / srcWidth, maxHeight / srcHeight));
            width = srcWidth * scale;
            height = srcHeight * scale;
        }

        public static BitmapSource MakeSolidColorBitmap(System.Drawing.Color color, int width, int height)
        {
            int[] pixels = Enumerable.Repeat(color.ToArgb(), width * height).ToArray();
            return BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgr32, null, pixels, width * 4);
        }
    }
}
