/*
 * Runs both web API clients against the servers at StandIn.Url: a complete request must succeed,
 * and an incomplete one must surface as HttpRequestException from EnsureSuccessStatusCode.
 */
using System.Net.Http;
using System.Threading.Tasks;
using LorreVel.APIClient;
using Xunit;

namespace LorreVel.Tests
{
    public class ApiClientTests
    {
        [Fact]
        public async Task ARegistrationReachesTheWebApiOnlyWithAKey()
        {
            var apiClient = new LorreVelWebApiClient(StandIn.Url + "api/");
            await apiClient.RegisterLicenseAsync(new RegisterLicenseRequest { key = "AB-CD-EF-GH", machineCode = "0A1B" }, "secret");
            await Assert.ThrowsAsync<HttpRequestException>(() =>
                apiClient.RegisterLicenseAsync(new RegisterLicenseRequest { machineCode = "0A1B" }, "secret"));
        }

        [Fact]
        public async Task AWelcomePostReachesTheWebhookAndAnEmptyOneFails()
        {
            var discordClient = new DiscordWebApiClient(StandIn.Url + "discord/webhook");
            await discordClient.PostDiscordWebhookAsync(new PostDiscordRequest { content = "Welcome" });
            // An empty content gets 400 there as well.
            await Assert.ThrowsAsync<HttpRequestException>(() =>
                discordClient.PostDiscordWebhookAsync(new PostDiscordRequest { content = "" }));
        }
    }
}
