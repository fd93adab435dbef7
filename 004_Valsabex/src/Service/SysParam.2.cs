using System.Data;

namespace Valsabex.Service
{
   public class SysParam : SysBase
   {
      private const string cTableName = "SysParam";
      public SysParam(DataSet pDs) : base(pDs, cTableName){}
   }
}
