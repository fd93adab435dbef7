/*
 * Checks in-process update rules of the launcher. StringDic parsing is tested on its own.
 * UpdateInfo is tested for choosing between the full and the light update by version and for
 * turning comma-separated paths into entries. Its MD5 check is run against a real file in the temp
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SyvoTor.Tests
{
    public class UpdateRulesTests
    {
        [Fact]
        public void StringDic_SplitsPairsAtFirstEquals_SkipsPairsWithoutValue()
        {
            // The FullPath value keeps its second '=', while the empty pair between ";;" and
            // "junk", which has no '=', are dropped; that leaves 2 entries.
            StringDic myDic = new StringDic("FullVersion=2.0;FullPath=http://h/a?x=1;;junk");
            Assert.Equal(2, myDic.Count);
            Assert.Equal("2.0", myDic["FullVersion"]);
            Assert.Equal("http://h/a?x=1", myDic["FullPath"]);
        }

        [Theory]
        [InlineData("1.0", true, true, "f1,f2")]
        [InlineData("2.0", false, true, "l1")]
        [InlineData("2.1", false, false, null)]
        public void FullUpdateWins_LightWhenOnlyLightIsNewer(string pLocal, bool pFull, bool pLight, string pPaths)
        {
            // Local 1.0 is older than both Full 2.0 and Light 2.1, so both are needed and the Full
            // paths are used. Local 2.0 needs only Light, so "l1" is used. Local 2.1 needs
            // neither, so the test returns before preparing paths.
            UpdateInfo myInfo = new UpdateInfo
            {
                LocalVersion = new Version(pLocal), FullVersion = new Version("2.0"), FullPath = "f1,f2", FullMD5 = "m1,m2",
                LightVersion = new Version("2.1"), LightPath = "l1", LightMD5 = "m3"
            };
            Assert.Equal(pFull, myInfo.IsUpdateFullNeeded);
            Assert.Equal(pLight, myInfo.IsUpdateLightNeeded);
            if (pPaths == null) return;
            myInfo.PreparePathInfos();
            // The comma-separated paths become keys in their listed order, and WebSetupFile
            // repeats the chosen path string.
            Assert.Equal(pPaths, String.Join(",", myInfo.FullPathInfo.Keys));
            Assert.Equal(pPaths, myInfo.WebSetupFile);
        }

        [Fact]
        public void CheckLocalSetupMD5_ComparesEveryFileIgnoringCase()
        {
            UpdateInfo myInfo = new UpdateInfo { SetupDownloadPath = Path.GetTempPath() };
            string myName = Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(myInfo.SetupDownloadPath, myName), "abc");
            try
            {
                // The URL ends in the name of the file just written into SetupDownloadPath, so the
                // expected hash is checked against that file.
                myInfo.FullPathInfo.Add("http://h/" + myName, new UpdateInfo.ItemInfo("900150983CD24FB0D6963F7D28E17F72"));
                Assert.True(myInfo.CheckLocalSetupMD5());
                // A second entry for the same file name with a non-matching hash makes the whole
                // check false, so every entry must match.
                myInfo.FullPathInfo.Add("http://h/x/" + myName, new UpdateInfo.ItemInfo("00000000000000000000000000000000"));
                Assert.False(myInfo.CheckLocalSetupMD5());
            }
            finally
            {
                // Removes the temp file even when an assert fails.
                File.Delete(Path.Combine(myInfo.SetupDownloadPath, myName));
            }
        }
    }
}
