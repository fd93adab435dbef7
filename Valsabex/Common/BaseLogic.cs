/*
 * Holds the state shared by form logic objects: a DataSet, the session info, a message sink and a
 * DocLogLogic bound to this instance. A root row set through SetRootRow anchors the row-level
 * properties. IsNew, IsDelete and IsReadOnly dereference RootRow, and Id and GuId pass it on, so
 * these need a non-null root row first. GetRefreshedVerifyState reads the messages gathered in the
 * IMessage sink and stores the most severe outcome in VerifyResult.
 */
using System.Data;

namespace Valsabex.Common
{
    public class BaseLogic
    {
        #region Fields

        protected DataSet m_Ds;
        protected IMessage m_Message;
        protected SessionInfoCompact m_Sic;

        #endregion


        #region Constructor(s)

        public BaseLogic(DataSet pDs, SessionInfoCompact pSic, IMessage pMessage)
        {
            m_Ds = pDs;
            m_Sic = pSic;
            m_Message = pMessage;
            Log = new DocLogLogic(this);
        }

        /// <summary>
        /// Reuses the session and message sink of pBaseLogic over another DataSet. Messages from
        /// both objects then land in one sink and count in both objects' GetRefreshedVerifyState.
        /// </summary>
        public BaseLogic(DataSet pDs, BaseLogic pBaseLogic)
        {
            m_Ds = pDs;
            m_Sic = pBaseLogic.m_Sic;
            m_Message = pBaseLogic.Message;
            Log = new DocLogLogic(this);
        }

        public BaseLogic(SessionInfoCompact pSic, IMessage pMessage)
        {
            // Starts with an empty DataSet that callers fill later.
            m_Ds = new DataSet();
            m_Sic = pSic;
            m_Message = pMessage;
            Log = new DocLogLogic(this);
        }
        #endregion


        #region Methods

        /// <summary>
        /// Ranks by severity no matter the message order: Error or Exception, then Stop, then
        /// WarningWithAgree, then Warning, otherwise OK. Each level gets its own pass, so an
        /// earlier lower-level message cannot win; messages [Warning, Stop] give STOP. A null
        /// Messages list, as MessageNull returns, yields OK.
        /// </summary>
        public VerifyStates GetRefreshedVerifyState()
        {
            VerifyResult = VerifyStates.OK;
            if (m_Message.Messages == null) return VerifyResult;
            foreach (SMessage m in m_Message.Messages)
            {
                if (m.Type == MsgType.Error || m.Type == MsgType.Exception)
                {
                    VerifyResult = VerifyStates.Error;
                    return VerifyResult;
                }
            }
            foreach (SMessage m in m_Message.Messages)
            {
                if (m.Type == MsgType.Stop)
                {
                    VerifyResult = VerifyStates.STOP;
                    return VerifyResult;
                }
            }
            foreach (SMessage m in m_Message.Messages)
            {
                if (m.Type == MsgType.WarningWithAgree)
                {
                    VerifyResult = VerifyStates.WarningToAgree;
                    return VerifyResult;
                }
            }
            foreach (SMessage m in m_Message.Messages)
            {
                if (m.Type == MsgType.Warning)
                {
                    VerifyResult = VerifyStates.Warning;
                    return VerifyResult;
                }
            }
            return VerifyResult;
        }

        public void SetRootRow(DataRow pRootRow)
        {
            // A null row is ignored and leaves any previous root row and table in place.
            if (pRootRow != null)
            {
                RootRow = pRootRow;
                RootTable = RootRow.Table;
            }
        }

        public void SetRootTable(DataTable pRootTable)
        {
            // The check runs only when a root row exists. With no root row the table is taken as
            // is, so Initialized becomes true while RootRow stays null.
            if (RootRow != null)
            {
                Asserts.Assert(RootRow.Table == pRootTable);
            }
            RootTable = pRootTable;
        }

        #endregion


        #region Properties

        public DataSet Ds { get => m_Ds; }
        public static string EmptyNumber { get => "<brak>"; }
        public System.Guid GuId => gm.cGuid(Id);
        public bool HasChanges => m_Ds.HasChanges();
        public string Id { get => Data.GetPkValue(RootRow).ToString(); } 
        public bool Initialized { get => RootTable != null; }
        public bool IsDelete => (RootRow.RowState == DataRowState.Deleted);
        public bool IsNew => (RootRow.RowState == DataRowState.Added);
        /// <summary>
        /// Looks only at the ReadOnly flag of the root table's first column.
        /// </summary>
        public bool IsReadOnly => RootRow.Table.Columns[0].ReadOnly;
        public DocLogLogic Log { get; }
        public IMessage Message { get => m_Message; }
        public SessionInfoCompact SIC { get => m_Sic; }

        public bool AutoAcceptWarnings { get; set; }
        public DataRow RootRow { get; private set; }
        public DataTable RootTable { get; private set; }
        public VerifyStates VerifyResult { get; private set; }

        #endregion
    }
}
