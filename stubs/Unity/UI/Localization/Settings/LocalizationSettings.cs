// Stand-in for UnityEngine.Localization.Settings.LocalizationSettings: the string database over the JSON tables.
namespace UnityEngine.Localization.Settings
{
    public static class LocalizationSettings
    {
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
    }
}
