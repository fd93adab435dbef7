using Valsabex.Fmd.Exceptions;
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;

namespace Valsabex.Fmd
{
    /// <summary>
    /// Base class for all services
    /// </summary>
    public abstract class BaseFmdService
    {
        /// <summary>
        /// Configuration for the system
        /// </summary>
        protected FmdConfiguration _fmdConfiguration;

        /// <summary>
        /// Cert to sign the message
        /// </summary>
        protected X509Certificate2 _certToSignMessage;

        /// <summary>
        /// Constructor with Fmd configuration
        /// </summary>
        /// <param name="configuration"></param>
        protected BaseFmdService(FmdConfiguration configuration)
        {
            _fmdConfiguration = configuration;
            // The certificate is looked up once here, so constructing a service throws when no
            // matching certificate is installed. Each Create...Client method runs the lookup
            // again, so a certificate removed or expired after construction still fails at client
            // creation.
            _certToSignMessage = GetCert(configuration.UserID);
        }

        /// <summary>
        /// Gets the cert.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns></returns>
        /// <exception cref="Valsabex.Fmd.Exceptions.FmdServiceNoCertyficateException"></exception>
        protected static X509Certificate2 GetCert(string userId)
        {
            // Only the current user's personal store is searched. The library therefore sees only
            // certificates installed for the Windows account it runs under, not machine-wide
            // certificates.
            X509Store x509store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            x509store.Open(OpenFlags.ReadOnly);
            // The filters narrow the set in turn: subject name contains userId, then issuer name
            // contains "NMVS Authentication CA", then valid at the local current time. Each empty
            // result throws the same FmdServiceNoCertyficateException, so the caller cannot tell
            // which filter failed.
            X509Certificate2Collection found = x509store.Certificates.Find(X509FindType.FindBySubjectName, userId, false);
            // Certificates already read into the collection stay usable after the store is closed.
            x509store.Close();
            if (found.Count == 0)
            {
                throw new FmdServiceNoCertyficateException();
            }
            found = found.Find(X509FindType.FindByIssuerName, @"NMVS Authentication CA", false);
            if (found.Count == 0)
            {
                throw new FmdServiceNoCertyficateException();
            }
            // FindByTimeValid checks the validity period against DateTime.Now. A certificate that
            // is not yet valid or has expired is rejected here, before any network call.
            found = found.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
            if (found.Count == 0)
            {
                throw new FmdServiceNoCertyficateException();
            }
            else if (found.Count > 0)
            {
                // When several certificates pass every filter, the first one in store order is
                // used. Which one that is does not depend on expiry date.
                return found[0];
            }
            return null;
        }

        /// <summary>
        /// Sets the request header.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <param name="trxId">The TRX identifier.</param>
        /// <returns></returns>
        protected object SetHeaderRequest(string serviceName, string trxId)
        {
            // The type names are built as "{serviceName}.X_Type", so serviceName must be the full
            // namespace of a generated service proxy (for example "Valsabex.Fmd.FmdSinglePack").
            // Type.GetType with a name that has no assembly qualifier only searches the calling
            // assembly and mscorlib, so the proxy types must live in this assembly. A wrong name
            // returns null, and the CreateInstance calls below then throw.
            Type headerRequestType = Type.GetType($"{serviceName}.RequestHeaderData_Type");
            Type authType = Type.GetType($"{serviceName}.RequestAuthHeaderData_Type");
            Type softwareType = Type.GetType($"{serviceName}.UserSoftware_Type");
            Type requestTransactionType = Type.GetType($"{serviceName}.RequestTransactionHeaderData_Type");
            // dynamic is used because each service proxy declares its own header, auth, software
            // and transaction types with the same member names. One routine can fill any of them,
            // and the caller casts the result to that proxy's RequestHeaderData_Type. A member
            // name that does not exist on a proxy type fails only at run time, with a binder
            // exception.
            dynamic operationRequest = Activator.CreateInstance(headerRequestType);
            dynamic authRequest = Activator.CreateInstance(authType);
            dynamic operationSoftware = Activator.CreateInstance(softwareType);
            dynamic requestTransaction = Activator.CreateInstance(requestTransactionType);
            authRequest.ClientLoginId = _fmdConfiguration.LoginID;
            authRequest.UserId = _fmdConfiguration.UserID;
            authRequest.Password = _fmdConfiguration.Password;
            // An empty or whitespace-only SubUserId is sent as null rather than as an empty
            // string.
            if (String.IsNullOrWhiteSpace(_fmdConfiguration.SubUserId))
            {
                authRequest.SubUserId = null;
            }
            else
            {
                authRequest.SubUserId = _fmdConfiguration.SubUserId;
            }
            // The child objects are attached before their fields are set. This works because the
            // same instances are held by reference, so the values set below still end up in the
            // returned header.
            operationRequest.Auth = authRequest;
            operationRequest.Transaction = requestTransaction;
            operationRequest.UserSoftware = operationSoftware;
            operationSoftware.name = _fmdConfiguration.SoftwareName;
            operationSoftware.supplier = _fmdConfiguration.SoftwareSupplier;
            operationSoftware.version = _fmdConfiguration.SoftwareVersion;
            // The same trxId becomes the ClientTrxId of this request. The undo methods pass the
            // ClientTrxId of the original operation separately as refClientTrxId.
            requestTransaction.ClientTrxId = trxId;
            requestTransaction.Language = _fmdConfiguration.Language;
            return operationRequest;
        }

