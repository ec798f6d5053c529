// Test helper: talks to the stand-in identity service directly, as a user's sign-in elsewhere
// would, to get a token for tests that start with one.
using System.Collections.Generic;
using System.Net.Http;
using GarroLix.Auth;
using Newtonsoft.Json;

namespace GarroLix.Tests
{
    internal static class Services
    {
        /// <summary>Approves the pending sign-ins, as the user's visit to the verification page does.</summary>
        public static void Approve()
        {
            using (var client = new HttpClient())
            {
                client.PostAsync("https://localhost/stand-in/approve", new StringContent("")).Result.EnsureSuccessStatusCode();
            }
        }

        public static TokenResponse DeviceFlowToken()
        {
            using (var client = new HttpClient())
            {
                string Post(string path, Dictionary<string, string> form) =>
                    client.PostAsync("https://localhost" + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;

                var code = JsonConvert.DeserializeObject<DeviceAuthorizationResponse>(Post("/connect/deviceauthorization", new Dictionary<string, string> { ["client_id"] = "tests" }));
                Approve();
                return JsonConvert.DeserializeObject<TokenResponse>(Post("/connect/token", new Dictionary<string, string>
                {
                    ["grant_type"] = "urn:ietf:params:oauth:grant-type:device_code",
                    ["device_code"] = code.DeviceCode,
                }));
            }
        }
    }
}
