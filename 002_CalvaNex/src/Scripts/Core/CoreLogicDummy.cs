namespace CALVAREN
{
    public static class CoreLogicDummy
    {
        // The socket ping carries no data: the connection itself identifies the session.
        public static string GetPingPackage()
        {
            return "{}";
        }
    }
}
