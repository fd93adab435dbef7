using System.Data;
using System.Collections.Generic;
using System.Linq;
using Valsabex.Common;

namespace Valsabex.Service
{
	/// <summary>
	/// Request side of the exchange: wraps a dataset and keeps command and parameter tables inside
	/// it.
	/// </summary>
	public class RequestSystemInfo
	{
		public RequestSystemInfo(DataSet ds = null)
		{
			Ds = ds ?? new DataSet();
			Init();
		}

		#region Public Methods

		/// <summary>
		/// Reattaches to existing system tables in Ds or creates them, so it must run again after
		/// tables are removed or the dataset is reset.
		/// </summary>
		public void Init()
		{
			Commands = new SysCommand(Ds);
			Param = new SysParam(Ds);
			ExtendedInfo = null;
		}

		public DataSet Ds { get; }

		#endregion Public Methods

		#region Public Properties

		public SysCommand Commands { get; set; }

		public SysParam Param { get; set; }

		public byte[] ExtendedInfo { get; set; }

		#endregion Public Properties

		/// <summary>
		/// Kopiowanie zmian z <see cref="srcDs"/> do <see cref=" Ds"/>.
		/// </summary>
		/// <param name="tableList">Nazwy tabel do skopiowania z <see cref="srcDs"/>.</param>
		/// <param name="copyMode">
		/// Gdy <see cref="ModifyArea.CompleteTable"/>, to skopiować całe tabele razem z danymi, niezależnie od stanu zmian.<br/>
		/// <see cref="ModifyArea.ChangesOnly"/>, to tylko wiersze ze zmianami.<br/>
		/// <see cref="ModifyArea.ChangesWithSchema"/>, jak <see cref="ModifyArea.ChangesOnly"/>, ale jednak skopiować tabelę gdy nie ma zmian.
		/// </param>
		public void MergeData(DataSet srcDs, IEnumerable<string> tableList, ModifyArea copyMode = ModifyArea.CompleteTable)
		{
			// Names not present in srcDs are skipped silently.
			var tables = tableList.Select(x => srcDs.Tables[x])
				.Where(x => x != null);
			foreach (var curTable in tables)
			{
				switch (copyMode)
				{
					case ModifyArea.ChangesOnly:
					case ModifyArea.ChangesWithSchema:
						{
							// GetChanges returns null when the table has no changes;
							// ChangesWithSchema then merges an empty clone so the table still
							// exists in Ds.
							var tableChanges = curTable.GetChanges();
							if (tableChanges != null)
							{
								Ds.Merge(tableChanges);
							}
							else if (copyMode == ModifyArea.ChangesWithSchema)
							{
								Ds.Merge(curTable.Clone());
							}
						}
						break;
					default:
						Ds.Merge(curTable);
						break;
				}
			}
		}

		/// <summary>
		///   Usuwa ze zbiory wszystki tabele systemowe.
		/// </summary>
		public void ClearSysInfo()
		{
			// Removes the tables first so Init creates fresh empty ones instead of reattaching to
			// the old ones.
			if (Ds.Tables.Contains(Commands.TableName))
			{
				Ds.Tables.Remove(Commands.TableName);
			}

			if (Ds.Tables.Contains(Param.TableName))
			{
				Ds.Tables.Remove(Param.TableName);
			}

			Init();
		}

		/// <summary>
		///   resetuje zbior i tworzy nowe informacje dodatkowe.
		/// </summary>
		public void Reset()
		{
			Ds.Reset();
			Init();
		}

		#region Nested Types

		public enum ModifyArea
		{
			/// <summary>
			/// All rows will be copied.
			/// </summary>
			CompleteTable,
			/// <summary>
			/// Only changes rows will be copied.
			/// </summary>
			ChangesOnly,
			/// <summary>
			/// Only changed rows will be copied, but if no changed we also copy an empty table.
			/// </summary>
			ChangesWithSchema
		}

		#endregion Nested Types
	}

	public class RequestSystemInfo<TDataSet> : RequestSystemInfo where TDataSet : DataSet, new()
	{
		public RequestSystemInfo() : base(new TDataSet())
		{
		}

		public new TDataSet Ds => (TDataSet)base.Ds;
	}
}
