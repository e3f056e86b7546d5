/*
 * Runs the backup server in-process for tests and stops it on disposal. StartAsync builds it on
 * loopback port 0 with the given data file, or data.json beside the test binaries, and starts it
 * before handing it out.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;

namespace CalbeLia.Tests
{
    /// <summary>The stand-in backup server, run in-process on a free 127.0.0.1 port with the data file given.</summary>
    public sealed class TestServer : IAsyncDisposable
    {
        private readonly WebApplication app;

        private TestServer(WebApplication app)
        {
            this.app = app;
        }

        /// <summary>
        /// The constructor is only reached after start, so this gives the bound address; Single
        /// throws if there is more than one.
        /// </summary>
        public string BaseUrl => app.Urls.Single();

        public static async Task<TestServer> StartAsync(string dataFile = null)
        {
            var app = Server.Program.Build(new[]
            {
                "--urls", "http://127.0.0.1:0",
                "--data", dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json")
            });
            await app.StartAsync();
            return new TestServer(app);
        }

        public async ValueTask DisposeAsync()
        {
            // Stopped before disposal so the host shuts down before its resources are released.
            await app.StopAsync();
            await app.DisposeAsync();
        }
    }
}
