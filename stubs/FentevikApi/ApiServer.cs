// Stand-in for the Fentevik web API: the HTTP side. Serves POST {base}/{api}/v1/{command} the way the
// apps' API clients call it: every command is a POST, query keys in any case, a JSON body in the
// charset it declares (the clients send UTF-16), and the answer is HTTP 200 with the envelope
// ApiCommandResult {Data, ResultCode, ErrorMessage}, written with Newtonsoft.Json as the clients read it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace FentevikApi
{
    /// <summary>One command of an API: its handler, and the Data its envelope carries when it fails.</summary>
    public class ApiCommand
    {
        public object DataOnError;
        public Func<ApiRequest, object> Handler;
    }

    /// <summary>One API's commands by name, e.g. leadretrieval/v1/.</summary>
    public class CommandTable : Dictionary<string, ApiCommand>
    {
        public CommandTable() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public void Add(string name, object dataOnError, Func<ApiRequest, object> handler)
        {
            Add(name, new ApiCommand { DataOnError = dataOnError, Handler = handler });
        }
    }

    /// <summary>What a command gets: the store, the outbox, the query and the JSON body.</summary>
    public class ApiRequest
    {
        public Store Store;
        public Outbox Outbox;
        public IQueryCollection Query;
        public string Body;
        /// <summary>The server's own address with a trailing slash, for links in mails.</summary>
        public string BaseUrl;

        /// <summary>A query value, the key matched in any case; null when absent.</summary>
        public string Text(string key) => Query.TryGetValue(key, out var value) ? value.ToString() : null;

        public int Int(string key)
        {
            if (!int.TryParse(Text(key), out var value))
                throw new ApiError(ResultCodes.InvalidParameter, $"'{key}' must be a number.");
            return value;
        }

        /// <summary>Enums in the query come by member name.</summary>
        public T Enum<T>(string key) where T : struct
        {
            if (!System.Enum.TryParse<T>(Text(key), true, out var value) || !System.Enum.IsDefined(typeof(T), value))
                throw new ApiError(ResultCodes.InvalidParameter, $"'{key}' is not a valid {typeof(T).Name}.");
            return value;
        }

        public T BodyAs<T>() where T : class
        {
            try
            {
                return string.IsNullOrWhiteSpace(Body) ? null : JsonConvert.DeserializeObject<T>(Body);
            }
            catch (JsonException)
            {
                throw new ApiError(ResultCodes.InvalidParameter, "The request body is not valid JSON.");
            }
        }

        /// <summary>The account whose credentials the body carries (see Store.Authenticate).</summary>
        public Account Caller() => Store.Authenticate(BodyAs<CredentialsModel>());
    }

    /// <summary>
    /// The API replacement running on a loopback address. Each start has a fresh store from the seed
    /// and its own outbox folder.
    /// </summary>
    public sealed class ApiServer : IDisposable
    {
        private readonly WebApplication _app;
        private readonly bool _ownOutbox;

        /// <summary>The address it listens on, with a trailing slash, e.g. http://127.0.0.1:5080/.</summary>
        public string BaseUrl { get; }
        /// <summary>Base address of the Lead Retrieval API, the value for FENTEVIK_LEAD_API_URL.</summary>
        public string LeadApiUrl => BaseUrl + "leadretrieval/v1/";
        /// <summary>Base address of the Guide API, the value for FENTEVIK_GUIDE_API_URL.</summary>
        public string GuideApiUrl => BaseUrl + "guide/v1/";
        public Store Store { get; }
        public string OutboxDir { get; }

        private ApiServer(WebApplication app, string baseUrl, Store store, string outboxDir, bool ownOutbox)
        {
            _app = app;
            _ownOutbox = ownOutbox;
            BaseUrl = baseUrl;
            Store = store;
            OutboxDir = outboxDir;
        }

        /// <summary>
        /// Starts the server on url (port 0: a free port). outboxDir null: a new folder under the
        /// temp folder, removed again by Dispose. log, if given, gets one line per command.
        /// </summary>
        public static ApiServer Start(string url = "http://127.0.0.1:0", string outboxDir = null, TextWriter log = null)
        {
            var store = Store.Load();
            var ownOutbox = outboxDir == null;
            outboxDir = Path.GetFullPath(outboxDir ?? Path.Combine(Path.GetTempPath(), "fentevik-outbox-" + Guid.NewGuid().ToString("N")));
            var outbox = new Outbox(outboxDir);
            var apis = new Dictionary<string, CommandTable>(StringComparer.OrdinalIgnoreCase)
            {
                ["leadretrieval"] = LeadCommands.Table(),
                ["guide"] = GuideCommands.Table(),
            };

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.Configure<ConsoleLifetimeOptions>(o => o.SuppressStatusMessages = true);
            var app = builder.Build();

            app.MapPost("/{api}/v1/{command}", async (HttpContext http, string api, string command) =>
            {
                if (!apis.TryGetValue(api, out var table) || !table.TryGetValue(command, out var cmd))
                    return Results.NotFound();
                var request = new ApiRequest
                {
                    Store = store,
                    Outbox = outbox,
                    Query = http.Request.Query,
                    Body = await ReadBody(http.Request),
                    BaseUrl = $"{http.Request.Scheme}://{http.Request.Host}{http.Request.PathBase}/"
                };
                var result = new ApiCommandResult<object>();
                lock (store)
                {
                    try
                    {
                        result.Data = cmd.Handler(request);
                    }
                    catch (ApiError e)
                    {
                        result.Data = cmd.DataOnError;
                        result.ResultCode = e.Code;
                        result.ErrorMessage = e.Message;
                    }
                }
                var query = string.Join("&", http.Request.Query.Select(q => q.Key + "=" + (q.Key.Equals("password", StringComparison.OrdinalIgnoreCase) ? "***" : q.Value.ToString())));
                log?.WriteLine($"POST {api}/v1/{command}?{query} -> {(int)result.ResultCode} {result.ResultCode} {result.ErrorMessage}".TrimEnd());
                return Results.Text(JsonConvert.SerializeObject(result), "application/json", Encoding.UTF8);
            });

            // The links that the account mails carry.
            app.MapGet("/account/activate", (string token) =>
            {
                lock (store)
                {
                    var account = store.Accounts.FirstOrDefault(a => a.ActivationToken != null && a.ActivationToken == token);
                    if (account == null) return Results.NotFound("This activation link is not valid.");
                    account.IsActivated = true;
                    account.ActivationToken = null;
                    return Results.Text($"The account {account.Email} is activated. You can log in now.");
                }
            });
            app.MapGet("/account/resetpassword", (string token) =>
            {
                lock (store)
                {
                    var account = store.Accounts.FirstOrDefault(a => a.ResetToken != null && a.ResetToken == token);
                    if (account == null) return Results.NotFound("This password reset link is not valid.");
                    account.Password = Guid.NewGuid().ToString("N").Substring(0, 10);
                    account.ResetToken = null;
                    return Results.Text($"The password of {account.Email} is now: {account.Password}");
                }
            });

            // Documents, pictures and uploaded profile photos that the data links to.
            app.MapGet("/files/{name}", (string name) =>
            {
                byte[] content;
                lock (store)
                    store.Files.TryGetValue(name, out content);
                var path = Path.Combine(AppContext.BaseDirectory, "files", Path.GetFileName(name));
                if (content == null && !File.Exists(path)) return Results.NotFound();
                if (!new FileExtensionContentTypeProvider().TryGetContentType(name, out var type)) type = "application/octet-stream";
                return Results.File(content ?? File.ReadAllBytes(path), type);
            });

            app.Start();
            var address = app.Urls.First().TrimEnd('/') + "/";
            return new ApiServer(app, address, store, outboxDir, ownOutbox);
        }

        /// <summary>Reads the body in the charset that its Content-Type names (UTF-8 if none).</summary>
        private static async Task<string> ReadBody(HttpRequest request)
        {
            using var buffer = new MemoryStream();
            await request.Body.CopyToAsync(buffer);
            if (buffer.Length == 0) return null;
            var charset = request.GetTypedHeaders().ContentType?.Charset.Value;
            var encoding = string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset.Trim('"'));
            var bytes = buffer.ToArray();
            var preamble = encoding.GetPreamble();
            var skip = preamble.Length > 0 && bytes.AsSpan().StartsWith(preamble) ? preamble.Length : 0;
            return encoding.GetString(bytes, skip, bytes.Length - skip);
        }

        /// <summary>Blocks until the process is told to stop (Ctrl+C).</summary>
        public void WaitForShutdown() => _app.WaitForShutdown();

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)_app).Dispose();
            if (_ownOutbox && Directory.Exists(OutboxDir)) Directory.Delete(OutboxDir, true);
        }
    }
}
