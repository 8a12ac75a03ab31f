/*
 * Groups the HTTP verb names as static string fields, which can be reassigned at runtime.
 */
namespace Moonfrost.Network.SealedData
{
    public static class MethodType
    {
        public static string GET = "GET";
        public static string POST = "POST";
        public static string PUT = "PUT";
        public static string PATCH = "PATCH";
        public static string DELETE = "DELETE";
        public static string COPY = "COPY";
    }
}
