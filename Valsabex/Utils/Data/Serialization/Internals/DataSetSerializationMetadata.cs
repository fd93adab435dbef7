/*
 * Plain data record written as JSON at the head of a serialized DataSet. It describes the DataSet,
 * its tables, columns, constraints and relations by name, together with their extended properties.
 * The lists start empty, so a record that has no entries for a list still yields an empty list
 * after JSON reading.
 */
using System.Collections.Generic;

namespace Valsabex.Utils.Data.Serialization.Internals
{
	internal class DataSetSerializationMetadata
	{
		public int RowPackageSize { get; set; }

		public string DataSetAssemblyQualifiedTypeName { get; set; }
		/// <summary>
		/// Nullable so that metadata without the flag can be recognised; the reader then takes the
		/// value from the XML schema.
		/// </summary>
		public bool?  DataSetConstraintsEnabled   { get; set; }

		public List<Table>            Tables             { get; set; } = new List<Table>();
		public List<Relation>         Relations          { get; set; } = new List<Relation>();
		public List<ExtendedProperty> ExtendedProperties { get; set; } = new List<ExtendedProperty>();

		public class Column
		{
			public string                 Name             { get; set; }
			/// <summary>
			/// Reapplied to AllowDBNull after the schema is read.
			/// </summary>
			public bool                   IsNullable       { get; set; }
			public List<ExtendedProperty> ExtendedProperties { get; set; } = new List<ExtendedProperty>();
		}

		public class Constraint
		{
			public string                 Name { get; set; }
			public List<ExtendedProperty> ExtendedProperties     { get; set; } = new List<ExtendedProperty>();
		}

		public class ExtendedProperty
		{
			public string Name                         { get; set; }
			/// <summary>
			/// Left null for null values; otherwise it names the type that Value is converted back
			/// to after JSON reading.
			/// </summary>
			public string ValueAssemblyQualifiedTypeName { get; set; }
			/// <summary>
			/// Declared as object, so after JSON reading it holds a JSON primitive or a JToken
			/// rather than the original type.
			/// </summary>
			public object Value                          { get; set; }
		}

		public class Relation
		{
			public string                 Name             { get; set; }
			public List<ExtendedProperty> ExtendedProperties { get; set; } = new List<ExtendedProperty>();
		}

		public class Table
		{
			public string                 Name                   { get; set; }
			public string                 AssemblyQualifiedTypeName { get; set; }
			public List<Column>           Columns                { get; set; } = new List<Column>();
			public List<Constraint>       Constraints            { get; set; } = new List<Constraint>();
			public List<ExtendedProperty> ExtendedProperties     { get; set; } = new List<ExtendedProperty>();
		}
	}
}
