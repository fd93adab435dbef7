/*
 * Exercises the logic layer of Valsabex.Common: how BaseLogic turns collected messages into a
 * verify state and writes DocLog rows, and how message sinks store or drop messages. It also
 * covers how SetupUpdater runs version steps through the subclass below, and how BscProcedure,
 * Verify and Asserts behave. Each test builds its own objects, except Verify, whose static Message
 * list is replaced first. The updater subclass supplies the version hooks and step bodies that
 * SetupUpdater calls during RunUpdate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Valsabex.Common;
using Xunit;
using static Valsabex.Tests.CommonData.CommonDataFixture;

namespace Valsabex.Tests.CommonData
{
    /// <summary>A caller's updater: two version steps, the second may fail.</summary>
    public class CommonDataSetupUpdater : SetupUpdater
    {
        public CommonDataSetupUpdater(IMessage pMessage) : base(pMessage)
        {
        }

        /// <summary>
        /// Read as version numbers, 1.10 is newer than 1.9 and 1.2, so a fresh updater has both
        /// steps pending. Read as plain text, "1.10" would sort before "1.9".
        /// </summary>
        public string AppVersion = "1.10";
        /// <summary>
        /// When set, it is thrown after the 1.9 step has finished, so a test can check that the
        /// recorded version is the last completed step.
        /// </summary>
        public Exception StepFault;
        public Exception Finished;
        public override string LastUpdatedVersion { get; set; } = "1.2";
        protected override string CurrentAppVersion => AppVersion;
        /// <summary>
        /// Keeps the exception handed over when a run fails, so the failure test can check it is
        /// the exact instance thrown.
        /// </summary>
        protected override void FinishError(Exception pException) => Finished = pException;

        protected override void UpdateSteps()
        {
            // The run test ties this true flag and description to a BEGIN_1.9 message carrying the
            // text. The 1.10 step, called with false, gets only an END message.
            if (CanUpdate("1.9", true, "opis"))
                FinishStep("1.9");
            if (StepFault != null)
                throw StepFault;
            if (CanUpdate("1.10", false))
                FinishStep("1.10");
        }
    }

    public class CommonDataLogicTests
    {
        /// <summary>
        /// Each row lists the messages added and the state expected. The worst message wins
        /// regardless of order: Info gives OK, Warning gives Warning, WarningWithAgree gives
        /// WarningToAgree, Stop gives STOP, and Error or Exception gives Error.
        /// </summary>
        [Theory]
        [InlineData(VerifyStates.OK, MsgType.Info)]
        [InlineData(VerifyStates.Warning, MsgType.Info, MsgType.Warning)]
        [InlineData(VerifyStates.WarningToAgree, MsgType.Warning, MsgType.WarningWithAgree)]
        [InlineData(VerifyStates.STOP, MsgType.WarningWithAgree, MsgType.Stop, MsgType.Warning)]
        [InlineData(VerifyStates.Error, MsgType.Stop, MsgType.Exception)]
        [InlineData(VerifyStates.Error, MsgType.Error)]
        public void VerifyState_WorstMessageWins(VerifyStates pExpected, params MsgType[] pTypes)
        {
            var myLogic = new BaseLogic(null, new MessageList());
            foreach (var myType in pTypes)
                myLogic.Message.AddMessage("k", myType, "");
            Assert.Equal(pExpected, myLogic.GetRefreshedVerifyState());
            // VerifyResult must hold the same state that GetRefreshedVerifyState just computed.
            Assert.Equal(pExpected, myLogic.VerifyResult);
        }

        [Fact]
        public void VerifyState_SinkWithoutMessagesIsOK()
        {
            // A MessageNull sink holds no messages, so the state falls back to OK.
            Assert.Equal(VerifyStates.OK, new BaseLogic(null, new MessageNull()).GetRefreshedVerifyState());
        }

        [Fact]
        public void BaseLogic_RootRowGivesIdAndState_SecondLogicSharesMessages()
        {
            var myTable = Table("Doc", "Id*:Guid,Name:String");
            var myRow = myTable.Rows.Add(Guid.NewGuid(), "x");
            var myLogic = new BaseLogic(new DataSet(), null, new MessageList());
            Assert.False(myLogic.Initialized);
            // The row was added but never accepted, so the logic counts as new. The later null
            // call is expected to leave the root row, Id and GuId in place.
            myLogic.SetRootRow(myRow);
            myLogic.SetRootRow(null);
            Assert.Equal(myRow["Id"], myLogic.GuId);
            Assert.Equal(myRow["Id"].ToString(), myLogic.Id);
            Assert.True(myLogic.Initialized && myLogic.IsNew && !myLogic.IsReadOnly);
            // Once a root row is set, the test expects a plain Exception from SetRootTable.
            Assert.Throws<Exception>(() => myLogic.SetRootTable(new DataTable()));

            // A logic built from another shares its message sink, so a message added through the
            // second counts on the first. Each logic still keeps its own Log.
            var mySecond = new BaseLogic(new DataSet(), myLogic);
            mySecond.Message.AddMessage("k", MsgType.Info, "");
            Assert.Equal(1, myLogic.Message.MessageCount);
            Assert.NotSame(myLogic.Log, mySecond.Log);
        }

        [Fact]
        public void DocLog_AddsRowTaggedWithDocumentUserAndMessage()
        {
            var myUser = new User { UserGuid = Guid.NewGuid(), CustomerGuid = Guid.NewGuid() };
            var myLogic = new BaseLogic(new SessionInfoCompact(myUser, null), new MessageNull());
            var myDocId = Guid.NewGuid();
            myLogic.SetRootRow(Table("Doc", "Id*:Guid").Rows.Add(myDocId));
            // Log.Add writes into the first table of Log.Ds, which the test reads back, so the
            // DocLog table is added before any entry.
            myLogic.Log.Ds.Tables.Add(Table("DocLog", "Id*:Int64,DocId:Guid,Status:String,SysState:String,Description:String,SysNote:String,CreatedBy:Guid,OwnerId:Guid"));

            // The 40-character key is expected cut to 32 characters in SysState and the
            // 3000-character description cut to 2048. Status holds the message type name, DocId
            // the root row's Id, CreatedBy the user's UserGuid and OwnerId the CustomerGuid.
            myLogic.Log.Add(new SMessage(new string('k', 40), MsgType.Warning, new string('d', 3000)), "note");
            myLogic.Log.Add(new SMessage("K2", MsgType.Error, ""));
            // Log ids count down from -1, so sorting by Id descending puts the first entry (-1)
            // before the second (-2). The second entry has an empty description and no note, and
            // both are stored as DBNull.
            var myRows = myLogic.Log.Ds.Tables[0].Select("", "Id DESC");
            Assert.Equal(new object[] { -1L, myDocId, "Warning", new string('k', 32), new string('d', 2048), "note", myUser.UserGuid, myUser.CustomerGuid }, myRows[0].ItemArray);
            Assert.Equal(-2L, myRows[1]["Id"]);
            Assert.Equal(DBNull.Value, myRows[1]["Description"]);
            Assert.Equal(DBNull.Value, myRows[1]["SysNote"]);
        }

        [Fact]
        public void MessageList_KeepsOrderCountsAndRemovesByKey_MessageNullDiscards()
        {
            var myList = new MessageList();
            myList.AddMessage("a", MsgType.Error, "1");
            myList.AddMessage("b", MsgType.Warning, "2");
            // Duplicate keys stay as separate messages. MessageRemove drops every message with
            // that key, and key lookup is case-sensitive, so "A" is not found.
            myList.AddMessage("a", MsgType.Error, "3");
            Assert.Equal(new[] { "1", "2", "3" }, myList.Messages.Select(m => m.Description));
            Assert.Equal(2, myList.MessageCountByType(MsgType.Error));
            Assert.False(myList.MessageContains("A"));
            myList.MessageRemove("a");
            Assert.Equal("b", Assert.Single(myList.Messages).Key);
            myList.ClearMessages();
            Assert.Equal(0, myList.MessageCount);

            // MessageNull accepts messages but keeps none, so counts stay zero and lookups fail.
            IMessage myNull = new MessageNull();
            myNull.AddMessage("a", MsgType.Error, "1");
            Assert.Equal(0, myNull.MessageCount + myNull.MessageCountByType(MsgType.Error));
            Assert.False(myNull.MessageContains("a"));
        }

        [Fact]
        public void SetupUpdater_RunsStepsOnceAndRecordsTheVersion()
        {
            var myList = new MessageList();
            var myUpdater = new CommonDataSetupUpdater(myList);
            // Going from 1.2 to 1.10 the update is due. The run logs START, the two steps and
            // FINISH with the number of steps done, and records 1.10.
            Assert.True(myUpdater.MustUpdate());
            myUpdater.RunUpdate();
            Assert.Equal(new[] { "START", "BEGIN_1.9", "END_1.9", "END_1.10", "FINISH" }, myList.Messages.Select(m => m.Key));
            Assert.Equal("Aktualizacja do wersji: 1.9\r\nopis", myList.Messages[1].Description);
            Assert.Equal("Wykonano aktualizacje (2).", myList.Messages[4].Description);
            Assert.Equal(MsgType.Info, myUpdater.Result);
            Assert.Equal("1.10", myUpdater.LastUpdatedVersion);

            // A second run finds the versions equal and adds no messages at all.
            myList.ClearMessages();
            myUpdater.RunUpdate();
            Assert.Empty(myList.Messages);
        }

        [Fact]
        public void SetupUpdater_FailedStepKeepsLastFinishedVersion()
        {
            var myList = new MessageList();
            var myFault = new InvalidOperationException("x");
            var myUpdater = new CommonDataSetupUpdater(myList) { StepFault = myFault };
            // The fault comes after step 1.9 finished. FinishError receives it, Result becomes
            // Error, the last message is a Warning and the recorded version stays 1.9.
            myUpdater.RunUpdate();
            Assert.Same(myFault, myUpdater.Finished);
            Assert.Equal(MsgType.Error, myUpdater.Result);
            Assert.Equal(MsgType.Warning, myList.Messages.Last().Type);
            Assert.Equal("1.9", myUpdater.LastUpdatedVersion);
        }

        /// <summary>
        /// Equal versions need no update. "beta1" and "beta2" are not version numbers, and their
        /// expected results follow text order, where beta2 comes after beta1.
        /// </summary>
        [Theory]
        [InlineData("1.10", "1.10", false)]
        [InlineData("beta1", "beta2", true)]
        [InlineData("beta2", "beta1", false)]
        public void SetupUpdater_MustUpdateComparesVersionsOrText(string pLast, string pCurrent, bool pExpected)
        {
            var myUpdater = new CommonDataSetupUpdater(new MessageList()) { LastUpdatedVersion = pLast, AppVersion = pCurrent };
            Assert.Equal(pExpected, myUpdater.MustUpdate());
        }

        [Fact]
        public void BscProcedure_EveryProcedureHasItsOwnKey()
        {
            StdProcedure myProc = () => { };
            var myKeys = new[]
            {
                new BscProcedure(myProc).Key,
                new BscProcedure(myProc, "c", "t", null).Key,
                new BscProcedure(myProc, "c", "t", null).Key,
                new BscProcedure(myProc, "c", "t", null, null, Keys.F2, null).Key,
                new BscProcedure(myProc, "c", "t", null, null, Keys.F2, null).Key,
                new BscProcedure(myProc, Keys.F3).Key,
            };
            // Every overload, even when called twice with identical arguments, is expected to get
            // its own non-empty Guid key.
            Assert.DoesNotContain(Guid.Empty, myKeys);
            Assert.Equal(myKeys.Length, myKeys.Distinct().Count());
        }

        [Fact]
        public void BscProcedure_RunsConfiguresAndReportsChanges()
        {
            int myRuns = 0;
            BscProcedure myConfigured = null;
            var myEvents = new List<string>();
            var myProc = new BscProcedure(() => myRuns++, "Caption", "Tip", null, p => myConfigured = p, Keys.F5, BscProcedure.eVisibility.PanelAndContext, Keys.Alt);
            myProc.OnCaptionChanged += k => myEvents.Add("caption " + k);
            myProc.OnEnableChanged += b => myEvents.Add("enable " + b);
            myProc.OnVisibleChanged += b => myEvents.Add("visible " + b);
            // Execute runs the action once. Configure hands the procedure itself to the configure
            // callback, whose presence also makes IsConfigurable true.
            myProc.Execute();
            myProc.Configure();
            Assert.Equal(1, myRuns);
            Assert.Same(myProc, myConfigured);
            Assert.True(myProc.IsConfigurable && myProc.IsVisible(BscProcedure.eVisibility.Context));
            Assert.Equal(new[] { Keys.F5, Keys.Alt }, new[] { myProc.Shortcut, myProc.Modifier });
            Assert.Equal(myProc.Key.ToString(), myProc.KeyString);

            // Events are expected only on real changes. Setting the same caption and enabling an
            // already enabled procedure raise nothing, so exactly three events are recorded.
            myProc.Caption = "Caption";
            myProc.Caption = "New";
            myProc.Enable = true;
            myProc.Enable = false;
            myProc.Visible = false;
            Assert.Equal(new[] { "caption New", "enable False", "visible False" }, myEvents);
            Assert.False(myProc.IsVisible(BscProcedure.eVisibility.Panel));
            // A null visibility argument falls back to Panel.
            Assert.Equal(BscProcedure.eVisibility.Panel, new BscProcedure(null, "c", "t", null, null, null, null).Visibility);
        }

        [Fact]
        public void Verify_CollectsMessagesOfFailedChecks()
        {
            // Verify.Message is static, so it is replaced first to hold only this test's output.
            // Failed checks append their text and passing checks add nothing.
            Verify.Message = new List<string>();
            Verify.VerifyDate(new DateTime(2024, 1, 2), "2024-01-02", "same");
            Verify.VerifyDate(new DateTime(2024, 1, 1), new DateTime(2024, 1, 2), "earlier");
            // Zero counts as a filled field; DBNull does not, and the call returns false.
            Assert.True(Verify.VerifyField(0, "zero"));
            Assert.False(Verify.VerifyField(DBNull.Value, "empty"));
            Assert.Equal(new[] { "earlier", "empty" }, Verify.Message);
        }

        [Fact]
        public void Asserts_ThrowGivenOrDefaultException()
        {
            Asserts.Assert(true, "never");
            // Without a message the text is just "Assertion failed"; with one it becomes
            // "Assertion failed: " plus the message. A given exception is thrown as it is, and a
            // null exception falls back to the default one.
            Assert.Equal("Assertion failed", Assert.Throws<Exception>(() => Asserts.Assert(false, (string)null)).Message);
            Assert.Equal("Assertion failed: why", Assert.Throws<Exception>(() => Asserts.Assert(false, "why")).Message);
            var myEx = new InvalidOperationException();
            Assert.Same(myEx, Assert.Throws<InvalidOperationException>(() => Asserts.Assert(false, myEx)));
            Assert.Equal("Assertion failed", Assert.Throws<Exception>(() => Asserts.Assert(false, (Exception)null)).Message);
        }
    }
}
