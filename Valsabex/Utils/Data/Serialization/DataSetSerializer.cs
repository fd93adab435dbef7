/*
 * Converts a DataSet to and from a compact binary stream that carries each row's state, its
 * original, current and proposed values, and its row and column errors. Serialize writes an
 * uncompressed header of a format identifier and major and minor version bytes. It then writes a
 * Deflate-compressed body that starts with the schema from DataSetSchemaSerializer and continues
 * table by table in that schema's metadata order. Each table's rows go out in packages of
 * RowPackageSize, and each package holds, in fixed order, packed row states, original values,
 * current values, proposed row indexes and values, and then errors. Deserialize reads the same
 * sequence and rebuilds row states through AcceptChanges, Delete, BeginEdit and EndEdit.
 * DeserializeInto loads into an existing DataSet and resets its tables if loading fails.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Valsabex.Utils.Data.Extensions;
using Valsabex.Utils.Data.Serialization.Interfaces;
using Valsabex.Utils.Data.Serialization.Internals;
using Valsabex.Utils.Extensions;
using Valsabex.Utils.Streams.Extensions;
using LogClientInterface;
using System.Collections.Generic;

namespace Valsabex.Utils.Data.Serialization
{
	/// <summary>
	/// Zapewnia serializację oraz deserializację obiektów typu <see cref="DataSet"/> w optymalnym rozmiarowo formacie.
	/// </summary>
	public class DataSetSerializer : IDataSetSerializer
	{
		#region Constructors

		/// <summary>
		/// Tworzy nową instancję serializatora.
		/// </summary>
		/// <param name="log">Klient loga.</param>
		public DataSetSerializer(ILogClient log)
		{
			// The schema serializer is the only state an instance holds; it writes the schema at
			// the front of the body and returns the metadata whose table and column order drives
			// the rest of both passes.
			_schemaSerializer = new DataSetSchemaSerializer(log);
		}

		#endregion Constructors

		#region Constants & Static Readonly

		/// <summary>
		/// The major version selects the body layout: from 2 on, every stored column gets a null
		/// bitmap, while 1 gives one only to columns with AllowDBNull. The minor version is written
		/// but is used on read only in an error message.
		/// </summary>
		private const int CurrentFormatVersionMajor = 2;
		private const int CurrentFormatVersionMinor = 2;

		/// <summary>
		/// These bytes are written raw before the compressed body and compared byte by byte on
		/// read, so a stream in another format fails before any decompression.
		/// </summary>
		private static readonly byte[] FormatId = { 0x9B, 0xB0, 0x44, 0x53, 0x15 };

		#endregion Constants & Static Readonly

		#region Fields

		private readonly DataSetSchemaSerializer _schemaSerializer;

		#endregion Fields

		#region Public Methods

		#region Serialize

		/// <inheritdoc cref="IDataSetSerializer.Serialize(DataSet,Stream,Boolean,Nullable{Int32})"/>
		public void Serialize(DataSet ds, Stream outputStream, bool compressionEnabled = true, int? formatVersionOverride = null)
		{
			// A caller may request an older major version, for example 1, so that non-nullable
			// columns carry no null bitmap; anything outside 1 to the current major is rejected
			// before a byte is written.
			var formatVersionMajor = formatVersionOverride ?? CurrentFormatVersionMajor;

			if (formatVersionMajor < 1 || formatVersionMajor > CurrentFormatVersionMajor)
			{
				throw new ArgumentException("Nieobsługiwana wersja formatu.");
			}

			// The header stays outside the Deflate stream so Deserialize can check it with plain
			// reads; the minor byte is always the current one, even when the major is overridden.
			outputStream.Write(FormatId, 0, FormatId.Length);
			outputStream.WriteByte((byte)formatVersionMajor);
			outputStream.WriteByte(CurrentFormatVersionMinor);

			// The Deflate stream is opened with leaveOpen, so the caller's stream survives. The
			// using blocks dispose the writer, the buffer and the compressor in that order, which
			// flushes buffered bytes into the compressor and then its final block into
			// outputStream. With compression off the same framing is still written, so the reader
			// always decompresses.
			using (var deflateStream = new System.IO.Compression.DeflateStream(outputStream, compressionEnabled == true ? System.IO.Compression.CompressionLevel.Optimal : System.IO.Compression.CompressionLevel.NoCompression, true))
			using (var bufferedStream = new BufferedStream(deflateStream, 32768))
			using (var binaryWriter = new BinaryWriter(bufferedStream, Encoding.UTF8))
			{
				// Tables and columns are looked up by name from the metadata, so the body follows
				// the metadata order rather than the DataSet's own order.
				_schemaSerializer.Serialize(ds, binaryWriter, out var serializationMetadata);

				foreach (var metadataTable in serializationMetadata.Tables)
				{
					var dataTable = ds.Tables[metadataTable.Name];
					var columns = metadataTable.Columns.Select(x => dataTable.Columns[x.Name]).ToList();
					// The row count comes before the packages so the reader can work out the size
					// of the last, shorter package.
					binaryWriter.Write7BitEncodedInt(dataTable.Rows.Count);

					// Example: 250 rows and a package size of 100 give packages of 100, 100 and 50
					// rows, which the reader recomputes from the count alone.
					for (int i = 0; i < dataTable.Rows.Count; i += serializationMetadata.RowPackageSize)
					{
						var rowPackage = dataTable.AsEnumerable().Skip(i).Take(serializationMetadata.RowPackageSize).ToList(serializationMetadata.RowPackageSize);

						// States go first because the reader needs them to know which rows own
						// original and current values before reading those values.
						WriteRowsStates(binaryWriter, rowPackage);

						// Unchanged, Deleted and Modified rows have an original version, and Added
						// and Modified rows have a current one, so a Modified row is written
						// twice. The reader rebuilds the same two lists from the states, so these
						// conditions must stay identical on both sides.
						var rowsOriginal = rowPackage.Where(x => x.RowState == DataRowState.Unchanged || x.RowState == DataRowState.Deleted || x.RowState == DataRowState.Modified).ToList(rowPackage.Count);
						WriteRowsVersion(binaryWriter, rowsOriginal, columns, DataRowVersion.Original, formatVersionMajor);

						var rowsCurrent = rowPackage.Where(x => x.RowState == DataRowState.Added || x.RowState == DataRowState.Modified).ToList(rowPackage.Count);
						WriteRowsVersion(binaryWriter, rowsCurrent, columns, DataRowVersion.Current, formatVersionMajor);

						// Proposed values exist only for rows in an open edit, so those rows are
						// identified by their index inside this package rather than in the table.
						var rowsProposedIndexes = rowPackage.Select((x, index) => (Row: x, index: index)).Where(x => x.Row.HasVersion(DataRowVersion.Proposed)).ToList();
						binaryWriter.Write7BitEncodedInt(rowsProposedIndexes.Count);

						foreach (var rowProposed in rowsProposedIndexes)
						{
							binaryWriter.Write7BitEncodedInt(rowProposed.index);
						}

						WriteRowsVersion(binaryWriter, rowsProposedIndexes.Select(x => x.Row).ToList(rowsProposedIndexes.Count), columns, DataRowVersion.Proposed, formatVersionMajor);

						// Errors come last in each package, after all values, matching the point
						// at which ReadRowErrors is called.
						WriteRowErrors(binaryWriter, rowPackage);
					}
				}
			}
		}

		#endregion Serialize

		#region Deserialize

		/// <inheritdoc cref="IDataSetSerializer.Deserialize(Stream,Type,out Int32)"/>
		public DataSet Deserialize(Stream inputStream, Type dataSetType, out int formatVersion)
		{
			// Passing no existing DataSet leaves creation of the result to the schema serializer,
			// based on the requested type.
			return Deserialize(inputStream, null, dataSetType, out formatVersion);
		}

		private DataSet Deserialize(Stream inputStream, DataSet existingDs, Type dataSetType, out int formatVersion)
		{
			// The type check runs before anything is read, so a wrong type leaves the input stream
			// untouched.
			if (typeof(DataSet).IsAssignableFrom(dataSetType) == false)
			{
				throw new ArgumentException("Podano nieprawidłowy typ DataSeta! " +
					$"Oczekiwano typu [{typeof(DataSet).FullName}] lub pochodnego, a otrzymano [{dataSetType.FullName}].");
			}

			var formatId = new byte[FormatId.Length];
			inputStream.Read(formatId, 0, formatId.Length);
			if (formatId.SequenceEqual(FormatId) == false)
			{
				throw new SerializationException("Niepoprawny identyfikator formatu zserializowanego DataSeta!");
			}

			// Older majors are accepted and passed down to ReadRowData, which picks the matching
			// null-bitmap layout; only majors newer than the current one are refused, whatever the
			// minor.
			var formatVersionMajor = inputStream.ReadByte();
			var formatVersionMinor = inputStream.ReadByte();
			if (formatVersionMajor > CurrentFormatVersionMajor)
			{
				throw new SerializationException($"Nieobsługiwana wersja zserializowanego DataSeta: [{formatVersionMajor}.{formatVersionMinor}]");
			}
			formatVersion = formatVersionMajor;

			// Like the writer, the decompressor leaves inputStream open for the caller.
			using (var deflateStream = new System.IO.Compression.DeflateStream(inputStream, System.IO.Compression.CompressionMode.Decompress, true))
			using (var bufferedStream = new BufferedStream(deflateStream, 32768))
			using (var binaryReader = new BinaryReader(bufferedStream, Encoding.UTF8))
			{
				var ds = _schemaSerializer.Deserialize(binaryReader, out var serializationMetadata, existingDs, dataSetType);
				foreach (DataTable dataTable in ds.Tables)
				{
					// BeginLoadData suspends notifications, index upkeep and constraint checks
					// while rows go in; EndLoadData near the end turns them back on.
					dataTable.BeginLoadData();
				}

				foreach (var metadataTable in serializationMetadata.Tables)
				{
					var dataTable = ds.Tables[metadataTable.Name];
					var rowsCount = binaryReader.Read7BitEncodedInt();
					// Bounding the count at int.MaxValue - 10 keeps rowsCount + 10 below from
					// overflowing; a negative count can only come from a corrupt stream.
					if (rowsCount < 0 || rowsCount > int.MaxValue - 10)
					{
						throw new SerializationException($"Nieprawidłowa liczba wierszy zserializowanego DataSeta: [{rowsCount}]");
					}
					// Presizing avoids repeated growth while the rows are added.
					dataTable.MinimumCapacity = rowsCount + 10;

					for (int i = 0; i < rowsCount; i += serializationMetadata.RowPackageSize)
					{
						// The last package is shorter: with 250 rows and a package size of 100, i
						// = 200 gives Math.Min(100, 50) = 50.
						var packageSize = Math.Min(serializationMetadata.RowPackageSize, rowsCount - i);
						var rowsStates = ReadRowsStates(binaryReader, packageSize);

						var rows = new List<DataRow>(packageSize);
						var rowsWithOriginal = new List<DataRow>(packageSize);
						var rowsWithCurrent = new List<DataRow>(packageSize);
						for (int rowIndex = 0; rowIndex < packageSize; rowIndex++)
						{
							// Rows are created detached, sorted into the same original and current
							// lists the writer built from the states, and filled before being
							// attached.
							var row = dataTable.NewRow();
							rows.Add(row);
							var rowState = rowsStates[rowIndex];
							if (rowState == DataRowState.Unchanged || rowState == DataRowState.Deleted || rowState == DataRowState.Modified)
							{
								rowsWithOriginal.Add(row);
							}
							if (rowState == DataRowState.Added || rowState == DataRowState.Modified)
							{
								rowsWithCurrent.Add(row);
							}
						}

						// Original values go into detached rows; attaching them and calling
						// AcceptChanges below turns those values into the Original version. This
						// walks the table's own columns, so their order must match the metadata
						// column order the writer used.
						ReadRowData(binaryReader, rowsWithOriginal, dataTable.Columns.Cast<DataColumn>(), formatVersionMajor);

						for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++)
						{
							var row = rows[rowIndex];
							dataTable.Rows.Add(row);

							// Every row except Added ones gets AcceptChanges, which makes it
							// Unchanged, and Deleted rows are then deleted, which keeps their
							// original values readable. Added rows stay Added with default values
							// until the current values arrive.
							if (rowsStates[rowIndex] != DataRowState.Added)
							{
								row.AcceptChanges();

								if (rowsStates[rowIndex] == DataRowState.Deleted)
								{
									row.Delete();
								}
							}
						}

						foreach (var rowWithCurrent in rowsWithCurrent)
						{
							// BeginEdit before reading the current values makes them pending
							// edits, and EndEdit then commits them as Current. An Added row stays
							// Added, and an accepted Modified row becomes Modified with its
							// original kept.
							rowWithCurrent.BeginEdit();
						}

						ReadRowData(binaryReader, rowsWithCurrent, dataTable.Columns.Cast<DataColumn>(), formatVersionMajor);

						foreach (var rowWithCurrent in rowsWithCurrent.Reverse<DataRow>())
						{
							rowWithCurrent.EndEdit();
						}

						// The proposed count cannot exceed the package size, and each index must
						// point into the package; a bad value means a corrupt stream and stops
						// loading.
						var rowsProposedCount = binaryReader.Read7BitEncodedInt();
						if (rowsProposedCount < 0 || rowsProposedCount > rows.Count)
						{
							throw new SerializationException($"Nieprawidłowa liczba wierszy z wersją proponowaną: [{rowsProposedCount}]");
						}
						var rowsWithProposed = new List<DataRow>(rowsProposedCount);
						for (int rowProposedIndex = 0; rowProposedIndex < rowsProposedCount; rowProposedIndex++)
						{
							var rowIndex = binaryReader.Read7BitEncodedInt();
							if (rowIndex < 0 || rowIndex >= rows.Count)
							{
								throw new SerializationException($"Nieprawidłowy indeks wiersza z wersją proponowaną: [{rowIndex}]");
							}
							var row = rows[rowIndex];
							// No EndEdit follows here, so the values read next stay as the row's
							// Proposed version, matching the open edit the row had when it was
							// written.
							row.BeginEdit();
							rowsWithProposed.Add(row);
						}
						ReadRowData(binaryReader, rowsWithProposed, dataTable.Columns.Cast<DataColumn>(), formatVersionMajor);

						ReadRowErrors(binaryReader, rows);
					}
				}

				// Tables end loading in the reverse of the order they began. Constraints are
				// re-enabled only afterwards, and only when the metadata records them as enabled.
				foreach (DataTable dataTable in ds.Tables.Cast<DataTable>().Reverse())
				{
					dataTable.EndLoadData();
				}
				if (serializationMetadata.DataSetConstraintsEnabled.Value == true)
				{
					ds.EnableConstraintsFast();
				}

				return ds;
			}
		}

		#endregion Deserialize

		/// <inheritdoc cref="IDataSetSerializer.DeserializeInto(DataSet,Stream,out Int32)"/>
		public void DeserializeInto(DataSet destination, Stream inputStream, out int formatVersion)
		{
			// The flag is read before loading so a failed load can put it back.
			var enforceConstraints = destination.EnforceConstraints;
			try
			{
				Deserialize(inputStream, destination, destination.GetType(), out formatVersion);
			}
			catch
			{
				// Reset clears each table, including anything the failed load already added, and
				// the bare throw then rethrows the original exception with its stack intact.
				foreach (DataTable dt in destination.Tables)
				{
					dt.Reset();
				}
				destination.EnforceConstraints = enforceConstraints;

				throw;
			}
		}

		#endregion Public Methods

		#region Private Methods

		#region WriteRowsStates

		private void WriteRowsStates(BinaryWriter binaryWriter, List<DataRow> rows)
		{
			// Each row state takes 2 bits, four rows per byte, with the first row in the highest
			// bits. Example: 6 rows give 1 full byte plus 1 byte for the remaining 2. If those two
			// are Added (1) and Modified (3), the last byte is 01 11 00 00, which is 112, with the
			// unused low bits zero.
			var baseCount = Math.DivRem(rows.Count, 4, out var remainder);
			var arrayCount = baseCount + (remainder > 0 ? 1 : 0);
			var array = new byte[arrayCount];

			for (int i = 0; i < baseCount; i++)
			{
				var baseIndex = i * 4;
				array[i] = (byte)(
					(RowStateTo2Bits(rows[baseIndex].RowState) << 6) |
					(RowStateTo2Bits(rows[baseIndex + 1].RowState) << 4) |
					(RowStateTo2Bits(rows[baseIndex + 2].RowState) << 2) |
					RowStateTo2Bits(rows[baseIndex + 3].RowState));
			}

			if (remainder > 0)
			{
				var baseIndex = baseCount * 4;
				array[arrayCount - 1] = (byte)(
					(RowStateTo2Bits(rows[baseIndex].RowState) << 6) |
					(rows.Count > baseIndex + 1 ? RowStateTo2Bits(rows[baseIndex + 1].RowState) << 4 : 0) |
					(rows.Count > baseIndex + 2 ? RowStateTo2Bits(rows[baseIndex + 2].RowState) << 2 : 0) |
					(rows.Count > baseIndex + 3 ? RowStateTo2Bits(rows[baseIndex + 3].RowState) : 0));
			}

			binaryWriter.Write(array);
		}

		#endregion WriteRowsStates

		#region ReadRowsStates

		private DataRowState[] ReadRowsStates(BinaryReader binaryReader, int rowCount)
		{
			// This reads the same ceil(rowCount / 4) bytes the writer produced. The result is
			// padded to a multiple of four, and the padding decodes to Unchanged, but the caller
			// indexes only the first rowCount entries.
			var baseCount = (int)Math.Ceiling(rowCount / 4f);
			var result = new DataRowState[baseCount * 4];

			var array = binaryReader.ReadBytes(baseCount);
			for (int i = 0; i < baseCount; i++)
			{
				var baseIndex = i * 4;
				var value = array[i];
				result[baseIndex] = First2BitsToRowState(value >> 6);
				result[baseIndex + 1] = First2BitsToRowState(value >> 4);
				result[baseIndex + 2] = First2BitsToRowState(value >> 2);
				result[baseIndex + 3] = First2BitsToRowState(value);
			}

			return result;
		}

		#endregion ReadRowsStates

		#region RowStateTo2Bits

		/// <summary>
		/// The codes 0 to 3 are part of the stream format and must match First2BitsToRowState; a
		/// Detached row has no code and makes serialization throw.
		/// </summary>
		private byte RowStateTo2Bits(DataRowState state)
		{
			switch (state)
			{
				case DataRowState.Unchanged:
					return 0;
				case DataRowState.Added:
					return 1;
				case DataRowState.Deleted:
					return 2;
				case DataRowState.Modified:
					return 3;
				default:
					throw new InvalidOperationException($"Nieprawidłowy stan wiersza: {state}.");
			}
		}

		#endregion RowStateTo2Bits

		#region First2BitsToRowState

		private DataRowState First2BitsToRowState(int value)
		{
			// Only the lowest two bits are used, so callers pass the byte shifted right without
			// masking it first.
			var bits = value & 0b11;
			switch (bits)
			{
				case 0:
					return DataRowState.Unchanged;
				case 1:
					return DataRowState.Added;
				case 2:
					return DataRowState.Deleted;
				case 3:
					return DataRowState.Modified;
				default:
					throw new InvalidOperationException($"Nieprawidłowa wartość stanu wiersza: {value}.");
			}
		}

		#endregion First2BitsToRowState

		#region WriteRowsVersion

		private void WriteRowsVersion(BinaryWriter binaryWriter, List<DataRow> rows, List<DataColumn> columns, DataRowVersion version, int formatVersionMajor)
		{
			// With no rows nothing is written, not even null bitmaps; ReadRowData returns early
			// under the same condition, which keeps both sides aligned.
			if (rows.Any() == false)
			{
				return;
			}

			// Columns with an expression are computed by the DataTable and are skipped. Values are
			// written column by column, each as a null bitmap followed by the non-null values
			// only.
			foreach (var column in columns.Where(x => string.IsNullOrWhiteSpace(x.Expression)))
			{
				// In version 1, a column that disallows nulls gets no bitmap, so every row writes
				// a value for it.
				if (formatVersionMajor >= 2 || column.AllowDBNull)
				{
					WriteNulls(binaryWriter, rows, column, version);
				}

				foreach (var row in rows)
				{
					var value = row[column, version];
					if (value != DBNull.Value)
					{
						binaryWriter.Write(value, true);
					}
				}
			}
		}

		#endregion WriteRowsVersion

		#region ReadRowData

		private void ReadRowData(BinaryReader binaryReader, List<DataRow> rows, IEnumerable<DataColumn> columns, int formatVersionMajor)
		{
			if (rows.Any() == false)
			{
				return;
			}

			var columnsList = columns.Where(x => string.IsNullOrWhiteSpace(x.Expression)).ToList();
			foreach (var column in columnsList)
			{
				// The read delegate is chosen from the column's data type, mirroring the per-value
				// write on the serializing side.
				var readDataDelegate = column.DataType.GetReadDelegateForType(true);
				var columnReadOnly = column.ReadOnly;
				// ReadOnly is lifted because values are assigned to rows that may already be in
				// the table, which a read-only column would refuse; the old setting is restored
				// after the column is loaded.
				column.ReadOnly = false;

				if (formatVersionMajor >= 2 || column.AllowDBNull)
				{
					// A true bitmap entry means DBNull, and no value bytes follow for that row.
					var nullInfo = ReadNullInfo(binaryReader, rows.Count);

					for (int i = 0; i < rows.Count; i++)
					{
						rows[i][column] = nullInfo[i] == false ? readDataDelegate(binaryReader) : DBNull.Value;
					}
				}
				else
				{
					foreach (var row in rows)
					{
						row[column] = readDataDelegate(binaryReader);
					}
				}

				column.ReadOnly = columnReadOnly;
			}
		}

		#endregion ReadRowData

		#region WriteNulls

		private static void WriteNulls(BinaryWriter binaryWriter, List<DataRow> rows, DataColumn column, DataRowVersion version)
		{
			// This uses one bit per row and eight rows per byte, with the first row in the highest
			// bit; a bit is set when the value in the given version is null. Example: 10 rows give
			// 2 bytes, and the rows at index 8 and 9 use bits 0x80 and 0x40 of the second byte,
			// whose other six bits stay zero.
			var baseCount = Math.DivRem(rows.Count, 8, out var remainder);
			var arrayCount = baseCount + (remainder > 0 ? 1 : 0);
			var array = new byte[arrayCount];

			for (int i = 0; i < baseCount; i++)
			{
				var baseIndex = i * 8;
				array[i] = (byte)(
					(rows[baseIndex].IsNull(column, version) ? 0b_1000_0000 : 0) |
					(rows[baseIndex + 1].IsNull(column, version) ? 0b_0100_0000 : 0) |
					(rows[baseIndex + 2].IsNull(column, version) ? 0b_0010_0000 : 0) |
					(rows[baseIndex + 3].IsNull(column, version) ? 0b_0001_0000 : 0) |
					(rows[baseIndex + 4].IsNull(column, version) ? 0b_0000_1000 : 0) |
					(rows[baseIndex + 5].IsNull(column, version) ? 0b_0000_0100 : 0) |
					(rows[baseIndex + 6].IsNull(column, version) ? 0b_0000_0010 : 0) |
					(rows[baseIndex + 7].IsNull(column, version) ? 0b_0000_0001 : 0)
				);
			}

			if (remainder > 0)
			{
				var baseIndex = baseCount * 8;
				array[arrayCount - 1] = (byte)(
					(rows[baseIndex].IsNull(column, version) ? 0b_1000_0000 : 0) |
					(rows.Count > baseIndex + 1 && rows[baseIndex + 1].IsNull(column, version) ? 0b_0100_0000 : 0) |
					(rows.Count > baseIndex + 2 && rows[baseIndex + 2].IsNull(column, version) ? 0b_0010_0000 : 0) |
					(rows.Count > baseIndex + 3 && rows[baseIndex + 3].IsNull(column, version) ? 0b_0001_0000 : 0) |
					(rows.Count > baseIndex + 4 && rows[baseIndex + 4].IsNull(column, version) ? 0b_0000_1000 : 0) |
					(rows.Count > baseIndex + 5 && rows[baseIndex + 5].IsNull(column, version) ? 0b_0000_0100 : 0) |
					(rows.Count > baseIndex + 6 && rows[baseIndex + 6].IsNull(column, version) ? 0b_0000_0010 : 0) |
					(rows.Count > baseIndex + 7 && rows[baseIndex + 7].IsNull(column, version) ? 0b_0000_0001 : 0)
				);
			}

			binaryWriter.Write(array);
		}

		#endregion WriteNulls

		#region ReadNullInfo

		private bool[] ReadNullInfo(BinaryReader binaryReader, int rowCount)
		{
			// Mirroring WriteNulls, this reads ceil(rowCount / 8) bytes into a padded array;
			// entries beyond rowCount are never read by ReadRowData.
			var baseCount = (int)Math.Ceiling(rowCount / 8f);
			var result = new bool[baseCount * 8];

			var array = binaryReader.ReadBytes(baseCount);
			for (int i = 0; i < baseCount; i++)
			{
				var baseIndex = i * 8;
				var value = array[i];
				result[baseIndex] = (value & 0b_1000_0000) > 0;
				result[baseIndex + 1] = (value & 0b_0100_0000) > 0;
				result[baseIndex + 2] = (value & 0b_0010_0000) > 0;
				result[baseIndex + 3] = (value & 0b_0001_0000) > 0;
				result[baseIndex + 4] = (value & 0b_0000_1000) > 0;
				result[baseIndex + 5] = (value & 0b_0000_0100) > 0;
				result[baseIndex + 6] = (value & 0b_0000_0010) > 0;
				result[baseIndex + 7] = (value & 0b_0000_0001) > 0;
			}

			return result;
		}

		#endregion ReadNullInfo

		#region WriteRowErrors

		private void WriteRowErrors(BinaryWriter binaryWriter, List<DataRow> rows)
		{
			// Indexes are relative to the package. Every column's error string is written for each
			// listed row, followed by the row error, so the reader needs the same column count.
			var rowsWithErrors = rows.Select((x, i) => (Row: x, index: i)).Where(x => x.Row.HasErrors).ToList();
			binaryWriter.Write7BitEncodedInt(rowsWithErrors.Count);

			foreach (var rowWithError in rowsWithErrors)
			{
				binaryWriter.Write7BitEncodedInt(rowWithError.index);
			}

			foreach (var rowWithError in rowsWithErrors)
			{
				for (int columnIndex = 0; columnIndex < rowWithError.Row.Table.Columns.Count; columnIndex++)
				{
					binaryWriter.Write(rowWithError.Row.GetColumnError(columnIndex));
				}

				binaryWriter.Write(rowWithError.Row.RowError);
			}
		}

		#endregion WriteRowErrors

		#region ReadRowErrors

		private void ReadRowErrors(BinaryReader binaryReader, List<DataRow> rows)
		{
			var rowsWithErrorsCount = binaryReader.Read7BitEncodedInt();
			// The count and every index are range-checked against the package before any error in
			// it is set.
			if (rowsWithErrorsCount < 0 || rowsWithErrorsCount > rows.Count)
			{
				throw new SerializationException($"Nieprawidłowa liczba wierszy z błędami: [{rowsWithErrorsCount}]");
			}
			var rowsWithErrors = new List<int>(rowsWithErrorsCount);
			for (int i = 0; i < rowsWithErrorsCount; i++)
			{
				var errorRowIndex = binaryReader.Read7BitEncodedInt();
				if (errorRowIndex < 0 || errorRowIndex >= rows.Count)
				{
					throw new SerializationException($"Nieprawidłowy indeks wiersza z błędami: [{errorRowIndex}]");
				}
				rowsWithErrors.Add(errorRowIndex);
			}

			for (int i = 0; i < rowsWithErrorsCount; i++)
			{
				var rowIndex = rowsWithErrors[i];
				var row = rows[rowIndex];

				for (int columnIndex = 0; columnIndex < row.Table.Columns.Count; columnIndex++)
				{
					// Column errors are applied by position, so they land on the right columns
					// only when the table has the same columns in the same order as when written.
					row.SetColumnError(columnIndex, binaryReader.ReadString());
				}

				row.RowError = binaryReader.ReadString();
			}
		}

		#endregion ReadRowErrors

		#endregion Private Methods
	}
}
