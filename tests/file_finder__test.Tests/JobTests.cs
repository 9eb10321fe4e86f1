/*
 * Tests for a media file finder, with one test for each job: listing drives, scanning folders by
 * extension, sorting files into music, videos and photos, and splitting videos into series and
 * movies. Two further tests run the built program end to end. xUnit builds a new instance for each
 * test, so each test gets its own temporary root, created when its field is set up and deleted in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace file_finder__test.Tests
{
    /// <summary>
    /// One test a job of the program, in the order Program.cs runs them, and the rules they rest on.
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// The scan test expects matching to ignore case, since film.MP4 and sound.Wav must be
        /// found.
        /// </summary>
        private static readonly string[] ScannerExtensions = { ".mp3", ".mp4", ".wav", ".mkv" };
        private readonly string _root = Directory.CreateTempSubdirectory("file_finder_").FullName;

        public void Dispose()
        {
            // The recursive delete also removes every file and folder the test made.
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Creates an empty file, and its folders, under the temporary root.
        /// </summary>
        private string MakeFile(string relativePath)
        {
            string path = Path.Combine(_root, relativePath);
            // WriteAllText fails if the folder is missing, so all missing parent folders are
            // created first.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "");
            return path;
        }

        [Fact]
        public async Task ListsTheDriveHoldingTheWorkingDirectory()
        {
            List<string> drives = await new FileScanner(ScannerExtensions).ScanAllDrivesAsync();

            // Passes if any listed drive string is a prefix of the current directory.
            Assert.Contains(drives, d => Directory.GetCurrentDirectory().StartsWith(d));
        }

        [Fact]
        public async Task ScanFindsEveryFileWithAScannerExtensionInNestedFolders()
        {
            var wanted = new[]
            {
                MakeFile("song.mp3"),
                MakeFile(Path.Combine("a", "film.MP4")),
                MakeFile(Path.Combine("a", "b", "sound.Wav")),
                MakeFile(Path.Combine("a", "b", "c", "show.mkv")),
            };
            // Files whose extensions are not in ScannerExtensions must be left out of the result.
            MakeFile(Path.Combine("a", "notes.txt"));
            MakeFile(Path.Combine("a", "b", "picture.jpg"));

            List<string> found = await new FileScanner(ScannerExtensions).ScanDriveParallel(_root);

            // GetFullPath puts the returned paths in the same form as the Path.Combine results.
            // Both sides are sorted so the comparison does not depend on the order the scan
            // returns.
            Assert.Equal(wanted.OrderBy(f => f), found.Select(Path.GetFullPath).OrderBy(f => f));
        }

        [Fact]
        public async Task ScanOfAMissingRootIsEmpty()
        {
            List<string> found = await new FileScanner(ScannerExtensions)
                .ScanDriveParallel(Path.Combine(_root, "missing"));

            // A missing root must give an empty list rather than an error.
            Assert.Empty(found);
        }

        [Fact]
        public async Task ClassifierSortsByExtensionAndTheEarlierListWins()
        {
            // f.mp4 is in both the music and video lists but is expected only in music. d.txt and
            // the extensionless e match no list and are dropped.
            var files = new List<string> { "x/a.MP3", "x/b.mkv", "x/c.jpg", "x/d.txt", "x/e", "x/f.mp4" };

            var (music, videos, photos) = await new FileClassifier().ClassifyFilesAsync(
                files,
                new List<string> { ".mp3", ".mp4" },
                new List<string> { ".mkv", ".mp4" },
                new List<string> { ".jpg" });

            Assert.Equal(new[] { "x/a.MP3", "x/f.mp4" }, music.OrderBy(f => f));
            Assert.Equal(new[] { "x/b.mkv" }, videos);
            Assert.Equal(new[] { "x/c.jpg" }, photos);
        }

        [Fact]
        public async Task SeparatorPutsEpisodesInSeriesAndTheRestInMovies()
        {
            var separator = new VideoSeparator();

            var (series, movies) = await separator.SeparateVideosAsync(
                new List<string> { "v/Show.S01E05.mkv", "v/Heat.mp4", "v/Alone2019.mp4", "v/Se7en.mkv" });
            // Empty input must give two empty lists.
            var (noSeries, noMovies) = await separator.SeparateVideosAsync(new List<string>());

            Assert.Equal(new[] { "v/Show.S01E05.mkv" }, series);
            Assert.Equal(new[] { "v/Alone2019.mp4", "v/Heat.mp4", "v/Se7en.mkv" }, movies.OrderBy(f => f));
            Assert.Empty(noSeries);
            Assert.Empty(noMovies);
        }

        /// <summary>
        /// Runs the built program in the temporary root, types the given line and returns its exit
        /// code and output lines.
        /// </summary>
        private (int exitCode, List<string> lines) RunProgram(string typed)
        {
            // The working directory is the temporary root, so relative paths the program uses
            // resolve to the folders the tests make.
            var start = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = _root,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            // The program's dll is expected beside the test assembly.
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "file_finder__test.dll"));
            using Process program = Process.Start(start);
            program.StandardInput.WriteLine(typed);
            // Closing input means any read after the typed line sees end of input.
            program.StandardInput.Close();
            // Output is read to the end before waiting, so a full output pipe cannot block the
            // child while the test waits.
            string output = program.StandardOutput.ReadToEnd();
            Assert.True(program.WaitForExit(60000));
            // Splitting on '\n' and trimming '\r' gives the same lines for either line ending.
            return (program.ExitCode, output.Split('\n').Select(l => l.TrimEnd('\r')).ToList());
        }

        /// <summary>
        /// The non-empty lines between a heading and the next heading or the end.
        /// </summary>
        private static List<string> Section(List<string> lines, string heading)
        {
            // For example, ["Series:", "a", "", "Movies:"] with "Series:" gives ["a"]. A missing
            // heading also gives an empty list.
            return lines.SkipWhile(l => l != heading).Skip(1)
                .TakeWhile(l => !l.EndsWith(":"))
                .Where(l => l.Length > 0).ToList();
        }

        [Fact]
        public void ProgramListsDrivesThenPrintsEachFileUnderItsHeading()
        {
            // The folder "Q:" sits in the working directory, and typing "q" must make the program
            // print paths under "Q:/".
            MakeFile(Path.Combine("Q:", "Shows", "Show.S01E05.mkv"));
            MakeFile(Path.Combine("Q:", "Films", "Heat.mp4"));
            MakeFile(Path.Combine("Q:", "Music", "Song.mp3"));
            MakeFile(Path.Combine("Q:", "Music", "notes.txt"));

            var (exitCode, lines) = RunProgram("q");

            Assert.Equal(0, exitCode);
            Assert.StartsWith("Scanning ", lines[0]);
            // The prompt text is matched exactly as printed.
            int prompt = lines.FindIndex(l => l.StartsWith("Found ") && l.Contains("press matchig key"));
            // The prompt must come after the first line and at least two lines before "Series:". A
            // missing heading gives IndexOf -1, and then no index can pass.
            Assert.InRange(prompt, 1, lines.IndexOf("Series:") - 2);
            Assert.Equal(new[] { "Q:/Shows/Show.S01E05.mkv" }, Section(lines, "Series:"));
            Assert.Equal(new[] { "Q:/Films/Heat.mp4" }, Section(lines, "Movies:"));
            Assert.Equal(new[] { "Q:/Music/Song.mp3" }, Section(lines, "Music:"));
            Assert.DoesNotContain(lines, l => l.Contains("notes.txt"));
        }

        [Fact]
        public void ProgramGivenALetterWithNoFolderPrintsEmptyLists()
        {
            var (exitCode, lines) = RunProgram("z");

            Assert.Equal(0, exitCode);
            Assert.Empty(Section(lines, "Series:"));
            Assert.Empty(Section(lines, "Movies:"));
            Assert.Empty(Section(lines, "Music:"));
            // Section is empty whether or not the heading was printed, so this checks that the
            // heading exists.
            Assert.Contains("Music:", lines);
        }
    }
}
