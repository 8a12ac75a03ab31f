/*
 * Returns a JSON object whose sentAt field is the current Unix time in UTC milliseconds.
 */
using System;

namespace CALVAREN
{
    public static class CoreLogicDummy
    {
        public static string GetPingPackage()
        {
            return $"{{\"sentAt\":{DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()}}}";
        }
    }
}
