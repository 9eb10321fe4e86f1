using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

/// <summary>
/// Splits video paths into series and movies by a file-name pattern.
/// </summary>
public class VideoSeparator
{
    // Pattern for detecting TV/anime episodes: an "E" that follows no letter, with one to three
    // digits that end there, so a year or a word such as "Alone2019" or "Se7en" is no episode
    private readonly Regex episodePattern = new Regex(@"(?<!\p{L})E\d{1,3}(?!\d)", RegexOptions.IgnoreCase);

    /// <summary>
    /// Processes a list of video files and separates them into Series and Movies in parallel.
    /// </summary>
    public async Task<(List<string> series, List<string> movies)> SeparateVideosAsync(List<string> videoFiles)
    {
        int coreCount = Environment.ProcessorCount;
        int totalFiles = videoFiles.Count;
        // Same rounded-up chunking as the classifier, but over all cores, e.g. 5 files on 8 cores
        // gives chunks of 1, with three chunks left empty.
        int chunkSize = (int)Math.Ceiling((double)totalFiles / coreCount);

        var seriesBag = new ConcurrentBag<string>();
        var movieBag = new ConcurrentBag<string>();

        var tasks = new List<Task>();

        // Divide the workload into chunks for each core
        for (int i = 0; i < coreCount; i++)
        {
            int start = i * chunkSize;
            int end = Math.Min(start + chunkSize, totalFiles);

            tasks.Add(Task.Run(() =>
            {
                for (int j = start; j < end; j++)
                {
                    var file = videoFiles[j];
                    string fileNameWithoutExt = Path.GetFileNameWithoutExtension(file);

                    // Classification logic
                    if(fileNameWithoutExt is null)
                    {
                        // Such a file is dropped from both lists.
                        continue;
                    }
                    else if (episodePattern.IsMatch(fileNameWithoutExt))
                    {
                        // Such an "E" counts anywhere in the name, e.g. "S01E05", "Show.E05" but
                        // also "Movie2E1".
                        seriesBag.Add(file);
                    }
                    else
                    {
                        // Every name without the pattern is taken as a movie.
                        movieBag.Add(file);
                    }
                }
            }));
        }

        await Task.WhenAll(tasks);

        // Convert concurrent collections to regular lists
        return (new List<string>(seriesBag), new List<string>(movieBag));
    }
}
