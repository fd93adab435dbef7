/*
 * Wraps a StreamReader and drops characters that XmlConvert.IsXmlChar rejects, so control
 * characters such as U+0001 never reach an XML parser reading through it. Surrogate halves are
 * passed through, because they are valid only as pairs and cannot be judged one char at a time.
 */
using System;
using System.IO;
using System.Xml;

namespace Valsabex.Common
{
    public class XMLSanitizeStreamReader : TextReader
    {
        /// <summary>
        /// Owned by this reader: Dispose disposes it, and with it the underlying stream, even when
        /// the caller passed the StreamReader in.
        /// </summary>
        private StreamReader _internal;

        public XMLSanitizeStreamReader(Stream stream)
        {
            _internal = new StreamReader(stream);
        }

        public XMLSanitizeStreamReader(StreamReader reader)
        {
            _internal = reader;
        }

        public XMLSanitizeStreamReader(string fileName)
        {
            _internal = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read));
        }

        /// <summary>
        /// End of stream (-1) casts to U+FFFF, which IsXmlChar rejects, so the explicit -1 check is
        /// what stops the loop there. The base TextReader's block reads call this override, so they
        /// are filtered too.
        /// </summary>
        public override int Read()
        {
            var character = _internal.Read();
            while (!XmlConvert.IsXmlChar((Char)character) && !Char.IsSurrogate((Char)character) && character != -1)
            {
                character = _internal.Read();
            }
            return character;
        }
        /// <summary>
        /// Consumes invalid characters from the inner reader while peeking, so the next Read
        /// returns the same valid character Peek reported.
        /// </summary>
        public override int Peek()
        {
            var character = _internal.Peek();
            while (!XmlConvert.IsXmlChar((Char)character) && !Char.IsSurrogate((Char)character) && character != -1)
            {
                _internal.Read();
                character = _internal.Peek();
            }
            return character;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _internal.Dispose();
            base.Dispose(disposing);
        }
    }
}