        /// <summary>
        /// Creates the singlepack services client.
        /// </summary>
        /// <returns></returns>
        protected FmdSinglePack.SinglePackServicesClient CreateSinglePackServicesClient()
        {
            // ServicePointManager.SecurityProtocol is process-wide. Assigning Tls12 replaces the
            // protocol set for every HTTPS connection in the application, not only for this
            // client.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // Transport security with certificate client credentials means mutual TLS. The
            // endpoint URL must be https, and the client certificate proves the caller's identity
            // at the TLS layer.
            var wsHttpBinding = new WSHttpBinding
            {
                Security = { Mode = SecurityMode.Transport, Transport = { ClientCredentialType = HttpClientCredentialType.Certificate }  }
            };
            string endpoint = _fmdConfiguration.SinglePackServiceUrl;
            var client = new FmdSinglePack.SinglePackServicesClient(wsHttpBinding, new EndpointAddress(endpoint));
            // GetCert runs again here instead of reusing _certToSignMessage, so each client picks
            // up the certificate that is valid at the time it is created.
            client.ClientCredentials.ClientCertificate.Certificate = GetCert(_fmdConfiguration.UserID);
            // A new inspector instance is added to each client. Clients are created per call, so
            // behaviors do not accumulate on one endpoint.
            client.Endpoint.Behaviors.Add(new CustomMessageInspector());
            return client;
        }

        /// <summary>
        /// Creates the support services client.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Valsabex.Fmd.Exceptions.FmdServiceNoCertyficateException"></exception>
        protected FmdSupport.SupportServicesClient CreateSupportServicesClient()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var wsHttpBinding = new WSHttpBinding
            {
                Security = { Mode = SecurityMode.Transport, Transport = { ClientCredentialType = HttpClientCredentialType.Certificate } }
            };
            string endpoint = _fmdConfiguration.SupportServiceUrl;
            var client = new FmdSupport.SupportServicesClient(wsHttpBinding, new EndpointAddress(endpoint));
            client.ClientCredentials.ClientCertificate.Certificate = GetCert(_fmdConfiguration.UserID);
            client.Endpoint.Behaviors.Add(new CustomMessageInspector());
            return client;
        }

