using CielaSpike;
using System.IO;
using System.Collections;
using System.Text;
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// File helpers rooted at the persistent data path. Text saves can be queued and written one at a
/// time on a background thread, with callbacks on the main thread.
/// </summary>
public class IOUtil : Singleton<IOUtil>
{
    private string persistentDataPath;

    void Awake()
    {
        // Cached because Unity's Application API is main-thread only, and the background loads and
        // saves need this path.
        persistentDataPath = Application.persistentDataPath;

        StartCoroutine(ProcessSaveQueue());
    }

    Queue<EnqueuedSaveData> saveQueue = new Queue<EnqueuedSaveData>();

    struct EnqueuedSaveData
    {
        public string data;
        public string fileName;
        public Action<bool> callback;
        public string subpath;
        public bool subPathIsCustomPath;
    }

    private IEnumerator ProcessSaveQueue()
    {
        while (true)
        {
            if (saveQueue != null && saveQueue.Count > 0)
            {
                //Dont dequeue yet so if someone else requests another save while waiting for this save to be performed
                //we know we have to wait for the prior one to get done
                var saveSettings = saveQueue.Peek();

                // Saves run one at a time in enqueue order, so two saves to the same file land in
                // order.
                var saveRoutine = this.StartCoroutineAsync(SaveTextAsyncInternal(saveSettings.data, saveSettings.fileName, saveSettings.callback, saveSettings.subpath, saveSettings.subPathIsCustomPath));
                // Waits for the background write. A failed write is still dequeued, and its
                // callback gets false.
                yield return saveRoutine;

                //This save is completed, dequeue
                saveQueue.Dequeue();
            }

            // Between saves the loop waits for end of frame, so at most one queued save starts per
            // frame.
            yield return CoroutineUtil.WaitForEndOfFrame;
        }
    }

