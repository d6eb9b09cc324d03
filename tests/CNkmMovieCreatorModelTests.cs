/*
 * Checks the movie model against real files made with ffmpeg. One shared MovieFolder is created
 * for the test class, and it is deleted when the class finishes. Its Movie method renders short
 * test-pattern clips into a temporary folder. Its Model method writes the given paths, one per
 * line, to a fresh config file and builds a model from it. The tests check config counting, size
 * and path-length checks, joinability, clip lengths and thumbnails, trimming, and export.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FFMpegCore;
using moviecreatormodel;
using Xunit;

namespace moviecreatormodel.Tests
{
    /// <summary>
    /// Short test movies, made once with ffmpeg in a temp folder.
    /// </summary>
    public class MovieFolder : IDisposable
    {
        public readonly string Dir = Directory.CreateTempSubdirectory("nkmtest").FullName;

        public string Movie(string strName, string strSize, string strCodec = "libx264", int nSeconds = 1)
        {
            string path = Path.Combine(Dir, strName);
            // The file name acts as a cache key, so a later call with the same name gets the
            // existing file even if it asks for another size, codec or length.
            if (!File.Exists(path))
            {
                // At 25 frames a second, a two-second clip is 50 frames of the test pattern; "-v
                // error" keeps ffmpeg quiet unless it fails.
                Process ffmpeg = Process.Start("ffmpeg", $"-v error -f lavfi -i testsrc=size={strSize}:rate=25:duration={nSeconds} -c:v {strCodec} -pix_fmt yuv420p \"{path}\"");
                ffmpeg.WaitForExit();
                Assert.Equal(0, ffmpeg.ExitCode);
            }
            return path;
        }

        public CNkmMovieCreatorModel Model(params string[] paths)
        {
            // A new Guid name keeps one test's config from overwriting another's in the shared
            // folder.
            string config = Path.Combine(Dir, Guid.NewGuid() + ".txt");
            File.WriteAllLines(config, paths);
            return new CNkmMovieCreatorModel(config);
        }

        public void Dispose() { Directory.Delete(Dir, true); }
    }

    public class CNkmMovieCreatorModelTests : IClassFixture<MovieFolder>
    {
        private readonly MovieFolder Folder;

        public CNkmMovieCreatorModelTests(MovieFolder folder) { Folder = folder; }

        [Fact]
        public void ConfigCountsMoviesAndImagesAndSkipsBlankLines()
        {
            // Six lines with one blank make five sources, and the extension check must ignore case
            // for c.MOV to count as a movie.
            CNkmMovieCreatorModel model = Folder.Model("a.mp4", "b.png", "", "c.MOV", "d.avi", "e.txt");
            Assert.Equal(5, model.GetSourceCountFromConfig());
            Assert.Equal(2, model.GetImageCountFromConfig());
            Assert.Equal(new[] { "a.mp4", "c.MOV", "d.avi" }, model.GetFilePathsInConfigForMovie());

            // A config file that does not exist is expected to give zero sources rather than
            // throw.
            CNkmMovieCreatorModel noConfig = new CNkmMovieCreatorModel(Path.Combine(Folder.Dir, "missing.txt"));
            Assert.Equal(0, noConfig.GetSourceCountFromConfig());
        }

        [Fact]
        public void TooSmallAndTooLongEachBothWays()
        {
            CNkmMovieCreatorModel model = Folder.Model();
            Assert.False(model.IsContainsMovieSizeTooSmall(Folder.Movie("big.mp4", "640x480")));
            // 640x480 passes the minimum-size check, while 320x240 is expected to fail it.
            Assert.True(model.IsContainsMovieSizeTooSmall(Folder.Movie("small.mp4", "320x240")));

            Assert.False(model.IsContainsPathLengthTooLong(Path.Combine(Folder.Dir, "a.mp4")));
            // Only the length is tested, so neither path has to exist; 260 letters plus the folder
            // exceeds the limit.
            Assert.True(model.IsContainsPathLengthTooLong(Path.Combine(Folder.Dir, new string('a', 260) + ".mp4")));
        }

        [Fact]
        public void CanGOPConnectOnlyForAlikeMovies()
        {
            string big = Folder.Movie("big.mp4", "640x480");
            Assert.True(Folder.Model(big, Folder.Movie("big2.mp4", "640x480")).CanGOPConnect());
            // The clips differ only in frame size, which alone is expected to block a GOP join.
            Assert.False(Folder.Model(big, Folder.Movie("wide.mp4", "800x600")).CanGOPConnect());
        }

        [Fact]
        public void MovieClipHasItsLengthAndEightFramesTakenFromTheFile()
        {
            CNkmMovieCreatorModel model = Folder.Model();
            Guid guid = Guid.NewGuid();
            model.AddClip(guid, Folder.Movie("two.mp4", "640x480", nSeconds: 2), eMediaType.eMediaTypeMovie);
            // A two-second source should give 2000 ms, with 100 ms allowed either way.
            Assert.InRange(model.GetClip(guid).GetTrimmedLength(), 1900, 2100);

            var frames = model.MakeMovieThumbnails(guid, 8);
            Assert.Equal(8, frames.Count);
            // 0x89 is the first byte of the PNG signature.
            Assert.All(frames, png => Assert.Equal(0x89, png[0]));
            // testsrc draws a running counter, so frames from different times differ.
            Assert.NotEqual(frames[0], frames[7]);
        }

        [Fact]
        public void TrimSetsLengthAndTrimmedState()
        {
            CNkmMovieCreatorModel model = Folder.Model();
            Guid guid = Guid.NewGuid();
            model.AddClip(guid, "", eMediaType.eMediaTypeText);
            Assert.False(model.GetClip(guid).IsTrimmed());

            model.SetTrim(guid, 1000, 3000);
            // Trimming from 1000 to 3000 ms leaves 3000 - 1000 = 2000 ms.
            Assert.Equal(2000, model.GetClip(guid).GetTrimmedLength());
            Assert.True(model.GetClip(guid).IsTrimmed());

            // A trim covering the whole still-clip length counts as untrimmed.
            model.SetTrim(guid, 0, CNkmMovieCreatorModel.StillClipLength);
            Assert.False(model.GetClip(guid).IsTrimmed());
        }

        [Fact]
        public void ConvertWritesAnH264FilePerUsableMovie()
        {
            string output = Directory.CreateDirectory(Path.Combine(Folder.Dir, "convert")).FullName;
            CNkmMovieCreatorModel model = Folder.Model(Folder.Movie("src.avi", "640x480", "mpeg4"), Folder.Movie("big.mp4", "640x480"),
                Folder.Movie("small.mp4", "320x240"), Path.Combine(Folder.Dir, "missing.mp4"));

            var files = model.Export(eExportType.eExportConvert, output);
            // Of four entries, the undersized clip and the missing file are expected to be
            // skipped, leaving two outputs.
            Assert.Equal(2, files.Count);
            Assert.All(files, f => Assert.Equal("h264", FFProbe.Analyse(f).PrimaryVideoStream.CodecName));
        }

        [Fact]
        public void ConnectWritesOneFileAsLongAsItsInputs()
        {
            string output = Directory.CreateDirectory(Path.Combine(Folder.Dir, "connect")).FullName;
            CNkmMovieCreatorModel model = Folder.Model(Folder.Movie("big.mp4", "640x480"), Folder.Movie("two.mp4", "640x480", nSeconds: 2));

            string joined = model.Export(eExportType.eExportConnect, output).Single();
            // A 1 s clip and a 2 s clip should join to about 3000 ms.
            Assert.InRange(FFProbe.Analyse(joined).Duration.TotalMilliseconds, 2900, 3100);
        }

        [Fact]
        public void ExportRefusesAMissingFolder()
        {
            CNkmMovieCreatorModel model = Folder.Model(Folder.Movie("big.mp4", "640x480"));
            Assert.Throws<DirectoryNotFoundException>(() => model.Export(eExportType.eExportConvert, Path.Combine(Folder.Dir, "none")));
        }
    }
}
