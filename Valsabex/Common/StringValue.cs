/*
 * Attribute carrying the text that StringEnum reads for an enum member.
 */
namespace Valsabex.Common
{
    using System;

    public class StringValue : Attribute
    {
        public StringValue(string value)
        {
            Value = value;
        }

        public string Value { get; }

    }
}
