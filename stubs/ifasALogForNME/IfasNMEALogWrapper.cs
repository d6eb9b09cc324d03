// Stand-in for ifasALogForNME, the maker's usage-log library, which can't be had here.
// It only totals each key's count and keeps the totals in a text file in the user's local
// application-data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ifasALogForNME
{
    public enum GLogKey
    {
        UNKNOWN,
        LOG_KEY_BUTTON_PUSHED_CONVERT,
        LOG_KEY_BUTTON_PUSHED_JOINING,
        LOG_KEY_BUTTON_PUSHED_NEWMOVIE,
        LOG_KEY_BUTTON_PUSHED_TRIM,
        LOG_KEY_BUTTON_PUSHED_EDIT_TEXT,
        LOG_KEY_BUTTON_PUSHED_EDIT_TITLE,
        LOG_KEY_BUTTON_PUSHED_EDIT_CREDIT,
        LOG_KEY_BUTTON_PUSHED_EDIT_IMAGE,
    }

    public class IfasNMEALogWrapper
    {
        private readonly string strLogFilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NkmMovieCreator", "usagelog.txt");
        private readonly Dictionary<string, int> Totals = new Dictionary<string, int>();

        public IfasNMEALogWrapper()
        {
            // The totals go on from the previous runs.
            if (File.Exists(strLogFilePath))
            {
                foreach (string[] pair in File.ReadAllLines(strLogFilePath).Select(l => l.Split('=')))
                {
                    Totals[pair[0]] = int.Parse(pair[1]);
                }
            }
        }

        /// <summary>
        /// strDetail is not kept by this stand-in.
        /// </summary>
        public void GLogCountUp(GLogKey key, string strDetail, int nCount)
        {
            int nTotal;
            Totals.TryGetValue(key.ToString(), out nTotal);
            Totals[key.ToString()] = nTotal + nCount;

            Directory.CreateDirectory(Path.GetDirectoryName(strLogFilePath));
            File.WriteAllLines(strLogFilePath, Totals.Select(t => t.Key + "=" + t.Value));
        }
    }
}
