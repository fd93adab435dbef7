/*
 * Holds a source key and a destination key; the constructor takes the source first.
 */
namespace Valsabex.Common
{
    public class StringPair
    {
        public string KeyDst;
        public string KeySrc;

        public StringPair(string pKeySrc, string pKeyDst)
        {
            this.KeyDst = pKeyDst;
            this.KeySrc = pKeySrc;
        }
    }
}
