/*
 * Wraps the single-pack and bulk operations of a wholesaler FMD connection, with one public method
 * per operation code such as G140 or G175. Each method follows the same path: some first reject
 * missing inputs, then the method gets a new client from the base class and builds a request. The
 * header comes from SetHeaderRequest with the caller's trxId, the body from a shared base-class
 * builder, and the client's response is returned unchanged. Single-pack methods use FmdSinglePack
 * types and bulk methods use FmdBulk types, and a request of one set cannot take a header or body
 * of the other. The class declares no fields, so all configuration lives in the base class.
 */
using System.Collections.Generic;

namespace Valsabex.Fmd {
    public class WholesalerFmdService : BaseFmdService {

        /// <param name="configuration">Kofiguracja FMD</param>
        public WholesalerFmdService(FmdConfiguration configuration) : base(configuration) {
        }

        /// <summary>
        /// Sends one pack identified by serial, lot, expiry and GTIN, and passes schemeType to the
        /// body builder together with the GTIN.
        /// </summary>
        public FmdSinglePack.G140Response G140_ExportSinglePack(string trxId, string serial, string lot, string expiry, string gtin, FmdSinglePack.CatalogProductSchema_Type schemeType) {
            // IsNullOrWhiteSpace rejects null, empty and blank text alike, so a serial of "   "
            // throws here before any client is created; the thrown type is a plain
            // System.Exception, not FmdServiceException, so a catch for the latter does not see
            // it.
            if (string.IsNullOrWhiteSpace(serial) || string.IsNullOrWhiteSpace(gtin) || string.IsNullOrWhiteSpace(lot) || string.IsNullOrWhiteSpace(expiry))
                throw new System.Exception("Uszkodzony kod - brak przynajmniej jedenego z wymaganych elementów");

            // A new client is requested on every call, and this class keeps none between calls.
            var client = CreateSinglePackServicesClient();

            var request = new FmdSinglePack.G140Request();
            // The string tells SetHeaderRequest which namespace's header to build; if the object
            // it returns is not an FmdSinglePack.RequestHeaderData_Type, the explicit cast throws
            // InvalidCastException at run time.
            request.Header = (FmdSinglePack.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSinglePack", trxId);
            // G140, G160, G170 and G180 share this body helper, so a change to it alters all four
            // requests.
            request.Body = CreateSinglepackRequestData(serial, lot, expiry, gtin, schemeType);

            // The response is returned as received, and nothing here inspects its content, so the
            // caller must read any result it carries.
            return client.G140Export(request);
        }

        /// <summary>
        /// Builds the same header and body as G140 and sends them through G160FreeSample; the
        /// inputs are passed on without the blank check that G140 makes.
        /// </summary>
        public FmdSinglePack.G160Response G160_FreeSampleSinglePack(string trxId, string serial, string lot, string expiry, string gtin, FmdSinglePack.CatalogProductSchema_Type schemeType) {
            var client = CreateSinglePackServicesClient();

            var request = new FmdSinglePack.G160Request();
            request.Header = (FmdSinglePack.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSinglePack", trxId);
            request.Body = CreateSinglepackRequestData(serial, lot, expiry, gtin, schemeType);

            return client.G160FreeSample(request);
        }

        /// <summary>
        /// Same request shape as G140, sent through G170Lock.
        /// </summary>
        public FmdSinglePack.G170Response G170_LockSinglePack(string trxId, string serial, string lot, string expiry, string gtin, FmdSinglePack.CatalogProductSchema_Type schemeType) {
            var client = CreateSinglePackServicesClient();

            var request = new FmdSinglePack.G170Request();
            request.Header = (FmdSinglePack.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSinglePack", trxId);
            request.Body = CreateSinglepackRequestData(serial, lot, expiry, gtin, schemeType);

            return client.G170Lock(request);
        }

        /// <summary>
        /// In the undo variant, trxId names this new request in the header, while refClientTrxId
        /// goes into the body beside the pack data.
        /// </summary>
        public FmdSinglePack.G141Response G141_UndoExportSinglePack(string trxId, string refClientTrxId, string serial, string lot, string expiry, string gtin, FmdSinglePack.CatalogProductSchema_Type schemeType) {
            if (string.IsNullOrWhiteSpace(serial) || string.IsNullOrWhiteSpace(gtin) || string.IsNullOrWhiteSpace(lot) || string.IsNullOrWhiteSpace(expiry))
                throw new System.Exception("Uszkodzony kod - brak przynajmniej jedenego z wymaganych elementów");

            var client = CreateSinglePackServicesClient();

            var request = new FmdSinglePack.G141Request();
            request.Header = (FmdSinglePack.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSinglePack", trxId);
            // CreateRequestUndoSingleData takes refClientTrxId first and then serial, but the bulk
            // undo helper takes lot first and refClientTrxId second; all of these are strings, so
            // a swapped argument still compiles.
            request.Body = CreateRequestUndoSingleData(refClientTrxId, serial, lot, expiry, gtin, schemeType);

            return client.G141UndoExport(request);
        }

        /// <summary>
        /// Same undo body as G141, sent through G161UndoFreeSample, with no blank check on the
        /// inputs.
        /// </summary>
        public FmdSinglePack.G161Response G161_UndoFreeSampleSinglePack(string trxId, string refClientTrxId, string serial, string lot, string expiry, string gtin, FmdSinglePack.CatalogProductSchema_Type schemeType) {
            var client = CreateSinglePackServicesClient();

            var request = new FmdSinglePack.G161Request();
            request.Header = (FmdSinglePack.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSinglePack", trxId);
            request.Body = CreateRequestUndoSingleData(refClientTrxId, serial, lot, expiry, gtin, schemeType);

            return client.G161UndoFreeSample(request);
        }

        /// <summary>
        /// Same undo body as G141, sent through G171UndoLock.
        /// </summary>
        public FmdSinglePack.G171Response G171_UndoLockSinglePack(string trxId, string refClientTrxId, string serial, string lot, string expiry, string gtin, FmdSinglePack.CatalogProductSchema_Type schemeType) {
            var client = CreateSinglePackServicesClient();

            var request = new FmdSinglePack.G171Request();
            request.Header = (FmdSinglePack.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSinglePack", trxId);
            request.Body = CreateRequestUndoSingleData(refClientTrxId, serial, lot, expiry, gtin, schemeType);

            return client.G171UndoLock(request);
        }

        /// <summary>
        /// Same body as G140, sent through G180Stolen.
        /// </summary>
        public FmdSinglePack.G180Response G180_StolenSinglePack(string trxId, string serial, string lot, string expiry, string gtin, FmdSinglePack.CatalogProductSchema_Type schemeType) {
            var client = CreateSinglePackServicesClient();

            var request = new FmdSinglePack.G180Request();
            request.Header = (FmdSinglePack.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSinglePack", trxId);
            request.Body = CreateSinglepackRequestData(serial, lot, expiry, gtin, schemeType);

            return client.G180Stolen(request);
        }

        /// <summary>
        /// Manual entry takes only serial and GTIN, so no lot or expiry reaches the service, and
        /// the body is built inline instead of through a shared helper.
        /// </summary>
        public FmdSinglePack.G182Response G182_StolenSinglePackManualEntry(string trxId, string serial, string gtin, FmdSinglePack.CatalogProductSchema_Type schemeType) {
            var client = CreateSinglePackServicesClient();

            var request = new FmdSinglePack.G182Request();
            request.Header = (FmdSinglePack.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSinglePack", trxId);
            // The serial goes into Pack.sn, and ProductIdentifier_Type pairs the GTIN value with
            // schemeType.
            request.Body = new FmdSinglePack.ManualRequestData_Type
            {
                Pack = new FmdSinglePack.RequestPack_Type { sn = serial },
                Product = new FmdSinglePack.ManualRequestData_TypeProduct { ProductCode = new FmdSinglePack.ProductIdentifier_Type { scheme = schemeType, Value = gtin } }
            };

            return client.G182StolenManualEntry(request);
        }

        /// <summary>
        /// A bulk request carries one lot, one expiry and one GTIN for the whole list, so every
        /// serial in serials is sent under that single batch and product.
        /// </summary>
        public FmdBulk.G115Response G115_BulkVerifyPacks(string trxId, string lot, List<string> serials, string expiry, string gtin, FmdBulk.CatalogProductSchema_Type schemeType) {
            // The guard checks the list, not its items: a list of "" and "A1" has Count 2 and
            // passes, while an empty list throws before any client is created.
            if (serials == null || serials.Count == 0 || string.IsNullOrWhiteSpace(gtin) || string.IsNullOrWhiteSpace(lot) || string.IsNullOrWhiteSpace(expiry))
                throw new System.Exception("Uszkodzony kod - brak przynajmniej jedenego z wymaganych elementów");

            // Bulk operations use their own client. Their headers are FmdBulk types, so the name
            // passed to SetHeaderRequest must be "Valsabex.Fmd.FmdBulk" to match the cast.
            var client = CreateBulkServicesClient();

            var request = new FmdBulk.G115Request();
            request.Header = (FmdBulk.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdBulk", trxId);
            // CreateRequestBulkData takes lot before serials, the same order as this method's
            // parameters; the nine bulk operations from G115 to G185 all share it.
            request.Body = CreateRequestBulkData(lot, serials, expiry, gtin, schemeType);

            return client.G115BulkVerify(request);
        }

        /// <summary>
        /// Same checks and body as G115, sent through G125BulkDispense.
        /// </summary>
        public FmdBulk.G125Response G125_BulkDispensePacks(string trxId, string lot, List<string> serials, string expiry, string gtin, FmdBulk.CatalogProductSchema_Type schemeType) {
            if (serials == null || serials.Count == 0 || string.IsNullOrWhiteSpace(gtin) || string.IsNullOrWhiteSpace(lot) || string.IsNullOrWhiteSpace(expiry))
                throw new System.Exception("Uszkodzony kod - brak przynajmniej jedenego z wymaganych elementów");

            var client = CreateBulkServicesClient();

            var request = new FmdBulk.G125Request();
            request.Header = (FmdBulk.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdBulk", trxId);
            request.Body = CreateRequestBulkData(lot, serials, expiry, gtin, schemeType);

            return client.G125BulkDispense(request);
        }

        /// <summary>
        /// Same checks and body as G115, sent through G135BulkDestroy.
        /// </summary>
        public FmdBulk.G135Response G135_BulkDestroyPacks(string trxId, string lot, List<string> serials, string expiry, string gtin, FmdBulk.CatalogProductSchema_Type schemeType) {
            if (serials == null || serials.Count == 0 || string.IsNullOrWhiteSpace(gtin) || string.IsNullOrWhiteSpace(lot) || string.IsNullOrWhiteSpace(expiry))
                throw new System.Exception("Uszkodzony kod - brak przynajmniej jedenego z wymaganych elementów");

            var client = CreateBulkServicesClient();

            var request = new FmdBulk.G135Request();
            request.Header = (FmdBulk.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdBulk", trxId);
            request.Body = CreateRequestBulkData(lot, serials, expiry, gtin, schemeType);

            return client.G135BulkDestroy(request);
        }

        /// <summary>
        /// Same checks and body as G115, sent through G145BulkExport.
        /// </summary>
        public FmdBulk.G145Response G145_BulkExportPacksToNonEU(string trxId, string lot, List<string> serials, string expiry, string gtin, FmdBulk.CatalogProductSchema_Type schemeType) {
            if (serials == null || serials.Count == 0 || string.IsNullOrWhiteSpace(gtin) || string.IsNullOrWhiteSpace(lot) || string.IsNullOrWhiteSpace(expiry))
                throw new System.Exception("Uszkodzony kod - brak przynajmniej jedenego z wymaganych elementów");

            var client = CreateBulkServicesClient();

            var request = new FmdBulk.G145Request();
            request.Header = (FmdBulk.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdBulk", trxId);
            request.Body = CreateRequestBulkData(lot, serials, expiry, gtin, schemeType);

            return client.G145BulkExport(request);
        }

        /// <summary>
        /// Same checks and body as G115, sent through G155BulkSample.
        /// </summary>
        public FmdBulk.G155Response G155_BulkSamplePacks(string trxId, string lot, List<string> serials, string expiry, string gtin, FmdBulk.CatalogProductSchema_Type schemeType) {
            if (serials == null || serials.Count == 0 || string.IsNullOrWhiteSpace(gtin) || string.IsNullOrWhiteSpace(lot) || string.IsNullOrWhiteSpace(expiry))
                throw new System.Exception("Uszkodzony kod - brak przynajmniej jedenego z wymaganych elementów");

            var client = CreateBulkServicesClient();

            var request = new FmdBulk.G155Request();
            request.Header = (FmdBulk.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdBulk", trxId);
            request.Body = CreateRequestBulkData(lot, serials, expiry, gtin, schemeType);

            return client.G155BulkSample(request);
        }

        /// <summary>
        /// Same checks and body as G115, sent through G165BulkFreeSample.
        /// </summary>
        public FmdBulk.G165Response G165_BulkFreeSamplePacks(string trxId, string lot, List<string> serials, string expiry, string gtin, FmdBulk.CatalogProductSchema_Type schemeType) {
            if (serials == null || serials.Count == 0 || string.IsNullOrWhiteSpace(gtin) || string.IsNullOrWhiteSpace(lot) || string.IsNullOrWhiteSpace(expiry))
                throw new System.Exception("Uszkodzony kod - brak przynajmniej jedenego z wymaganych elementów");

            var client = CreateBulkServicesClient();

            var request = new FmdBulk.G165Request();
            request.Header = (FmdBulk.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdBulk", trxId);
            request.Body = CreateRequestBulkData(lot, serials, expiry, gtin, schemeType);

            return client.G165BulkFreeSample(request);
        }

        /// <summary>
        /// Same checks and body as G115, sent through G175BulkLocks.
        /// </summary>
        public FmdBulk.G175Response G175_BulkLockPacks(string trxId, string lot, List<string> serials, string expiry, string gtin, FmdBulk.CatalogProductSchema_Type schemeType) {
            if (serials == null || serials.Count == 0 || string.IsNullOrWhiteSpace(gtin) || string.IsNullOrWhiteSpace(lot) || string.IsNullOrWhiteSpace(expiry))
                throw new System.Exception("Uszkodzony kod - brak przynajmniej jedenego z wymaganych elementów");

            var client = CreateBulkServicesClient();

            var request = new FmdBulk.G175Request();
            request.Header = (FmdBulk.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdBulk", trxId);
            request.Body = CreateRequestBulkData(lot, serials, expiry, gtin, schemeType);

            return client.G175BulkLocks(request);
        }

        /// <summary>
        /// Same checks and body as G115, sent through G185BulkStolen.
        /// </summary>
        public FmdBulk.G185Response G185_BulkStolenPacks(string trxId, string lot, List<string> serials, string expiry, string gtin, FmdBulk.CatalogProductSchema_Type schemeType) {
            if (serials == null || serials.Count == 0 || string.IsNullOrWhiteSpace(gtin) || string.IsNullOrWhiteSpace(lot) || string.IsNullOrWhiteSpace(expiry))
                throw new System.Exception("Uszkodzony kod - brak przynajmniej jedenego z wymaganych elementów");

            var client = CreateBulkServicesClient();

            var request = new FmdBulk.G185Request();
            request.Header = (FmdBulk.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdBulk", trxId);
            request.Body = CreateRequestBulkData(lot, serials, expiry, gtin, schemeType);

            return client.G185BulkStolen(request);
        }

        public FmdBulk.G127Response G127_BulkUndoDispensePacks(string trxId, string refClientTrxId, string lot, List<string> serials, string expiry, string gtin, FmdBulk.CatalogProductSchema_Type schemeType) {
            // The guard checks only the serial list, GTIN and expiry; the lot is sent as given.
            if (serials == null || serials.Count == 0 || string.IsNullOrWhiteSpace(gtin) || string.IsNullOrWhiteSpace(expiry))
                throw new System.Exception("Uszkodzony kod - brak przynajmniej jedenego z wymaganych elementów");

            // The bulk undo methods use the same bulk client and FmdBulk header as the forward
            // operations; only the body helper differs.
            var client = CreateBulkServicesClient();

            var request = new FmdBulk.G127Request();
            request.Header = (FmdBulk.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdBulk", trxId);
            // As in the single-pack undo, the lot names the batch in the body, next to
            // refClientTrxId, while trxId identifies this undo request in the header.
            request.Body = CreateRequestUndoBulkData(lot, refClientTrxId, serials, expiry, gtin, schemeType);

            // The response is returned unchanged, as in the other methods.
            return client.G127BulkUndoDispense(request);
        }

        /// <summary>
        /// Same guard and undo body as G127, so a blank lot passes here too; only the request type
        /// and the client call differ.
        /// </summary>
        public FmdBulk.G147Response G147_BulkUndoExportPacksToNonEU(string trxId, string refClientTrxId, string lot, List<string> serials, string expiry, string gtin, FmdBulk.CatalogProductSchema_Type schemeType) {
            if (serials == null || serials.Count == 0 || string.IsNullOrWhiteSpace(gtin) || string.IsNullOrWhiteSpace(expiry))
                throw new System.Exception("Uszkodzony kod - brak przynajmniej jedenego z wymaganych elementów");

            var client = CreateBulkServicesClient();

            var request = new FmdBulk.G147Request();
            request.Header = (FmdBulk.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdBulk", trxId);
            // CreateRequestUndoBulkData takes lot before refClientTrxId, the reverse of this
            // method's own parameter order, so the call site must keep this order.
            request.Body = CreateRequestUndoBulkData(lot, refClientTrxId, serials, expiry, gtin, schemeType);

            return client.G147BulkUndoExport(request);
        }

        /// <summary>
        /// Same guard and undo body as G127, sent through G157BulkUndoSample.
        /// </summary>
        public FmdBulk.G157Response G157_BulkUndoSamplePacks(string trxId, string refClientTrxId, string lot, List<string> serials, string expiry, string gtin, FmdBulk.CatalogProductSchema_Type schemeType) {
            if (serials == null || serials.Count == 0 || string.IsNullOrWhiteSpace(gtin) || string.IsNullOrWhiteSpace(expiry))
                throw new System.Exception("Uszkodzony kod - brak przynajmniej jedenego z wymaganych elementów");

            var client = CreateBulkServicesClient();

            var request = new FmdBulk.G157Request();
            request.Header = (FmdBulk.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdBulk", trxId);
            request.Body = CreateRequestUndoBulkData(lot, refClientTrxId, serials, expiry, gtin, schemeType);

            return client.G157BulkUndoSample(request);
        }

        /// <summary>
        /// Same guard and undo body as G127, sent through G167BulkUndoFreeSample.
        /// </summary>
        public FmdBulk.G167Response G167_BulkUndoFreeSamplePacks(string trxId, string refClientTrxId, string lot, List<string> serials, string expiry, string gtin, FmdBulk.CatalogProductSchema_Type schemeType) {
            if (serials == null || serials.Count == 0 || string.IsNullOrWhiteSpace(gtin) || string.IsNullOrWhiteSpace(expiry))
                throw new System.Exception("Uszkodzony kod - brak przynajmniej jedenego z wymaganych elementów");

            var client = CreateBulkServicesClient();

            var request = new FmdBulk.G167Request();
            request.Header = (FmdBulk.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdBulk", trxId);
            request.Body = CreateRequestUndoBulkData(lot, refClientTrxId, serials, expiry, gtin, schemeType);

            return client.G167BulkUndoFreeSample(request);
        }

        /// <summary>
        /// Same guard and undo body as G127, sent through G177BulkUndoLock.
        /// </summary>
        public FmdBulk.G177Response G177_BulkUndoLockPacks(string trxId, string refClientTrxId, string lot, List<string> serials, string expiry, string gtin, FmdBulk.CatalogProductSchema_Type schemeType) {
            if (serials == null || serials.Count == 0 || string.IsNullOrWhiteSpace(gtin) || string.IsNullOrWhiteSpace(expiry))
                throw new System.Exception("Uszkodzony kod - brak przynajmniej jedenego z wymaganych elementów");

            var client = CreateBulkServicesClient();

            var request = new FmdBulk.G177Request();
            request.Header = (FmdBulk.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdBulk", trxId);
            request.Body = CreateRequestUndoBulkData(lot, refClientTrxId, serials, expiry, gtin, schemeType);

            return client.G177BulkUndoLock(request);
        }

        /// <summary>
        /// Queries a bulk transaction by its refNMVSTrxId, while trxId still names this query in
        /// the header; the body carries no pack data.
        /// </summary>
        public FmdBulk.G188Response G188_RequestBulkTransactionResult(string trxId, string refNMVSTrxId) {
            var client = CreateBulkServicesClient();

            var request = new FmdBulk.G188Request();
            request.Header = (FmdBulk.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdBulk", trxId);
            // No guard runs first, so a null or blank refNMVSTrxId is placed in the body as given.
            request.Body = new FmdBulk.I6_ResultTransactionData_Type { RefNMVSTrxId = refNMVSTrxId };

            return client.G188RequestBulkPackResult(request);
        }
    }
}
