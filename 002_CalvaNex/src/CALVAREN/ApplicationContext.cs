using System;

namespace CALVAREN
{
    /// <summary>
    /// Hooks the host application fills in (see ClientApplicationContext): play state and item payloads.
    /// </summary>
    public class ApplicationContext
    {
        public static ApplicationContext instance;

        public Func<bool> getIsPlaying;
        public Func<string, string> getPayload;

        /// <summary>
        /// False when there is no instance or no play-state hook, so this can be read before the
        /// host fills them in.
        /// </summary>
        public static bool IsPlaying => instance?.getIsPlaying != null && instance.getIsPlaying();

        public static string GetPayload(string name)
        {
            // Null when there is no instance or no payload hook.
            return instance?.getPayload?.Invoke(name);
        }
    }
}
