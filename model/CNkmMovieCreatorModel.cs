using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FFMpegCore;

namespace moviecreatormodel
{
    /// <summary>
    /// One clip of the storyboard, kept by its panel's Guid. Times are in milliseconds.
    /// </summary>
    public class CNkmClip
    {
        public string strFilePath;
        public long nLength;
        public long nTrimIn;
        public long nTrimOut;
        // A text clip's background, as System.Drawing.Color.ToArgb(): black until one is picked.
        public int nBgColorArgb = unchecked((int)0xFF000000);

        public long GetTrimmedLength() { return nTrimOut - nTrimIn; }

        public bool IsTrimmed() { return nTrimIn > 0 || nTrimOut < nLength; }
    }

    public class CNkmTextInfo
    {
        public string strText;
    }

    public partial class CNkmMovieCreatorModel
    {
        // An image or text clip has no length of its own: it stands this long in the movie.
        public const long StillClipLength = 5000;
        private static readonly string[] MovieExtensions = { ".mov", ".mp4", ".avi" };

        private readonly List<string> FilePathsInConfig;
        private readonly Dictionary<Guid, CNkmClip> Clips = new Dictionary<Guid, CNkmClip>();

        /// <summary>
        /// The config lists one source file per line; blank lines are skipped and a missing
        /// config means no files.
        /// </summary>
        public CNkmMovieCreatorModel(string strConfigPath)
        {
            FilePathsInConfig = File.Exists(strConfigPath)
                ? File.ReadAllLines(strConfigPath).Select(l => l.Trim()).Where(l => l.Length > 0).ToList()
                : new List<string>();
        }

        public static bool IsMovieFile(string strPath)
        {
            return MovieExtensions.Contains(Path.GetExtension(strPath).ToLowerInvariant());
        }

        public List<string> GetFilePathsInConfig() { return FilePathsInConfig; }

        public int GetSourceCountFromConfig() { return FilePathsInConfig.Count; }

        public int GetImageCountFromConfig() { return FilePathsInConfig.Count(p => !IsMovieFile(p)); }

        public List<string> GetFilePathsInConfigForMovie() { return FilePathsInConfig.Where(IsMovieFile).ToList(); }

        public bool IsContainsMovieSizeTooSmall(string strPath)
        {
            VideoStream video = FFProbe.Analyse(strPath).PrimaryVideoStream;
            return video == null || video.Width < 640 || video.Height < 424;
        }

        // MAX_PATH (260) less its terminating NUL.
        public bool IsContainsPathLengthTooLong(string strPath) { return Path.GetFullPath(strPath).Length > 259; }

        /// <summary>
        /// The movies StartUpWindow counts: existing, not too small, path not too long.
        /// </summary>
        public List<string> GetUsableMoviePaths()
        {
            return GetFilePathsInConfigForMovie()
                .Where(p => File.Exists(p) && !IsContainsMovieSizeTooSmall(p) && !IsContainsPathLengthTooLong(p)).ToList();
        }

        /// <summary>
        /// Movies join without re-encoding only when they share codec, frame size and frame rate.
        /// </summary>
        public bool CanGOPConnect()
        {
            List<VideoStream> videos = GetUsableMoviePaths().Select(p => FFProbe.Analyse(p).PrimaryVideoStream).ToList();
            return videos.All(v => v.CodecName == videos[0].CodecName && v.Width == videos[0].Width
                && v.Height == videos[0].Height && v.FrameRate == videos[0].FrameRate);
        }

        public void AddClip(Guid guid, string strFilePath, eMediaType mediaType)
        {
            long nLength = mediaType == eMediaType.eMediaTypeMovie
                ? (long)FFProbe.Analyse(strFilePath).Duration.TotalMilliseconds : StillClipLength;
            Clips[guid] = new CNkmClip { strFilePath = strFilePath, nLength = nLength, nTrimOut = nLength };
        }

        public CNkmClip GetClip(Guid guid) { return Clips[guid]; }

        public void SetTrim(Guid guid, long nTrimIn, long nTrimOut)
        {
            Clips[guid].nTrimIn = nTrimIn;
            Clips[guid].nTrimOut = nTrimOut;
        }

        /// <summary>
        /// nCount frames of the clip's movie, taken at even steps through it, as PNG bytes.
        /// </summary>
        public List<byte[]> MakeMovieThumbnails(Guid guid, int nCount)
        {
            CNkmClip clip = Clips[guid];
            string strFramePath = Path.Combine(Path.GetTempPath(), guid + ".png");
            List<byte[]> frames = new List<byte[]>();
            for (int i = 0; i < nCount; i++)
            {
                FFMpeg.Snapshot(clip.strFilePath, strFramePath, null, TimeSpan.FromMilliseconds(clip.nLength * i / nCount));
                frames.Add(File.ReadAllBytes(strFramePath));
            }
            File.Delete(strFramePath);
            return frames;
        }

        /// <summary>
        /// Writes the usable movies into the folder: each converted to an H.264/AAC MP4, or all
        /// joined in config order, without re-encoding, into one file. Returns the files written.
        /// </summary>
        public List<string> Export(eExportType exportType, string strOutputFolder)
        {
            if (!Directory.Exists(strOutputFolder))
            {
                throw new DirectoryNotFoundException(GetString("IDS_ERROR_MESSAGE_OUTPUT_FOLDER_NOT_FOUND") + strOutputFolder);
            }
            bool bConvert = exportType == eExportType.eExportConvert;
            List<string> movies = GetUsableMoviePaths();
            // Convert writes one file per movie; connect one, named after the first movie.
            List<string> outputs = (bConvert ? movies : movies.Take(1))
                .Select(m => Path.Combine(Path.GetFullPath(strOutputFolder), Path.GetFileNameWithoutExtension(m)
                    + (bConvert ? "_convert.mp4" : "_join" + Path.GetExtension(m)))).ToList();
            if (outputs.Intersect(movies.Select(Path.GetFullPath), StringComparer.OrdinalIgnoreCase).Any())
            {
                throw new IOException(GetString("IDS_ERROR_MESSAGE_OUTPUT_IS_SOURCE"));
            }

            if (bConvert)
            {
                for (int i = 0; i < movies.Count; i++)
                {
                    FFMpegArguments.FromFileInput(movies[i])
                        .OutputToFile(outputs[i], true, o => o.WithVideoCodec("libx264").WithAudioCodec("aac"))
                        .ProcessSynchronously();
                }
            }
            else
            {
                FFMpegArguments.FromDemuxConcatInput(movies).OutputToFile(outputs[0], true, o => o.CopyChannel()).ProcessSynchronously();
            }
            return outputs;
        }

        public static string FormatTime(long nMilliseconds)
        {
            return string.Format("{0}:{1:00}", nMilliseconds / 60000, nMilliseconds / 1000 % 60);
        }
    }
}
