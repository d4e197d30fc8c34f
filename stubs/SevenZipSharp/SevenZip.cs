// Replacement for the outside library SevenZipSharp (namespace SevenZip): zip archives through System.IO.Compression; no 7z.dll is loaded.
using System;
using System.IO;
using System.IO.Compression;

namespace SevenZip
{
    public enum OutArchiveFormat
    {
        Zip,
    }

    public enum CompressionMode
    {
        Create,
    }

    public enum CompressionLevel
    {
        Fast,
    }

    public abstract class SevenZipBase
    {
        /// <summary>Kept for the callers; the zip code needs no native library.</summary>
        public static void SetLibraryPath(string libraryPath)
        {
        }
    }

    public class SevenZipExtractor : SevenZipBase, IDisposable
    {
        private readonly string _archivePath;

        public SevenZipExtractor(string archiveFullName)
        {
            _archivePath = archiveFullName;
        }

        /// <summary>Unpacks every entry under <paramref name="directory"/>, keeping the paths and overwriting files.</summary>
        public void ExtractArchive(string directory)
        {
            ZipFile.ExtractToDirectory(_archivePath, directory, true);
        }

        public void Dispose()
        {
        }
    }

    public class SevenZipCompressor : SevenZipBase
    {
        public OutArchiveFormat ArchiveFormat { get; set; } = OutArchiveFormat.Zip;
        public CompressionMode CompressionMode { get; set; } = CompressionMode.Create;
        public CompressionLevel CompressionLevel { get; set; } = CompressionLevel.Fast;
        public string TempFolderPath { get; set; }

        /// <summary>Packs the directory's contents, paths relative to it, into a new archive; an existing one is replaced.</summary>
        public void CompressDirectory(string directory, string archiveName)
        {
            File.Delete(archiveName);
            ZipFile.CreateFromDirectory(directory, archiveName, System.IO.Compression.CompressionLevel.Fastest, false);
        }
    }
}
