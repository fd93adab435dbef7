/*
 * Gives typed access to the strings in the SyvoTor.stringtable resource. Each property looks up
 * its value under the property's own name through one ResourceManager, which is created on first
 * use and then reused. GetString is called on every property read with no culture argument, so the
 * current UI culture picks the localized value. A name missing from the table yields null rather
 * than an exception.
 */
namespace SyvoTor {
    /// <summary>
    ///   Názvy nastavení launcheru a klíčů konfigurace verzí (stringtable.resx).
    /// </summary>
    internal class stringtable {
        
        /// <summary>
        /// Cached manager, null until the first read of ResourceManager.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Built lazily, so no resources are touched until a string is first needed.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the resources embedded in this assembly; otherwise
                    // every GetString call throws MissingManifestResourceException.
                    resourceMan = new global::System.Resources.ResourceManager("SyvoTor.stringtable", typeof(stringtable).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>Klíč appSettings: soubor spouštěného programu.</summary>
        internal static string rsLauncher { get { return ResourceManager.GetString("rsLauncher"); } }
        
        /// <summary>Klíč appSettings: adresář pro stažené aktualizace.</summary>
        internal static string rsPackage { get { return ResourceManager.GetString("rsPackage"); } }
        
        /// <summary>Klíč appSettings: adresa konfigurace verzí.</summary>
        internal static string rsConfig { get { return ResourceManager.GetString("rsConfig"); } }
        
        /// <summary>Hodnota v HKCU s ticketem (HTTP hlavička a parametr dotazu).</summary>
        internal static string rsTicketName { get { return ResourceManager.GetString("rsTicketName"); } }
        
        /// <summary>
        /// Like every getter here, it asks the manager again on each read rather than caching the
        /// string.
        /// </summary>
        internal static string rsFullVersion { get { return ResourceManager.GetString("rsFullVersion"); } }
        
        internal static string rsFullPath { get { return ResourceManager.GetString("rsFullPath"); } }
        
        internal static string rsFullMD5 { get { return ResourceManager.GetString("rsFullMD5"); } }
        
        /// <summary>
        /// Looked up under its own name, the same way as the Full entries above.
        /// </summary>
        internal static string rsLightVersion { get { return ResourceManager.GetString("rsLightVersion"); } }
        
        internal static string rsLightPath { get { return ResourceManager.GetString("rsLightPath"); } }
        
        internal static string rsLightMD5 { get { return ResourceManager.GetString("rsLightMD5"); } }
        
        /// <summary>
        /// Name of the setting whose value, when it equals rsSetTypeValue, selects UpdateType.Copy.
        /// </summary>
        internal static string rsSetTypeName { get { return ResourceManager.GetString("rsSetTypeName"); } }
        
        /// <summary>Hodnota rsSetTypeName, která volí UpdateType.Copy.</summary>
        internal static string rsSetTypeValue { get { return ResourceManager.GetString("rsSetTypeValue"); } }
    }
}
