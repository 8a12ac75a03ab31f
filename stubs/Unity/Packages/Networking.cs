// Stand-in for UnityEngine.Networking.UnityWebRequest: the game imports its statics but sends requests with HttpClient.
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
    }
}
