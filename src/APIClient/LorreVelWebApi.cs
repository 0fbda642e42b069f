using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LorreVel.APIClient
{
    public interface ILorreVelWebApi
    {
        /// <summary>
        /// Registers a licence with the LorreVel web API; throws when it is not accepted.
        /// </summary>
        Task RegisterLicenseAsync(RegisterLicenseRequest request, string secret);
    }

    public class RegisterLicenseRequest
    {
        public string key { get; set; }
        public string machineCode { get; set; }
    }

    /// <summary>
    /// Posts registrations as JSON to "licenses" under the web API's address, the secret in the
    /// X-Api-Secret header.
    /// </summary>
    public class LorreVelWebApiClient : ILorreVelWebApi
    {
        private readonly HttpClient httpClient;

        public LorreVelWebApiClient(string webApiUrl) => this.httpClient = new HttpClient { BaseAddress = new Uri(webApiUrl) };

        public async Task RegisterLicenseAsync(RegisterLicenseRequest request, string secret)
        {
            var message = new HttpRequestMessage(HttpMethod.Post, "licenses")
            {
                Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json")
            };
            message.Headers.Add("X-Api-Secret", secret);
            (await this.httpClient.SendAsync(message)).EnsureSuccessStatusCode();
        }
    }
}
