/*
 * Stands in for a file upload: UploadFile ignores its name and data and calls the callback at
 * once, on the calling thread. The result it passes has status 0, no URL and only an error
 * message, so callers must check the error rather than PublicURL.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

public static class DebugUpload
{
    public struct Result
    {
        public ResultInternal Internal;

        /// <summary>
        /// Reads the url field of the internal result, which is null for results made by
        /// UploadFile.
        /// </summary>
        public string PublicURL
        {
            get
            {
                return Internal.url;
            }
        }
    }

    public struct ResultInternal
    {
        public int status;
        public string error;
        public string url;
        public string id;
        public string ofn;
        public string ext;
        public string thumb;
    }

    public static void UploadFile(string UploadedFileName, byte[] data, UnityAction<Result> Callback)
    {
        Callback(new Result()
        {
            Internal = new ResultInternal()
            {
                error = "Debug upload only supported in dev builds",
            }
        });
    }
}
