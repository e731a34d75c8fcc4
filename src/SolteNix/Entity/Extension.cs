namespace SolteNix.Entity
{
    /// <summary>
    /// A SIP customer's extension: account, name and password.
    /// </summary>
    public class Extension
    {
        public string A { get; set; }
        public string N { get; set; }
        public string P { get; set; }
    }
}
