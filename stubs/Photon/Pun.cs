// Stand-in for the Photon PUN client. It talks to PhotonCloud, the in-process stand-in for the
// cloud, and calls back through Engine.Send; no other device exists here.
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class Hashtable : System.Collections.Generic.Dictionary<object, object> { }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonMaxCccuReached() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
    }
}

public enum CloudRegionCode { eu, us, sa, ru }

public enum DisconnectCause { ExceptionOnConnect }

public enum PhotonTargets { All }

public class PunRPC : System.Attribute { }

public class TypedLobby { }

public class PhotonMessageInfo { }

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public class RoomOptions
{
    public byte MaxPlayers;
}

public class PhotonPlayer
{
    public readonly int ID;
    public PhotonPlayer(int id) => ID = id;
}

public class Room
{
    internal CloudRegionCode region;
    internal string version;
    public bool IsOpen = true;
    public byte MaxPlayers;
    public int PlayerCount { get; internal set; }
    internal bool joinable => IsOpen && PlayerCount < MaxPlayers;
}

// Writes values in order into the given array, or reads them back from it in the same order.
public class PhotonStream
{
    private readonly object[] _data;
    private int _next;
    public bool isWriting { get; }
    public PhotonStream(bool write, object[] data) => (isWriting, _data) = (write, data);
    public void SendNext(object value) => _data[_next++] = value;
    public object ReceiveNext() => _data[_next++];
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public object[] instantiationData;
    public int ownerId;

    // Owner 0 is the scene, which the master client owns.
    public bool isMine => ownerId == PhotonNetwork.player.ID || ownerId == 0 && PhotonNetwork.isMasterClient;

    // No other client exists to send it to.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters) => gameObject.components.Where(c => c.GetType().GetMethod(methodName)?.IsDefined(typeof(PunRPC), true) == true).ToList().ForEach(c => Engine.Call(c, methodName, parameters));
}

public static class PhotonNetwork
{
    private static bool _offlineMode;
    public static bool autoJoinLobby;
    public static bool isMessageQueueRunning = true;
    public static string playerName;
    public static bool connected { get; private set; }
    public static Room room { get; private set; }
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(1);
    public static bool inRoom => room != null;
    // The room's creator, player 1, is its master.
    public static bool isMasterClient => inRoom && player.ID == 1;

    // Setting it leaves any cloud connection; true counts as connected at once.
    public static bool offlineMode
    {
        get => _offlineMode;
        set
        {
            Disconnect();
            _offlineMode = connected = value;
            if(value)
            {
                Engine.Send("OnConnectedToMaster");
            }
        }
    }

    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
    {
        if(!PhotonCloud.reachable)
        {
            Engine.Send("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
            return false;
        }
        (PhotonCloud.region, PhotonCloud.version, connected) = (region, gameVersion, true);
        Debug.Log($"Photon: {playerName} connected to {region}, version {gameVersion}");
        Engine.Send("OnConnectedToPhoton");
        Engine.Send(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
        return true;
    }

    public static void Disconnect()
    {
        bool wasConnected = connected;
        PhotonCloud.rooms.Remove(room);
        room = null;
        _offlineMode = connected = false;
        if(wasConnected)
        {
            Engine.Send("OnDisconnectedFromPhoton");
        }
    }

    public static bool JoinRandomRoom() => JoinRandomRoom(null, 0);

    // Offline a local room; online an open room that isn't full, of the same region and version.
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if(!connected || inRoom)
        {
            return false;
        }
        Room open = _offlineMode ? new Room() : PhotonCloud.rooms.Find(r => r.joinable && r.region == PhotonCloud.region && r.version == PhotonCloud.version);
        if(open == null)
        {
            Engine.Send("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, "No match found" });
            return true;
        }
        return Enter(open);
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if(!connected || inRoom)
        {
            return false;
        }
        PhotonCloud.rooms.Add(new Room { MaxPlayers = roomOptions.MaxPlayers, region = PhotonCloud.region, version = PhotonCloud.version });
        return Enter(PhotonCloud.rooms.Last());
    }

    private static bool Enter(Room joined)
    {
        room = joined;
        player = new PhotonPlayer(++joined.PlayerCount);
        if(joined.PlayerCount == 1)
        {
            Engine.Send("OnCreatedRoom");
        }
        Engine.Send("OnJoinedRoom");
        return true;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) => Spawn(prefabName, position, rotation, data, player.ID);

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) => Spawn(prefabName, position, rotation, data, 0);

    private static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, object[] data, int owner)
    {
        GameObject obj = Engine.Prefabs[prefabName]();
        (obj.transform.position, obj.transform.rotation) = (position, rotation);
        PhotonView view = obj.GetComponent<PhotonView>();
        (view.ownerId, view.instantiationData) = (owner, data);
        obj.SetActive(true);
        return obj;
    }
}
