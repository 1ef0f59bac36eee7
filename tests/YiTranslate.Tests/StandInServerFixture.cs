using System.Configuration;
using Microsoft.AspNetCore.Builder;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace YiTranslate.Tests
{
    /// <summary>
    /// Starts the stand-in server on a free loopback port and points the program's appSettings at it.
    /// </summary>
    public sealed class StandInServerFixture : IAsyncLifetime
    {
        public string Url { get; private set; }
        public readonly HttpClient Http = new HttpClient();
        private WebApplication app;

        public async Task InitializeAsync()
        {
            app = StandInServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await app.StartAsync();
            Url = app.Urls.First();
            SetAppSetting("MeetUrl", Url);
            SetAppSetting("ApiCnUrl", Url);
            SetAppSetting("ApiGlobalUrl", Url);
        }

        public async Task DisposeAsync() => await app.DisposeAsync();

        /// <summary>The program reads ConfigurationManager.AppSettings: write the test host's config file.</summary>
        public static void SetAppSetting(string key, string value)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove(key);
            config.AppSettings.Settings.Add(key, value);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
