/*
 * Serializes with XmlSerializer into an in-memory XDocument, then rewrites decimal values to two
 * places before copying the tree to the caller's writer. Reflection over the object's runtime type
 * collects the XML names of decimal members. Matching is by local name only, so any leaf element
 * or attribute anywhere with such a name is reformatted, whichever type it came from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Valsabex.Common
{
    public static class XmlSerializerExtensions
    {
        /// <summary>
        /// Serializuje jak XmlSerializer.Serialize, ale wartości pól typu decimal zapisuje zawsze z dwoma
        /// miejscami po przecinku (0.00, kultura niezmienna).
        /// </summary>
        public static void SerializeWithDecimalFormatting(this XmlSerializer pSerializer, XmlWriter pWriter, object pObject, XmlSerializerNamespaces pNamespaces)
        {
            var myDoc = new XDocument();
            using (XmlWriter myDocWriter = myDoc.CreateWriter())
                pSerializer.Serialize(myDocWriter, pObject, pNamespaces);

            var myDecimalNames = new HashSet<string>();
            // A null pObject gives a null type, so no names are collected and nothing is
            // reformatted.
            CollectDecimalNames(pObject?.GetType(), myDecimalNames, new HashSet<Type>());
            // !HasElements limits the rewrite to leaf elements; text that does not parse as a
            // number is left alone by FormatDecimal.
            foreach (XElement myElement in myDoc.Descendants().Where(x => !x.HasElements && myDecimalNames.Contains(x.Name.LocalName)))
                myElement.Value = FormatDecimal(myElement.Value);
            foreach (XAttribute myAttribute in myDoc.Descendants().Attributes().Where(x => myDecimalNames.Contains(x.Name.LocalName)))
                myAttribute.Value = FormatDecimal(myAttribute.Value);

            // Only the root element goes to pWriter; nothing is written if serialization produced
            // no root. Flush pushes the output but leaves the writer open.
            myDoc.Root?.WriteTo(pWriter);
            pWriter.Flush();
        }

        private static string FormatDecimal(string pValue)
        {
            // "12.5" becomes "12.50" and "3" becomes "3.00". NumberStyles.Number rejects
            // exponents, so "1E3" is kept as written.
            return decimal.TryParse(pValue, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal myValue)
                ? myValue.ToString("0.00", CultureInfo.InvariantCulture)
                : pValue;
        }

        /// <summary>
        /// Nazwy elementów i atrybutów XML, pod którymi typ (i typy w nim zawarte) zapisuje wartości decimal.
        /// </summary>
        private static void CollectDecimalNames(Type pType, HashSet<string> pNames, HashSet<Type> pVisited)
        {
            // pVisited ends recursion on cyclic or repeated types; primitives and string have no
            // members to scan.
            if (pType == null || pType.IsPrimitive || pType == typeof(string) || !pVisited.Add(pType))
                return;
            foreach (MemberInfo myMember in pType.GetMembers(BindingFlags.Public | BindingFlags.Instance).Where(x => x is PropertyInfo || x is FieldInfo))
            {
                Type myType = (myMember as PropertyInfo)?.PropertyType ?? ((FieldInfo)myMember).FieldType;
                // For collections only the element type is checked: arrays through GetElementType,
                // other collections through their first generic argument.
                if (myType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(myType))
                    myType = myType.IsArray ? myType.GetElementType() : myType.GetGenericArguments().FirstOrDefault();
                myType = myType == null ? null : Nullable.GetUnderlyingType(myType) ?? myType;
                if (myType == typeof(decimal))
                {
                    // The name comes from XmlElement's ElementName, then XmlAttribute's
                    // AttributeName, then the member name, so [XmlElement("Amt")] decimal Price
                    // adds "Amt".
                    string myName = myMember.GetCustomAttribute<XmlElementAttribute>()?.ElementName;
                    myName = string.IsNullOrEmpty(myName) ? myMember.GetCustomAttribute<XmlAttributeAttribute>()?.AttributeName : myName;
                    pNames.Add(string.IsNullOrEmpty(myName) ? myMember.Name : myName);
                }
                else
                    CollectDecimalNames(myType, pNames, pVisited);
            }
        }
    }
}
