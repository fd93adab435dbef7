/*
 * Writes and reads the schema part of a serialized DataSet as two blocks, each preceded by its
 * 7-bit encoded byte length: UTF-8 JSON metadata first, then the XML schema in binary XML form.
 * The metadata carries what the reader needs beyond the XML schema: the DataSet and table types,
 * the EnforceConstraints flag, column nullability and extended properties with their value types.
 * Deserialize reads the blocks in the same order, loads the schema into a scratch DataSet and
 * moves it into a new, typed or caller-supplied DataSet. FixSchema then reapplies the metadata.
 * Columns marked for ignoring are dropped from both blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using LogClientInterface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valsabex.Utils.Data.Extensions;
using Valsabex.Utils.Data.Serialization.Extensions;
using Valsabex.Utils.Streams;
using Valsabex.Utils.Streams.Extensions;

namespace Valsabex.Utils.Data.Serialization.Internals
{
	internal class DataSetSchemaSerializer
	{
		private readonly ILogClient _log;
		/// <summary>
		/// One serializer instance is reused both for reading metadata and for converting extended
		/// property values.
		/// </summary>
		private readonly JsonSerializer _jsonSerializer = new JsonSerializer();

		public DataSetSchemaSerializer(ILogClient log)
		{
			_log = log;
		}

		public void Serialize(DataSet ds, BinaryWriter binaryWriter, out DataSetSerializationMetadata metadata)
		{
			// Metadata is built first because its column lists decide which columns the schema
			// block may contain.
			metadata = PrepareMetadata(ds);

			byte[] metadataBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(metadata, Newtonsoft.Json.Formatting.None));
			// The length prefix lets the reader bound the JSON block with a PartialStream of
			// exactly that size.
			binaryWriter.Write7BitEncodedInt(metadataBytes.Length);
			binaryWriter.Write(metadataBytes);

			var removedColumns = new List<(string tableName, string columnName)>();
			foreach (var dsMetaTable in metadata.Tables) {
				var table = ds.Tables[dsMetaTable.Name];
				var serializedColumns = dsMetaTable.Columns.Select(y => table.Columns[y.Name]);
				// Except compares column objects, so what remains are the columns left out of the
				// metadata, which are those marked IgnoreDuringSerialization.
				foreach (var dataColumn in table.Columns.Cast<DataColumn>().Except(serializedColumns)) {
					removedColumns.Add((table.TableName, dataColumn.ColumnName));
				}
			}

			if (removedColumns.Any()) {
				// Clone copies only the schema, so the ignored columns are removed from a copy and
				// the caller's DataSet stays unchanged.
				ds = ds.Clone();
				foreach (var (tableName, columnName) in removedColumns) {
					ds.Tables[tableName].Columns.Remove(columnName);
				}
			}

			using (var memoryStream = new MemoryStream(2048))
			using (var xmlDictionaryWriter = XmlDictionaryWriter.CreateBinaryWriter(memoryStream)) {
				// The schema is written as binary XML and then prefixed by its length, in the same
				// way as the metadata block.
				ds.WriteXmlSchema(xmlDictionaryWriter);
				var schemaBytes = memoryStream.ToArray();
				binaryWriter.Write7BitEncodedInt(schemaBytes.Length);
				binaryWriter.Write(schemaBytes);
			}
		}

		private DataSetSerializationMetadata PrepareMetadata(DataSet ds)
		{
			// EnforceConstraints is recorded because the reader switches constraints off while
			// loading.
			var metadata = new DataSetSerializationMetadata {
				RowPackageSize                   = 65536,
				DataSetAssemblyQualifiedTypeName = ds.GetType().AssemblyQualifiedName,
				DataSetConstraintsEnabled        = ds.EnforceConstraints,
			};
			CopyExtendedProperties(ds.ExtendedProperties, metadata.ExtendedProperties);

			foreach (DataTable dsTable in ds.Tables) {
				var tMetadata = new DataSetSerializationMetadata.Table {
					Name                   = dsTable.TableName,
					AssemblyQualifiedTypeName = dsTable.GetType().AssemblyQualifiedName,
				};
				CopyExtendedProperties(dsTable.ExtendedProperties, tMetadata.ExtendedProperties);

				// Only columns without the ignore marker are described; the same filter decides
				// which columns Serialize removes.
				foreach (DataColumn dataColumn in dsTable.Columns.Cast<DataColumn>().Where(x => !x.ShouldBeIgnoredDuringSerialization())) {
					var cMetadata = new DataSetSerializationMetadata.Column {
						Name       = dataColumn.ColumnName,
						IsNullable = dataColumn.AllowDBNull,
					};
					CopyExtendedProperties(dataColumn.ExtendedProperties, cMetadata.ExtendedProperties);
					tMetadata.Columns.Add(cMetadata);
				}

				// Constraints and relations are recorded by name only, to carry their extended
				// properties; their definitions travel in the XML schema.
				foreach (Constraint dsTableConstraint in dsTable.Constraints) {
					var cMetadata = new DataSetSerializationMetadata.Constraint {
						Name = dsTableConstraint.ConstraintName,
					};
					CopyExtendedProperties(dsTableConstraint.ExtendedProperties, cMetadata.ExtendedProperties);
					tMetadata.Constraints.Add(cMetadata);
				}

				metadata.Tables.Add(tMetadata);
			}

			foreach (DataRelation dsRelation in ds.Relations) {
				var rMetadata = new DataSetSerializationMetadata.Relation {
					Name = dsRelation.RelationName,
				};
				CopyExtendedProperties(dsRelation.ExtendedProperties, rMetadata.ExtendedProperties);
				metadata.Relations.Add(rMetadata);
			}

			return metadata;
		}

		/// <summary>
		/// The first non-string key or disallowed value type fails the whole serialization; no
		/// entry is silently dropped. The value's type name is stored next to it because JSON loses
		/// the exact type. For example, an Int32 of 5 is read back from JSON as an Int64.
		/// </summary>
		private void CopyExtendedProperties(PropertyCollection source, List<DataSetSerializationMetadata.ExtendedProperty> destination)
		{
			foreach (DictionaryEntry entry in source) {
				var key = entry.Key as string;
				if (key == null) {
					throw new SerializationException("Tylko klucze ExtendedProperty będące stringiem są obsługiwane.");
				}

				var property = new DataSetSerializationMetadata.ExtendedProperty {
					Name = key,
					Value = entry.Value,
				};

				if (entry.Value != null) {
					var valueType = entry.Value.GetType();
					if (!CanBeSafelyDeserialized(valueType)) {
						throw new SerializationException("Nieobsługiwany typ wartości ExtendedProperty: [" + valueType.FullName + "]");
					}
					property.ValueAssemblyQualifiedTypeName = valueType.AssemblyQualifiedName;
				}

				destination.Add(property);
			}
		}

		/// <summary>
		/// Allows primitives, strings, enums and value types whose namespace is exactly System,
		/// such as DateTime, Decimal or Guid. Structs in sub-namespaces and all other classes are
		/// refused. The same check runs when writing and when reading.
		/// </summary>
		private bool CanBeSafelyDeserialized(Type type)
		{
			// W zasadzie o co mi chodzi³o, to o to, ¿eby nie deserializowaæ ³atwo z JSONa obiektów np. klasy System.Threading.Thread
			return type.IsPrimitive || type == typeof(string) || type.IsEnum || (type.Namespace == nameof(System) && type.IsValueType);
		}

		public DataSet Deserialize(BinaryReader binaryReader, out DataSetSerializationMetadata metadata, DataSet existingDs, Type requestedDataSetType)
		{
			metadata = DeserializeMetadata(binaryReader);

			var schemaDs = new DataSet();
			// The XML reader reads through a PartialStream of the recorded length, which matches
			// the prefix written by Serialize. XmlDictionaryReaderQuotas.Max lifts the reader's
			// size limits.
			var schemaBytesCount = binaryReader.Read7BitEncodedInt();
			using (var partialStream = new PartialStream(binaryReader.BaseStream, schemaBytesCount, true))
			using (var xmlDictionaryReader = XmlDictionaryReader.CreateBinaryReader(partialStream, XmlDictionaryReaderQuotas.Max)) {
				schemaDs.ReadXmlSchema(xmlDictionaryReader);
			}
			// When the metadata carries no flag, the value from the XML schema is stored in it
			// instead.
			if (metadata.DataSetConstraintsEnabled == null) {
				metadata.DataSetConstraintsEnabled = schemaDs.EnforceConstraints;
			}

			// A caller-supplied DataSet is filled in place; otherwise one is created from the
			// requested or recorded type.
			var ds = existingDs ?? CreateDataSet(metadata, requestedDataSetType);

			// Constraints are switched off on both candidates because either one may be returned.
			// The recorded flag is not applied here; it is only kept in the metadata handed back
			// to the caller.
			schemaDs.EnforceConstraints = false;
			ds.EnforceConstraints = false;
			if (existingDs != null) {
				// Relations are cleared before constraints because a constraint still used by a
				// relation cannot be removed. Reset then empties each table's rows and columns.
				ds.Relations.Clear();
				foreach (DataTable dt in ds.Tables) {
					dt.Constraints.Clear();
				}

				foreach (DataTable dt in ds.Tables) {
					dt.Reset();
				}
			}

			// Tables with a recorded non-plain type that the target lacks are created from that
			// type, so they keep their class. Tables recorded as plain DataTable are left for the
			// merge to add.
			foreach (var tableMetadata in metadata.Tables.Where(x => !ds.Tables.Contains(x.Name)
				&& !string.IsNullOrWhiteSpace(x.AssemblyQualifiedTypeName)
				&& !string.Equals(x.AssemblyQualifiedTypeName, typeof(DataTable).AssemblyQualifiedName, StringComparison.OrdinalIgnoreCase))) {
				var destinationTable = CreateDataTable(tableMetadata);
				destinationTable.TableName = tableMetadata.Name;
				ds.Tables.Add(destinationTable);
			}

			// A plain DataSet with no typed tables and no caller-supplied target simply becomes
			// the scratch schema DataSet. In every other case the schema is copied into the
			// target.
			if (ds.GetType() != typeof(DataSet) || ds.Tables.OfType<Valsabex.Utils.Data.Abstractions.TypedDataSets.TypedDataTable>().Any() || existingDs != null) {
				// DataSet docelowy jest typowany, istniej¹ w nim typowane tabele lub wype³niamy istniej¹cy DataSet.

				foreach (var tableMetadata in metadata.Tables.Where(x => ds.Tables.Contains(x.Name))) {
					var dstTable = ds.Tables[tableMetadata.Name];
					var tmpTable = schemaDs.Tables[tableMetadata.Name];

					// Each matching table is reset, so its columns come only from the merged
					// schema, and then takes the table-level settings read from the XML schema.
					dstTable.Reset();
					dstTable.DisplayExpression = tmpTable.DisplayExpression;
					dstTable.Locale            = tmpTable.Locale;
					dstTable.CaseSensitive     = tmpTable.CaseSensitive;
					dstTable.Namespace         = tmpTable.Namespace;
					dstTable.Prefix            = tmpTable.Prefix;
					dstTable.RemotingFormat    = tmpTable.RemotingFormat;
				}

				// DataSet-level settings are copied before the schema's tables, columns and keys
				// are merged in with MissingSchemaAction.AddWithKey.
				ds.DataSetName           = schemaDs.DataSetName;
				ds.Locale                = schemaDs.Locale;
				ds.CaseSensitive         = schemaDs.CaseSensitive;
				ds.Namespace             = schemaDs.Namespace;
				ds.Prefix                = schemaDs.Prefix;
				ds.SchemaSerializationMode = schemaDs.SchemaSerializationMode;
				ds.RemotingFormat        = schemaDs.RemotingFormat;

				// Tworzymy operacjê scalenia i j¹ wykonujemy
				ds.MergeFast(schemaDs, false, MissingSchemaAction.AddWithKey);
			} else {
				ds = schemaDs;
			}

			// This runs on whichever DataSet is returned, so nullability and extended properties
			// match the metadata in both branches.
			FixSchema(ds, metadata);

			return ds;
		}

		private DataSetSerializationMetadata DeserializeMetadata(BinaryReader binaryReader)
		{
			var jsonBytesCount = binaryReader.Read7BitEncodedInt();
			// Reads the JSON block through a PartialStream of the length written by Serialize; the
			// schema length prefix is read after it.
			using (var partialStream = new PartialStream(binaryReader.BaseStream, jsonBytesCount, true))
			using (var textReader = new StreamReader(partialStream, Encoding.UTF8))
			using (var jsonReader = new JsonTextReader(textReader)) {
				return _jsonSerializer.Deserialize<DataSetSerializationMetadata>(jsonReader);
			}
		}

		private DataSet CreateDataSet(DataSetSerializationMetadata metadata, Type requestedDataSetType)
		{
			// The recorded type is consulted only when a plain DataSet is requested. An unresolved
			// type name logs a warning and falls back to DataSet, while a resolved type that is
			// not a DataSet is an error. For example, requesting DataSet for data written from a
			// typed DataSet whose assembly is loaded yields that typed DataSet.
			if (requestedDataSetType == typeof(DataSet)
				&& !string.IsNullOrWhiteSpace(metadata.DataSetAssemblyQualifiedTypeName)) {
				var desiredDsType = Type.GetType(metadata.DataSetAssemblyQualifiedTypeName, false);
				if (desiredDsType != null) {
					if (!typeof(DataSet).IsAssignableFrom(desiredDsType)) {
						throw new SerializationException($"Typ [{desiredDsType}] nie jest DataSetem!");
					}

					requestedDataSetType = desiredDsType;
				} else {
					_log.WriteLogWarning("Nie znaleziono typu DataSeta [" + metadata.DataSetAssemblyQualifiedTypeName + "].");
				}
			}

			try {
				return (DataSet)Activator.CreateInstance(requestedDataSetType);
			} catch (Exception ex) {
				throw new SerializationException("Nie udało się utworzyć DataSeta o typie [" + requestedDataSetType.FullName + "]", ex);
			}
		}

		private DataTable CreateDataTable(DataSetSerializationMetadata.Table tableMetadata)
		{
			// An unresolved table type falls back to DataTable with a warning; a resolved type
			// that is not a DataTable is rejected.
			var tableType = Type.GetType(tableMetadata.AssemblyQualifiedTypeName, false);
			if (tableType == null) {
				_log.WriteLogWarning("Nie znaleziono typu tabeli [" + tableMetadata.AssemblyQualifiedTypeName + "].");
				tableType = typeof(DataTable);
			}
			if (!typeof(DataTable).IsAssignableFrom(tableType)) {
				throw new SerializationException($"Typ [{tableType}] nie jest tabelą!");
			}

			try {
				return (DataTable)Activator.CreateInstance(tableType);
			} catch (Exception ex) {
				throw new SerializationException("Nie udało się utworzyć tabeli o typie [" + tableType.FullName + "]", ex);
			}
		}

		/// <summary>
		/// Expects every table and column named in the metadata to exist in ds after the merge.
		/// Constraints or relations that are missing are only logged and skipped.
		/// </summary>
		private void FixSchema(DataSet ds, DataSetSerializationMetadata metadata)
		{
			SetExtendedProperties(metadata.ExtendedProperties, ds.ExtendedProperties);

			foreach (var tableMetadata in metadata.Tables) {
				var table = ds.Tables[tableMetadata.Name];
				SetExtendedProperties(tableMetadata.ExtendedProperties, table.ExtendedProperties);

				foreach (var columnMetadata in tableMetadata.Columns) {
					var column = table.Columns[columnMetadata.Name];
					// Nullability is set from the metadata, replacing whatever the XML schema
					// produced.
					column.AllowDBNull = columnMetadata.IsNullable;
					SetExtendedProperties(columnMetadata.ExtendedProperties, column.ExtendedProperties);
				}

				foreach (var constraintMetadata in tableMetadata.Constraints) {
					if (!table.Constraints.Contains(constraintMetadata.Name)) {
						_log.WriteLogWarning($"Brak constrainta [{constraintMetadata.Name}] w tabeli [{table.TableName}]! Znowu Microsoft coś odwalił w ReadXmlSchema?!");
						continue;
					}

					var constraint = table.Constraints[constraintMetadata.Name];
					SetExtendedProperties(constraintMetadata.ExtendedProperties, constraint.ExtendedProperties);
				}
			}

			foreach (var relationMetadata in metadata.Relations) {
				if (!ds.Relations.Contains(relationMetadata.Name)) {
					_log.WriteLogWarning("Brak relacji [" + relationMetadata.Name + "] w DataSecie! Znowu Microsoft coś odwalił w ReadXmlSchema?!");
					continue;
				}

				var relation = ds.Relations[relationMetadata.Name];
				SetExtendedProperties(relationMetadata.ExtendedProperties, relation.ExtendedProperties);
			}
		}

		private void SetExtendedProperties(List<DataSetSerializationMetadata.ExtendedProperty> source, PropertyCollection destination)
		{
			// An empty list leaves the destination's existing properties untouched; otherwise all
			// of them are replaced.
			if (!source.Any()) {
				return;
			}

			destination.Clear();
			foreach (var sp in source) {
				if (sp.Value == null) {
					destination.Add(sp.Name, null);
				} else {
					try {
						// The type name comes from the stream, so it is resolved strictly and
						// checked against the same allowed set as on write. The value may already
						// be a JToken or a JSON primitive; both are converted to the recorded
						// type. For example, an Int64 of 5 becomes an Int32 of 5.
						var type = Type.GetType(sp.ValueAssemblyQualifiedTypeName, true);
						if (!CanBeSafelyDeserialized(type)) {
							throw new SerializationException("Nieobsługiwany typ wartości ExtendedProperty: [" + type.FullName + "]");
						}
						var token = sp.Value as JToken ?? JToken.FromObject(sp.Value, _jsonSerializer);
						var value = token.ToObject(type, _jsonSerializer);
						destination.Add(sp.Name, value);
					} catch (Exception ex) {
						throw new SerializationException("Nie udało się zdeserializować ExtendedProperty [" + sp.Name + "] o typie [" + sp.ValueAssemblyQualifiedTypeName + "].", ex);
					}
				}
			}
		}
	}
}
