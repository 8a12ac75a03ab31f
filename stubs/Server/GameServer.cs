// Stand-in for the game's account and core servers: one HttpListener on 127.0.0.1 answering both from memory.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Moonfrost.StandInServer
{
    public sealed partial class GameServer : IDisposable
    {
        public const int DEFAULT_PORT = 5080;

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();

        public string BaseUrl { get; }

        public GameServer(int port = DEFAULT_PORT)
        {
            BaseUrl = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(BaseUrl + "/");
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
        }

        private async Task AcceptLoop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string text;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }

            Reply reply;
            try
            {
                var call = new Call(request.HttpMethod, request.Url.AbsolutePath.TrimEnd('/'), request.QueryString, Parse(text), request.Headers["token"]);
                lock (_lock)
                {
                    reply = Route(call);
                }
            }
            catch (Exception e)
            {
                reply = new Reply(400, e.Message);
            }

            byte[] bytes = Encoding.UTF8.GetBytes(reply.Body ?? string.Empty);
            var response = context.Response;
            response.StatusCode = reply.Status;
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private Reply Route(Call c)
        {
            switch (c.Method + " " + c.Path)
            {
                case "POST /users/wait/checkKey": return WaitlistCheck(c);
                case "POST /users/loginCheck": return LoginCheck(c);
                case "POST /users/loginCheckWeak": return LoginCheckWeak(c);
                case "POST /users/loginCheck_double": return LoginCheckDouble(c);
                case "POST /users/newpassword": return NewPassword(c);
                case "POST /users/signup_strong": return Signup(c, false);
                case "POST /users/signup_weak": return Signup(c, true);
                case "POST /users/acc_attach": return AttachKey(c);
                case "POST /users/username": return ChangeUsername(c);
                case "GET /users/checkconfirm": return CheckConfirm(c);
                case "POST /users/confirmResend": return ConfirmResend(c);
                case "POST /users/passwordReset": return PasswordReset(c);
                case "GET /users/readyToReset": return ReadyToReset(c);
                case "POST /users/login": return Login(c);
                case "POST /users/logout": return Logout(c);
                case "GET /users/config": return Configs(c);
                case "GET /general/timestamp": return Timestamp();
                case "POST /players/join": return Join(c);
                case "DELETE /players/loginGame": return LeaveGame(c);
                case "GET /players/character": return LoadCharacter(c);
                case "POST /players/character": return SaveCharacter(c);
                case "DELETE /players/character": return DeleteCharacter(c);
                case "GET /event/ping": return EventPing(c);
                case "POST /leaderboard/contribute": return Contribute(c);
                default: return new Reply(404, "No route " + c.Method + " " + c.Path);
            }
        }

        private static JsonObject Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new JsonObject();
            }
            return JsonNode.Parse(text) as JsonObject ?? new JsonObject();
        }

        private static string Str(JsonObject body, string name) => body[name]?.GetValue<string>();

        private static long NowMs() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        private static Reply Json(object value) => new Reply(200, JsonSerializer.Serialize(value));

        private static Reply Text(int status, string message) => new Reply(status, message);

        private readonly struct Call
        {
            public readonly string Method;
            public readonly string Path;
            public readonly System.Collections.Specialized.NameValueCollection Query;
            public readonly JsonObject Body;
            public readonly string Token;

            public Call(string method, string path, System.Collections.Specialized.NameValueCollection query, JsonObject body, string token)
            {
                Method = method;
                Path = path;
                Query = query;
                Body = body;
                Token = token;
            }
        }

        private readonly struct Reply
        {
            public readonly int Status;
            public readonly string Body;

            public Reply(int status, string body)
            {
                Status = status;
                Body = body;
            }
        }
    }
}
