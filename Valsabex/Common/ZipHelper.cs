/*
 * Static helpers for zip archives and gzip streams: building archives from files, in-memory
 * streams or text, extracting whole archives or single entries to disk or memory, and listing
 * entry names. The stream methods return MemoryStream instances; the one from
 * CompressStreamDictionary is rewound to the start, and the others are left positioned at their
 * end.
 */
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Valsabex.Common
{
    public static class ZipHelper
    {
        /// <summary>
        /// FileMode.Create overwrites an existing archive. Entries are named by file name only, so
        /// two inputs from different folders with the same name produce two entries with one name.
        /// </summary>
        public static void Compress(string pZipFilePath, params string[] pFilePath)
        {
            using (var archiveFileStream = new FileStream(pZipFilePath, FileMode.Create))
            {
                using (var zip = new ZipArchive(archiveFileStream, ZipArchiveMode.Create))
                {
                    foreach (var fileName in pFilePath)
                    {
                        zip.CreateEntryFromFile(fileName, Path.GetFileName(fileName));
                    }
                }
            }
        }

        /// <summary>
        /// ExtractToDirectory throws if an extracted file already exists. The returned list holds
        /// every top-level file in pDirectory, including files that were already there, and no
        /// files from subfolders.
        /// </summary>
        public static List<string> DecompressArchive(string pZipFilePath, string pDirectory)
        {
            ZipFile.ExtractToDirectory(pZipFilePath, pDirectory);
            return new List<string>(Directory.GetFiles(pDirectory));
        }

        /// <summary>
        /// GetEntry returns null for an unknown name, which makes the ExtractToFile call throw;
        /// this ExtractToFile overload also throws when pDstFileName already exists.
        /// </summary>
        public static void DecompressFile(string pZipFilePath, string pDstFileName, string pZipFileName)
        {
            using (var zipArchive = ZipFile.OpenRead(pZipFilePath))
            {
                zipArchive.GetEntry(pZipFileName).ExtractToFile(pDstFileName);
            }
        }

        /// <summary>
        /// The input must be seekable, since it is rewound to 0, and the archive is opened without
        /// leaveOpen, so the input stream is disposed on return. An out-of-range index throws. The
        /// entry length only presizes the buffer, and the result is left at its end, so callers
        /// rewind before reading.
        /// </summary>
        public static Stream DecompressFileFromStreamByIndex(Stream stream, int index)
        {
            Stream outputStream;
            stream.Position = 0;
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                var zipEntry = zip.Entries[index];
                using (var entryStream = zipEntry.Open())
                {
                    outputStream = new MemoryStream((int)zipEntry.Length);
                    entryStream.CopyTo(outputStream);
                }
            }

            return outputStream;
        }

        /// <summary>
        /// Rewinds and disposes the input like the index variant, but returns null when no entry
        /// has the given full name.
        /// </summary>
        public static Stream DecompressFileFromStream(Stream stream, string fileName)
        {
            Stream outputStream = null;
            stream.Position = 0;
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                var zipEntry = zip.GetEntry(fileName);
                if (zipEntry != null)
                {
                    outputStream = new MemoryStream((int)zipEntry.Length);
                    using (var entryStream = zipEntry.Open())
                    {
                        entryStream.CopyTo(outputStream);
                    }
                }
            }

            return outputStream;
        }

        /// <summary>
        /// FullName keeps folder paths, so an entry in a folder is listed as docs/a.xml rather than
        /// a.xml.
        /// </summary>
        public static List<string> GetFileList(ZipArchive zipArchive)
        {
            return zipArchive.Entries.Select(x => x.FullName).ToList();
        }

        public static Stream DecompressGZStream(Stream stream)
        {
            Stream outputStream = new MemoryStream();
            stream.Position = 0;
            // leaveOpen keeps the caller's stream usable after decompression.
            using var gZStream = new GZipStream(stream, CompressionMode.Decompress, leaveOpen: true);
            gZStream.CopyTo(outputStream);
            return outputStream;
        }

        /// <summary>
        /// Disposing the GZipStream before returning writes the gzip trailer; leaveOpen keeps the
        /// memory stream alive for the caller.
        /// </summary>
        public static Stream CompressGZStream(Stream stream, string fileName)
        {
            Stream outputStream = new MemoryStream();
            stream.Position = 0;
            using (var gZStream = new GZipStream(outputStream, CompressionLevel.Optimal, leaveOpen: true))
            {
                stream.CopyTo(gZStream);
            }

            return outputStream;
        }


        /// <summary>
        /// The archive writes its central directory only when disposed, which is why the result is
        /// returned after the using block.
        /// </summary>
        public static Stream CompressZipStream(Stream stream, string fileName)
        {
            Stream outputStream = new MemoryStream();
            stream.Position = 0;
            using (var zipArchive = new ZipArchive(outputStream, ZipArchiveMode.Create, leaveOpen: true))
            {
                using (var zipStream = zipArchive.CreateEntry(fileName, CompressionLevel.Optimal).Open())
                {
                    stream.CopyTo(zipStream);
                }
            }

            return outputStream;
        }

        /// <summary>
        /// Each key becomes an entry name, and each value is written as text with StreamWriter's
        /// default UTF-8 encoding; an empty dictionary yields a valid empty archive. The result is
        /// rewound after the archive is closed.
        /// </summary>
        public static Stream CompressStreamDictionary(Dictionary<string, string> streams)
        {
            Stream outputStream = new MemoryStream();
            using (var zipArchive = new ZipArchive(outputStream, ZipArchiveMode.Create, leaveOpen: true))
            {
                foreach (var item in streams)
                {
                    using (var zipStream = zipArchive.CreateEntry(item.Key).Open())
                    {
                        using (var writer = new StreamWriter(zipStream))
                        {
                            writer.Write(item.Value);
                        }
                    }
                }
            }
            outputStream.Seek(0, SeekOrigin.Begin);
            return outputStream;
        }
    }
}
