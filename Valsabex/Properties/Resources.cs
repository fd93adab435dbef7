/*
 * Exposes strings from this assembly's embedded resources through a single ResourceManager that is
 * created on first use and reused afterwards.
 */
namespace Valsabex.Common.Properties {
    
    /// <summary>
    ///   Zasoby biblioteki (Properties/Resources.resx).
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is created only when the cached field is still null, so later calls
                // reuse the same instance.
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Valsabex.Common.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Komunikat: żaden wiersz nie spełnia warunku.
        /// </summary>
        internal static string Extensions_NoMatchingRows {
            // GetString looks the name up for the current UI culture and returns null when no
            // resource has that name.
            get { return ResourceManager.GetString("Extensions_NoMatchingRows"); }
        }
        
        /// <summary>
        ///   Schemat XSD OSOZ-EDI (http://www.ks-ewd.pl/osoz-edi).
        /// </summary>
        internal static string osoz_edi_valsabex {
            get { return ResourceManager.GetString("osoz_edi_valsabex"); }
        }
    }
}
