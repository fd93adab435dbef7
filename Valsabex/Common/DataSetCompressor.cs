/*
 * Turns a DataSet into Deflate-compressed BinaryFormatter bytes and back again. Compress sets the
 * DataSet to binary remoting format, then serializes it through a DeflateStream into a memory
 * stream or a stream the caller supplies. Decompress reverses this: it reads a byte array through
 * the same Deflate stream and deserializes the result.
 */
using System;
using System.Data;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO.Compression;
using System.IO;

namespace Valsabex.Common
{
    [Obsolete("Klasa wycofywana ze względu na używanie BinaryFormatter. Pozostawiona ze względu na konieczność zachowania kompatybilności wstecznej. Użyj Valsabex.Utils.Data.Serialization.DataSetSerializer")]
    public static class DataSetCompressor
    {

        public static byte[] Compress(DataSet ds)
        {
            // 3000 is only the starting capacity, and the stream grows as needed. ToArray runs
            // after the inner Compress call has disposed its DeflateStream, so the final
            // compressed block is already written.
            using (MemoryStream outputStream = new MemoryStream(3000))
            {
                Compress(ds, outputStream);
                return outputStream.ToArray();
            }
        }
        public static void Compress(DataSet ds, Stream outputStream)
        {
            // This changes the caller's DataSet, which keeps binary remoting format after the
            // call.
            ds.RemotingFormat = SerializationFormat.Binary;
            BinaryFormatter binFormatter = new BinaryFormatter();
            // leaveOpen is true, so disposing the Deflate wrapper flushes it without closing
            // outputStream, which the caller still owns.
            using (DeflateStream deflateStream = new DeflateStream(outputStream, CompressionMode.Compress, true))
            {
                binFormatter.Serialize(deflateStream, ds);
            }
        }

        public static DataSet Decompress(byte[] compressedBytes)
        {
            // A null array yields an empty DataSet rather than an exception.
            if (compressedBytes == null)
                return new DataSet();

            using (MemoryStream compressedStream = new MemoryStream(compressedBytes))
            {
                return Decompress(compressedStream);
            }
        }

        private static DataSet Decompress(Stream inputStream)
        {
            using (DeflateStream deflateStream = new DeflateStream(inputStream, CompressionMode.Decompress, true))
            {
                BinaryFormatter binFormatter = new BinaryFormatter();
                // Input that deserializes to something other than a DataSet fails this cast with
                // InvalidCastException.
                return (DataSet)binFormatter.Deserialize(deflateStream);
            }
        }

    }

}
