/*
 * Parses and writes flat key/value text such as "host=a;port=5" as a string dictionary. Each
 * instance copies its pair and key/value separators from the static defaults when it is
 * constructed. AddRange fills the dictionary from text, ToString joins the entries back into the
 * same form, and two further methods copy entries to and from a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SyvoTor
{
	public class StringDic: Dictionary<string, string>
	{
		/// <summary>
		/// These defaults are read only by the constructors, so changing them later does not affect
		/// instances that already exist.
		/// </summary>
		public static char DefaultPairItemSep = ';';
		public static char DefaultKeyValueSep = '=';
		public char PairItemSep;
		public char KeyValueSep;

		public StringDic ()
		{
			PairItemSep = DefaultPairItemSep;
			KeyValueSep = DefaultKeyValueSep;
		}

		public StringDic (string pFormattedString)
		{
			PairItemSep = DefaultPairItemSep;
			KeyValueSep = DefaultKeyValueSep;
			AddRange (pFormattedString);
		}

		public StringDic (string pFormattedString, char pPairItemSep, char pKeyValueSep)
		{
			PairItemSep = pPairItemSep;
			KeyValueSep = pKeyValueSep;
			AddRange (pFormattedString);
		}
		public int AddRange(string pFormattedString)
		{
			return AddRange(pFormattedString, false);
		}
		public int AddRange(string pFormattedString, bool pAllowEmpty)
		{
			int myCount = 0;
			string[] myPairs = pFormattedString.Split(new char[]{PairItemSep});
			foreach (string myPair in myPairs)
			{
				string[] myItems = myPair.Split(new char[]{KeyValueSep});
				// A piece with no key/value separator, including the empty piece left by a
				// trailing pair separator, is skipped unless pAllowEmpty is set; then the whole
				// piece becomes a key with an empty value. Dictionary.Add throws on a duplicate
				// key, and pairs added before that point stay in the dictionary.
				if(myItems.Length >= 2)
				{
					// The value is everything after the first key/value separator, so "url=a=b"
					// gives key "url" and value "a=b".
					string myValue = myPair.Substring(myItems[0].Length + 1);
					Add(myItems[0], myValue);
					myCount ++;
				}
				else if(pAllowEmpty)
				{
					Add(myPair, "");
					myCount ++;
				}
			}
			return myCount;
		}

		public string GetValue (string pKey)
		{
			// The indexer throws KeyNotFoundException for a missing key; the overload below
			// returns a fallback instead.
			return this[pKey];
		}
		public string GetValue (string pKey, string pOptional)
		{
			if (ContainsKey (pKey))
				return this[pKey];
			else
				return pOptional;
		}
		public void SetValue (string pKey, string pValue)
		{
			if (ContainsKey (pKey))
				this[pKey] = pValue;
			else
				Add (pKey, pValue);
		}

		public override string ToString ()
		{
			List<string> myPairs = new List<string> ();
			foreach (string myKey in Keys)
				myPairs.Add (myKey + KeyValueSep.ToString () + this[myKey]);
			return String.Join (PairItemSep.ToString (), myPairs.ToArray ());
		}

		public int NonEmptyValueCount
		{
			get
			{
				int myCount = 0;
				foreach (string myKey in Keys)
					if (this[myKey].Length > 0) myCount ++;
				return myCount;
			}
		}

		/// <summary>
		/// The target table must already have both named columns.
		/// </summary>
		public void ExportToDataTable(DataTable pDstTable, string pKeyColumnName, string pValueColumnName)
		{
			foreach (string myItemKey in Keys)
			{
				DataRow myRow = pDstTable.NewRow();
				myRow[pKeyColumnName] = myItemKey;
				myRow[pValueColumnName] = this[myItemKey];
				pDstTable.Rows.Add(myRow);
			}
		}

		/// <summary>
		/// An empty filter and sort return the current rows and skip deleted ones; ToString turns
		/// DBNull into an empty string, and a duplicate key throws.
		/// </summary>
		public void ImportFromDataTable(DataTable pTable, string pKeyColumnName, string pValueColumnName)
		{
			foreach (DataRow myDataRow in pTable.Select("",
				"", DataViewRowState.CurrentRows))
				Add(myDataRow[pKeyColumnName].ToString(), myDataRow[pValueColumnName].ToString());
		}
	}
}
