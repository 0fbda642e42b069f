/*
 * Posts a message as JSON with a single content field to one webhook address fixed at
 * construction, and turns any non-success reply into an HttpRequestException through
 * EnsureSuccessStatusCode.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LorreVel.APIClient
{
    public interface IDiscordWebApiClient
    {
        /// <summary>
        /// Posts a message to the Discord webhook; throws when it is not accepted.
        /// </summary>
        Task PostDiscordWebhookAsync(PostDiscordRequest request);
    }

    public class PostDiscordRequest
    {
        public string content { get; set; }
    }

    public class DiscordWebApiClient : IDiscordWebApiClient
    {
        private readonly HttpClient httpClient = new HttpClient();
        private readonly Uri webhookUrl;

        /// <summary>
        /// new Uri throws here on a null or malformed address, so a bad setting fails when the
        /// client is built.
        /// </summary>
        public DiscordWebApiClient(string webhookUrl) => this.webhookUrl = new Uri(webhookUrl);

        public async Task PostDiscordWebhookAsync(PostDiscordRequest request) =>
            (await this.httpClient.PostAsync(this.webhookUrl, new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
    }
}
