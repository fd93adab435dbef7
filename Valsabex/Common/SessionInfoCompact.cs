/*
 * Holds the current user and a dictionary manager together so both can travel as one object.
 */
namespace Valsabex.Common
{
    public class SessionInfoCompact
    {
        public User CurrentUser;
        public DictManagerBase DicMan;

        public SessionInfoCompact(User pUser, DictManagerBase pDicMan)
        {
            CurrentUser = pUser;
            DicMan = pDicMan;
        }
    }
}
