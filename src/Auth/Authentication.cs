/*
 * Obtains and keeps an OAuth access token from the identity server using the device authorization
 * flow. AuthenticateAsync first reuses a token from Settings. Otherwise it requests a device code,
 * opens the verification page and shows a WaitDialog that runs RequestAccessTokenAsync to poll
 * until the user approves, an error occurs or the dialog closes. The token is kept in Token and
 * saved to Settings; ValidateAndRefreshToken renews it near expiry, and ReleaseAuthentication
 * clears both. A single HttpClient, built with the optional proxy, serves every request.
 */
using Newtonsoft.Json;
using GarroLix.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GarroLix.Exceptions;
using GarroLix.Properties;

namespace GarroLix.Auth
{
    class Authentication : IDisposable
    {
        private readonly HttpClient Client;
        private readonly WebProxy _proxy;

        internal TokenResponse Token { get; set; }

        public Authentication(WebProxy proxy)
        {
            _proxy = proxy;
            // Sets TLS 1.2 for every ServicePointManager-based connection in the process, not only
            // for this client.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            if (_proxy == null)
            {
                Client = new HttpClient();
            }
            else
            {
                var httpClientHandler = new HttpClientHandler
                {
                    Proxy = _proxy
                };

                // Passing true makes disposing the client in Dispose also dispose this handler.
                Client = new HttpClient(httpClientHandler, true);
            }
        }

        public async Task<bool> AuthenticateAsync()
        {
            // Token is loaded from Settings only on the first call, or after ReleaseAuthentication
            // has set it to null.
            if (Token == null)
            {
                Token = Settings.Default.Token;
            }

            if(Token != null)
            {
                // A token must still have more than ten minutes left to skip sign-in. For example,
                // with ValidUntil 11:00 a call at 10:45 returns true, while a call at 10:52 goes
                // on to the device flow.
                if(Token.ValidUntil > DateTime.Now.AddMinutes(10))
                { 
                    return true;
                }
            }

            DeviceAuthorizationResponse authResponse = await RequestDeviceAuthorizationAsync(Client);

            // The dialog receives the polling method and the shared client; it polls once shown
            // and returns OK only when a token arrived.
            using (var waitDialog = new WaitDialog(this.RequestAccessTokenAsync, Client, authResponse))
            {
                if (waitDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // On Cancel or Abort, Token keeps its earlier value, and that value decides
                    // what is saved and returned below.
                    Token = waitDialog.TokenResponse;
                }
            }

            if (Token != null)
            {
                Settings.Default.Token = Token;
                Settings.Default.Save();
            }

            return Token != null;
        }

        public async Task<bool> ValidateAndRefreshToken()
        {
            if (Token == null)
            { 
                return false;
            }

            if (Token != null)
            {
                // Refresh happens only within two minutes of expiry and only with a refresh token;
                // for example, ValidUntil 11:00 is refreshed from 10:58 on. Any other case yields
                // false, so the result reports whether a refresh succeeded, not whether Token is
                // usable.
                if(Token.ValidUntil <= DateTime.Now.AddMinutes(2)
                    && !String.IsNullOrEmpty(Token.RefreshToken)) // do refresh token
                {
                    // The new token replaces Token in memory only; this path does not write it to
                    // Settings.
                    Token = await this.DoRefreshToken(Client);
                    return Token != null;
                }
            }

            return false;
        }

        public void ReleaseAuthentication()
        {
            // Clears both the cached token and the saved copy, so the next AuthenticateAsync
            // starts the device flow.
            Token = null;
            Settings.Default.Token = null;
            Settings.Default.Save();
        }

