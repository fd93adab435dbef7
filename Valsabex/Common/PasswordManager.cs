/*
 * Stores saved logins in the registry: a section key holds one subkey per login, and each subkey
 * holds an encoded password, a full name and a last-login time. The methods read these back either
 * as a plain list of names or as LoginModel objects ordered newest first. Passwords pass through
 * Encode and Decode. Encode XORs with a salt built from the processor ID and the OS product ID,
 * protects the result with Windows DPAPI for the current user using that salt as entropy, XORs
 * again and applies Base64. Decode runs the same steps in reverse order. Stored values therefore
 * depend on both machine IDs and on the current user's DPAPI keys. The class also hashes passwords
 * with MD5 and builds random passwords from chosen character sets.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using LogClientInterface;

namespace Valsabex.Common
{
    using gm = Valsabex.Common.GenericMethods;

    public static class PasswordManager
    {
        /// <summary>
        /// Optional sink for the exceptions caught in GetPassword, Protect and Unprotect; while it
        /// is null, those errors are dropped without any record.
        /// </summary>
        public static ILogClient Log = null;

        /// <summary>
        /// Character pools appended by Generate in the order upper, lower, numbers, symbols; that
        /// order fixes which index maps to which character.
        /// </summary>
        private const string LOWER = "abcdefghijklmnopqrstuvwxyz";
        private const string UPPER = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string NUMBERS = "0123456789";
        private const string SYMBOLS = "~`!@#$%^&*()_+=-{[}]|;:'<,>.?";

        public static Random rnd = new Random();

        /// <summary>
        /// Creates or overwrites the Password, FullName and LastLoginTime values under the subkey
        /// "section\login". pEncryptedPassword goes through Encrypt before saving. The time is
        /// written with DateTime.Now.ToString(), so its text follows the current culture.
        /// </summary>
        public static void AddPassword(string pSectionName, string pLoginName, string pEncryptedPassword, string pFullName)
        {
            RegHKCU reg = new RegHKCU();
            string reKey = String.Format("{0}\\{1}", pSectionName, pLoginName);
            reg.SaveSetting(reKey, "Password", Encrypt(pEncryptedPassword));
            reg.SaveSetting(reKey, "FullName", pFullName);
            reg.SaveSetting(reKey, "LastLoginTime", DateTime.Now.ToString());
        }

        /// <summary>
        /// Trims the input, encodes it as UTF-8, takes the 16-byte MD5 digest and returns it as
        /// 24-character Base64. Leading or trailing spaces therefore don't change the hash, and a
        /// null argument throws on Trim.
        /// </summary>
        public static string CreateHash(string pPassword)
        {
            var md5Service = new MD5CryptoServiceProvider();
            var encoder = new UTF8Encoding();
            return Convert.ToBase64String(md5Service.ComputeHash(encoder.GetBytes(pPassword.Trim())));
        }

        /// <summary>
        /// Returns null instead of throwing when the input isn't valid Base64 or can't be
        /// unprotected; see Decode.
        /// </summary>
        public static string Decrypt(string pPassword)
        {
            return Decode(pPassword);
        }

        /// <summary>
        /// The result is Base64 text for the Password registry value. Decrypt can only reverse it
        /// with the same user's DPAPI keys and the same processor and product IDs.
        /// </summary>
        public static string Encrypt(string pPassword)
        {
            return Encode(pPassword);
        }

        /// <summary>
        /// XOR is its own inverse, so the same call with the same salt both scrambles and restores
        /// a string; no DPAPI is involved here.
        /// </summary>
        public static string EncryptOrDecrypt(string pHashPassword, string pSalt)
        {
            return Xor(pHashPassword, pSalt);
        }

        /// <summary>
        /// Concatenates the enabled pools and picks passwordLength characters from them, each one
        /// independently and uniformly through NextSecureIndex, so characters can repeat. A length
        /// of zero or less returns an empty string. With every flag off, the pool is empty,
        /// NextSecureIndex returns 0 and indexing the empty builder throws.
        /// </summary>
        public static string Generate(bool useUpper, bool useLower, bool useNumbers, bool useSymbols, int passwordLength)
        {
            StringBuilder possibleChars = new StringBuilder();
            StringBuilder newPassword = new StringBuilder();

            if (useUpper)
            {
                possibleChars.Append(UPPER);
            }

            if (useLower)
            {
                possibleChars.Append(LOWER);
            }

            if (useNumbers)
            {
                possibleChars.Append(NUMBERS);
            }

            if (useSymbols)
            {
                possibleChars.Append(SYMBOLS);
            }

            // With only upper and numbers enabled, the pool is the 26 capitals followed by the 10
            // digits, so index 26 selects '0'.
            int maxRand = possibleChars.Length;

            for (int i = 0; i < passwordLength; i++)
            {
                newPassword.Append(possibleChars[NextSecureIndex(maxRand)]);
            }

            return newPassword.ToString();
        }

        /// <summary>
        /// Returns a uniform index in [0, maxValue) from a cryptographic generator, or 0 when
        /// maxValue isn't positive.
        /// </summary>
        private static int NextSecureIndex(int maxValue)
        {
            if (maxValue <= 0)
                return 0;
            byte[] buffer = new byte[4];
            using (var rng = new RNGCryptoServiceProvider())
            {
                // Rejection sampling: draws at or above limit are discarded so that every
                // remainder appears equally often. For maxValue 10, uint.MaxValue is 4294967295,
                // the remainder is 5 and limit is 4294967290, so exactly 429496729 accepted draws
                // map to each digit 0 to 9.
                uint limit = uint.MaxValue - (uint.MaxValue % (uint)maxValue);
                uint value;
                do
                {
                    // Four random bytes form one 32-bit candidate, and the loop repeats until the
                    // candidate falls below limit. For the small pool sizes Generate passes, a
                    // retry is very unlikely.
                    rng.GetBytes(buffer);
                    value = BitConverter.ToUInt32(buffer, 0);
                }
                while (value >= limit);
                return (int)(value % (uint)maxValue);
            }
        }

        /// <summary>
        /// Lists the subkey names under the section that have a non-empty Password value or,
        /// failing that, a non-empty EncryptedPassword value. Subkeys with neither are skipped, and
        /// a missing section (GetSubKeys returning null) gives an empty list. Values aren't decoded
        /// here, so a password that can't be decoded still counts.
        /// </summary>
        public static List<string> GetLoginList(string pSectionName)
        {
            var loginList = new List<string>();
            RegHKCU reg = new RegHKCU();
            if (reg.GetSubKeys(pSectionName) != null)
            {
                foreach (var key in reg.GetSubKeys(pSectionName))
                {
                    string pass = reg.GetSetting(string.Format("{0}\\{1}", pSectionName, key), "Password", null);
                    if (!string.IsNullOrEmpty(pass))
                        loginList.Add(key);
                    else
                    {
                        pass = reg.GetSetting(string.Format("{0}\\{1}", pSectionName, key), "EncryptedPassword", null);
                        if (!string.IsNullOrEmpty(pass))
                            loginList.Add(key);
                    }
                }
                    
            }
            return loginList;
        }

        /// <summary>
        /// Reads and decodes the Password value of one login. It returns "" when the value is
        /// missing or empty, or when reading throws (logged through Log if set). It returns null
        /// when stored text exists but Decrypt can't decode it, so callers must handle both.
        /// </summary>
        public static string GetPassword(string pSectionName, string pLoginName)
        {
            try
            {
                RegHKCU reg = new RegHKCU();
                string reKey = String.Format("{0}\\{1}", pSectionName, pLoginName);
                string pass = reg.GetSetting(reKey, "Password", null);
                if (!string.IsNullOrEmpty(pass))
                    return Decrypt(pass);
            }
            catch (Exception ex)
            {
                if (Log != null)
                    Log.WriteLogExMsg(ex, "Błąd podczas wczytywania hasła");
            }
            return "";
        }

        /// <summary>
        /// Builds LoginModel entries for the same subkeys that GetLoginList accepts, then sorts
        /// them by last login, newest first.
        /// </summary>
        public static List<LoginModel> GetSortedLoginList(string pSectionName)
        {
            var loginList = new List<LoginModel>();
            RegHKCU reg = new RegHKCU();
            if (reg.GetSubKeys(pSectionName) != null)
            {
                foreach (var key in reg.GetSubKeys(pSectionName))
                {
                    string indLogin = null;
                    string pass = reg.GetSetting(string.Format("{0}\\{1}", pSectionName, key), "Password", null);
                    if (!string.IsNullOrEmpty(pass))
                        indLogin = key;
                    else
                    {
                        pass = reg.GetSetting(string.Format("{0}\\{1}", pSectionName, key), "EncryptedPassword", null);
                        if (!string.IsNullOrEmpty(pass))
                            indLogin = key;
                    }
                    if (indLogin != null)
                    {
                        // Missing values fall back to defaults: LastLoginTime to the
                        // DateTime.MinValue text, FullName to the login name, and Password to
                        // whichever value qualified the key. A key holding only EncryptedPassword
                        // therefore still produces an entry.
                        string lastLogin = reg.GetSetting(string.Format("{0}\\{1}", pSectionName, indLogin), "LastLoginTime", DateTime.MinValue.ToString());
                        string fullName = reg.GetSetting(string.Format("{0}\\{1}", pSectionName, key), "FullName", indLogin);
                        string encryptedPassword = reg.GetSetting(string.Format("{0}\\{1}", pSectionName, indLogin), "Password", pass);
                        // The password handed to LoginModel is the Decrypt result, which is null
                        // when decoding fails.
                        loginList.Add(new LoginModel(indLogin, Decrypt(encryptedPassword), fullName, gm.cDateNull(lastLogin)));
                    }
                }
            }
            // Negating CompareTo reverses the order, so a login from an hour ago comes before one
            // from yesterday. List.Sort is unstable, so logins with equal dates can come out in
            // any order.
            loginList.Sort(delegate (LoginModel d1, LoginModel d2)
            {
                return -1 * d1.LastLoginDate.CompareTo(d2.LastLoginDate);
            });
            return loginList;
        }

        /// <summary>
        /// Deletes the three values AddPassword writes but leaves the subkey and any
        /// EncryptedPassword value. GetLoginList therefore drops the login only when no
        /// EncryptedPassword value remains.
        /// </summary>
        public static void RemovePassword(string pSectionName, string pLoginName)
        {
            RegHKCU reg = new RegHKCU();
            string reKey = String.Format("{0}\\{1}", pSectionName, pLoginName);
            reg.DeleteValue(reKey, "Password");
            reg.DeleteValue(reKey, "FullName");
            reg.DeleteValue(reKey, "LastLoginTime");
        }

        /// <summary>
        /// Stamps the current local time as current-culture text, as AddPassword does, and leaves
        /// the password and name untouched.
        /// </summary>
        public static void UpdateLastLoginTime(string pSectionName, string pLoginName)
        {
            RegHKCU reg = new RegHKCU();
            string reKey = String.Format("{0}\\{1}", pSectionName, pLoginName);
            reg.SaveSetting(reKey, "LastLoginTime", DateTime.Now.ToString());
        }

        /// <summary>
        /// Writes the same time stamp as UpdateLastLoginTime plus a new FullName; the password is
        /// not touched.
        /// </summary>
        public static void UpdateLoginInfo(string pSectionName, string pLoginName, string pFullName)
        {
            RegHKCU reg = new RegHKCU();
            string reKey = String.Format("{0}\\{1}", pSectionName, pLoginName);
            reg.SaveSetting(reKey, "LastLoginTime", DateTime.Now.ToString());
            reg.SaveSetting(reKey, "FullName", pFullName);
        }

        /// <summary>
        /// Undoes Encode step by step in the opposite order: Base64 to bytes, bytes to text, XOR
        /// with the salt, DPAPI unprotect with the salt bytes as entropy, bytes to text, then XOR
        /// again. Any exception along the way returns null.
        /// </summary>
        private static string Decode(string pHashPassword)
        {
            try
            {
                byte[] cipherTextBytes = Convert.FromBase64String(pHashPassword);
                string cipherText = BscConvert.GetStringFromBytes(cipherTextBytes);
                // The salt has the length of the processor ID, with product ID characters repeated
                // along it. It must match the salt used when encoding, or Unprotect fails.
                string salt = Xor(GetProcessorId(), OsInfo.ProductId);
                string tmpText = Xor(cipherText, salt);
                byte[] salting = BscConvert.GetBytesFromString(salt);
                byte[] unprotectedBytes = Unprotect(BscConvert.GetBytesFromString(tmpText), salting);
                string resultText = BscConvert.GetStringFromBytes(unprotectedBytes);
                resultText = Xor(resultText, salt);
                return resultText;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// The final XOR output is turned into bytes and Base64 so that the binary result can be
        /// stored as registry text.
        /// </summary>
        private static string Encode(string pHashPassword)
        {
            string salt = Xor(GetProcessorId(), OsInfo.ProductId);
            string tmpText = Xor(pHashPassword, salt);
            byte[] salting = BscConvert.GetBytesFromString(salt);
            byte[] protectedBytes = Protect(BscConvert.GetBytesFromString(tmpText), salting);
            string encodedText = BscConvert.GetStringFromBytes(protectedBytes);
            encodedText = Xor(encodedText, salt);
            byte[] result = BscConvert.GetBytesFromString(encodedText);
            return Convert.ToBase64String(result);
        }

        private static string GetMotherboardSerial()
        {
            string serial = OsInfo.MotherboardSerial;
            if (string.IsNullOrEmpty(serial))
                serial = "MOTHERBOARD_SERIAL_FALLBACK_PLACEHOLDER";
            return serial;
        }

        /// <summary>
        /// Falls back to a fixed string when the OS reports no processor ID. This keeps the salt
        /// non-empty, so Xor doesn't divide by zero when the salt is applied.
        /// </summary>
        private static string GetProcessorId()
        {
            string procId = OsInfo.ProcessorId;
            if (procId == null || procId.Length == 0)
                procId = "PROCESSOR_ID_FALLBACK_PLACEHOLDER";
            return procId;
        }

        /// <summary>
        /// Wraps ProtectedData.Protect with DataProtectionScope.CurrentUser, so only the same
        /// Windows user can unprotect the bytes. A CryptographicException is logged when Log is set
        /// and turned into null.
        /// </summary>
        private static byte[] Protect(byte[] pHash, byte[] pSalt)
        {
            try
            {
                return ProtectedData.Protect(pHash, pSalt, DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException ex)
            {
                if (Log != null)
                    Log.WriteLogExMsg(ex, "Błąd podczas zapisywania hasła");
                return null;
            }
        }
        /// <summary>
        /// Counterpart of Protect: wrong entropy, another user's data or corrupted bytes raise
        /// CryptographicException, which becomes null here.
        /// </summary>
        private static byte[] Unprotect(byte[] pHash, byte[] pSalt)
        {
            try
            {
                return ProtectedData.Unprotect(pHash, pSalt, DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException ex)
            {
                if (Log != null)
                    Log.WriteLogExMsg(ex, "Błąd podczas odczytywania hasła");
                return null;
            }
        }
        /// <summary>
        /// XORs each character with the salt character at the same position modulo the salt length.
        /// The output has the input's length, and applying Xor twice with the same salt restores
        /// the input. For "ab" with salt "!" (0x21), 'a' (0x61) becomes '@' (0x40) and 'b' (0x62)
        /// becomes 'C' (0x43). An empty salt throws DivideByZeroException on the modulo unless the
        /// input is empty too.
        /// </summary>
        public static string Xor(string pHashPassword, string pSalt)
        {
            StringBuilder passwordEncoded = new StringBuilder();
            for (int i = 0; i < pHashPassword.Length; i++)
            {
                char c = pHashPassword[i];
                int index = i % pSalt.Length;
                uint value = pSalt[index];
                char encode = (char)(c ^ value);
                passwordEncoded.Append(encode);
            }
            return passwordEncoded.ToString();
        }
    }

    /// <summary>
    /// Immutable record of one saved login as returned by GetSortedLoginList; EncryptedPassword
    /// holds whatever text the constructor receives as pPass.
    /// </summary>
    public class LoginModel
    {
        public string EncryptedPassword { get; private set; }
        public string FullName { get; private set; }
        public DateTime LastLoginDate { get; }
        public string Login { get; private set; }

        public LoginModel(string pLogin, string pPass, string pFullName, DateTime pLastLoginDate)
        {
            this.Login = pLogin;
            this.EncryptedPassword = pPass;
            this.FullName = pFullName;
            this.LastLoginDate = pLastLoginDate;
        }
    }
}
