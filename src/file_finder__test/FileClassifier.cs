/*
 * Sorts file paths into music, video and photo lists by matching each path's lowercased extension
 * against three caller-supplied lists. The input is cut into contiguous index ranges, one per
 * worker task, with half the processor count (at least one) workers. Every worker adds matches to
 * shared concurrent bags, and the method awaits all workers before copying the bags into plain
 * lists. Paths matching no list are dropped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace file_finder__test
{
    public class FileClassifier
    {
        public async Task<(List<string> music, List<string> videos, List<string> photos)>
            ClassifyFilesAsync(
                List<string> allFiles,
                List<string> musicExtensions,
                List<string> videoExtensions,
                List<string> photoExtensions)
        {
            // Use half CPU cores for efficiency
            int coreCount = Math.Max(1, Environment.ProcessorCount / 2);
            int totalFiles = allFiles.Count;
            // Ceiling division covers every index: 10 files over 4 workers gives chunks of 3, so
            // ranges 0-3, 3-6, 6-9 and 9-10.
            int chunkSize = (int)Math.Ceiling((double)totalFiles / coreCount);

            var musicBag = new ConcurrentBag<string>();
            var videoBag = new ConcurrentBag<string>();
            var photoBag = new ConcurrentBag<string>();

            var tasks = new List<Task>();

            for (int i = 0; i < coreCount; i++)
            {
                int start = i * chunkSize;
                // Later workers can get empty ranges: 2 files over 4 workers give 0-1, 1-2, 2-2
                // and 3-2, so their loops never run.
                int end = Math.Min(start + chunkSize, totalFiles);

                tasks.Add(Task.Run(() =>
                {
                    for (int j = start; j < end; j++)
                    {
                        var file = allFiles[j];
                        // Lowercasing means the extension lists must hold lowercase entries with a
                        // leading dot to match.
                        var ext = Path.GetExtension(file)?.ToLowerInvariant();
                        if (ext == null)
                            continue;

                        // An extension listed in several categories lands only in the first
                        // checked: music, then video, then photo.
                        if (musicExtensions.Contains(ext))
                            musicBag.Add(file);
                        else if (videoExtensions.Contains(ext))
                            videoBag.Add(file);
                        else if (photoExtensions.Contains(ext))
                        {
                            photoBag.Add(file);
                        }
                    }
                }));
            }

            await Task.WhenAll(tasks);

            // Bag order is not input order, so the returned lists come back in no fixed sequence.
            return (
                music: new List<string>(musicBag),
                videos: new List<string>(videoBag),
                photos: new List<string>(photoBag)
            );
        }
    }
}
