/*
 * Creates a uniquely named folder under the system temp path, builds file paths inside it, and on
 * Dispose deletes it with its contents, ignoring any IOException.
 */
using System;
using System.IO;

namespace IxriTo.Tests
{
    public sealed class TempDir : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ixrito-" + Guid.NewGuid().ToString("N"));

        public TempDir() { Directory.CreateDirectory(Path); }

        public string File(string name) { return System.IO.Path.Combine(Path, name); }

        public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }
    }
}
