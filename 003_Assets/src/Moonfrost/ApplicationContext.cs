/*
 * Sets up the shared CALVAREN application context for the Unity client. The static constructor
 * builds one context, wires play state, data loading and logging to Unity calls, and publishes it
 * as the global instance; calling Run triggers that setup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Moonfrost;

namespace Moonfrost
{
    public class ClientApplicationContext : CALVAREN.ApplicationContext
    {
        static ClientApplicationContext()
        {
            ClientApplicationContext context = new ClientApplicationContext();
            context.getIsPlaying = () => Application.isPlaying;
            context.getPayload = LoadData;
            CALVAREN.Logger.LogMethod = UnityEngine.Debug.Log;
            CALVAREN.Logger.LogErrorMethod = UnityEngine.Debug.LogError;
            CALVAREN.ApplicationContext.instance = context;
        }

        public static void Run() { /* noop to ensure this class' static init runs */}

        static string LoadData(string name)
        {
            // Blocks on WaitForCompletion; a name like Foo maps to Assets/ItemData/Foo.json.
            return UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<TextAsset>($"Assets/ItemData/{name}.json").WaitForCompletion().text;
        }
    }
}
