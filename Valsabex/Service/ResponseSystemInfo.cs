/*
 * Wraps a DataSet that carries a response's system tables (commands, parameters and messages) next
 * to ordinary data tables. The constructor and Init attach the SysCommand, SysParam and SysMessage
 * helpers to Ds, and the removal methods and Reset call Init again afterwards to rebuild them. The
 * status properties all read the message table: StatusOk needs no errors and exactly one STATUS
 * row whose SysDescription is OK, and the other flags are built on it.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valsabex.Common;
using Valsabex.Utils.Data.Extensions;

namespace Valsabex.Service
{
	public class ResponseSystemInfo
	{
		public ResponseSystemInfo(DataSet ds = null)
		{
			Ds = ds ?? new DataSet();
			Init();
		}

		/// <summary>
		/// Usuwa z dataset wszystkie tabele poza systemowymi.
		/// </summary>
		public void ClearNonSysData()
		{
			// Relations are cleared first because a DataSet refuses to remove a table that takes
			// part in a relation.
			Common.Data.ClearDsRelations(Ds);

			// ToList takes a snapshot so tables can be removed while looping, and names are
			// compared ignoring case.
			foreach (var dt in Ds.Tables.AsEnumerable().ToList())
			{
				if (!SystemTableNames.Contains(dt.TableName, System.StringComparer.OrdinalIgnoreCase))
				{
					Ds.Tables.Remove(dt);
					continue;
				}
			}
		}

		/// <summary>
		///     Usuwa ze zbiory wszystki tabele systemowe.
		/// </summary>
		public void ClearSysInfo()
		{
			foreach (var tableName in SystemTableNames)
			{
				if (Ds.Tables.Contains(tableName))
				{
					Ds.Tables.Remove(tableName);
				}
			}

			Init();
		}

		/// <summary>
		///     Resetuje zbiór danych i tworzy nowe informacje systemowe.
		/// </summary>
		public void Reset()
		{
			Ds.Reset();
			Init();
		}

		/// <summary>
		///     Usuwa zbędne, bo puste tabele systemowe.
		/// </summary>
		public void Shrink()
		{
			foreach (var tableName in SystemTableNames)
			{
				var curTable = Ds.Tables[tableName];
				if (curTable != null)
				{
					// Only system tables with zero rows are dropped, and Init is not called, so
					// the helpers keep their references to the removed tables.
					if (curTable.Rows.Count == 0)
					{
						Ds.Tables.Remove(curTable);
					}
				}
			}
		}

		public DataSet Ds { get; }

		public void Init()
		{
			Commands = new SysCommand(Ds);
			Param = new SysParam(Ds);
			Message = new SysMessage(Ds);
		}

		#region Properties

		/// <summary>
		/// IsSTOP and IsUserActionReq are false whenever StatusOk is false, so finishing needs
		/// status OK with no Stop and no WarningWithAgree message.
		/// </summary>
		public bool IsActionFinish => StatusOk && !IsSTOP && !IsUserActionReq;

		public bool IsSTOP => StatusOk && Message.CountType(MsgType.Stop) > 0;

		public bool IsUserActionReq => StatusOk && Message.CountType(MsgType.WarningWithAgree) > 0;

		public bool StatusOk => Message.ErrorCount == 0 && Message.Table.Select("[Name]='STATUS' AND [SysDescription]='OK'").Length == 1;

		#endregion Properties

		#region Public Properties

		public SysCommand Commands { get; private set; }

		public SysMessage Message { get; private set; }

		public SysParam Param { get; private set; }

		/// <summary>
		/// A new array is built on each read from the current helpers' table names.
		/// </summary>
		public IReadOnlyCollection<string> SystemTableNames => new[] { Commands.TableName, Message.TableName, Param.TableName };

		#endregion Public Properties
	}

	public class ResponseSystemInfo<TDataSet> : ResponseSystemInfo where TDataSet : DataSet, new()
	{
		public ResponseSystemInfo() : base(new TDataSet())
		{
		}

		public new TDataSet Ds => (TDataSet)base.Ds;
	}
}
