/*
 * Base class for one-time data and settings migrations that run when the application version moves
 * past the last version recorded by the subclass. RunUpdate asks MustUpdate, then lets the
 * subclass run UpdateSteps. Inside, a step can check CanUpdate for its own version and call
 * FinishStep when done, which records that version and counts the change. Progress goes to the
 * IMessage passed to the constructor or to Reset, and it must be set before any message is
 * written.
 */
using System;

namespace Valsabex.Common
{
    public abstract class SetupUpdater
    {
        protected MsgType m_Result;
        private int m_ChangesCount;
        protected IMessage Message { get; private set; }

        public SetupUpdater(IMessage pIMsg)
        {
            Message = pIMsg;
        }

        public SetupUpdater()
        {
        }

        /// <summary>
        /// True when LastUpdatedVersion is below CurrentAppVersion; writes no message.
        /// </summary>
        public bool MustUpdate()
        {
            return this.CanUpdate(CurrentAppVersion, false);
        }

        protected abstract void FinishError(Exception exception);

        /// <summary>
        /// On success the recorded version becomes CurrentAppVersion, even when no update was
        /// needed. On an exception, the FINISH message is a warning, Result becomes Error and
        /// FinishError handles the exception. LastUpdatedVersion then keeps whatever the last
        /// FinishStep stored, so the next run resumes after the last finished step.
        /// </summary>
        public virtual void RunUpdate()
        {
            MsgType result = MsgType.Info;
            m_Result = MsgType.Info;
            if (this.MustUpdate())
            {
                this.WriteMessage("START", MsgType.Info, "Wykonuję aktualizację danych i ustawień aplikacji... Proszę czekać.");
                try
                {
                    this.UpdateSteps();
                }
                catch (Exception exception)
                {
                    result = MsgType.Warning;
                    m_Result = MsgType.Error;
                    this.FinishError(exception);
                }
                this.WriteMessage("FINISH", result, string.Format("Wykonano aktualizacje ({0}).", m_ChangesCount));
            }
            if (result == MsgType.Info)
            {
                this.LastUpdatedVersion = this.CurrentAppVersion;
            }
        }

        protected abstract void UpdateSteps();
        /// <summary>
        /// Compares as System.Version when both strings parse, so "1.9" is below "1.10". If either
        /// fails to parse, a culture-sensitive string comparison is used instead, under which "1.9"
        /// is not below "1.10". A null LastUpdatedVersion compares below any version, so every step
        /// runs.
        /// </summary>
        protected bool CanUpdate(string pToVersion, bool pShowMsg, string pExtMessage)
        {
            bool result;
            try
            {
                result = (new Version(LastUpdatedVersion) < new Version(pToVersion));
            }
            catch (Exception)
            {
                result = (string.Compare(LastUpdatedVersion, pToVersion) == -1);
            }
            if (result && pShowMsg)
            {
                if (pExtMessage.Length == 0)
                {
                    pExtMessage = pToVersion;
                }
                else
                {
                    pExtMessage = pToVersion + "\r\n" + pExtMessage;
                }
                // The BEGIN_ key carries the target version; the text is that version, followed on
                // a new line by pExtMessage when one is given.
                WriteMessage("BEGIN_" + pToVersion, MsgType.Info, "Aktualizacja do wersji: " + pExtMessage);
            }
            return result;
        }

        protected bool CanUpdate(string pToVersion, bool pShowMsg)
        {
            return CanUpdate(pToVersion, pShowMsg, "");
        }

        /// <summary>
        /// Call after a step succeeds: storing the version at once means a later failing step
        /// doesn't make this one run again.
        /// </summary>
        protected void FinishStep(string pVersion)
        {
            LastUpdatedVersion = pVersion;
            m_ChangesCount++;
            WriteMessage("END_" + pVersion, MsgType.Info, "Wykonana.");
        }

        protected void Reset(IMessage pIMsg)
        {
            Message = pIMsg;
        }

        protected void WriteMessage(string pText)
        {
            WriteMessage("", MsgType.Info, pText);
        }

        protected void WriteMessage(MsgType pMsgType, string pText)
        {
            WriteMessage("", pMsgType, pText);
        }

        /// <summary>
        /// Every overload ends here; the call throws if Message was never set.
        /// </summary>
        protected void WriteMessage(string pKey, MsgType pType, string pDescription)
        {
            BscEventHandler.AddMessageHandler handler = Message.AddMessage;
            handler.Invoke(pKey, pType, pDescription);
        }

        /// <summary>
        /// RunUpdate sets this to Info and switches it to Error after an exception; Warning only
        /// appears in the FINISH message.
        /// </summary>
        public MsgType Result
        {
            get
            {
                return m_Result;
            }
        }

        public abstract String LastUpdatedVersion { get; set; }

        protected abstract string CurrentAppVersion { get; }

    }
}
