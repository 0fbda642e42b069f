/*
 * Keeps the licence key as plain text in a file and asks the licence server to activate keys and
 * grant trials, sending a machine code fixed at construction. Both server calls share one helper.
 * That helper turns an HTTP error, an unreadable reply or an exception into a LicenseStatus with
 * IsValid false and an ErrorMessage.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using LorreVel.Shared.Interfaces.Licensing;
using Newtonsoft.Json;

namespace LorreVel.Shared.Licensing
{
    /// <summary>
    /// Keeps the key in a .skm file and asks the licence server (POST activate, POST trial under
    /// its address) to activate keys and grant trials for this machine.
    /// </summary>
    public class LicensingService : ILicensingService
    {
        private readonly HttpClient licenseServer;
        private readonly string machineCode;

        public LicensingService(string licenseServerUrl)
        {
            this.licenseServer = new HttpClient { BaseAddress = new Uri(licenseServerUrl) };
            using (var sha = SHA256.Create())
            {
                // The code is the first 10 bytes of SHA-256 over the machine name, a '|' and the
                // processor count, written as 20 upper-case hex digits.
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Environment.ProcessorCount));
                this.machineCode = string.Concat(hash.Take(10).Select(b => b.ToString("X2")));
            }
        }

        public async Task<string> CheckLocalMachineForLicenseFileAsync(string licenseFilePath)
        {
            if (string.IsNullOrEmpty(licenseFilePath) || !File.Exists(licenseFilePath)) return null;
            using (var reader = File.OpenText(licenseFilePath))
            {
                // Trim drops surrounding whitespace such as a trailing newline. A file of only
                // whitespace gives an empty string, which ApplicationLicenseManager treats as no
                // key.
                return (await reader.ReadToEndAsync()).Trim();
            }
        }

        public async Task SaveLicenseToLocalMachine(string licenseKey, string licenseFilePath)
        {
            using (var writer = File.CreateText(licenseFilePath))
            {
                await writer.WriteAsync(licenseKey);
            }
        }

        public Task<string> GetMachineCodeAsync() => Task.FromResult(this.machineCode);

        // Task.Run keeps the wait off the caller's context, so a call from the UI thread cannot deadlock.
        public LicenseStatus CheckLicense(string licenseKey) =>
            Task.Run(() => this.AskLicenseServerAsync("activate", new { key = licenseKey, machineCode = this.machineCode })).GetAwaiter().GetResult();

        public async Task<string> CreateTrialLicenseKeyAsync() =>
            (await this.AskLicenseServerAsync("trial", new { machineCode = this.machineCode })).LicenseKey;

        private async Task<LicenseStatus> AskLicenseServerAsync(string path, object request)
        {
            try
            {
                var response = await this.licenseServer.PostAsync(path, new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json"));
                // An empty body deserialises to null; the fallback keeps status safe to read on
                // the next line.
                var status = JsonConvert.DeserializeObject<LicenseStatus>(await response.Content.ReadAsStringAsync()) ?? new LicenseStatus();
                // On failure only the error text is kept: the server's ErrorMessage, or else the
                // reason phrase. For example, a 403 with no body usually gives "Forbidden".
                return response.IsSuccessStatusCode ? status : new LicenseStatus { ErrorMessage = status.ErrorMessage ?? response.ReasonPhrase };
            }
            catch (Exception ex)
            {
                return new LicenseStatus { ErrorMessage = "The licence server could not be asked: " + ex.Message };
            }
        }
    }
}
