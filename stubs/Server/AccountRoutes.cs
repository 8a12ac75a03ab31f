// Stand-in for the game's account server: users by key, SHA-256 password hex, tokens, the list of worlds.
using System;
using System.Collections.Generic;

namespace Moonfrost.StandInServer
{
    public sealed partial class GameServer
    {
        private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
        private readonly Dictionary<string, Account> _tokens = new Dictionary<string, Account>();
        private int _nextUid = 1;

        public string Environment { get; set; } = "local";
        public string Pepper { get; set; } = "local0";
        public int PingSeconds { get; set; } = 30;
        public int MinutesInDay { get; set; } = 24;

        private static string KeyOf(string type, string key) => type + ":" + key;

        private Account Find(string type, string key) =>
            key != null && _accounts.TryGetValue(KeyOf(type, key), out var account) ? account : null;

        private Account Session(Call c) =>
            c.Token != null && _tokens.TryGetValue(c.Token, out var account) ? account : null;

        private Reply WaitlistCheck(Call c) => Text(200, "on the waitlist");

        private Reply LoginCheck(Call c)
        {
            var account = Find(Str(c.Body, "key_type"), Str(c.Body, "key"));
            if (account == null)
            {
                return Text(404, "unknown key");
            }
            return account.Frozen ? Text(423, "account frozen") : Text(200, "ok");
        }

        private Reply LoginCheckWeak(Call c) =>
            Find(Str(c.Body, "key_type"), Str(c.Body, "key")) != null ? Text(200, "ok") : Text(404, "unknown key");

        private Reply LoginCheckDouble(Call c)
        {
            var first = Find(Str(c.Body, "key_type_1"), Str(c.Body, "key_1"));
            var second = Find(Str(c.Body, "key_type_2"), Str(c.Body, "key_2"));
            return first != null && first == second ? Text(200, "ok") : Text(404, "keys not on one account");
        }

        private Reply NewPassword(Call c)
        {
            var account = Find("email", Str(c.Body, "email"));
            if (account == null || !account.Frozen && !account.ResetRequested)
            {
                return Text(403, "no password reset pending");
            }
            account.Password = Str(c.Body, "password");
            account.ResetRequested = false;
            return Text(200, "ok");
        }

        private Reply Signup(Call c, bool weak)
        {
            string type = Str(c.Body, "type");
            string key = Str(c.Body, "key");
            if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(key))
            {
                return Text(400, "Key is required");
            }
            if (Find(type, key) != null)
            {
                return Text(409, "Account already exists");
            }
            var account = new Account
            {
                Uid = "player-" + _nextUid++,
                Weak = weak,
                Password = weak ? null : Str(c.Body, "password"),
                Username = weak ? "Guest" : key,
                EmailConfirmed = weak || type != "email"
            };
            account.Keys[type] = key;
            _accounts[KeyOf(type, key)] = account;
            return Text(200, "Account created");
        }

        private Reply AttachKey(Call c)
        {
            var account = Find(Str(c.Body, "first_type"), Str(c.Body, "first_key"));
            string type = Str(c.Body, "second_type");
            string key = Str(c.Body, "second_key");
            if (account == null)
            {
                return Text(404, "Unknown account");
            }
            var other = Find(type, key);
            if (other != null && other != account)
            {
                return Text(409, "Key belongs to another account");
            }
            account.Keys[type] = key;
            _accounts[KeyOf(type, key)] = account;
            return Text(200, "Key attached");
        }

        private Reply ChangeUsername(Call c)
        {
            var account = Session(c);
            if (account == null)
            {
                return Text(401, "Unauthorized");
            }
            account.Username = Str(c.Body, "username");
            return Text(200, "ok");
        }

        private Reply CheckConfirm(Call c) =>
            Session(c) == null ? Text(401, "Unauthorized") : Json(new { status = Session(c).EmailConfirmed });

        // The stand-in sends no mail: a sent confirmation mail counts as opened.
        private Reply ConfirmResend(Call c)
        {
            var account = Session(c);
            if (account == null)
            {
                return Text(401, "Unauthorized");
            }
            account.EmailConfirmed = true;
            return Text(200, "Confirmation sent");
        }

        private Reply PasswordReset(Call c)
        {
            var account = Find("email", Str(c.Body, "email"));
            if (account == null)
            {
                return Text(404, "Unknown account");
            }
            account.ResetRequested = true;
            return Text(200, "ok");
        }

        private Reply ReadyToReset(Call c)
        {
            var account = Find("email", c.Query["email"]);
            return account == null ? Text(404, "Unknown account") : Json(new { status = account.Frozen || account.ResetRequested });
        }

        private Reply Login(Call c)
        {
            string type = Str(c.Body, "key_type");
            var account = Find(type, Str(c.Body, "key"));
            if (account == null)
            {
                return Text(404, "Unknown account");
            }
            if (account.Frozen && type == "email")
            {
                return Text(423, "Account frozen");
            }
            string password = Str(c.Body, "password");
            bool passwordless = account.Weak || type == "steam";
            if (password != null ? password != account.Password : !passwordless)
            {
                return Text(401, "Wrong key or password");
            }
            string token = Guid.NewGuid().ToString("N");
            _tokens[token] = account;
            return Json(new
            {
                token,
                username = account.Username,
                roles = new[] { "player" },
                shards = 0,
                proves = new { email = account.EmailConfirmed, x = false }
            });
        }

        private Reply Logout(Call c)
        {
            _tokens.Remove(Str(c.Body, "token") ?? string.Empty);
            return Text(200, "ok");
        }

        private Reply Configs(Call c)
        {
            if (c.Query["type"] != "main")
            {
                return Json(new { list = Array.Empty<object>() });
            }
            var world = new { mainUrl = BaseUrl, environment = Environment, pepper = Pepper, pingseconds = PingSeconds, minutesInDay = MinutesInDay };
            return Json(new { list = new[] { world } });
        }

        private sealed class Account
        {
            public string Uid;
            public bool Weak;
            public string Password;
            public string Username;
            public bool ResetRequested;
            public bool EmailConfirmed;
            public readonly Dictionary<string, string> Keys = new Dictionary<string, string>();

            // An email account without a password (made through a Steam sign-up) must set one first.
            public bool Frozen => !Weak && Password == null && Keys.ContainsKey("email");
        }
    }
}
