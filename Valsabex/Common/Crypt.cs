using System.Security.Cryptography;
using System.Text;

namespace Valsabex.Common
{
   public class Crypt
   {
      /// <summary>
      /// Instances made with the parameterless constructor use this key until SetSecurityKey
      /// replaces it.
      /// </summary>
      private string m_SecurityKey = "SECURITY_KEY_PLACEHOLDER";


      public Crypt() { }

      public Crypt(string pSecurityKey)
      {
         m_SecurityKey = pSecurityKey;
      }

      public string Decrypt(string cipherString, bool useHashing)
      {
         byte[] keyArray;
         // Input must be Base64 as produced by Encrypt. Other text makes FromBase64String throw
         // FormatException.
         byte[] toDecryptArray = System.Convert.FromBase64String(cipherString);

         // useHashing must match the value given to Encrypt. MD5 always yields 16 bytes, a valid
         // two-key TripleDES key. Without hashing, the UTF-8 key must be 16 or 24 bytes long, or
         // assigning Key throws.
         if (useHashing)
         {
            MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
            keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(m_SecurityKey));
            hashmd5.Clear();
         }
         else
            keyArray = UTF8Encoding.UTF8.GetBytes(m_SecurityKey);

         TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
         tdes.Key = keyArray;
         // Mode and padding must stay identical to Encrypt, or existing ciphertext will no longer
         // decrypt.
         tdes.Mode = CipherMode.ECB;
         tdes.Padding = PaddingMode.PKCS7;

         ICryptoTransform cTransform = tdes.CreateDecryptor();
         byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
         tdes.Clear();

         return Encoding.UTF8.GetString(resultArray);
      }

      public string Encrypt(string toEncrypt, bool useHashing)
      {
         byte[] keyArray;
         byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

         if (useHashing)
         {
            MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
            keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(m_SecurityKey));
            hashmd5.Clear();
         }
         else
            keyArray = UTF8Encoding.UTF8.GetBytes(m_SecurityKey);

         TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
         tdes.Key = keyArray;
         tdes.Mode = CipherMode.ECB;
         tdes.Padding = PaddingMode.PKCS7;

         ICryptoTransform cTransform = tdes.CreateEncryptor();
         byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
         tdes.Clear();

         return System.Convert.ToBase64String(resultArray, 0, resultArray.Length);
      }

      public void SetSecurityKey(string pNewKey)
      {
         m_SecurityKey = pNewKey;
      }
   }
}
