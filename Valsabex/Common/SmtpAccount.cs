/*
 * Builds the sender address and an SmtpClient from application settings. The values come either
 * from the flat Smtp* keys or from one key that holds a whole named account as a
 * semicolon-separated list of key=value pairs.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace Valsabex.Common
{
    public class SmtpAccount
    {
        public SmtpAccount() 
        {
            StandardInit();
        }
        
        /// <summary>
        /// An empty name uses the flat keys; otherwise the setting "Smtp.&lt;name&gt;", such as
        /// "...;Host=h;Port=25;SSL=1", is parsed by StringDic. A missing setting throws, every key
        /// but SSL is required (a missing one throws KeyNotFoundException), and a non-numeric Port
        /// throws in int.Parse. SSL is enabled only for the exact value "1".
        /// </summary>
        public SmtpAccount(string pConfigAccountName)
        {
            if (pConfigAccountName.Length == 0)
            {
                StandardInit();
                return;
            }
            string smtpAccStr = ConfigurationManager.AppSettings[String.Format("Smtp.{0}", pConfigAccountName)];
            StringDic smtpAcc = new StringDic(smtpAccStr, ';', '=');
            this.From = new MailAddress(smtpAcc["Address"], smtpAcc["DisplayName"], Encoding.UTF8);
            Smtp = new SmtpClient(smtpAcc["Host"], int.Parse(smtpAcc["Port"]));
            Smtp.Credentials = new NetworkCredential(smtpAcc["Login"], smtpAcc["Pass"]);
            if (smtpAcc.ContainsKey("SSL") && smtpAcc["SSL"] == "1")
                Smtp.EnableSsl = true;
        }

        public MailAddress From { get; private set; }
        public string Address { get { return From.Address; } }
        public string DisplayName { get { return From.DisplayName; } }
        public SmtpClient Smtp { get; private set; }

        /// <summary>
        /// Reads SmtpMailFromAddress, SmtpMailFromDisplayName, SmtpHost, SmtpPort, SmtpLogin and
        /// SmtpPass; a missing SmtpPort throws in int.Parse. Calling it again replaces From and
        /// Smtp with fresh objects.
        /// </summary>
        public void StandardInit()
        {
            this.From = new MailAddress(ConfigurationManager.AppSettings["SmtpMailFromAddress"], ConfigurationManager.AppSettings["SmtpMailFromDisplayName"]);
            Smtp = new SmtpClient(ConfigurationManager.AppSettings["SmtpHost"],
                int.Parse(ConfigurationManager.AppSettings["SmtpPort"]));
            Smtp.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["SmtpLogin"], ConfigurationManager.AppSettings["SmtpPass"]);
            if (ConfigurationManager.AppSettings["SmtpSSL"] != null && ConfigurationManager.AppSettings["SmtpSSL"] == "1")
                Smtp.EnableSsl = true;
        }
    }
}
