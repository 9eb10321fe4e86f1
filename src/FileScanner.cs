using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

/// <summary>
/// Collects matching files into _foundFiles, which is never cleared, so a second ScanDriveParallel
/// call returns the earlier results as well.
/// </summary>
public class FileScanner
{
    private readonly string[] _extensions;
    // Thread-safe collection for found files
    private readonly ConcurrentBag<string> _foundFiles = new();

    /// <summary>
    /// Creates a scanner that looks for files with the given extensions.
    /// </summary>
    public FileScanner(string[] extensions)
    {
        // Normalize all extensions to lowercase
        _extensions = extensions.Select(e => e.ToLower()).ToArray();
    }

    public FileScanner()
    {

    }

    /// <summary>
    /// Lists the root folders of all ready drives on the system.
    /// </summary>
    public async Task<List<string>> ScanAllDrivesAsync()
    {
        var drives = new List<string>();

        foreach (var drive in DriveInfo.GetDrives())
        {
            if (!drive.IsReady)
                continue;

            Console.WriteLine($"Scanning {drive.Name} ...");
            string root = drive.RootDirectory.FullName;
            drives.Add(root);
        }
        return drives;
    }

    /// <summary>
    /// Scans a single drive in parallel using a queue of folders.
    /// </summary>
    public async Task<List<string>> ScanDriveParallel(string rootPath)
    {
        var folderQueue = new ConcurrentQueue<string>();
        folderQueue.Enqueue(rootPath);

        // No of Workers are limited to half of the total cores

        List<Task> folderWorkers = new();

        // At least one worker even on a single-core machine, where ProcessorCount / 2 would be
        // zero.
        int maxWorkers = Math.Max(1, Environment.ProcessorCount / 2);
        for (int i = 0; i < maxWorkers; i++)
        {
            folderWorkers.Add(Task.Run(() =>
            {
                // A worker stops as soon as the queue is empty, even if another worker is about to
                // enqueue subfolders, so the later part of a deep tree may be walked by fewer
                // workers.
                while (folderQueue.TryDequeue(out var folderPath))
                {
                    try
                    {
                        // Get allfiles
                        string[] files = Directory.GetFiles(folderPath);

                        // Check if extension is indexed

                        foreach (var file in files)
                        {
                            // Matches on the end of the full path, so ".mp3" matches "song.MP3"
                            // whatever its case.
                            if (_extensions.Any(ext => file.EndsWith(ext, StringComparison.OrdinalIgnoreCase)))
                            {
                                // Add file to results
                                _foundFiles.Add(file);
                            }
                        }

                        // Enqueue subfolders
                        string[] subFolders = Directory.GetDirectories(folderPath);
                        foreach (var sub in subFolders)
                        {
                            // Subfolders are enqueued only after this folder's files are checked;
                            // a folder that throws on GetFiles never has its subfolders queued.
                            folderQueue.Enqueue(sub);
                        }
                    }
                    catch
                    {
                        // Ignore inaccessible or system folders
                    }
                }
            }));
        }

        // Blocks until every worker has drained the queue; the method awaits nothing.
        Task.WaitAll(folderWorkers.ToArray());
        return _foundFiles.ToList();
    }
}
