/*
 * Lists ready drive roots, reads a drive letter from the console, collects files under that root
 * whose names end in .mp3, .mp4, .wav or .mkv, sorts them into music, video and photo lists, then
 * splits the videos into series and movies and prints series, movies and music. The scanner's
 * extension list decides which paths reach the classifier, so a photo extension set here matches
 * only if the scanner also looks for it. Each step awaits the previous step's result before
 * starting.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using file_finder__test;
using file_finder__test.DataBaseModules;


namespace file_finder__test
{
    internal class Program
    {
        static async Task Main(string[] args)
        {
            #region Finding drives
            // Instantiate scanner with extensions
            FileScanner scanner = new FileScanner(new[] { ".mp3", ".mp4", ".wav", ".mkv" });

            // Step 1: Get all drive roots
            List<string> drives = await scanner.ScanAllDrivesAsync();
            // Each entry is a drive's root directory path, as given by DriveInfo.
            Console.WriteLine($"Found {drives.Count} drives. press matchig key to continue.");

            foreach(string drive in drives)
            {
                // The next read expects just a letter: input "d" is uppercased and becomes the
                // scan root "D:/".
                Console.WriteLine($"{drive}:");
            }
            #endregion
            #region Scanning drives
            // Step 2: Scan selected drive ----------------
            List<string> allFiles = await scanner.ScanDriveParallel(Console.ReadLine().ToUpper() + ":/");
            #endregion
            #region Catgorising files
            // Step 3: Classify by extension
            
            // Define extensions for each category
            var musicExtensions = new List<string> { ".mp3", ".wav" };
            var videoExtensions = new List<string> { ".mp4", ".mkv" };
            // These lists are passed to the classifier in the order music, video, photo, which is
            // the order it checks them.
            var photoExtensions = new List<string> { ".jpg", ".img" };

            // Instantiate the classifier
            var classifier = new FileClassifier();

            // Run classification asynchronously
            var (musicFiles, videoFiles, photoFiles) = await classifier.ClassifyFilesAsync(
                allFiles,
                musicExtensions,
                videoExtensions,
                photoExtensions
            );
            #endregion





            // Clearing here removes the drive list and prompt before any results print.
            Console.Clear();
            #region Catgorising videos
            // Step 4: Separate movies and TV
            Console.Clear();
            // Only the video list goes through the separator; music paths come straight from the
            // classifier.
            VideoSeparator separator = new VideoSeparator();
            // Separate series and movies

            var (series, movies) = await separator.SeparateVideosAsync(videoFiles);

            Console.WriteLine("Series:");
            foreach (var s in series)
                Console.WriteLine(s);

            Console.WriteLine("\nMovies:");
            foreach (var m in movies)
                Console.WriteLine(m);

            Console.WriteLine("\nMusic:");
            foreach (var m in musicFiles)
                Console.WriteLine(m);
            #endregion
        }
    }
}
