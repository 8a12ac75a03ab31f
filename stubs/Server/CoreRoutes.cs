// Stand-in for the game's core server: clock, join, character saves, event timing, leaderboard contributions.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Moonfrost.StandInServer
{
    public sealed partial class GameServer
    {
        private readonly Dictionary<string, Character> _characters = new Dictionary<string, Character>();
        private readonly Dictionary<string, int> _contributions = new Dictionary<string, int>();

        public string EventId { get; set; } = "local-event";
        public TimeSpan EventLength { get; set; } = TimeSpan.FromDays(7);
        private readonly long _eventStart = NowMs();

        public int ContributionTotal(string uuid, string actionType, string itemId, string groupId = "")
        {
            lock (_lock)
            {
                return _contributions.GetValueOrDefault($"{uuid}/{actionType}/{itemId}/{groupId}");
            }
        }

        public string CharacterProfile(string uuid)
        {
            lock (_lock)
            {
                return _characters.TryGetValue(uuid, out var character) ? character.Profile : null;
            }
        }

        private Reply Timestamp() => Json(new { timestamp = NowMs().ToString() });

        private Reply Join(Call c)
        {
            var account = Session(c);
            if (account == null)
            {
                return Text(401, "Unauthorized");
            }
            return Json(new { player = new { uid = account.Uid, characters = _characters.ContainsKey(account.Uid) ? 1 : 0 } });
        }

        private Reply LeaveGame(Call c) => Session(c) == null ? Text(401, "Unauthorized") : Text(200, "ok");

        private Reply LoadCharacter(Call c)
        {
            var account = Session(c);
            if (account == null)
            {
                return Text(401, "Unauthorized");
            }
            if (c.Query["uuid"] != account.Uid)
            {
                return Text(403, "Not your character");
            }
            _characters.TryGetValue(account.Uid, out var character);
            return Json(new
            {
                mapData = character?.MapData ?? string.Empty,
                profile = character?.Profile ?? string.Empty,
                savedAt = (character?.SavedAt ?? 0).ToString(),
                eventId = EventId
            });
        }

        private Reply SaveCharacter(Call c)
        {
            var account = Session(c);
            if (account == null)
            {
                return Text(401, "Unauthorized");
            }
            if (Str(c.Body, "pepper") != Pepper)
            {
                return Text(403, "Wrong world");
            }
            _characters[account.Uid] = new Character
            {
                MapData = Str(c.Body, "mapData"),
                Profile = Str(c.Body, "profile"),
                SavedAt = NowMs()
            };
            return Text(200, "saved");
        }

        private Reply DeleteCharacter(Call c)
        {
            var account = Session(c);
            if (account == null)
            {
                return Text(401, "Unauthorized");
            }
            return _characters.Remove(account.Uid) ? Text(200, "deleted") : Text(404, "No character");
        }

        private Reply EventPing(Call c)
        {
            long end = _eventStart + (long)EventLength.TotalMilliseconds;
            if (NowMs() >= end)
            {
                return Text(530, "Event ended");
            }
            return Json(new { endTime = end, pingTime = PingSeconds });
        }

        private Reply Contribute(Call c)
        {
            string uuid = Str(c.Body, "uuid");
            var entries = JsonNode.Parse(Str(c.Body, "data") ?? "{}")?["entries"] as JsonArray ?? new JsonArray();
            foreach (var entry in entries)
            {
                string key = $"{uuid}/{entry["actionType"]}/{entry["actionItemId"]}/{entry["actionItemGroupId"]}";
                _contributions[key] = _contributions.GetValueOrDefault(key) + entry["value"].GetValue<int>();
            }
            return Text(200, "ok");
        }

        private sealed class Character
        {
            public string MapData;
            public string Profile;
            public long SavedAt;
        }
    }
}
