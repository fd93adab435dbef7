/*
 * Stores named string values as rows of a two-column Name/Value DataTable, with typed Add
 * overloads that turn values into text and typed getters that turn them back. A name may occur on
 * many rows: AddRange appends one row per value and GetValueList reads them all, while the
 * single-value getters read only the first match. Every write ends in AcceptChanges, so rows never
 * stay Added or Modified, and GetChanges on the table returns null. Names are matched through
 * DataTable.Select, with single quotes doubled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valsabex.Common;

namespace Valsabex.Service
{
	public class SysBase
	{
		/// <summary>
		/// This is the table every member reads and writes. The constructors set it, and only the
		/// parameterless one leaves it null.
		/// </summary>
		protected DataTable m_dt;

		protected SysBase() { }

		/// <summary>
		/// An existing table of that name in pDs is reused; otherwise the Name/Value table is
		/// created and added, so several helpers over one DataSet share one table.
		/// </summary>
		protected SysBase(DataSet pDs, string pTableName)
		{
			if (pDs == null)
			{
				// nie powinno być nigdy
				pDs = new DataSet();
			}

			if (pDs.Tables.Contains(pTableName))
			{
				m_dt = pDs.Tables[pTableName];
			}
			else
			{
				CreateTable(pTableName);
				pDs.Tables.Add(m_dt);
			}
		}

		/// <summary>
		/// Konstruktor dla Client-a tworzący tabelę informacji systemowych
		/// </summary>
		/// <param name="pTableName">Wymagana.</param>
		public SysBase(string pTableName)
		{
			// The table is created but not added to any DataSet.
			CreateTable(pTableName);
		}

		public SysBase(DataTable pTable)
		{
			// The table is wrapped as it is; the members expect it to have Name and Value columns.
			m_dt = pTable;
		}

		public void Add(string pName, decimal pValue)
		{
			Add(pName, gm.cStrNull(pValue));
		}
		public void Add(string pName, DateTime pValue)
		{
			Add(pName, gm.cStrNull(pValue));
		}
		public void Add(String pName, int pValue)
		{
			Add(pName, gm.cStrNull(pValue));
		}

		public void Add(String pName, Guid pValue)
		{
			Add(pName, pValue.ToString());
		}

		public void Add(String pName, bool pValue)
		{
			// Booleans are stored as "1" or "0", which GetValueBool reads back as true or false.
			Add(pName, pValue ? "1" : "0");
		}

		public void Add(String pName, string pValue)
		{
			DataRow vRow = m_dt.NewRow();

			vRow["Name"] = pName;
			vRow["Value"] = pValue;

			m_dt.Rows.Add(vRow);
			// Accepting the new row leaves it Unchanged rather than Added.
			vRow.AcceptChanges();
		}

		public void AddRange(String pName, IEnumerable<Guid> pValues)
		{
			foreach (var vValue in pValues)
			{
				Add(pName, vValue.ToString());
			}
		}

		public void AddRange(String pName, IEnumerable<Int64> pValues)
		{
			foreach (var vValue in pValues)
				Add(pName, vValue.ToString());
		}

		public void AddRange(String pName, IEnumerable<int> pValues)
		{
			foreach (var vValue in pValues)
				Add(pName, vValue.ToString());
		}

		public void AddRange(String pName, IEnumerable<string> pValues)
		{
			foreach (var vValue in pValues)
				Add(pName, vValue);
		}

		public string GetValue(String pName)
		{
			if (!IsExist(pName))
			{
				// A missing name throws here; the overload with pOptionalValue, GetValueSafe and
				// GetValueGuidSafe return a fallback instead.
				throw new Exception(string.Format("Parameter {0} doesn't exist", pName));
			}

			// When the name is duplicated, only the first matching row is read.
			return GetRow(pName)["value"].ToString();
		}

		/// <summary>
		/// Uzyskuje wartość o określonej nazwie i rzutuje ją do typu znajdującego się w argumencie T.
		/// </summary>
		/// <typeparam name="T">W tym typie zostanie zwrocona wartość. </typeparam>
		/// <param name="pName">Nazwa wartości w słowniku.</param>
		public T GetValue<T>(String pName)
		{
			return gm.cCastNull<T>(GetValue(pName), null);
		}

		public String GetValue(String pName, string pOptionalValue)
		{
			if (!IsExist(pName))
			{
				return pOptionalValue;
			}

			return GetRow(pName)["value"].ToString();
		}

		public bool GetValueBool(String pName, bool pOptionalValue)
		{
			if (!IsExist(pName))
			{
				return pOptionalValue;
			}
			return GetValueBool(pName);
		}

		public bool GetValueBool(String pName)
		{
			var vValue = GetRow(pName)["value"].ToString();
			// Only "1" or "true" in any case give true; "yes", "0" or a blank give false. A
			// missing name makes GetRow index an empty array, which throws.
			return string.IsNullOrWhiteSpace(vValue) == false
					&& (vValue == "1" || vValue.ToLower() == "true");
		}

		public DateTime GetValueDateTime(String pName)
		{
			return gm.cDateNull(GetRow(pName)["value"].ToString());
		}

		public Decimal GetValueDecimal(String pName)
		{
			return gm.cDecNull(GetRow(pName)["value"].ToString());
		}

		public Guid GetValueGuid(String pName, Guid pOptionalValue)
		{
			if (!IsExist(pName))
			{
				return pOptionalValue;
			}
			return GetValueGuid(pName);
		}

		public Guid GetValueGuid(String pName)
		{
			return gm.cGuidNull(GetRow(pName)["value"].ToString());
		}

		public Guid? GetValueGuidSafe(String pName)
		{
			return IsExist(pName)
							 ? gm.cGuidNull(GetValue(pName))
							 : (Guid?)null;
		}

		public int GetValueInt(String pName, int pOptionalValue)
		{
			if (!IsExist(pName))
			{
				return pOptionalValue;
			}

			return GetValueInt(pName);
		}

		public int GetValueInt(String pName)
		{
			return gm.cIntNull(GetValue(pName));
		}

		public Int64 GetValueLng(String pName)
		{
			return gm.cLngNull(GetValue(pName));
		}

		public List<string> GetValueList(String pName, bool pOptional)
		{
			var vList = new List<string>();

			// This throws only when the name is missing and pOptional is false. With pOptional
			// true, a missing name gives an empty list.
			if (!(IsExist(pName) || pOptional))
			{
				throw new Exception(string.Format("Parameters {0} doesn't exist", pName));
			}

			foreach (DataRow vRow in GetRows(pName))
			{
				vList.Add(vRow["value"].ToString());
			}
			return vList;
		}

		public List<Guid> GetValueListGuid(String pName, bool pOptional)
		{
			// Parsing is strict, so any value that is not a valid Guid throws.
			return GetValueList(pName, pOptional).ConvertAll(str => new Guid(str));
		}

		public List<int> GetValueListInt(String pName, bool pOptional)
		{
			return GetValueList(pName, pOptional).ConvertAll(str => int.Parse(str));
		}

		public List<Int64> GetValueListLong(String pName, bool pOptional)
		{
			return GetValueList(pName, pOptional).ConvertAll(str => Int64.Parse(str));
		}

		public String[] GetValues(String pName)
		{
			return GetValueList(pName, false).ToArray();
		}

		public String[] GetValues(String pName, bool pOptional)
		{
			return GetValueList(pName, pOptional).ToArray();
		}

		/// <summary>
		/// Uzyskuje wartość z pliku komend. Gdy parametr jest nieobecny, wykonanie metody nie przerywa wyjątkiem.
		/// </summary>
		public String GetValueSafe(String pName)
		{
			return IsExist(pName) ? GetValue(pName) : null;
		}

		public bool IsEmpty(String pName)
		{
			// True when the name is missing or its first value is an empty string.
			return !(IsExist(pName) && GetValue(pName).Length > 0);
		}

		public bool IsExist(String pName)
		{
			return this.GetRows(pName).Length > 0;
		}


		public void Remove(String pName)
		{
			// Only the first matching row is deleted; with no match, indexing the empty result
			// throws.
			m_dt.Select(String.Format("Name = '{0}'", pName?.Replace("'", "''")))[0].Delete();
			// AcceptChanges turns the Deleted row into a physical removal.
			m_dt.AcceptChanges();
		}

		public void RemoveAll()
		{
			while (m_dt.Rows.Count > 0)
				m_dt.Rows.RemoveAt(0);
			m_dt.AcceptChanges();
		}

		public void Set(String pName, string pValue)
		{
			// A missing name is added first, so Update always finds a row. An existing name has
			// only its first row overwritten.
			if (!this.IsExist(pName))
				this.Add(pName, pValue);
			this.Update(pName, pValue);
		}

		public void Update(String pName, string pValue)
		{
			if (IsExist(pName))
			{
				this.GetRow(pName)["value"] = pValue;
				// Accepting changes leaves the edited row Unchanged, like every other write.
				this.GetRow(pName).Table.AcceptChanges();
			}
			else
				throw new Exception(String.Format("SysBase.Update: Item '{0}' don't exist.", pName));
		}

		protected DataRow GetRow(String pName)
		{
			return this.GetRows(pName)[0];
		}

		protected DataRow[] GetRows(String pName)
		{
			// Single quotes are doubled so the filter stays a valid literal: the name a'b becomes
			// Name='a''b'.
			return m_dt.Select(String.Format("Name='{0}'", pName?.Replace("'", "''")));
		}

		private void CreateTable(String pTableName)
		{
			m_dt = new DataTable(pTableName);
			m_dt.Columns.Add("Name", Type.GetType("System.String"));
			m_dt.Columns.Add("Value", Type.GetType("System.String"));
			m_dt.AcceptChanges();
		}

		/// <summary>
		/// Uzyskuje liczbę parametrów.
		/// </summary>
		/// <remarks><para>
		/// Jest potrzebna do stworzenia identycznego DataSet (w tej samej kolejności).</para>
		/// </remarks>
		public int Count => m_dt.Rows.Count;

		/// <summary>
		/// Uzyskuje obiekt 'DataTable'.
		/// </summary>
		public DataTable Table => m_dt;

		public string TableName => m_dt.TableName;
	}
}
