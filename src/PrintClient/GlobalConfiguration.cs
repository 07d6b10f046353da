namespace PrintClient
{
    /// <summary>
    /// Holds a server list and message; both stay null until assigned.
    /// </summary>
    public class GlobalConfiguration
    {
        public string[] servers { get; set; }
        public string message { get; set; }
        public GlobalConfiguration() { }
    }
}
