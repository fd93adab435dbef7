using System.Reflection;

namespace Valsabex.Fmd
{
    /// <summary>
    /// Base Valsabex.Fmd Service Configuration
    /// </summary>
    public class FmdConfiguration
    {
        public FmdConfiguration()
        {
            this.SoftwareName = "Valsabex FMD";
        }

        public string SoftwareName { get; set; }
        public string SoftwareSupplier
        {
            get { return "Valsabex Sp. z o.o."; }
        }
        public string SoftwareVersion
        {
            get
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                AssemblyName assemblyName = assembly.GetName();

                // Version comes from this library's assembly, not the host application.
                return assemblyName.Version.ToString();
            }
        }
        /// <summary>
        /// Fixed three-letter language code sent with every request.
        /// </summary>
        public string Language { get { return "pol"; } }


        /// <summary>
        /// LoginID, UserID, SubUserId and Password are expected to be set by the caller before any
        /// service client is created.
        /// </summary>
        public string LoginID { get; set; } // Autentykacja - unikalny identyfikator rejestrujący użytkownika w rejestrach apteki
        public string UserID { get; set; } // Autentykacja - unikalny identyfikator rejestrujący użytkownika w rejestrach apteki
        public string SubUserId { get; set; } // Autentykacja - unikalny identyfikator rejestrujący użytkownika w rejestrach apteki

        public string Password { get; set; } // Autentykacja - hasło

        public string SupportServiceUrl { get; set; }

        // SinglePackg_soap12  
        public string SinglePackServiceUrl { get; set; }

        // MixedBulk_frmd2003_soap12
        public string MixedBulkServiceUrl { get; set; }

        // Bulk_soap12
        public string BulkServiceUrl { get; set; }

        // MasterData_soap12
        public string MasterDataServiceUrl { get; set; }
    }
}
