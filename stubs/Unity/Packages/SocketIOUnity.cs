// Stand-in for SocketIOUnity (the Unity wrapper around SocketIOClient): the NuGet client does the work; calls do not block.
using System;
using System.Threading.Tasks;
using SocketIOClient;

public class SocketIOUnity : SocketIO
{
    public SocketIOUnity(Uri uri, SocketIOOptions options) : base(uri, options)
    {
    }

    public void Connect()
    {
        Observe(ConnectAsync(), "connect");
    }

    public void Disconnect()
    {
        Observe(DisconnectAsync(), "disconnect");
    }

    public void Emit(string eventName, params object[] data)
    {
        Observe(EmitAsync(eventName, data), "emit " + eventName);
    }

    private static void Observe(Task task, string what)
    {
        task.ContinueWith(t => UnityEngine.Debug.LogWarning($"[SocketIOUnity] {what} failed: {t.Exception?.GetBaseException().Message}"),
            TaskContinuationOptions.OnlyOnFaulted);
    }
}
