// Stands in for the lzip zip plugin: compressDir is handed on to System.IO.Compression.
using System.IO;
using System.IO.Compression;

public static class lzip
{
    // Zips the folder into zipArchive, replacing an existing archive; levels 0 to 9 as the plugin takes them.
    // Returns 1 on success and -1 when the folder is missing.
    public static int compressDir(string sourceDir, int levelOfCompression, string zipArchive, bool includeRoot = false, int[] progress = null, bool useBz2 = false)
    {
        if (!Directory.Exists(sourceDir)) return -1;
        if (File.Exists(zipArchive)) File.Delete(zipArchive);
        CompressionLevel level = levelOfCompression <= 0 ? CompressionLevel.NoCompression : levelOfCompression < 9 ? CompressionLevel.Optimal : CompressionLevel.SmallestSize;
        ZipFile.CreateFromDirectory(sourceDir, zipArchive, level, includeRoot);
        return 1;
    }
}
