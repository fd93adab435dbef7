/*
 * Data holder naming a column and the values it changes from and to.
 */
namespace Valsabex.Utils.Data.Models
{
	public class Transformation
	{
		public string ColumnName { get; set; }

		public object FromValue { get; set; }

		public object ToValue { get; set; }
	}
}
