/*
 * Convenience overloads over IDataSetSerializer. They adapt byte arrays to streams, fill in a
 * default DataSet type and discard the format version when the caller does not need it. Every
 * overload ends in one of the serializer's own Stream-based Serialize, Deserialize or
 * DeserializeInto methods.
 */
using System.Data;
using System.IO;
using System;

namespace Valsabex.Utils.Data.Serialization.Interfaces
{
	public static class IDataSetSerializerExtensions
	{
		#region Serialization

		public static byte[] Serialize(this IDataSetSerializer serializer, DataSet ds, bool compressionEnabled = true, int? formatVersionOverride = null)
		{
			// The buffer starts at 2048 bytes and grows as needed; ToArray copies out only the
			// bytes that were written.
			using (var outputStream = new MemoryStream(2048)) {
				serializer.Serialize(ds, outputStream, compressionEnabled, formatVersionOverride);
				return outputStream.ToArray();
			}
		}

		#endregion

		#region Deserialization

		public static TDataSet Deserialize<TDataSet>(this IDataSetSerializer serializer, byte[] bytes) where TDataSet : DataSet, new()
		{
			return serializer.Deserialize<TDataSet>(bytes, out _);
		}

		public static TDataSet Deserialize<TDataSet>(this IDataSetSerializer serializer, byte[] bytes, out int formatVersion) where TDataSet : DataSet, new()
		{
			// The cast throws InvalidCastException if the serializer returns a DataSet that is not
			// a TDataSet.
			return (TDataSet)serializer.Deserialize(bytes, typeof(TDataSet), out formatVersion);
		}

		public static TDataSet Deserialize<TDataSet>(this IDataSetSerializer serializer, Stream inputStream) where TDataSet : DataSet, new()
		{
			return serializer.Deserialize<TDataSet>(inputStream, out _);
		}

		public static TDataSet Deserialize<TDataSet>(this IDataSetSerializer serializer, Stream inputStream, out int formatVersion) where TDataSet : DataSet, new()
		{
			return (TDataSet)serializer.Deserialize(inputStream, typeof(TDataSet), out formatVersion);
		}

		public static DataSet Deserialize(this IDataSetSerializer serializer, byte[] bytes, Type dataSetType = null)
		{
			// A null type requests a plain DataSet.
			return serializer.Deserialize(bytes, dataSetType ?? typeof(DataSet), out _);
		}

		public static DataSet Deserialize(this IDataSetSerializer serializer, byte[] bytes, Type dataSetType, out int formatVersion)
		{
			// The array is wrapped in a stream that is disposed as soon as the serializer call
			// returns.
			using (var inputStream = new MemoryStream(bytes)) {
				return serializer.Deserialize(inputStream, dataSetType, out formatVersion);
			}
		}

		public static DataSet Deserialize(this IDataSetSerializer serializer, Stream inputStream, Type dataSetType = null)
		{
			// As in the byte-array overload, a null type requests a plain DataSet.
			return serializer.Deserialize(inputStream, dataSetType ?? typeof(DataSet), out _);
		}

		public static void DeserializeInto(this IDataSetSerializer serializer, DataSet destination, byte[] bytes, out int formatVersion)
		{
			using (var inputStream = new MemoryStream(bytes)) {
				serializer.DeserializeInto(destination, inputStream, out formatVersion);
			}
		}

		#endregion
	}
}
