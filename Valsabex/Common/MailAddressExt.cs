using System.Collections.Generic;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;

namespace Valsabex.Common
{
    /// <summary>
    ///    Enhanced class for mail address with type of field
    /// </summary>
    public class MailAddressExt : MailAddress
    {
        #region Fields

        /// <summary>
        /// Prefix alternatives are case sensitive and the empty one comes last, so a string without
        /// a known prefix still matches with an empty prefix. The name is lazy and the mail group
        /// is a greedy \S+, so brackets around the address end up inside the mail group.
        /// </summary>
        private static readonly string cRegExPattern = @"(?<prefix>TO:|CC:|BCC:|DO:|DW:|UDW:|)" +
                                                       @"(?<name>.*?\s*?)" +
                                                       @"(| |\<|\[)" +
                                                       @"(?<mail>\S+@\S+\.\S+)" +
                                                       @"(|>|])";

        private static readonly Regex m_RegEx = new Regex(cRegExPattern);
        private string m_FieldName = "";

        #endregion


        #region Constructor(s)

        public MailAddressExt(string pMail, string pDisplayName, FieldType pType) : base(pMail, pDisplayName, Encoding.UTF8)
        {
            Field = pType;
            // FieldType.Default has the value of To, so it also takes the "TO:" case.
            switch (pType)
            {
                case FieldType.To:
                    m_FieldName = "TO:";
                    break;
                case FieldType.Cc:
                    m_FieldName = "CC:";
                    break;
                case FieldType.Bcc:
                    m_FieldName = "BCC:";
                    break;
            }
        }

        public MailAddressExt(string pMail, string pDisplayName, string pType) : base(pMail, pDisplayName, Encoding.UTF8)
        {
            SetFieldType(pType);
        }
        #endregion


        #region Enums

        public enum FieldType
        {
            To = 0,
            Cc = 1,
            Bcc = 2,
            Default = To
        }
        #endregion


        #region Static Methods

        public static string GetMailAddress(string pNameWithAddress)
        {
            pNameWithAddress = pNameWithAddress.Trim();
            if (m_RegEx.IsMatch(pNameWithAddress))
            {
                // The brackets around the address are stripped.
                return m_RegEx.Match(pNameWithAddress).Groups["mail"].Value.Replace("[", "").Replace("]", "").Replace("<", "").Replace(">", "");
            }

            return "";
        }

        public static MailAddressExt GetMailAddressExt(string pNameWithAddress)
        {
            pNameWithAddress = pNameWithAddress.Trim();
            if (m_RegEx.IsMatch(pNameWithAddress))
            {
                Match m = m_RegEx.Match(pNameWithAddress);
                // The MailAddress base constructor throws FormatException if it rejects the
                // extracted address.
                return new MailAddressExt(GetMailAddress(pNameWithAddress), m.Groups["name"].Value.Trim(), m.Groups["prefix"].Value);
            }
            return null;
        }

        public static List<MailAddressExt> GetMailAddressExtList(string pMailList)
        {
            List<MailAddressExt> results = new List<MailAddressExt>();
            // Entries that are empty, whitespace only or rejected by the pattern are dropped
            // silently, so the list can hold fewer items than there are separators.
            foreach (string item in pMailList.Split(new[] { ',', ';' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                MailAddressExt mailAddress = GetMailAddressExt(item);
                if (mailAddress != null)
                {
                    results.Add(mailAddress);
                }
            }
            return results;
        }

        #endregion


        #region Methods

        /// <summary>
        /// Accepts "Name &lt;address&gt;", "Name [address]" with a space before the bracket, or a
        /// bare address. Anything else gives null.
        /// </summary>
        public static MailAddressExt Parse(string pMailAddress, MailAddressExt.FieldType pFieldType)
        {
            Regex regex = new Regex("^(?<DisplayName>.*) [[<](?<mail>.*@.*\\..*)[]>]$|^(?<mail>.*@.*\\..*)$");
            Match m = regex.Match(pMailAddress.Trim());

            if (!m.Success)
            {
                return null;
            }
            else if (!m.Groups["DisplayName"].Success)
            {
                return new MailAddressExt(m.Groups["mail"].Value, null, pFieldType);
            }

            else
            {
                return new MailAddressExt(m.Groups["mail"].Value, m.Groups["DisplayName"].Value, pFieldType);
            }
        }

        public override string ToString()
        {
            if (DisplayName.Length > 0)
            {
                return m_FieldName + DisplayName + " <" + Address + ">";
            }

            return m_FieldName + Address;
        }


        private void SetFieldType(string pFieldTypeName)
        {
            // The prefix is kept upper-cased even when unknown, and ToString prints it. DO:, DW:
            // and UDW: map like TO:, CC: and BCC:, and anything else, including an empty prefix,
            // falls back to To.
            m_FieldName = pFieldTypeName.ToUpper().Trim();
            switch (m_FieldName)
            {
                case "TO:":
                case "DO:":
                    Field = FieldType.To;
                    break;
                case "CC:":
                case "DW:":
                    Field = FieldType.Cc;
                    break;
                case "BCC:":
                case "UDW:":
                    Field = FieldType.Bcc;
                    break;
                default:
                    Field = FieldType.To;
                    break;
            }
        }
        public FieldType Field { get; private set; }

        #endregion

    }
}
