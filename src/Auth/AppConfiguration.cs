/*
 * Holds the service addresses, client ID and people group, read from the application's Settings.
 * They are exposed through the single instance in Environment, so other code reads values such as
 * AppConfiguration.Environment.ClientID.
 */
using System;

namespace GarroLix.Auth
{
    class AppConfiguration
    {
        public string AppsBaseAddress { get; private set; }
        public string ProductPeopleBaseAddress { get; private set; }
        public string IdentityServerBaseAddress { get; private set; }
        public string ClientID { get; private set; }
        public string PeopleGroup { get; private set; }

        public static int RetryCount { get; private set; }

        private AppConfiguration()
        {
            // RetryCount is static but is set here, so it reads 3 once the Environment initializer
            // below has run this constructor.
            RetryCount = 3;
        }

        public static AppConfiguration Environment { get; private set; } = new AppConfiguration()
        {
            PeopleGroup = Properties.Settings.Default.PeopleGroup,
            ProductPeopleBaseAddress = Properties.Settings.Default.PeopleServiceAddress,
            AppsBaseAddress = Properties.Settings.Default.AppsServiceAddress,
            IdentityServerBaseAddress = Properties.Settings.Default.IdentityServerAddress,
            ClientID = Properties.Settings.Default.ClientID
        };
    }
}
