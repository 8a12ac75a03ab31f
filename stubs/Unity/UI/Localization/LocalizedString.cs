// Stand-in for UnityEngine.Localization.LocalizedString: answers from the string tables under Addressables/, else its key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    [Serializable]
    [Newtonsoft.Json.JsonConverter(typeof(LocalizedStringJsonConverter))]
    public class LocalizedString
    {
        public delegate void ChangeHandler(string value);

        /// <summary>
        /// Matches {Name} or {0}; any text after a colon is matched but discarded, so {0:N2} yields
        /// the argument's plain Convert.ToString text, whereas real Smart Strings apply that
        /// format.
        /// </summary>
        private static readonly Regex s_placeholder = new Regex(@"\{([^{}:]+)(?::[^{}]*)?\}");

        [SerializeField] private TableReference _tableReference;
        [SerializeField] private TableEntryReference _tableEntryReference;

        private ChangeHandler _stringChanged;

        public LocalizedString()
        {
        }

        public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
        {
            _tableReference = tableReference;
            _tableEntryReference = entryReference;
        }

        public TableReference TableReference
        {
            get => _tableReference;
            set => _tableReference = value;
        }

        public TableEntryReference TableEntryReference
        {
            get => _tableEntryReference;
            set => _tableEntryReference = value;
        }

        /// <summary>True when there is no entry; a key without a table still answers (with the key).</summary>
        public bool IsEmpty => _tableEntryReference.IsEmpty;

        /// <summary>Smart-string arguments: dictionaries or objects whose members fill {Name} placeholders.</summary>
        public IList<object> Arguments { get; set; }

        /// <summary>Called with the current string when subscribed, and again on RefreshString.</summary>
        public event ChangeHandler StringChanged
        {
            add
            {
                _stringChanged += value;
                value?.Invoke(GetLocalizedString());
            }
            remove => _stringChanged -= value;
        }

        public void RefreshString()
        {
            _stringChanged?.Invoke(GetLocalizedString());
        }

        public string GetLocalizedString()
        {
            return Resolve(Arguments);
        }

        public string GetLocalizedString(params object[] arguments)
        {
            return Resolve(arguments != null && arguments.Length > 0 ? arguments : Arguments);
        }

        /// <summary>Answers at once (the tables are local files); awaitable, and ToUniTask() as the game calls it.</summary>
        public System.Threading.Tasks.Task<string> GetLocalizedStringAsync()
        {
            // The real method returns an AsyncOperationHandle<string> that can finish after its
            // table loads; this one hands back an already completed Task.
            return System.Threading.Tasks.Task.FromResult(GetLocalizedString());
        }

        private string Resolve(IList<object> arguments)
        {
            if (_tableEntryReference.IsEmpty)
            {
                return string.Empty;
            }
            var entry = StringTables.Find(_tableReference, _tableEntryReference);
            if (entry == null)
            {
                return _tableEntryReference.ToString();
            }
            return Format(entry.Value, arguments);
        }

        private static string Format(string text, IList<object> arguments)
        {
            if (arguments == null || arguments.Count == 0 || string.IsNullOrEmpty(text))
            {
                return text;
            }
            return s_placeholder.Replace(text, match =>
            {
                string name = match.Groups[1].Value.Trim();
                if (int.TryParse(name, out int index))
                {
                    return index >= 0 && index < arguments.Count ? Convert.ToString(arguments[index]) : match.Value;
                }
                foreach (var argument in arguments)
                {
                    if (TryGetNamed(argument, name, out string value))
                    {
                        return value;
                    }
                }
                return match.Value;
            });
        }

        private static bool TryGetNamed(object argument, string name, out string value)
        {
            value = null;
            if (argument is IDictionary dictionary)
            {
                if (dictionary.Contains(name))
                {
                    value = Convert.ToString(dictionary[name]);
                    return true;
                }
                return false;
            }
            if (argument == null)
            {
                return false;
            }
            var type = argument.GetType();
            var property = type.GetProperty(name);
            if (property != null)
            {
                value = Convert.ToString(property.GetValue(argument));
                return true;
            }
            var field = type.GetField(name);
            if (field != null)
            {
                value = Convert.ToString(field.GetValue(argument));
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            return GetLocalizedString();
        }
    }
}
