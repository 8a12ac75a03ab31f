/*
 * Writes serialized item data to JSON files under a fixed directory and reads item payloads back
 * by name through ApplicationContext.
 */
using System.IO;
using CALVAREN.EntryPoints;

namespace CALVAREN.Items.Data
{
    public static class SerializedFileStorage
    {
        public const string DIRECTORY = "Assets/ItemData/";
        public const string FORMAT = ".json";

        public static void SaveData(string name, string data)
        {
            if (!Directory.Exists(DIRECTORY))
            {
                Directory.CreateDirectory(DIRECTORY);
            }

            // The path is relative to the working directory, e.g. name "Tool" gives
            // "Assets/ItemData/Tool.json".
            string fullpath = DIRECTORY + name + FORMAT;

            if (!File.Exists(fullpath))
            {
                File.Create(fullpath).Close();
            }

            File.WriteAllText(fullpath, data);
        }

        public static string LoadData(string name)
        {
            // Loading does not read the files SaveData writes. It asks ApplicationContext for the
            // payload registered under the same name.
            return ApplicationContext.GetPayload(name);
        }
    }
}
