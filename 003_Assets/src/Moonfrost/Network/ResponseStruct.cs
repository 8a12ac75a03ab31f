namespace Moonfrost.Network
{
    /// <summary>
    /// Raw status and body; code 0 and a null message mean no response.
    /// </summary>
    public struct ResponseStruct
    {
        public int code;
        public string message;
    }
}
