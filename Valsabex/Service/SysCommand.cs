using System.Data;

namespace Valsabex.Service
{
	/// <summary>
	/// Klasa zawierająca informacje o komendach systemu.
	/// </summary>

	public class SysCommand {
		/// <summary>
		/// Nazwa tabeli w której znajdują się parametry dodatkowe.
		/// </summary>
		private const string cTableName = "SysCommand";

		/// <summary>
		/// Inicjuje informacje systemowe zawartowe w <see cref="DataTable"/> określonym w parametrze. Gdy parametr nie określony, tworzony jest nowy zestaw danych.
		/// </summary>
		public SysCommand(DataSet pDs) {
			// With no dataset, the table is created in a new dataset no caller can reach.
			if(pDs == null) {
				pDs = new DataSet(); // nie powinno być nigdy
			}

			// An existing SysCommand table is reused, keeping its rows and schema.
			if(pDs.Tables.Contains(cTableName)) {
				this.Table = pDs.Tables[cTableName];
			} else {
				CreateTable();
				pDs.Tables.Add(Table);
			}
		}

		/// <summary>
		/// Dodaje wiadomość, na podstawie cześci składowych.
		/// </summary>
		/// <param name="pServiceName">Nazwa usługi, do której kierowana jest wiadomość.</param>
		/// <param name="pCommandName">Nazwa komendy.</param>
		/// <param name="pParam">Parametr.</param>
		public void AddCommand(string pServiceName, string pCommandName, string pParam) {
			// Id is filled by the auto-increment column from 1; AcceptChanges keeps the row out of
			// GetChanges.
			DataRow vRow = this.Table.NewRow();
			vRow["ServiceName"] = pServiceName;
			vRow["CommandName"] = pCommandName;
			vRow["Param"] = pParam;
			this.Table.Rows.Add(vRow);
			vRow.AcceptChanges();
		}

		/// <summary>
		/// Dodaje wiadomość, na podstawie cześci składowych. 
		/// </summary>
		/// <param name="pServiceName">Nazwa usługi, do której kierowana jest wiadomość.</param>
		/// <param name="pCommandName">Nazwa komendy.</param>
		public void AddCommand(string pServiceName, string pCommandName)
		{
			this.AddCommand(pServiceName, pCommandName, null);
		}

		/// <summary>
		/// Tworzy definicję tabeli
		/// </summary>
		private void CreateTable() {
			// Id auto-increments by 1 from 1, giving each command a number in the order added.
			Table = new DataTable(cTableName);
			Table.Columns.Add("Id", typeof (System.Int16));
			Table.Columns.Add("ServiceName", typeof (System.String));
			Table.Columns.Add("CommandName", typeof (System.String));
			Table.Columns.Add("Param", typeof (System.String));

			this.Table.Columns["Id"].AutoIncrement = true;
			this.Table.Columns["Id"].AutoIncrementSeed = 1;
			this.Table.Columns["Id"].AutoIncrementStep = 1;
			Table.AcceptChanges();
		}

		/// <summary>
		/// Uzyskuje nazwę tabeli w której znajdują się parametry dodatkowe.
		/// </summary>
		public string TableName {
			get { return cTableName; }
		}

		/// <summary>
		/// Uzyskuje tabelę informacji.
		/// </summary>
		public DataTable Table { get; private set; }
	}
}
