using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using FentevikApi;
using Newtonsoft.Json;
using Xunit;

namespace Fentevik.Tests.Api
{
    /// <summary>
    /// Rules of the web API replacement (stubs/FentevikApi), each test against a fresh server, called
    /// the way the apps' clients call it: POST, escaped query, UTF-16 JSON body, Newtonsoft envelope.
    /// </summary>
    public abstract class ApiRulesTest : IDisposable
    {
        protected readonly ApiServer Server = ApiServer.Start();
        private readonly string _apiUrl;

        /// <summary>apiUrl: which of the server's APIs the tests call.</summary>
        protected ApiRulesTest(Func<ApiServer, string> apiUrl) => _apiUrl = apiUrl(Server);

        protected async Task<ApiCommandResult<T>> Post<T>(string command, object body, params (string Key, string Value)[] query)
        {
            using var client = new HttpClient { BaseAddress = new Uri(_apiUrl) };
            var url = command + string.Concat(query.Select((p, i) =>
                (i == 0 ? "?" : "&") + Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
            var content = body == null ? null : new StringContent(JsonConvert.SerializeObject(body), Encoding.Unicode, "application/json");
            var response = await client.PostAsync(url, content);
            Assert.True(response.IsSuccessStatusCode);
            return JsonConvert.DeserializeObject<ApiCommandResult<T>>(await response.Content.ReadAsStringAsync());
        }

        public void Dispose() => Server.Dispose();
    }
}
