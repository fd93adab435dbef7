/*
 * Runs PasswordManager against the real current-user registry: it saves, reads back, lists, sorts
 * and removes logins under a section of its own, and it checks hashing and password generation.
 * Dispose deletes that section from every product key under Software.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Valsabex.Common;
using Xunit;

namespace Valsabex.Tests.Outside
{
    /// <summary>PasswordManager on the HKCU registry and ProtectedData that Mono serves (~/.mono).</summary>
    public class OutsidePasswordManagerTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a fresh section and never
        /// sees another test's logins.
        /// </summary>
        private readonly string m_Section = "Tests" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// The section lies under Software\&lt;ProductName&gt;, the name RegHKCU's own assembly sees.
        /// </summary>
        public void Dispose()
        {
            // CreateSubKey opens Software, creating it if needed; the false argument skips
            // products that do not hold the section.
            using (var mySoftware = Registry.CurrentUser.CreateSubKey("Software"))
            {
                foreach (string myProduct in mySoftware.GetSubKeyNames())
                    mySoftware.DeleteSubKeyTree(myProduct + "\\" + m_Section, false);
            }
        }

        [Fact]
        public void PasswordManager_SavesReadsListsAndRemovesPassword()
        {
            PasswordManager.AddPassword(m_Section, "kasjer", "Tajne#1", "Jan Kasjer");

            // Reading the raw registry value shows that the password is not stored as plain text.
            Assert.NotEqual("Tajne#1", new RegHKCU().GetSetting(m_Section + "\\kasjer", "Password", null));
            Assert.Equal("Tajne#1", PasswordManager.GetPassword(m_Section, "kasjer"));
            Assert.Equal(new[] { "kasjer" }, PasswordManager.GetLoginList(m_Section));

            PasswordManager.RemovePassword(m_Section, "kasjer");

            // After removal, GetPassword returns an empty string, not null.
            Assert.Equal("", PasswordManager.GetPassword(m_Section, "kasjer"));
            Assert.Empty(PasswordManager.GetLoginList(m_Section));
        }

        /// <summary>An older entry keeps its password under "EncryptedPassword" only.</summary>
        [Fact]
        public void PasswordManager_SortedLoginList_NewestLoginFirst()
        {
            var myReg = new RegHKCU();
            PasswordManager.AddPassword(m_Section, "anna", "haslo-a", "Anna A");
            PasswordManager.AddPassword(m_Section, "piotr", "haslo-p", "Piotr P");
            myReg.SaveSetting(m_Section + "\\anna", "LastLoginTime", new DateTime(2020, 1, 1).ToString());
            myReg.SaveSetting(m_Section + "\\piotr", "LastLoginTime", new DateTime(2021, 1, 1).ToString());
            // The third login is written by hand with no full name, so the assertion below shows
            // the full name falling back to the login.
            myReg.SaveSetting(m_Section + "\\ewa", "EncryptedPassword", PasswordManager.Encrypt("haslo-e"));
            myReg.SaveSetting(m_Section + "\\ewa", "LastLoginTime", new DateTime(2019, 1, 1).ToString());

            // This stamps the current time, so the first login becomes newer than the one dated
            // 2021; the expected order (now, 2021, 2019) shows the list sorted newest first.
            PasswordManager.UpdateLastLoginTime(m_Section, "anna");

            var myList = PasswordManager.GetSortedLoginList(m_Section);
            // The member named EncryptedPassword is compared with the plain passwords, so the
            // sorted list returns them decrypted.
            Assert.Equal(new[] { "anna|haslo-a|Anna A", "piotr|haslo-p|Piotr P", "ewa|haslo-e|ewa" }, myList.Select(l => $"{l.Login}|{l.EncryptedPassword}|{l.FullName}"));
            Assert.Equal(new DateTime(2021, 1, 1), myList[1].LastLoginDate);
            // The one-minute window allows for the time the test takes to run.
            Assert.True(myList[0].LastLoginDate > DateTime.Now.AddMinutes(-1));
        }

        [Fact]
        public void PasswordManager_CreateHash_IsBase64Md5OfTrimmedPassword()
        {
            // The spaces around the input exercise the trimming step before hashing.
            Assert.Equal("IHAjzLRP6019rcoAXOKaZA==", PasswordManager.CreateHash(" haslo "));
        }

        [Theory]
        [InlineData(false, false, true, false, "0123456789")]
        [InlineData(true, true, false, false, "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz")]
        [InlineData(false, false, false, true, "~`!@#$%^&*()_+=-{[}]|;:'<,>.?")]
        public void PasswordManager_Generate_UsesOnlyChosenCharacters(bool pUpper, bool pLower, bool pNumbers, bool pSymbols, string pAllowed)
        {
            // With 2000 characters, every allowed character is expected to appear at least once,
            // even for the 52-letter set.
            string myPassword = PasswordManager.Generate(pUpper, pLower, pNumbers, pSymbols, 2000);

            Assert.Equal(2000, myPassword.Length);
            // Comparing the sorted distinct characters with the full allowed set fails both on a
            // stray character and on an allowed character that never appears.
            Assert.Equal(pAllowed.OrderBy(c => c), myPassword.Distinct().OrderBy(c => c));
        }
    }
}