        /// <summary>
        /// Creates the mixed bulk services client.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Valsabex.Fmd.Exceptions.FmdServiceNoCertyficateException"></exception>
        protected FmdMixedBulk.MixedBulkServicesClient CreateMixedBulkServicesClient()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var wsHttpBinding = new WSHttpBinding
            {
                Security = { Mode = SecurityMode.Transport, Transport = { ClientCredentialType = HttpClientCredentialType.Certificate } }
            };
            string endpoint = _fmdConfiguration.MixedBulkServiceUrl;
            var client = new FmdMixedBulk.MixedBulkServicesClient(wsHttpBinding, new EndpointAddress(endpoint));
            client.ClientCredentials.ClientCertificate.Certificate = GetCert(_fmdConfiguration.UserID);
            client.Endpoint.Behaviors.Add(new CustomMessageInspector());
            return client;
        }

        /// <summary>
        /// Creates the bulk services client.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Valsabex.Fmd.Exceptions.FmdServiceNoCertyficateException"></exception>
        protected FmdBulk.BulkServicesClient CreateBulkServicesClient()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var wsHttpBinding = new WSHttpBinding
            {
                Security = { Mode = SecurityMode.Transport, Transport = { ClientCredentialType = HttpClientCredentialType.Certificate } }
            };
            string endpoint = _fmdConfiguration.BulkServiceUrl;
            var client = new FmdBulk.BulkServicesClient(wsHttpBinding, new EndpointAddress(endpoint));
            client.ClientCredentials.ClientCertificate.Certificate = GetCert(_fmdConfiguration.UserID);
            client.Endpoint.Behaviors.Add(new CustomMessageInspector());
            return client;
        }

        /// <summary>
        /// Creates the master data client.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Valsabex.Fmd.Exceptions.FmdServiceNoCertyficateException"></exception>
        protected FmdMasterData.MasterDataServicesClient CreateMasterDataServicesClient()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var wsHttpBinding = new WSHttpBinding
            {
                Security = { Mode = SecurityMode.Transport, Transport = { ClientCredentialType = HttpClientCredentialType.Certificate } }
            };
            string endpoint = _fmdConfiguration.MasterDataServiceUrl;
            var client = new FmdMasterData.MasterDataServicesClient(wsHttpBinding, new EndpointAddress(endpoint));
            client.ClientCredentials.ClientCertificate.Certificate = GetCert(_fmdConfiguration.UserID);
            client.Endpoint.Behaviors.Add(new CustomMessageInspector());
            return client;
        }

        /// <summary>
        /// Pings the SinglePack service.
        /// </summary>
        /// <returns></returns>
        public bool PingSinglePack()
        {
            var client =
                CreateSinglePackServicesClient();
            // The ping request carries no header, so it does not use the login data from the
            // configuration. It still needs the client certificate.
            var request = new FmdSinglePack.SinglePackPingRequest();
            request.Input = "Ping";
            var result = client.PingSinglePack(request);
            // The ping succeeds only when the service echoes back exactly the string that was
            // sent. Any other output gives false rather than an exception, while transport or
            // certificate failures still throw.
            return request.Input == result.Output;
        }

        /// <summary>
        /// Creates the singlepack request data.
        /// </summary>
        /// <param name="serial">The serial.</param>
        /// <param name="lot">The lot.</param>
        /// <param name="expiry">The expiry.</param>
        /// <param name="gtin">The gtin.</param>
        /// <param name="schemeType">Type of the scheme.</param>
        /// <returns></returns>
        protected FmdSinglePack.RequestData_Type CreateSinglepackRequestData(string serial, string lot, string expiry, string gtin, FmdSinglePack.CatalogProductSchema_Type schemeType)
        {
            // Builds the body shared by verify, dispense, destroy and sample. Values are passed
            // through unchanged, and expiry is sent as the caller formatted it.
            return new FmdSinglePack.RequestData_Type()
            {
                Pack = new FmdSinglePack.RequestPack_Type() { sn = serial },
                Product = new FmdSinglePack.RequestProduct_Type()
                {
                    Batch = new FmdSinglePack.BaseBatch_Type() { Id = lot, ExpDate = expiry },
                    ProductCode = new FmdSinglePack.ProductIdentifier_Type() { Value = gtin, scheme = schemeType }
                }
            };
        }

        /// <summary>
        /// Creates the request undo single data.
        /// </summary>
        /// <param name="refClientTrxId">The reference client TRX identifier.</param>
        /// <param name="serial">The serial.</param>
        /// <param name="lot">The lot.</param>
        /// <param name="expiry">The expiry.</param>
        /// <param name="gtin">The gtin.</param>
        /// <param name="schemeType">Type of the scheme.</param>
        /// <returns></returns>
        protected FmdSinglePack.RequestUndoSingleData_Type CreateRequestUndoSingleData(string refClientTrxId, string serial, string lot, string expiry, string gtin, FmdSinglePack.CatalogProductSchema_Type schemeType)
        {
            // Same body as a single-pack request, plus the reference to the transaction being
            // undone.
            return new FmdSinglePack.RequestUndoSingleData_Type()
            {
                Pack = new FmdSinglePack.RequestPack_Type() { sn = serial },
                Product = new FmdSinglePack.RequestProduct_Type()
                {
                    Batch = new FmdSinglePack.BaseBatch_Type() { ExpDate = expiry, Id = lot },
                    ProductCode = new FmdSinglePack.ProductIdentifier_Type() { scheme = schemeType, Value = gtin }
                },
                RefClientTrxId = refClientTrxId
            };
        }

        /// <summary>
        /// Creates the request bulk data.
        /// </summary>
        /// <param name="lot">The lot.</param>
        /// <param name="serials">The serials.</param>
        /// <param name="expiry">The expiry.</param>
        /// <param name="gtin">The gtin.</param>
        /// <param name="schemeType">Type of the scheme.</param>
        /// <returns></returns>
        protected FmdBulk.RequestBulkData_Type CreateRequestBulkData(string lot, List<string> serials, string expiry, string gtin, FmdBulk.CatalogProductSchema_Type schemeType)
        {
            // Each serial becomes one pack entry, in the same order as the input list. An empty
            // list gives an empty Packs array, a null list throws NullReferenceException, and
            // duplicate serials are sent twice.
            List<FmdBulk.RequestPack_Type> requestPacks = new List<FmdBulk.RequestPack_Type>();
            foreach (var serial in serials)
            {
                requestPacks.Add(new FmdBulk.RequestPack_Type() { sn = serial });
            }
            return new FmdBulk.RequestBulkData_Type()
            {
                Packs = requestPacks.ToArray(),
                Product = new FmdBulk.RequestProduct_Type()
                {
                    Batch = new FmdBulk.BaseBatch_Type() { ExpDate = expiry, Id = lot },
                    ProductCode = new FmdBulk.ProductIdentifier_Type() { scheme = schemeType, Value = gtin }
                }
            };
        }

        /// <summary>
        /// Creates the request undo bulk data.
        /// </summary>
        /// <param name="lot">The lot.</param>
        /// <param name="refClientTrxId">The reference client TRX identifier.</param>
        /// <param name="serials">The serials.</param>
        /// <param name="expiry">The expiry.</param>
        /// <param name="gtin">The gtin.</param>
        /// <param name="schemeType">Type of the scheme.</param>
        /// <returns></returns>
        protected FmdBulk.RequestUndoBulkData_Type CreateRequestUndoBulkData(string lot, string refClientTrxId, List<string> serials, string expiry, string gtin, FmdBulk.CatalogProductSchema_Type schemeType)
        {
            // Packs are built in the same order as serials. The same rules apply to an empty, null
            // or duplicated list.
            List<FmdBulk.RequestPack_Type> requestPacks = new List<FmdBulk.RequestPack_Type>();
            foreach (var serial in serials)
            {
                requestPacks.Add(new FmdBulk.RequestPack_Type() { sn = serial });
            }
            return new FmdBulk.RequestUndoBulkData_Type()
            {
                Packs = requestPacks.ToArray(),
                Product = new FmdBulk.RequestProduct_Type()
                {
                    Batch = new FmdBulk.BaseBatch_Type() { ExpDate = expiry, Id = lot },
                    ProductCode = new FmdBulk.ProductIdentifier_Type() { scheme = schemeType, Value = gtin }
                },
                RefClientTrxId = refClientTrxId
            };
        }

        /// <summary>
        /// G110s the verify singlepack.
        /// Hurtowy przegląd opakowania polega na skanowaniu kodów produktu realizowane przed dalszą wysyłką.
        /// Bezpośrednio po wykonaniu przeglądu operator powinien przekazać opakowania do dystrybucji komercyjnej.
        /// </summary>
        /// <param name="trxId">Transaction ID</param>
        /// <param name="serial">Serial number of the unit</param>
        /// <param name="gtin">GTIN Product Code</param>
        /// <param name="lot">Lot number</param>
        /// <param name="expiry">Expiration date</param>
        /// <param name="schemeType">
        /// Type: int (optional) - Determines the type of Product Code contained in attribute Value.
        /// If ProductCodeType is GTIN, it must conform to GS1 GTIN format. 
        /// If ProductCodeType is NTIN, it must conform to 10-digit NTIN. 
        /// If ProductCodeType is HIBC, it must conform to syntax defined by HIBC/HIBCC. 
        /// Defautl value is GTIN.
        /// </param>
        /// <returns>Returns Pack and Product Data to be verified by Counterparty.</returns>
        /// <exception cref="System.Exception">Uszkodzony kod - brak przynajmniej jednego z wymaganych elementów</exception>
        public FmdSinglePack.G110Response G110_VerifySinglePack(string trxId, string serial, string gtin, string lot, string expiry, FmdSinglePack.CatalogProductSchema_Type schemeType = FmdSinglePack.CatalogProductSchema_Type.GTIN)
        {
            // All four fields read from the pack code must be present. A null, empty or whitespace
            // value is rejected locally with a plain Exception before any client or certificate is
            // created, so no request reaches the service.
            if (String.IsNullOrWhiteSpace(serial) || String.IsNullOrWhiteSpace(gtin) ||
                String.IsNullOrWhiteSpace(lot) || String.IsNullOrWhiteSpace(expiry)
                )
            {
                throw new Exception("Uszkodzony kod - brak przynajmniej jednego z wymaganych elementów");
            }
            // A new client and a new certificate lookup are made on every call. Certificate
            // problems therefore surface per operation, not only at construction.
            var client = CreateSinglePackServicesClient();
            var request = new FmdSinglePack.G110Request();
            request.Header = (FmdSinglePack.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSinglePack", trxId);
            request.Body = CreateSinglepackRequestData(serial, lot, expiry, gtin, schemeType);
            // Faults returned by the service arrive as WCF exceptions from this call. Business
            // results come back inside the returned response.
            return client.G110Verify(request);
        }

        /// <summary>
        /// G120s the dispense singlepack.
        /// Odbiór detaliczny polega na odczytywaniu kodów z opakowań przychodzących do apteki i potwierdzeniu ich kompletności
        /// </summary>
        /// <param name="trxId">Transaction ID</param>
        /// <param name="serial">Serial number of the unit</param>
        /// <param name="gtin">GTIN Product Code</param>
        /// <param name="lot">Lot number</param>
        /// <param name="expiry">Expiration date</param>
        /// <param name="schemeType">
        /// Type: int (optional) - Determines the type of Product Code contained in attribute Value.
        /// If ProductCodeType is GTIN, it must conform to GS1 GTIN format. 
        /// If ProductCodeType is NTIN, it must conform to 10-digit NTIN. 
        /// If ProductCodeType is HIBC, it must conform to syntax defined by HIBC/HIBCC. 
        /// Defautl value is GTIN.
        /// </param>
        /// <returns></returns>
        /// <exception cref="System.Exception">Uszkodzony kod - brak przynajmniej jednego z wymaganych elementów</exception>
        public FmdSinglePack.G120Response G120_DispenseSinglePack(string trxId, string serial, string gtin, string lot, string expiry, FmdSinglePack.CatalogProductSchema_Type schemeType = FmdSinglePack.CatalogProductSchema_Type.GTIN)
        {
            // The same local check as for verification: a missing serial, product code, batch or
            // expiry stops the dispense before anything is sent.
            if (String.IsNullOrWhiteSpace(serial) || String.IsNullOrWhiteSpace(gtin) ||
                String.IsNullOrWhiteSpace(lot) || String.IsNullOrWhiteSpace(expiry)
                )
            {
                throw new Exception("Uszkodzony kod - brak przynajmniej jednego z wymaganych elementów");
            }
            var client =
                CreateSinglePackServicesClient();
            var request = new FmdSinglePack.G120Request();
            request.Header = (FmdSinglePack.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSinglePack", trxId);
            request.Body = CreateSinglepackRequestData(serial, lot, expiry, gtin, schemeType);
            return client.G120Dispense(request);
        }

        /// <summary>
        /// G122s the dispense singlepack manual entry.
        /// Odbiór detaliczny ręczny polega na odczytywaniu kodów z opakowań przychodzących do apteki i wprowadzeniu ich statusu do repozytorium.Aplikacja klienta minimum bazuje na przepływie dla G120
        /// </summary>
        /// <param name="trxId">Transaction ID</param>
        /// <param name="serial">Serial number of the unit</param>
        /// <param name="gtin">GTIN Product Code</param>
        /// <param name="schemeType">
        /// Type: int (optional) - Determines the type of Product Code contained in attribute Value.
        /// If ProductCodeType is GTIN, it must conform to GS1 GTIN format. 
        /// If ProductCodeType is NTIN, it must conform to 10-digit NTIN. 
        /// If ProductCodeType is HIBC, it must conform to syntax defined by HIBC/HIBCC. 
        /// Defautl value is GTIN.
        /// </param>
        /// <returns></returns>
        /// <exception cref="System.Exception">Uszkodzony kod - brak przynajmniej jednego z wymaganych elementów</exception>
        public FmdSinglePack.G122Response G122_DispenseSinglePackManualEntry(string trxId, string serial, string gtin, FmdSinglePack.CatalogProductSchema_Type schemeType = FmdSinglePack.CatalogProductSchema_Type.GTIN)
        {
            // Manual entry needs only the serial and the product code. Batch and expiry are not
            // sent in this request at all.
            if (String.IsNullOrWhiteSpace(serial) || String.IsNullOrWhiteSpace(gtin))
            {
                throw new Exception("Uszkodzony kod - brak przynajmniej jednego z wymaganych elementów");
            }
            var client =
                CreateSinglePackServicesClient();
            var request = new FmdSinglePack.G122Request();
            request.Header = (FmdSinglePack.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSinglePack", trxId);
            // The body is built inline because the manual-entry request uses
            // ManualRequestData_TypeProduct, which has no Batch, so the shared singlepack builder
            // cannot be used.
            request.Body = new FmdSinglePack.ManualRequestData_Type()
            {
                Pack = new FmdSinglePack.RequestPack_Type() { sn = serial },
                Product = new FmdSinglePack.ManualRequestData_TypeProduct()
                {
                    ProductCode = new FmdSinglePack.ProductIdentifier_Type() { scheme = schemeType, Value = gtin }
                }
            };
            return client.G122DispenseManualEntry(request);
        }

        /// <summary>
        /// G130s the destroy singlepack.
        /// Destrukcja polega na odczytywaniu kodów z opakowań wysyłanych do zniszczenia i potwierdzenie ich kompletności
        /// </summary>
        /// <param name="trxId">Transaction ID</param>
        /// <param name="serial">Serial number of the unit</param>
        /// <param name="gtin">GTIN Product Code</param>
        /// <param name="lot">Lot number</param>
        /// <param name="expiry">Expiration date</param>
        /// <param name="schemeType">
        /// Type: int (optional) - Determines the type of Product Code contained in attribute Value.
        /// If ProductCodeType is GTIN, it must conform to GS1 GTIN format. 
        /// If ProductCodeType is NTIN, it must conform to 10-digit NTIN. 
        /// If ProductCodeType is HIBC, it must conform to syntax defined by HIBC/HIBCC. 
        /// Defautl value is GTIN.
        /// </param>
        /// <returns></returns>
        /// <exception cref="System.Exception">Uszkodzony kod - brak przynajmniej jednego z wymaganych elementów</exception>
        public FmdSinglePack.G130Response G130_DestroySinglePack(string trxId, string serial, string gtin, string lot, string expiry, FmdSinglePack.CatalogProductSchema_Type schemeType = FmdSinglePack.CatalogProductSchema_Type.GTIN)
        {
            // A missing field is rejected locally, so destruction is never reported for a partly
            // read code.
            if (String.IsNullOrWhiteSpace(serial) || String.IsNullOrWhiteSpace(gtin) ||
                String.IsNullOrWhiteSpace(lot) || String.IsNullOrWhiteSpace(expiry))
            {
                throw new Exception("Uszkodzony kod - brak przynajmniej jednego z wymaganych elementów");
            }
            var client =
                CreateSinglePackServicesClient();
            var request = new FmdSinglePack.G130Request();
            request.Header = (FmdSinglePack.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSinglePack", trxId);
            request.Body = CreateSinglepackRequestData(serial, lot, expiry, gtin, schemeType);
            return client.G130Destroy(request);
        }

        /// <summary>
        /// G150s the sample singlepack.
        /// Pobranie próbki polega na odczytywaniu kodów z opakowań wysyłanych do zniszczenia jako próbka do badania i potwierdzenie ich kompletności
        /// </summary>
        /// <param name="trxId">Transaction ID</param>
        /// <param name="serial">Serial number of the unit</param>
        /// <param name="gtin">GTIN Product Code</param>
        /// <param name="lot">Lot number</param>
        /// <param name="expiry">Expiration date</param>
        /// <param name="schemeType">
        /// Type: int (optional) - Determines the type of Product Code contained in attribute Value.
        /// If ProductCodeType is GTIN, it must conform to GS1 GTIN format. 
        /// If ProductCodeType is NTIN, it must conform to 10-digit NTIN. 
        /// If ProductCodeType is HIBC, it must conform to syntax defined by HIBC/HIBCC. 
        /// Defautl value is GTIN.
        /// </param>
        /// <returns></returns>
        /// <exception cref="System.Exception">Uszkodzony kod - brak przynajmniej jednego z wymaganych elementów</exception>
        public FmdSinglePack.G150Response G150_SampleSinglePack(string trxId, string serial, string gtin, string lot, string expiry, FmdSinglePack.CatalogProductSchema_Type schemeType = FmdSinglePack.CatalogProductSchema_Type.GTIN)
        {
            // A missing field is rejected locally before the sample is reported.
            if (String.IsNullOrWhiteSpace(serial) || String.IsNullOrWhiteSpace(gtin) ||
                String.IsNullOrWhiteSpace(lot) || String.IsNullOrWhiteSpace(expiry))
            {
                throw new Exception("Uszkodzony kod - brak przynajmniej jednego z wymaganych elementów");
            }
            var client =
                CreateSinglePackServicesClient();
            var request = new FmdSinglePack.G150Request();
            request.Header = (FmdSinglePack.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSinglePack", trxId);
            request.Body = CreateSinglepackRequestData(serial, lot, expiry, gtin, schemeType);
            return client.G150Sample(request);
        }

        /// <summary>
        /// G121s the undo dispense singlepack.Anuluj odbiór detaliczny
        /// </summary>
        /// <param name="trxId">Transaction ID</param>
        /// <param name="refClientTrxId">Reference Client Transaction ID</param>
        /// <param name="serial">Serial number of the unit</param>
        /// <param name="gtin">GTIN Product Code</param>
        /// <param name="lot">Lot number</param>
        /// <param name="expiry">Expiration date</param>
        /// <param name="schemeType">
        /// Type: int (optional) - Determines the type of Product Code contained in attribute Value.
        /// If ProductCodeType is GTIN, it must conform to GS1 GTIN format. 
        /// If ProductCodeType is NTIN, it must conform to 10-digit NTIN. 
        /// If ProductCodeType is HIBC, it must conform to syntax defined by HIBC/HIBCC. 
        /// Defautl value is GTIN.
        /// </param>
        /// <returns></returns>
        /// <exception cref="System.Exception">Uszkodzony kod - brak przynajmniej jednego z wymaganych elementów</exception>
        public FmdSinglePack.G121Response G121_UndoDispenseSinglePack(string trxId, string refClientTrxId, string serial, string gtin, string lot, string expiry, FmdSinglePack.CatalogProductSchema_Type schemeType = FmdSinglePack.CatalogProductSchema_Type.GTIN)
        {
            // Only the pack fields are checked. A null or blank refClientTrxId is not rejected
            // here and goes to the service as given.
            if (String.IsNullOrWhiteSpace(serial) || String.IsNullOrWhiteSpace(gtin) ||
                String.IsNullOrWhiteSpace(lot) || String.IsNullOrWhiteSpace(expiry))
            {
                throw new Exception("Uszkodzony kod - brak przynajmniej jednego z wymaganych elementów");
            }
            var client =
                CreateSinglePackServicesClient();
            var request = new FmdSinglePack.G121Request();
            request.Header = (FmdSinglePack.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSinglePack", trxId);
            // refClientTrxId has to be the ClientTrxId of the dispense being undone, while trxId
            // identifies this undo request itself.
            request.Body = CreateRequestUndoSingleData(refClientTrxId, serial, lot, expiry, gtin, schemeType);
            return client.G121UndoDispense(request);
        }

        /// <summary>
        /// G151s the undo sample singlepack.
        /// Anuluj pobranie próbki
        /// </summary>
        /// <param name="trxId">Transaction ID</param>
        /// <param name="refClientTrxId">Reference Client Transaction ID</param>
        /// <param name="serial">Serial number of the unit</param>
        /// <param name="gtin">GTIN Product Code</param>
        /// <param name="lot">Lot number</param>
        /// <param name="expiry">Expiration date</param>
        /// <param name="schemeType">
        /// Type: int (optional) - Determines the type of Product Code contained in attribute Value.
        /// If ProductCodeType is GTIN, it must conform to GS1 GTIN format. 
        /// If ProductCodeType is NTIN, it must conform to 10-digit NTIN. 
        /// If ProductCodeType is HIBC, it must conform to syntax defined by HIBC/HIBCC. 
        /// Defautl value is GTIN.
        /// </param>
        /// <returns></returns>
        /// <exception cref="System.Exception">Uszkodzony kod - brak przynajmniej jednego z wymaganych elementów</exception>
        public FmdSinglePack.G151Response G151_UndoSampleSinglePack(string trxId, string refClientTrxId, string serial, string gtin, string lot, string expiry, FmdSinglePack.CatalogProductSchema_Type schemeType = FmdSinglePack.CatalogProductSchema_Type.GTIN)
        {
            // Like the other undo, only the pack fields are checked, not refClientTrxId.
            if (String.IsNullOrWhiteSpace(serial) || String.IsNullOrWhiteSpace(gtin) ||
                String.IsNullOrWhiteSpace(lot) || String.IsNullOrWhiteSpace(expiry))
            {
                throw new Exception("Uszkodzony kod - brak przynajmniej jednego z wymaganych elementów");
            }
            var client =
                CreateSinglePackServicesClient();
            var request = new FmdSinglePack.G151Request();
            request.Header = (FmdSinglePack.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSinglePack", trxId);
            // This body has the same shape as the one CreateRequestUndoSingleData builds, written
            // out inline.
            request.Body = new FmdSinglePack.RequestUndoSingleData_Type()
            {
                Pack = new FmdSinglePack.RequestPack_Type() { sn = serial },
                Product = new FmdSinglePack.RequestProduct_Type()
                {
                    Batch = new FmdSinglePack.BaseBatch_Type() { Id = lot, ExpDate = expiry },
                    ProductCode = new FmdSinglePack.ProductIdentifier_Type() { Value = gtin, scheme = schemeType }
                },
                RefClientTrxId = refClientTrxId
            };
            return client.G151UndoSample(request);
        }

        /// <summary>
        /// NOT IMPLEMENTED!
        /// G199s the request pending bulk transaction ids.
        /// !!! RESERVED !!!
        /// </summary>
        public void G199_RequestPendingBulkTransactionIds()
        {
        }

        /// <summary>
        /// NOT IMPLEMENTED!
        /// G101s the download product master data from m m VS.
        /// G101 - jest wykorzytywana w przypadku braku połączenia z internetem do pobrania statusu produktu (full pack certificate model)
        /// </summary>
        public void G101_DownloadProductMasterDataFromMMVS()
        {
        }

        #region Support

        /// <summary>
        /// G445s the change password.
        /// Zmiana hasła in existence
        /// </summary>
        /// <param name="password">Current password for the client login</param>
        /// <param name="newPassword">New password to set for the client login</param>
        /// <returns></returns>
        /// <exception cref="Valsabex.Fmd.Exceptions.FmdServiceNoCertyficateException"></exception>
        public FmdSupport.G445Response G445_ChangePassword(string password, string newPassword)
        {
            // Any FmdServiceNoCertyficateException is raised here, before the request is built.
            var client = CreateSupportServicesClient();
            var request = new FmdSupport.G445Request()
            {
                Body = new FmdSupport.ChangePwdRequestData_Type() { NewPassword = newPassword, Password = password },
                Header = (FmdSupport.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSupport", Guid.NewGuid().ToString().Replace("-", ""))
            };
            return client.G445ChangePassword(request);
        }

        /// <summary>
        /// G482s the load terms and conditions.
        /// Pobranie aktualnego regulaminu
        /// </summary>
        /// <param name="trxId">Transaction ID</param>
        /// <returns></returns>
        public FmdSupport.O11LoadTermsAndConditionsType G482_LoadTermsAndConditions(string trxId)
        {
            // Loading the terms sends only a header; the request has no body.
            var client = CreateSupportServicesClient();
            var request = new FmdSupport.G482Request();
            request.Header = (FmdSupport.RequestHeaderData_Type)
            SetHeaderRequest("Valsabex.Fmd.FmdSupport", trxId);
            return client.G482LoadTermsAndConditions(request);
        }

        /// <summary>
        /// G483s the confirm terms and conditions.
        /// Potwierdzenie akceptacji regulaminu NMVS 
        /// </summary>
        /// <param name="trxId">Transaction ID</param>
        /// <param name="version">Regulamin version</param>
        public void G483_ConfirmTermsAndConditions(string trxId, string version)
        {
            var client = CreateSupportServicesClient();
            var request = new FmdSupport.I12ConfirmTermsAndConditionsType();
            request.Header = (FmdSupport.RequestHeaderData_Type)SetHeaderRequest("Valsabex.Fmd.FmdSupport", trxId);
            // version should be the version of the terms the user accepted, as returned by G482.
            request.Body = new FmdSupport.ConfirmTermsAndConditionsRequestData_Type() { Version = version };
            // The service response is discarded. Success is signalled only by the absence of an
            // exception.
            client.G483ConfirmTermsAndConditions(request);
        }

        /// <summary>
        /// G487s the load data privacy policies.
        /// Pobranie aktualnej polityki prywatności
        /// </summary>
        /// <param name="trxId">Transaction ID</param>
        /// <returns></returns>
        public FmdSupport.O12LoadDataPrivacyPolicyType G487_LoadDataPrivacyPolicies(string trxId)
        {
            // Loading the privacy policy sends only a header; the request has no body.
            var client = CreateSupportServicesClient();
            var request = new FmdSupport.G487Request();
            request.Header = (FmdSupport.RequestHeaderData_Type)
            SetHeaderRequest("Valsabex.Fmd.FmdSupport", trxId);
            return client.G487LoadDataPrivacyPolicies(request);
        }

        #endregion


        #region MasterData

        /// <summary>
        /// G101s the download product master data.
        /// Pobranie wszystkich transakcji w zakresie przekazanych identyfikatorów
        /// </summary>
        /// <param name="trxId">Transaction ID</param>
        /// <param name="gtin">GTIN Product Code</param>
        /// <param name="scheme">
        /// Type: int (optional) - Determines the type of Product Code contained in attribute Value.
        /// If ProductCodeType is GTIN, it must conform to GS1 GTIN format. 
        /// If ProductCodeType is NTIN, it must conform to 10-digit NTIN. 
        /// If ProductCodeType is HIBC, it must conform to syntax defined by HIBC/HIBCC. 
        /// Defautl value is GTIN.
        /// </param>
        /// <returns></returns>
        public FmdMasterData.G101Response G101_DownloadProductMasterData(string trxId, string gtin, FmdMasterData.CatalogProductSchema_Type scheme = FmdMasterData.CatalogProductSchema_Type.GTIN)
        {
            var client =
                CreateMasterDataServicesClient();
            var request = new FmdMasterData.G101Request();
            // The master data proxy has its own header type, so the namespace passed here must
            // match the proxy whose type is cast to.
            request.Header = (FmdMasterData.RequestHeaderData_Type)
            SetHeaderRequest("Valsabex.Fmd.FmdMasterData", trxId);
            request.Body = new FmdMasterData.I9_DownloadMasterdataTransactionData_Type();
            // Exactly one product code is requested per call, so the list always has length one.
            request.Body.ProductCodeList = new FmdMasterData.ProductIdentifier_Type[1];
            request.Body.ProductCodeList[0] = new FmdMasterData.ProductIdentifier_Type();
            request.Body.ProductCodeList[0].scheme = scheme;
            request.Body.ProductCodeList[0].Value = gtin;
            return client.G101DownloadProductMasterData(request);
        }
        #endregion
    }
}
