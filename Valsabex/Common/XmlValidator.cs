/*
 * Collects schema validation messages for an XmlDocument and sorts them by severity into Errors
 * and Warnings; a document counts as valid when no errors were recorded.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;

namespace Valsabex.Common
{
    public class XmlValidator
    {
        public List<string> Errors { get; } = new List<string>();

        public List<string> Warnings { get; } = new List<string>();

        /// <summary>
        /// Because a handler is supplied, XmlDocument.Validate reports problems through OnValidate
        /// instead of throwing. The lists are cleared first so they describe only this run, and the
        /// schema stays in the document's schema set afterwards.
        /// </summary>
        public bool ValidateXml(XmlDocument pXmlDoc, XmlSchema pXmlSchema)
        {
            Errors.Clear();
            Warnings.Clear();

            if (!pXmlDoc.Schemas.Contains(pXmlSchema))
            {
                pXmlDoc.Schemas.Add(pXmlSchema);
            }
            pXmlDoc.Validate(OnValidate);

            return Errors.Count == 0;
        }

        public bool IsValidXml
        {
            get { return Errors.Count == 0; }
        }

        private void OnValidate(object sender, ValidationEventArgs e)
        {
            if (e.Severity == XmlSeverityType.Error)
            {
                Errors.Add(e.Message);
            }
            else
            {
                Warnings.Add(e.Message);
            }
        }
    }
}