    private string LoadTextInternal(string fileName, string subPath)
    {
        // Example: LoadText("save", "slots") reads persistentDataPath/slots/save.txt. A name that
        // already has any extension keeps it.
        if (!string.IsNullOrEmpty(subPath) && !subPath.EndsWith("/"))
        {
            subPath += "/";
        }

        if (!Path.HasExtension(fileName))
        {
            fileName += ".txt";
        }

        var sb = new StringBuilder();
        sb.AppendFormat("{0}/{1}{2}", persistentDataPath, subPath, fileName);
        string path = sb.ToString();
        // A missing file returns null, not an empty string. A read error is logged and also
        // returns null.
        if (!File.Exists(path))
        {
            return null;
        }

        try
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return null;
        }
    }

    /// <summary>
    /// Load a text file from disk.
    /// If the strings are empty loads from the root of the persistent data cache.
    /// </summary>
    /// <param name="fileName">Name of the file to load from.</param>
    /// <param name="subPath">Subpath IN the persistent cache's FOLDER.</param>
    /// <returns>Returns the loaded text from the file.</returns>
    public static string LoadText(string fileName, string subPath = "")
    {
        return Instance.LoadTextInternal(fileName, subPath);
    }

    /// <summary>
    /// Reads on a background thread and calls back on the main thread, with null if the file is
    /// missing. Loads are not queued behind pending saves.
    /// </summary>
    public static void LoadTextAsync(string fileName, string subPath, System.Action<string> callback)
    {
        Instance.StartCoroutineAsync(Instance.LoadTextAsyncInternal(fileName, callback, subPath));
    }

    private IEnumerator LoadTextAsyncInternal(string fileName, Action<string> callback, string subPath)
    {
        yield return Ninja.JumpBack;

        string data = LoadTextInternal(fileName, subPath);

        yield return Ninja.JumpToUnity;

        if (callback != null)
        {
            callback(data);
        }
    }

    /// <summary>
    /// Returns at once. The write happens later through the save queue, and the callback, if any,
    /// gets the success flag on the main thread.
    /// </summary>
    public void SaveTextAsync(string data, string filename, string subPath = "", bool subPathIsCustomPath = false, System.Action<bool> callback = null)
    {
        EnqueuedSaveData save = new EnqueuedSaveData
        {
            data = data,
            fileName = filename,
            subpath = subPath,
            callback = callback,
            subPathIsCustomPath = subPathIsCustomPath,
        };

        saveQueue.Enqueue(save);
    }

    private IEnumerator SaveTextAsyncInternal(string data, string fileName, Action<bool> callback, string subPath, bool subPathIsCustomPath)
    {
        yield return Ninja.JumpBack;

        bool succes = SaveTextInternal(data, fileName, subPath, subPathIsCustomPath, persistentDataPath);

        yield return Ninja.JumpToUnity;

        if (callback != null)
        {
            callback(succes);
        }
    }

    /// <summary>
    /// Static and given the path as an argument so it can run off the main thread without touching
    /// Application.
    /// </summary>
    private static bool SaveTextInternal(string data, string fileName, string subPath, bool subPathIsCustomPath, string persistentDataPath)
    {
        if (!string.IsNullOrEmpty(subPath) && !subPath.EndsWith("/"))
        {
            subPath += "/";
        }

        if (!Path.HasExtension(fileName))
        {
            fileName += ".txt";
        }

        var sb = new StringBuilder();

        // A custom subPath is the whole directory and persistentDataPath is ignored. For example,
        // "/tmp/out" and "log" write /tmp/out/log.txt.
        if (subPathIsCustomPath)
        {
            sb.AppendFormat("{0}", subPath);
        }
        else
        {
            sb.AppendFormat("{0}/{1}", persistentDataPath, subPath);
        }

        string path = sb.ToString();
        try
        {
            // Missing directories are created. Any I/O error is logged and reported as false, not
            // thrown.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            File.WriteAllText(path + fileName, data, Encoding.UTF8);

            return true;
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("Exception for saving the file {0}", fileName);
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// Save text data to a file. Directories are created if they don't exist.
    /// </summary>
    /// <param name="data">Data.</param>
    /// <param name="fileName">File name.</param>
    /// <param name="subPath">Sub path. If the strings are empty saves to the root of the persistent data cache.</param>
    public static bool SaveText(string data, string fileName, string subPath = "", bool subPathIsCustomPath = false)
    {
        // Outside play mode the path is read directly instead of through the singleton instance.
        if (Application.isPlaying)
        {
            return SaveTextInternal(data, fileName, subPath, subPathIsCustomPath, Instance.persistentDataPath);
        }
        else
        {
            return SaveTextInternal(data, fileName, subPath, subPathIsCustomPath, Application.persistentDataPath);
        }
    }

    /// <summary>
    /// Save binary data to a file. Directories are created if they don't exist.
    /// </summary>
    /// <param name="bytes">Bytes.</param>
    /// <param name="fileName">File name.</param>
    /// <param name="subPath">Sub path. If the strings are empty saves to the root of the persistent data cache.</param>
    public static bool SaveBinary(byte[] bytes, string fileName, string subPath = "")
    {
        if (!string.IsNullOrEmpty(subPath) && !subPath.EndsWith("/"))
        {
            subPath += "/";
        }

        if (!Path.HasExtension(fileName))
        {
            // Binary files default to .bytes, while text files default to .txt.
            fileName += ".bytes";
        }

        var sb = new StringBuilder();
        // Reads Application.persistentDataPath directly, so call this from the main thread.
        sb.AppendFormat("{0}/{1}", Application.persistentDataPath, subPath);
        string path = sb.ToString();
        try
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            File.WriteAllBytes(path + fileName, bytes);

            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// Check whether a file exists.
    /// </summary>
    /// <returns>True if file exists</returns>
    /// <param name="fileName">Name of the file to check exists on disk.</param>
    /// <param name="subPath">Sub path.</param>
    public static bool FileExists(string fileName, string subPath = "")
    {
        var sb = new StringBuilder();
        // Unlike the other helpers, this adds no slash or extension. FileExists("save.txt",
        // "slots/") matches what LoadText("save", "slots") reads.
        sb.AppendFormat("{0}/{1}{2}", Application.persistentDataPath, subPath, fileName);
        string path = sb.ToString();
        return File.Exists(path);
    }

    /// <summary>
    /// Deletes a specific file.
    /// </summary>
    /// <param name="fileName">Name of delete file.</param>
    public static void DeleteFileAt(string fileName, string subPath)
    {
        if (!string.IsNullOrEmpty(subPath) && !subPath.EndsWith("/"))
        {
            subPath += "/";
        }

        if (!Path.HasExtension(fileName))
        {
            fileName += ".txt";
        }

        var sb = new StringBuilder();
        sb.AppendFormat("{0}/{1}{2}", Application.persistentDataPath, subPath, fileName);
        string path = sb.ToString();
        // Deleting a missing file does nothing. Delete errors are logged, not thrown.
        if (!File.Exists(path))
        {
            return;
        }

        try
        {
            File.Delete(path);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static bool RenameFile(string source, string destination, string subPath, bool overWriteDestination)
    {
        if (!string.IsNullOrEmpty(subPath) && !subPath.EndsWith("/"))
        {
            subPath += "/";
        }

        if (!Path.HasExtension(source))
        {
            source += ".txt";
        }

        if (!Path.HasExtension(destination))
        {
            destination += ".txt";
        }

        var sb = new StringBuilder();
        sb.AppendFormat("{0}/{1}{2}", Application.persistentDataPath, subPath, source);
        string sourcePath = sb.ToString();
        sb = new StringBuilder();
        sb.AppendFormat("{0}/{1}{2}", Application.persistentDataPath, subPath, destination);
        string destPath = sb.ToString();

        // Returns false and moves nothing if the source is missing, or if the destination exists
        // and overwriting is off.
        if (!File.Exists(sourcePath))
        {
            return false;
        }

        if (File.Exists(destPath))
        {
            if (overWriteDestination)
            {
                File.Delete(destPath);
            }
            else
            {
                return false;
            }
        }

        try
        {
            File.Move(sourcePath, destPath);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    public static string[] GetFilesIn(string subPath, string fileExtension = null, bool searchInSubDirectories = true, string[] excludedFiles = null)
    {
        if (!string.IsNullOrEmpty(subPath) && !subPath.EndsWith("/"))
        {
            subPath += "/";
        }

        var sb = new StringBuilder();
        sb.AppendFormat("{0}/{1}", Application.persistentDataPath, subPath);
        string path = sb.ToString();
        // A missing directory logs a warning and yields an empty array, not null.
        if (!Directory.Exists(path))
        {
            Debug.LogWarning(string.Format("GetFilesIn: Directory does not exist \"{0}\"", subPath));
            return new string[0];
        }

        try
        {
            if (fileExtension == null)
            {
                fileExtension = "*.*";
            }
            else
            {
                // Example: ".json" becomes the search pattern "*.json", and null matches all
                // files.
                fileExtension = "*" + fileExtension;
            }

            SearchOption option = searchInSubDirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            //Get files from directory
            string[] files = Directory.GetFiles(path, fileExtension, option);

            //Remove extension, keep only file base name
            if (!string.IsNullOrEmpty(fileExtension))
            {
                // Results are bare base names without directory or extension, so same-named files
                // in different subdirectories appear more than once.
                for (int i = 0; i < files.Length; i++)
                {
                    string v = files[i];
                    files[i] = Path.GetFileNameWithoutExtension(v);
                }
            }

            //Remove specified files
            if (excludedFiles != null)
            {
                List<string> newArray = new List<string>();
                for (int i = 0; i < files.Length; i++)
                {
                    //Compare each file with files in excluded array
                    bool fileIsWanted = true;
                    for (int j = 0; j < excludedFiles.Length; j++)
                    {
                        // Exclusions compare base names exactly and case-sensitively, so pass
                        // "settings", not "settings.txt".
                        if (files[i] == excludedFiles[j])
                        {
                            //Filename matches excluded filename, mark as unwanted and break out
                            fileIsWanted = false;
                            break;
                        }
                    }

                    //If file was wanted, add it to new array/list
                    if (fileIsWanted)
                    {
                        newArray.Add(files[i]);
                    }
                }

                return newArray.ToArray();
            }

            return files;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return new string[0];
        }
    }
}
