// Stand-in for the authority server, which cannot be had here: the routes that the clients in src/
// call, with their state in memory. X-Api-Key and Tenant-Id are not checked: no sign-in is rebuilt.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using NodaTime;
using NodaTime.Serialization.JsonNet;
using PriraTor.AuthorityServer.Contracts.Response;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PriraTor.AuthorityServer.StandIn
{
    /// <summary>
    /// Builds and starts the stand-in on the addresses of the Urls setting; Program's Main and
    /// the tests both start it here.
    /// </summary>
    public sealed partial class StandInServer : IAsyncDisposable
    {
        private static readonly JsonSerializerSettings _serialiserSettings = new JsonSerializerSettings().ConfigureForNodaTime(DateTimeZoneProviders.Tzdb);

        private readonly WebApplication _app;
        private readonly LicenseServer _licenseServer;

        /// <summary>
        /// The first address the server listens on, with the port it was given.
        /// </summary>
        public string BaseAddress { get; }

        /// <summary>
        /// The TCP port of the licence server's stand-in, from the LicenseServerPort setting.
        /// </summary>
        public int LicenseServerPort
        {
            get
            {
                return _licenseServer.Port;
            }
        }

        private StandInServer(WebApplication app, LicenseServer license_server)
        {
            _app = app;
            _licenseServer = license_server;
            BaseAddress = app.Urls.First();
        }

        public static async Task<StandInServer> StartAsync(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            var app = builder.Build();

            // One request at a time, so the in-memory state needs no locks of its own.
            var gate = new SemaphoreSlim(1, 1);
            app.Use(async (context, next) =>
            {
                await gate.WaitAsync().ConfigureAwait(false);
                try
                {
                    await next().ConfigureAwait(false);
                }
                finally
                {
                    gate.Release();
                }
            });

            MapServiceRoutes(app);
            MapTableRoutes(app);
            MapLockRoutes(app);
            MapItemRoutes(app);

            await app.StartAsync().ConfigureAwait(false);
            return new StandInServer(app, new LicenseServer(app.Configuration.GetValue<int>("LicenseServerPort")));
        }

        public Task WaitForShutdownAsync()
        {
            return _app.WaitForShutdownAsync();
        }

        public async ValueTask DisposeAsync()
        {
            _licenseServer.Dispose();
            await _app.StopAsync().ConfigureAwait(false);
            await _app.DisposeAsync().ConfigureAwait(false);
        }

        private static async Task<T> ReadAsync<T>(HttpRequest request)
        {
            using (var reader = new StreamReader(request.Body))
            {
                return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync().ConfigureAwait(false), _serialiserSettings);
            }
        }

        /// <summary>
        /// A plain JSON body.
        /// </summary>
        private static IResult Json(object value, int status_code = StatusCodes.Status200OK)
        {
            return Results.Content(JsonConvert.SerializeObject(value, _serialiserSettings), "application/json", null, status_code);
        }

        private static IResult Envelope<T>(T result)
        {
            return Json(new WebApiResult<T> { ok = true, result = result });
        }

        /// <summary>
        /// An envelope with ok false, still answered with HTTP 200.
        /// </summary>
        private static IResult Refuse(string error_message)
        {
            return Json(new WebApiResult { ok = false, ErrorMessage = error_message });
        }

        private static IResult Error(int status_code, string error_code, string error_message)
        {
            return Json(new ErrorResponse { ErrorCode = error_code, ErrorMessage = error_message }, status_code);
        }
    }
}
