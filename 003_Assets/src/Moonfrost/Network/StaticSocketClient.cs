/*
 * Keeps one static Socket.IO connection. InitializeSocketClient must run first to build the
 * socket, then Connect opens it, while Emit and SubscribeOn pass events straight to that socket.
 * Connect attaches handlers that only log, then polls until the socket reports connected or the
 * 30-second limit passes.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using SocketIOClient;
using UnityEngine;

namespace Moonfrost.Network
{
    public static class StaticSocketClient
    {
        private const bool LOG = true;
        static SocketIOUnity _socket;
        static string _socketUrl;
        private const int TIMEOUT_S = 30;
        /// <summary>
        /// Replaces the stored socket with a new one that uses WebSocket transport, a fixed token
        /// query parameter and a 30-second connection timeout; it does not connect.
        /// </summary>
        public static void InitializeSocketClient(string url)
        {
            Debug.LogWarning($"[MF][SocketClient] Socket Url:{url}");
            _socketUrl = url;

            var uri = new Uri(_socketUrl);
            var options = new SocketIOOptions
            {
                Query = new Dictionary<string, string>
                {
                    {"token","UNITY"},
                },
                Transport = SocketIOClient.Transport.TransportProtocol.WebSocket,
                ConnectionTimeout = new TimeSpan(0, 0, TIMEOUT_S)
            };
            _socket = new SocketIOUnity(uri, options);
        }
        /// <summary>
        /// _socket is null before InitializeSocketClient runs, so calling this or SubscribeOn
        /// earlier throws a NullReferenceException.
        /// </summary>
        public static void Emit(string eventId, string body)
        {
            _socket.Emit(eventId, body);
        }
        public static void SubscribeOn(string eventId, Action<SocketIOResponse> response)
        {
            _socket.On(eventId, response);
        }
        public async static UniTask<bool> Connect()
        {
            if (_socket == null)
            {
                Debug.LogError($"[MF][SocketClient] Socket not initialized to connect!");
                return false;
            }
            _socket.OnConnected += (sender, e) =>
            {
                Debug.LogWarning($"[MF][SocketClient] CONNECTED!");
            };
            _socket.OnError += (sender, e) =>
            {
                Debug.LogWarning($"[MF][SocketClient] ERROR : {e}");
            };
            _socket.OnDisconnected += (sender, e) =>
            {
                Debug.LogWarning($"[MF][SocketClient] Disconnect : {e}");
            };
            
            try
            {
                _socket.Connect();
            } catch (Exception e)
            {
                Debug.LogError($"[MF][SocketClient] Socket EXCEPTION -> {e}");
                return false;
            }
            // Uses realtimeSinceStartup, which ignores time scale, so the 30-second limit holds
            // even while the game is paused. The result is whether the socket connected in time.
            float deadline = Time.realtimeSinceStartup + TIMEOUT_S;
            await UniTask.WaitUntil(() => _socket.Connected || Time.realtimeSinceStartup >= deadline);
            return _socket.Connected;
        }

        public async static UniTask Terminate()
        {
            _socket?.Disconnect();
        }
    }
}
