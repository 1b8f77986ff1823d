namespace DorraRo
{
    /// <summary>
    /// The proxy the add-in's requests go through, as ProxySettingsWindow edits and saves it.
    /// </summary>
    public class ProxyInfo
    {
        public string ProxyServer { get; set; } = string.Empty;
        public string PrortNumber { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
    }
}
