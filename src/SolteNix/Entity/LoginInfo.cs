namespace SolteNix.Entity
{
    /// <summary>
    /// The SIP side's login: A is true for the customer (admin) and false for an extension; P is
    /// the Base64 of the UTF-8 password.
    /// </summary>
    public class LoginInfo
    {
        public bool A { get; set; }
        public string U { get; set; }
        public string P { get; set; }
    }
}
