/*
 * Converts objects to and from bytes and strings in three formats: BSON through Newtonsoft's
 * BsonReader and BsonWriter, UTF-8 JSON text, and XML through XmlSerializer. The methods work in
 * matching pairs because the two byte formats differ. Bytes from SerializeToByteArray must go back
 * through Deserialize, and bytes from SerializeToByteArrayUtf8 through DeserializeUtf8. Every
 * method builds a fresh serializer with default settings and disposes its readers and writers
 * before returning.
 */
namespace Valsabex.Common
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Bson;
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    public static class Serialization
    {
        /// <summary>
        /// Reads one BSON document from the whole array into T.
        /// </summary>
        [Obsolete("This method is obsolete; use DeserializeUtf8 instead")]
        public static T Deserialize<T>(byte[] input)
        {
            T result;
            using (MemoryStream stream = new MemoryStream(input))
            {
                using (BsonReader reader = new BsonReader(stream))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    result = serializer.Deserialize<T>(reader);
                }
            }
            return result;
        }

        [Obsolete("This method is obsolete; use SerializeToByteArrayUtf8 instead")]
        public static byte[] SerializeToByteArray<T>(T input)
        {
            byte[] buffer;
            using (MemoryStream stream = new MemoryStream())
            {
                using (BsonWriter writer = new BsonWriter(stream))
                {
                    new JsonSerializer().Serialize(writer, input);
                }
                // ToArray runs after the BsonWriter's using block, so everything written has been
                // flushed; MemoryStream.ToArray still works after the stream is closed.
                buffer = stream.ToArray();
            }
            return buffer;
        }

        /// <summary>
        /// The StreamReader detects a UTF-8 byte order mark, so text with or without the mark reads
        /// the same.
        /// </summary>
        public static T DeserializeUtf8<T>(byte[] data)
        {
            using (var memoryStream = new MemoryStream(data))
            using (var streamReader = new StreamReader(memoryStream, Encoding.UTF8))
            using (var reader = new JsonTextReader(streamReader))
            {
                var serializer = new JsonSerializer();
                return serializer.Deserialize<T>(reader);
            }
        }

        public static byte[] SerializeToByteArrayUtf8<T>(T input)
        {
            // A StreamWriter created with Encoding.UTF8 over a fresh MemoryStream writes the
            // three-byte UTF-8 byte order mark before the JSON.
            using (var memoryStream = new MemoryStream())
            using (var streamWriter = new StreamWriter(memoryStream, Encoding.UTF8))
            using (var writer = new JsonTextWriter(streamWriter))
            {
                new JsonSerializer().Serialize(writer, input);
                // Flush pushes the JSON through the StreamWriter into the MemoryStream. Without
                // it, ToArray, called inside the using blocks, could return a truncated or empty
                // array.
                writer.Flush();
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Parses XML text into T; XmlSerializer throws InvalidOperationException when the text
        /// doesn't match T.
        /// </summary>
        public static T XmlDeserialise<T>(string objectData)
        {
            var serializer = new XmlSerializer(typeof(T));
            T result;
            using (var reader = new StringReader(objectData))
            {
                result = (T)serializer.Deserialize(reader);
            }
            return result;
        }
        public static string XmlSerialize<T>(T obj)
        {
            string ret = string.Empty;
            // The XML declaration is omitted, and the empty namespace mapping below stops
            // XmlSerializer from adding xmlns:xsi and xmlns:xsd to the root element.
            var settings = new XmlWriterSettings() { Encoding = Encoding.GetEncoding(1250), OmitXmlDeclaration = true };
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            XmlSerializer ser = new XmlSerializer(typeof(T));
            using (StringWriter sw = new StringWriter())
            using (XmlWriter xw = XmlWriter.Create(sw, settings))
            {
                ser.Serialize(xw, obj, ns);
                ret = sw.ToString();
            }
            return ret;
        }

        /// <summary>
        /// Uses the same output settings as XmlSerialize, but the writing is done by the
        /// SerializeWithDecimalFormatting extension method on XmlSerializer.
        /// </summary>
        public static string XmlSerializeWithDecimalFormating<T>(T obj)
        {
            string ret = string.Empty;
            var settings = new XmlWriterSettings() { Encoding = Encoding.GetEncoding(1250), OmitXmlDeclaration = true };
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            XmlSerializer ser = new XmlSerializer(typeof(T));
            using (StringWriter sw = new StringWriter())
            using (XmlWriter xw = XmlWriter.Create(sw, settings))
            {
                ser.SerializeWithDecimalFormatting(xw, obj, ns);
                ret = sw.ToString();
            }
            return ret;
        }
    }
}
