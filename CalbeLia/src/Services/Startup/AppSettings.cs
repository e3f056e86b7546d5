namespace CalbeLia.Services.Startup
{
    public static class AppSettings
    {
        /// <summary>
        /// Address of the licence agreement PDF shown on the EULA page and the About page.
        /// </summary>
        public static string EulaPdfUrl { get; set; } = "https://example.com/eula.pdf";

        public static string PrivacyPolicyUrl { get; set; } = "https://example.com/privacy";
    }
}
