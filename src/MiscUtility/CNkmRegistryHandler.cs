/*
 * Keeps the start window's position and the main window's size as integer values under one key in
 * the current user's registry hive. The start position is staged with SetStartWindowPos and
 * written only by SaveStartWindowPos. Each read reports whether every value it needs was found.
 */
using Microsoft.Win32;

namespace NkmMovieCreator.MiscUtility
{
    /// <summary>
    /// The window placement kept under HKCU\Software\NkmMovieCreator.
    /// </summary>
    public class CNkmRegistryHandler
    {
        private const string strKeyPath = @"Software\NkmMovieCreator";
        private int nStartWindowLeft;
        private int nStartWindowTop;

        public void SetStartWindowPos(int nLeft, int nTop)
        {
            nStartWindowLeft = nLeft;
            nStartWindowTop = nTop;
        }

        public void SaveStartWindowPos()
        {
            Save("StartWindowLeft", nStartWindowLeft);
            Save("StartWindowTop", nStartWindowTop);
        }

        public bool GetStartWindowPos(out int nLeft, out int nTop)
        {
            // The non-short-circuit & runs both reads, so both out values are always assigned; the
            // result is true only if both were found.
            return Read("StartWindowLeft", out nLeft) & Read("StartWindowTop", out nTop);
        }

        public void SaveMainWindowSize(int nWidth, int nHeight, bool bMaximized)
        {
            Save("MainWindowWidth", nWidth);
            Save("MainWindowHeight", nHeight);
            Save("MainWindowMaximized", bMaximized ? 1 : 0);
        }

        /// <summary>
        /// Writes zeros and false through the pointers when values are missing, so callers must
        /// check the returned flag.
        /// </summary>
        public unsafe bool GetMainWindowSize(int* pWidth, int* pHeight, bool* pMaximized)
        {
            int nWidth, nHeight, nMaximized;
            bool bSaved = Read("MainWindowWidth", out nWidth) & Read("MainWindowHeight", out nHeight)
                & Read("MainWindowMaximized", out nMaximized);
            *pWidth = nWidth;
            *pHeight = nHeight;
            *pMaximized = nMaximized == 1;
            return bSaved;
        }

        private static void Save(string strName, int nValue)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(strKeyPath))
            {
                key.SetValue(strName, nValue);
            }
        }

        private static bool Read(string strName, out int nValue)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(strKeyPath))
            {
                object value = key?.GetValue(strName);
                // A missing key, a missing value or a non-integer value reads as 0 and returns
                // false.
                nValue = value is int ? (int)value : 0;
                return value is int;
            }
        }
    }
}
