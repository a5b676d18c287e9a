// Stands in for the Unity engine (part 10: WWW, WWWForm and the namespaces UnityEngine.Networking, .Assertions and
// .Analytics, which the project imports but takes nothing from). Every request fails as with no network, except
// file:// URLs, which read the file. Requests complete at once.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { error = "Cannot resolve destination host"; return; }
            var path = url.Substring(7);
            if (path.Length > 2 && path[0] == '/' && path.TrimStart('/').Length > 1 && path.TrimStart('/')[1] == ':') path = path.TrimStart('/');
            try { bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { error = "Couldn't open file " + path; }
        }
        public string url { get; }
        public bool isDone => true;
        public string error { get; }
        public byte[] bytes { get; } = new byte[0];
        public int bytesDownloaded => bytes.Length;
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public override bool keepWaiting => false;
    }

    // Nothing is ever sent, so the form keeps nothing.
    public class WWWForm
    {
        public void AddField(string fieldName, string value) { }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { }
    }
}

// A namespace reaches the project only with a type in it.
namespace UnityEngine.Networking { internal static class Namespace { } }
namespace UnityEngine.Assertions { internal static class Namespace { } }
namespace UnityEngine.Analytics { internal static class Namespace { } }
