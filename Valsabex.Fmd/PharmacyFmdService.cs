/*
 * Sends pharmacy transactions to the mixed-bulk service and queries their results, using the
 * client factory and header builder inherited from BaseFmdService. Each call builds a request
 * whose header carries the caller's transaction id and sends it on a new client. The client is
 * closed on success, or aborted and the exception rethrown on failure, so no client outlives one
 * call.
 */
using System.Collections.Generic;
using System.Linq;
using Valsabex.Fmd.FmdMixedBulk;
using System.ServiceModel;

namespace Valsabex.Fmd
{
    public class PharmacyFmdService : BaseFmdService
    {
        public PharmacyFmdService(FmdConfiguration configuration) : base (configuration)
        { }

        public G195Response G195_SubmitMixedBulkTransaction(string trxId, List<MixedSingle_Type> items)
        {
            FmdMixedBulk.MixedBulkServicesClient service = CreateMixedBulkServicesClient();

            // send submit command (section 3.1.1. G195 - Submit bulk transaction)
            var g195Request = new FmdMixedBulk.G195Request();

            // header
            g195Request.Header = (FmdMixedBulk.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdMixedBulk", trxId);

            // body (items list)
            List<FmdMixedBulk.RequestMixedBulkData_TypeTrxItem> listTrxItems = new List<FmdMixedBulk.RequestMixedBulkData_TypeTrxItem>();
            foreach (var item in items)
            {
                // Each item is wrapped in its own list entry. An empty items list gives an empty
                // TrxList array.
                listTrxItems.Add(new FmdMixedBulk.RequestMixedBulkData_TypeTrxItem() { Item = item });
            }

            g195Request.Body = new RequestMixedBulkData_Type()
            {
                TrxList = listTrxItems.ToArray()
            };

            try
            {
                FmdMixedBulk.G195Response g195Response = service.G195SubmitBulkTransaction(g195Request);
                service.Close();
                return g195Response;
            }
            catch
            {
                // Abort is used instead of Close because Close on a faulted channel can throw
                // itself. The original exception is then rethrown unchanged.
                service.Abort();
                throw;
            }
        }

        public G196Response G196_RequestMixedBulkTransactionResult(string trxId, string trxIdToCheck)
        {
            FmdMixedBulk.MixedBulkServicesClient service = CreateMixedBulkServicesClient();

            // send request Item status (section 3.1.4. G196 - Request bulk transaction result)
            var g196Request = new FmdMixedBulk.G196Request();

            // The cast throws if SetHeaderRequest returns anything other than this proxy's header
            // type.
            g196Request.Header = (FmdMixedBulk.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdMixedBulk", trxId);

            // trxIdToCheck refers to the earlier transaction whose result is wanted, while trxId
            // goes in the header of this query.
            g196Request.Body = new FmdMixedBulk.I6_ResultTransactionData_Type
            {
                RefNMVSTrxId = trxIdToCheck
            };
            try
            {
                FmdMixedBulk.G196Response g196Response = service.G196RequestBulkTransactionResult(g196Request);
                service.Close();
                return g196Response;
            }
            catch
            {
                service.Abort();
                throw;
            }
        }



    }
}
