/*
 * Marks columns to be left out of DataSet serialization by storing a named extended property. The
 * schema serializer checks this property when it builds its metadata.
 */
using System.Data;
using Valsabex.Utils.Data.Serialization.Internals;

namespace Valsabex.Utils.Data.Serialization.Extensions
{
	public static class SerializationDataSetExtensions
	{
		private const string IgnoreDuringSerializationExtendedPropertyName = "DataSetSerializer.IgnoreDuringSerialization";

		public static void IgnoreDuringSerialization(this DataColumn column)
		{
			// Marking the same column twice throws, because the property collection rejects
			// duplicate keys.
			column.ExtendedProperties.Add(IgnoreDuringSerializationExtendedPropertyName, null);
		}

		public static bool ShouldBeIgnoredDuringSerialization(this DataColumn column)
		{
			return column.ExtendedProperties.Contains(IgnoreDuringSerializationExtendedPropertyName);
		}
	}
}
