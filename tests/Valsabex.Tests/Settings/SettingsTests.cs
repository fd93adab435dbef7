/*
 * Tests SettingsBase on two attribute-marked sections backed by an in-memory store. A setting's
 * scope decides its key: General uses section|key, Customer inserts the customer GUID, and User
 * inserts the customer and user GUIDs. Building a settings object restores values from the store,
 * Commit writes them back, and Export lists them as a table sorted by section and name. The
 * section mask passed to the constructor decides which sections take part.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valsabex.Common;
using Valsabex.Utils.Settings;
using Xunit;
using Scope = Valsabex.Utils.Settings.SettingsBase.SettingTypeEnum;
using Section = Valsabex.Utils.Settings.SettingsBase.SectionEnum;

namespace Valsabex.Tests.Settings
{
    public class SettingsTests
    {
        /// <summary>In-memory store the caller hands in; keys are the parts joined with '|'.</summary>
        public class SettingsTestManager : ISettingManager
        {
            /// <summary>
            /// Public so that tests can seed values before restoring and compare the whole
            /// dictionary after a commit.
            /// </summary>
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();

            /// <summary>
            /// The default is used only for a missing key; a key stored with a null value returns
            /// null.
            /// </summary>
            private string Get(string key, string defaultValue) => Values.TryGetValue(key, out var myValue) ? myValue : defaultValue;
            public string GetSetting(string section, string key, string defaultValue) => Get($"{section}|{key}", defaultValue);
            public string GetSetting(string section, Guid customerGuid, string key, string defaultValue) => Get($"{section}|{customerGuid}|{key}", defaultValue);
            public string GetSetting(string section, Guid customerGuid, Guid userGuid, string key, string defaultValue) => Get($"{section}|{customerGuid}|{userGuid}|{key}", defaultValue);
            public void SaveSetting(string section, string key, string value) => Values[$"{section}|{key}"] = value;
            public void SaveSetting(string section, Guid customerGuid, string key, string value) => Values[$"{section}|{customerGuid}|{key}"] = value;
            public void SaveSetting(string section, Guid customerGuid, Guid userGuid, string key, string value) => Values[$"{section}|{customerGuid}|{userGuid}|{key}"] = value;
        }

        public class SettingsTestMain
        {
            /// <summary>
            /// DefaultValue is used when the store holds nothing; ExportDescription fills the last
            /// column of the exported table.
            /// </summary>
            [Setting("Count", DefaultValue = 5, Type = Scope.General, ExportDescription = "count")]
            public int Count { get; set; }
            /// <summary>
            /// The enum is stored and restored by its name, such as "Blue" or "Green".
            /// </summary>
            [Setting("Color", DefaultValue = ConsoleColor.Red, Type = Scope.Customer)]
            public ConsoleColor Color { get; set; }
            /// <summary>
            /// Without a DefaultValue, a missing value restores as null.
            /// </summary>
            [Setting("Name", Type = Scope.User)]
            public string Name { get; set; }
            /// <summary>
            /// The converters are method names on this class: restore turns text into a list,
            /// commit turns the list into text, and export shows it as a count.
            /// </summary>
            [Setting("Tags", Type = Scope.General, RestoreConverter = nameof(FromText), CommitConverter = nameof(ToText), ExportConverter = nameof(ToCount))]
            public List<string> Tags { get; set; }
            /// <summary>
            /// It has no Setting attribute, so it never appears in the store or in the export.
            /// </summary>
            public string Unsaved { get; set; } = "x";

            /// <summary>
            /// Null text restores as an empty list, and empty entries are dropped, so "a,,b" gives
            /// two tags.
            /// </summary>
            public List<string> FromText(string pText) => (pText ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            public string ToText(List<string> pTags) => string.Join(",", pTags);
            public string ToCount(List<string> pTags) => pTags.Count + " tags";
        }

        public class SettingsTestFmd
        {
            [Setting("Url", DefaultValue = "http://fmd", Type = Scope.General)]
            public string Url { get; set; }
        }

        public class SettingsTestSettings : SettingsBase
        {
            /// <summary>
            /// The section name becomes the first part of every key; the enum value is the bit
            /// matched against the constructor's mask.
            /// </summary>
            [SettingsSection("Main", Section.General)]
            public SettingsTestMain Main { get; } = new SettingsTestMain();
            [SettingsSection("Fmd", Section.Fmd)]
            public SettingsTestFmd Fmd { get; } = new SettingsTestFmd();

            /// <summary>
            /// Restoring happens during construction, since the tests read values right after
            /// building the object.
            /// </summary>
            public SettingsTestSettings(Section pSection, ISettingManager pManager, User pUser) : base(pSection, pManager, pUser) { }
        }

        /// <summary>
        /// Random GUIDs shared by all tests; C and U give their string forms as they appear in
        /// keys.
        /// </summary>
        private static readonly User TestUser = new User { CustomerGuid = Guid.NewGuid(), UserGuid = Guid.NewGuid() };
        private static string C => TestUser.CustomerGuid.ToString();
        private static string U => TestUser.UserGuid.ToString();

        [Fact]
        public void Settings_Restore_ReadsEachScope_WithDefaultsEnumsAndConverters()
        {
            var myManager = new SettingsTestManager();
            myManager.Values["Main|Tags"] = "a,b";
            myManager.Values[$"Main|{C}|Color"] = "Blue";
            myManager.Values[$"Main|{C}|{U}|Name"] = "Ann";
            // same keys under other scopes must not be read
            myManager.Values["Main|Name"] = "General";
            myManager.Values[$"Main|{C}|Name"] = "Customer";
            myManager.Values[$"Main|{C}|{U}|Count"] = "99";

            var mySettings = new SettingsTestSettings(Section.All, myManager, TestUser);

            // Count stays at its default of 5 even though the user-scope key holds 99, because
            // Count is a General setting.
            Assert.Equal(5, mySettings.Main.Count);
            Assert.Equal(ConsoleColor.Blue, mySettings.Main.Color);
            Assert.Equal("Ann", mySettings.Main.Name);
            Assert.Equal(new[] { "a", "b" }, mySettings.Main.Tags);
            // Fmd has nothing stored, so its default is used; the next line shows the enum default
            // under the same rule.
            Assert.Equal("http://fmd", mySettings.Fmd.Url);
            // enum default when nothing is saved
            Assert.Equal(ConsoleColor.Red, new SettingsTestSettings(Section.General, new SettingsTestManager(), TestUser).Main.Color);
        }

        [Fact]
        public void Settings_Commit_SavesUnderEachScope_ThroughCommitConverter()
        {
            var myManager = new SettingsTestManager();
            // With the General mask only Main is loaded, so the commit below writes no Fmd key.
            var mySettings = new SettingsTestSettings(Section.General, myManager, TestUser);
            mySettings.Main.Count = 7;
            mySettings.Main.Color = ConsoleColor.Green;
            mySettings.Main.Name = "Bob";
            mySettings.Main.Tags = new List<string> { "x", "y" };

            mySettings.Commit();

            // Exactly four entries: the unmarked property is not saved and the Fmd section is left
            // out.
            Assert.Equal(new Dictionary<string, string>
            {
                ["Main|Count"] = "7",
                [$"Main|{C}|Color"] = "Green",
                [$"Main|{C}|{U}|Name"] = "Bob",
                ["Main|Tags"] = "x,y",
            }, myManager.Values);
            // Rebuilding from the same store shows that what Commit writes restores to the same
            // values.
            var myRestored = new SettingsTestSettings(Section.General, myManager, TestUser).Main;
            Assert.Equal((7, ConsoleColor.Green, "Bob"), (myRestored.Count, myRestored.Color, myRestored.Name));
            Assert.Equal(new[] { "x", "y" }, myRestored.Tags);
        }

        [Fact]
        public void Settings_Export_GivesSortedTable_WithExportConverterAndDescription()
        {
            var myManager = new SettingsTestManager();
            myManager.Values[$"Main|{C}|{U}|Name"] = "Ann";
            myManager.Values["Main|Tags"] = "a,b,c";

            DataTable myTable = new SettingsTestSettings(Section.All, myManager, TestUser).Export();

            Assert.Equal(new[] { "Sekcja", "Nazwa", "Wartość", "Opis" }, myTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Rows sort by section and then by name; Tags goes through the export converter, and
            // settings without a description have an empty last cell.
            Assert.Equal(new[]
            {
                "Fmd|Url|http://fmd|",
                "Main|Color|Red|",
                "Main|Count|5|count",
                "Main|Name|Ann|",
                "Main|Tags|3 tags|",
            }, myTable.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }

        [Fact]
        public void Settings_NullValue_IsCommittedAndExported_WithTheOtherSettings()
        {
            // Name has no default, so with nothing saved it is restored as null
            var myManager = new SettingsTestManager();
            // Tags restores from a missing value as an empty list through the restore converter.
            var mySettings = new SettingsTestSettings(Section.General, myManager, TestUser);
            Assert.Null(mySettings.Main.Name);

            mySettings.Commit();
            DataTable myTable = mySettings.Export();

            // The null Name is written as a null value rather than skipped, and the empty tag list
            // is committed as "".
            Assert.Equal(new Dictionary<string, string>
            {
                ["Main|Count"] = "5",
                [$"Main|{C}|Color"] = "Red",
                [$"Main|{C}|{U}|Name"] = null,
                ["Main|Tags"] = "",
            }, myManager.Values);
            // The null value is exported as an empty cell, and the empty list as "0 tags".
            Assert.Equal(new[] { "Main|Color|Red|", "Main|Count|5|count", "Main|Name||", "Main|Tags|0 tags|" },
                myTable.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }

        [Theory]
        [InlineData(Section.All, "Fmd,Main")]
        [InlineData(Section.Fmd | Section.Epruf, "Fmd")]
        [InlineData(Section.Epruf, "")]
        [InlineData(Section.None, "")]
        public void Settings_SectionMask_SelectsSectionsSharingABit(Section pSection, string pExpected)
        {
            var myManager = new SettingsTestManager();
            myManager.Values[$"Main|{C}|{U}|Name"] = "Ann";
            var myTable = new SettingsTestSettings(pSection, myManager, TestUser).Export();
            Assert.Equal(pExpected, string.Join(",", myTable.Rows.Cast<DataRow>().Select(r => (string)r["Sekcja"]).Distinct()));
        }
    }
}
