/*
 * Wraps SmtpClient and MailMessage to build and send one message at a time. Each PrepareMail
 * overload creates the SMTP client on first need and replaces the current MailMessage. It resets
 * the encoding to Encoding.Default unless one is passed, and applies sender, subject, HTML flag
 * and credentials through Init. Callers then fill recipients or body through Mail or
 * ReadBodyFromFile and call Send. These act on the message from the last PrepareMail, so a
 * PrepareMail must come first.
 */
using Valsabex.Core.Common.Configuration;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace Valsabex.Common
{
    /// <summary>
    ///    Klasa do obsługi poczty SMTP
    /// </summary>
    public class Mailer
    {
        #region Fields
        protected MailAddress m_From;
        protected MailMessage m_Mail;
        protected NetworkCredential m_NC;
        protected SmtpClient m_Smtp;
        /// <summary>
        /// Used for subject and body and for reading template files; each PrepareMail overwrites
        /// it.
        /// </summary>
        protected Encoding m_Encoding = Encoding.Default;
        #endregion


        #region Constructor(s)
        
        public Mailer() { }

        /// <summary>
        /// These settings take precedence over configuration, because PrepareSmtpClient reads
        /// configuration only when no client exists yet.
        /// </summary>
        public Mailer(string pSmtpHost, int pSmtpPort, string pSmtpLogin, string pSmtpPass, string pSmtpMailFromAddress, string pSmtpMailFromDisplayName)
        {
            m_Smtp = new SmtpClient(pSmtpHost, pSmtpPort);
            m_NC = new NetworkCredential(pSmtpLogin, pSmtpPass);
            m_From = new MailAddress(pSmtpMailFromAddress, pSmtpMailFromDisplayName);
        }
        #endregion


        #region Methods

        public void PrepareMail(MailAddress pFrom, string pSubject)
        {
            PrepareSmtpClient();
            m_Mail = new MailMessage();
            m_Encoding = Encoding.Default;
            Init(pFrom, pSubject, false);
        }

        /// <summary>
        /// The sender is m_From, so with the parameterless constructor Mail.From must be set before
        /// Send.
        /// </summary>
        public void PrepareMail(List<MailAddress> pRecipientsList, string pSubject, string pBody)
        {
            PrepareSmtpClient();
            m_Mail = new MailMessage();
            m_Encoding = Encoding.Default;
            foreach (MailAddress recipient in pRecipientsList)
            {
                m_Mail.To.Add(recipient);
            }
            m_Mail.Body = pBody;
            Init(m_From, pSubject, false);
        }
        /// <summary>
        ///     Przygotowanie obiektów o wartościach standardowych jeśli nie podano alternatywnych
        /// </summary>
        /// <param name="pSubject"></param>
        /// <param name="pIsBodyHtml"></param>
        public void PrepareMail(string pSubject, bool pIsBodyHtml)
        {
            PrepareSmtpClient();
            m_Mail = new MailMessage();
            m_Encoding = Encoding.Default;
            Init(m_From, pSubject, pIsBodyHtml);
        }

        public void PrepareMail(MailAddress pFrom, string pSubject, bool pIsBodyHtml)
        {
            PrepareSmtpClient();
            m_Mail = new MailMessage();
            m_Encoding = Encoding.Default;
            Init(pFrom, pSubject, pIsBodyHtml);
        }

        public void PrepareMail(MailAddress pFrom, string pSubject, Encoding pEnc)
        {
            PrepareSmtpClient();
            m_Mail = new MailMessage();
            m_Encoding = pEnc;
            Init(pFrom, pSubject, false);
        }
        public void PrepareMail(string pSubject, bool pIsBodyHtml, Encoding pEnc)
        {
            PrepareSmtpClient();
            m_Mail = new MailMessage();
            m_Encoding = pEnc;
            Init(m_From, pSubject, pIsBodyHtml);
        }

        /// <summary>
        /// Decodes the file with the encoding chosen by the last PrepareMail, the same one set as
        /// body encoding.
        /// </summary>
        public void ReadBodyFromFile(string pTemplateFilename)
        {
            m_Mail.Body = File.ReadAllText(pTemplateFilename, m_Encoding);
        }

        /// <summary>
        /// Returns true whenever SmtpClient.Send does not throw; SMTP failures surface as
        /// exceptions, not as false.
        /// </summary>
        public bool Send()
        {
            m_Smtp.Send(m_Mail);
            return true;
        }

        private void Init(MailAddress pFrom, string pSubject, bool pIsBodyHtml)
        {
            // Credentials are reassigned on every prepare, so they reach the client however it was
            // created.
            m_Smtp.Credentials = m_NC;
            m_Mail.BodyEncoding = m_Encoding;
            m_Mail.SubjectEncoding = m_Encoding;
            m_Mail.IsBodyHtml = pIsBodyHtml;
            m_Mail.Subject = pSubject;
            m_Mail.From = pFrom;
        }

        private void PrepareSmtpClient()
        {
            // Only this path reads SmtpHost, SmtpPort, SmtpLogin and SmtpPass from configuration,
            // and int.Parse throws if SmtpPort is not an integer. It does not set m_From, so
            // overloads that send from m_From have no sender unless Mail.From is set.
            if (m_Smtp == null)
            {
                m_Smtp = new SmtpClient(Config.GetValue("SmtpHost"), int.Parse(Config.GetValue("SmtpPort")));
                m_NC = new NetworkCredential(Config.GetValue("SmtpLogin"), Config.GetValue("SmtpPass"));
            }
        }

        #endregion


        #region Properties
        
        public MailMessage Mail
        {
            get { return m_Mail; }
        }
        public SmtpClient Smtp
        {
            get { return m_Smtp; }
        }
        #endregion
    }
}