        private async Task<DeviceAuthorizationResponse> RequestDeviceAuthorizationAsync(HttpClient client)
        {
            var tokenEndpointUriBuilder = new UriBuilder
            {
                Host = Auth.AppConfiguration.Environment.IdentityServerBaseAddress,
                Scheme = Uri.UriSchemeHttps,
                Path = "/connect/deviceauthorization"
            };

            var request = new HttpRequestMessage(HttpMethod.Post, tokenEndpointUriBuilder.Uri)
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    [@"client_id"] = AppConfiguration.Environment.ClientID
                })
            };

            var response = await client.SendExAsync(request);
            if (response.IsSuccessStatusCode)
            {
                var cont = JsonConvert.DeserializeObject<DeviceAuthorizationResponse>(await response.Content.ReadAsStringAsync());
                // With UseShellExecute the verification URI is handed to the shell, which opens it
                // with the handler registered for its scheme.
                var psi = new ProcessStartInfo(cont.VerificationUriComplete);
                psi.UseShellExecute = true;
                Process.Start(psi);
                return cont;
            }
            else
            {
                RequestException.HandleRequestException(response);
                // The status is known to be unsuccessful here, so EnsureSuccessStatusCode throws
                // HttpRequestException unless HandleRequestException has already thrown.
                response.EnsureSuccessStatusCode();
                return null;
            }
        }

        private async Task<TokenResponse> RequestAccessTokenAsync(HttpClient client, DeviceAuthorizationResponse authResponse, CancellationToken cancellationToken)
        {
            var authorizationEndpointUri = new UriBuilder
            {
                Host = Auth.AppConfiguration.Environment.IdentityServerBaseAddress,
                Scheme = Uri.UriSchemeHttps,
                Path = "/connect/token"
            };

            // The delay is in seconds, and the same interval is used for both
            // authorization_pending and slow_down.
            int pollingDelay = authResponse.Interval;

            while (!cancellationToken.IsCancellationRequested)
            {
                // Cancellation comes from the WaitDialog closing. Task.Delay below is not given
                // the token, so a close is noticed only after the current wait ends.
                cancellationToken.ThrowIfCancellationRequested();

                var request = new HttpRequestMessage(HttpMethod.Post, authorizationEndpointUri.Uri)
                {
                    Content = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        [@"grant_type"] = @"urn:ietf:params:oauth:grant-type:device_code",
                        [@"device_code"] = authResponse.DeviceCode,
                        [@"client_id"] = AppConfiguration.Environment.ClientID
                    })
                };

                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                var response = await client.SendExAsync(request);
                var jsonString = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<TokenResponse>(jsonString);
                }

                var jsonObj = JsonConvert.DeserializeObject<TokenErrorResponse>(jsonString);
                // Both codes mean the user has not finished approving yet, so the loop waits and
                // posts again. Any other error code ends polling with an exception, which the
                // dialog shows.
                if (jsonObj.Error.Equals(@"authorization_pending") || jsonObj.Error.Equals(@"slow_down"))
                {
                    await Task.Delay(TimeSpan.FromSeconds(pollingDelay));
                }
                else
                {
                    throw new Exception(string.Format(Resources.RES_CouldNotGetPermission, jsonObj.Error));
                }
            }

            return null;
        }

        private async Task<TokenResponse> DoRefreshToken(HttpClient client)
        {
            var tokenEndpointUriBuilder = new UriBuilder
            {
                Host = Auth.AppConfiguration.Environment.IdentityServerBaseAddress,
                Scheme = Uri.UriSchemeHttps,
                Path = "/connect/token"
            };

            // Token must be non-null here; ValidateAndRefreshToken checks that, and that
            // RefreshToken is not empty, before calling.
            var request = new HttpRequestMessage(HttpMethod.Post, tokenEndpointUriBuilder.Uri)
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    [@"client_id"] = AppConfiguration.Environment.ClientID,
                    [@"grant_type"] = @"refresh_token",
                    [@"refresh_token"] = Token.RefreshToken
                })
            };

            var response = await client.SendExAsync(request);
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<TokenResponse>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                RequestException.HandleRequestException(response);
                response.EnsureSuccessStatusCode();
                return null;
            }
        }

        #region IDisposable

        public void Dispose()
        {
            Client?.Dispose();
        }

        #endregion
    }

}
