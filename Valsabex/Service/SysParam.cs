using System.Data;

namespace Valsabex.Service
{
	/// <summary>
	///     Klasa zawiera informacje o parametrach systemu.
	/// </summary>
	public class SysParam : SysBase
	{
		/// <summary>
		///     Nazwa tabeli w której znajdują się parametry dodatkowe.
		/// </summary>
		private const string cTableName = "SysParam";

		/// <summary>
		///     Konstruktor dla Client-a tworzący tabelę parametrów systemu.
		/// </summary>
		/// <param name="pDs">Gdy == null, to zostanie utworzony nowy zbiór danych.</param>
		public SysParam(DataSet pDs) : base(pDs, cTableName) { }
	}
}
