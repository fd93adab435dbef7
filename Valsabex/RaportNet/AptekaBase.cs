/*
 * Exposes a settable ILogClient on each AptekaBase instance for logging.
 */
using LogClientInterface;

namespace RaportNet
{
    public partial class AptekaBase
    {
        public ILogClient Log { get; set; }
    }
}
