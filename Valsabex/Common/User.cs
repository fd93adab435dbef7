using System;

namespace Valsabex.Common
{
    /// <summary>
    /// Zalogowany użytkownik: jego identyfikatory i identyfikator klienta (właściciela danych).
    /// </summary>
    public class User
    {
        public Guid UserGuid { get; set; }
        public int UserUid { get; set; }
        public Guid CustomerGuid { get; set; }
    }
}
