using PriraTor.AuthorityServer.Contracts.Definitions;
using PriraTor.AuthorityServer.Contracts.Models;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace PriraTor.AuthorityServer.Client.Tests
{
    /// <summary>
    /// How HttpClientBase turns the server's failures into an ApiResult, and the headers it sends.
    /// </summary>
    [Collection("stand-in")]
    public class FailureTests
    {
        private readonly StandInFixture _standIn;

        public FailureTests(StandInFixture stand_in)
        {
            _standIn = stand_in;
        }

        [Fact]
        public async Task ErrorResponse_GivesItsErrorCode()
        {
            using (var client = _standIn.Client<ResourceLockClient>())
            {
                // ann's lock is still held when bob tries to release it, so the release must fail
                // with HTTP 409 and carry the error code and message of the error body, which
                // names bob.
                await client.LockAsync(new ResourceLockData { Resource = "held", Owner = "ann" });
                var result = await client.ReleaseAsync(new ResourceLockData { Resource = "held", Owner = "bob" });

                Assert.False(result.Success);
                Assert.Equal(HttpStatusCode.Conflict, result.HttpStatusCode);
                Assert.Equal(ApiErrorCodes.LOCK_NOT_HELD, result.ErrorCode);
                Assert.Contains("bob", result.ErrorMessage);
            }
        }

        [Fact]
        public async Task FailureWithoutJsonBody_GivesNetworkError()
        {
            using (var client = _standIn.Client<ServerClient>(path: "/not-served/"))
            {
                var result = await client.GetServerInfoAsync();

                Assert.False(result.Success);
                Assert.Equal(HttpStatusCode.NotFound, result.HttpStatusCode);
                Assert.Equal("NETWORK_ERROR", result.ErrorCode);
            }
        }

        [Fact]
        public async Task EnvelopeWithOkFalse_GivesItsErrorMessage()
        {
            using (var client = _standIn.Client<TableClient>())
            {
                var result = await client.UpdateWholeTableAsync(404, new List<TableRow>());

                Assert.False(result.Success);
                Assert.Equal(HttpStatusCode.OK, result.HttpStatusCode);
                Assert.Contains("404", result.ErrorMessage);
            }
        }

        [Fact]
        public async Task ApiKeyAndTenantId_GoWithEveryRequest()
        {
            // The recorder passes each request on to a real HttpClientHandler, since a
            // DelegatingHandler with no inner handler cannot send.
            var handler = new HeaderRecorder { InnerHandler = new HttpClientHandler() };
            using (var client = _standIn.Client<IDCounterClient>(handler))
            {
                await client.GetAllCountersAsync();

                Assert.Equal(new[] { "key-1" }, handler.Request.Headers.GetValues("X-Api-Key"));
                Assert.Equal(new[] { "tenant-1" }, handler.Request.Headers.GetValues("Tenant-Id"));
            }
        }

        /// <summary>
        /// Keeps the last request sent through it, so its headers can be read after the call
        /// returns.
        /// </summary>
        private class HeaderRecorder : DelegatingHandler
        {
            public HttpRequestMessage Request { get; private set; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellation_token)
            {
                Request = request;
                return base.SendAsync(request, cancellation_token);
            }
        }
    }
}
