/*
 * JSON shapes for the OAuth 2.0 device flow: the device authorization reply, the token endpoint's
 * error body and the issued token, which also records when it was received so its expiry can be
 * computed.
 */
using Newtonsoft.Json;
using System;

namespace GarroLix.Auth
{
    class DeviceAuthorizationResponse
    {
        [JsonProperty(@"device_code")]
        public string DeviceCode { get; set; }
        [JsonProperty(@"user_code")]
        public string UserCode { get; set; }
        [JsonProperty(@"verification_uri_complete")]
        public string VerificationUriComplete { get; set; }
        /// <summary>
        /// Seconds to wait between token polls; it stays 0 if the reply omits it.
        /// </summary>
        [JsonProperty(@"interval")]
        public int Interval { get; set; }
    }

    class TokenErrorResponse
    {
        [JsonProperty(@"error")]
        public string Error { get; set; }
        [JsonProperty(@"error_description")]
        public string ErrorDescription { get; set; }
    }

    public class TokenResponse
    {
        [JsonProperty(@"access_token")]
        public string AccessToken { get; set; }

        [JsonProperty(@"id_token")]
        public string IdToken { get; set; }

        [JsonProperty(@"refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty(@"token_type")]
        public string TokenType { get; set; }

        [JsonProperty(@"expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty(@"scope")]
        public string Scope { get; set; }

        /// <summary>
        /// Set when the object is constructed, so a deserialized token carries the local time at
        /// which it was parsed.
        /// </summary>
        [JsonIgnore]
        public DateTime LeaseDatetime { get; set; } = DateTime.Now;

        [JsonIgnore]
        public DateTime ValidUntil
        {
            get
            {
                // Example: leased at 10:00:00 with ExpiresIn 3600 gives 11:00:00, in local time.
                return LeaseDatetime.AddSeconds(ExpiresIn);
            }
        }
    }
}
