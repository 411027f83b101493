// Stand-in for the Netcode for GameObjects package (Unity.Netcode, its UTP transport) and for the one
// Visual Scripting type the scripts use. Nothing crosses a network: an RPC runs here, as it does on a host.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    public class NetworkObject : MonoBehaviour
    {
        public ulong OwnerClientId { get; private set; }

        public void ChangeOwnership(ulong newOwnerClientId) => OwnerClientId = newOwnerClientId;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public bool IsServer => NetworkManager.Singleton && NetworkManager.Singleton.IsServer;
        public bool IsOwner => NetworkManager.Singleton && (GetComponent<NetworkObject>()?.OwnerClientId ?? 0) == NetworkManager.Singleton.LocalClientId;

        /// <summary>Called after Awake on the objects of a scene loaded while the network runs, before their Start.</summary>
        public virtual void OnNetworkSpawn() { }
    }

    public class NetworkSceneManager
    {
        public void LoadScene(string sceneName, UnityEngine.SceneManagement.LoadSceneMode loadSceneMode) =>
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
    }

    public class NetworkManager : MonoBehaviour
    {
        readonly List<ulong> connected = new List<ulong>();

        public static NetworkManager Singleton { get; internal set; }
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public ulong LocalClientId { get; private set; }
        public IReadOnlyList<ulong> ConnectedClientsIds => connected;
        public NetworkSceneManager SceneManager { get; } = new NetworkSceneManager();

        void Awake()
        {
            Singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        public bool StartHost()
        {
            IsServer = IsClient = true;
            connected.Add(LocalClientId = 0);
            return true;
        }

        public bool StartClient()
        {
            IsClient = true;
            return true;
        }

        /// <summary>Engine side: another player's client joins the running host.</summary>
        public void ConnectClient() => connected.Add((ulong)connected.Count);
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public struct ConnectionAddressData
    {
        public string Address;
        public ushort Port;
    }

    /// <summary>Holds the address and port; nothing is opened.</summary>
    public class UnityTransport : Component
    {
        public ConnectionAddressData ConnectionData = new ConnectionAddressData { Address = "127.0.0.1", Port = 7777 };
    }
}

namespace Unity.VisualScripting
{
    /// <summary>Yielded by a coroutine to wait one frame.</summary>
    public class WaitForNextFrameUnit { }
}
