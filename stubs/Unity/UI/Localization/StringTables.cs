// Stand-in for the localization string tables: JSON files under Addressables/Localization/, read with System.IO.
// Each file: { "name": "Items", "guid": "<32 hex>", "entries": [ { "id": 123, "key": "CARROT", "value": "Carrot" } ] }.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    internal static class StringTables
    {
        private sealed class Table
        {
            public readonly Dictionary<string, StringTableEntry> ByKey = new Dictionary<string, StringTableEntry>();
            public readonly Dictionary<long, StringTableEntry> ById = new Dictionary<long, StringTableEntry>();
        }

        private static Dictionary<string, Table> s_tables;

        /// <summary>The Addressables folder: the working directory's, or the nearest one up from it or from the program.</summary>
        internal static string AddressablesFolder()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, "Addressables");
                    if (Directory.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }
            return null;
        }

        public static StringTableEntry Find(TableReference table, TableEntryReference entry)
        {
            Load();
            if (table.IsEmpty || !s_tables.TryGetValue(TableKey(table), out var found))
            {
                return null;
            }
            if (!string.IsNullOrEmpty(entry.Key))
            {
                return found.ByKey.TryGetValue(entry.Key, out var byKey) ? byKey : null;
            }
            return found.ById.TryGetValue(entry.KeyId, out var byId) ? byId : null;
        }

        private static string TableKey(TableReference table)
        {
            var guid = table.TableCollectionNameGuid;
            return guid != Guid.Empty ? guid.ToString("N") : table.TableCollectionName;
        }

        private static void Load()
        {
            if (s_tables != null)
            {
                return;
            }
            s_tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
            string root = AddressablesFolder();
            string folder = root == null ? null : Path.Combine(root, "Localization");
            if (folder == null || !Directory.Exists(folder))
            {
                return;
            }
            foreach (var file in Directory.GetFiles(folder, "*.json"))
            {
                var json = JObject.Parse(File.ReadAllText(file));
                var table = new Table();
                foreach (var item in (JArray)json["entries"] ?? new JArray())
                {
                    var shared = new SharedTableData.SharedTableEntry((long?)item["id"] ?? 0, (string)item["key"] ?? string.Empty);
                    var entry = new StringTableEntry(shared, (string)item["value"] ?? string.Empty);
                    if (shared.Key.Length > 0)
                    {
                        table.ByKey[shared.Key] = entry;
                    }
                    if (shared.Id != 0)
                    {
                        table.ById[shared.Id] = entry;
                    }
                }
                s_tables[(string)json["name"] ?? Path.GetFileNameWithoutExtension(file)] = table;
                if (Guid.TryParse((string)json["guid"], out var guid))
                {
                    s_tables[guid.ToString("N")] = table;
                }
            }
        }
    }
}
