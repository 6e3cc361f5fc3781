/*
 * Handles two-player online matchmaking over Photon. One persistent instance connects to a region
 * chosen from PlayerPrefs, then joins a random room or creates a two-player one. When the room
 * fills or the wait runs out, it tells every client by RPC to load the match. Connection and room
 * failures, and reaching the player cap, switch to offline mode and load a local match anyway.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;

public class NetworkManager : Photon.PunBehaviour
{
    public static NetworkManager Instance;
    /// <summary>
    /// Room size given when creating a room; OnPhotonPlayerConnected starts the match once a room
    /// reaches its limit.
    /// </summary>
    private const byte MaxPlayers = 2;

    private float _waitingTime = 0f;

    void Awake()
    {
        if(Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        // With autoJoinLobby on, Photon enters the lobby after connecting, which triggers
        // OnJoinedLobby below.
        PhotonNetwork.autoJoinLobby = true;
        DontDestroyOnLoad(gameObject);
    }

    public static void ConnectToGame()
    {
        // The nickname saved by the menu becomes the Photon player name.
        PhotonNetwork.playerName = PlayerPrefs.GetString("nickname");
        CloudRegionCode region;
        // Region comes from the MyRegion preference, case-insensitive; missing or unknown values
        // fall back to eu.
        switch(PlayerPrefs.GetString("MyRegion", "eu").ToLower())
        {
            case "eu":
                region = CloudRegionCode.eu;
                break;
            case "sa":
                region = CloudRegionCode.sa;
                break;
            case "us":
                region = CloudRegionCode.us;
                break;
            case "ru":
                region = CloudRegionCode.ru;
                break;
            default:
                region = CloudRegionCode.eu;
                break;
        }
        // Photon only matches clients that pass the same version string.
        PhotonNetwork.ConnectToRegion(region, "1.0");
    }

    void Update()
    {
        // In an online room the master waits up to 10 s for an opponent, then closes the room and
        // loads the match anyway. Alone, GameManager spawns an AI opponent. The IsOpen check makes
        // this fire once. An offline room is a match already and is left alone.
        if(PhotonNetwork.isMasterClient && PhotonNetwork.inRoom && !PhotonNetwork.offlineMode)
        {
            _waitingTime += Time.deltaTime;
            if(_waitingTime >= 10f && PhotonNetwork.room.IsOpen)
            {
                PhotonNetwork.room.IsOpen = false;
                Instance.photonView.RPC("StartLoadScene", PhotonTargets.All);
            }
        }
    }

    public static void Disconnect()
    {
        if(PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }
    }

    public override void OnConnectedToPhoton()
    {
    }

    public override void OnDisconnectedFromPhoton()
    {
    }

    public override void OnConnectedToMaster()
    {
        // Both entry points reset the waiting clock and join any open room; a max-player filter of
        // 0 accepts rooms of any size.
        _waitingTime = 0f;
        PhotonNetwork.JoinRandomRoom(null, 0);
    }

    public override void OnJoinedLobby()
    {
        _waitingTime = 0f;
        PhotonNetwork.JoinRandomRoom(null, 0);
    }

    public override void OnJoinedRoom()
    {
    }

    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        // No room to join, so this creates an unnamed two-player room and this client becomes its
        // master.
        RoomOptions roomOptions = new RoomOptions() { MaxPlayers = MaxPlayers };
        PhotonNetwork.CreateRoom(null, roomOptions, null);
    }

    public override void OnCreatedRoom()
    {
    }

    public override void OnLeftRoom()
    {
    }

    public override void OnLeftLobby()
    {
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
    }

    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        NotAvailableConnect();
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        NotAvailableConnect();
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.LogError("Cause: " + cause);
        NotAvailableConnect();
    }

    public override void OnConnectionFail(DisconnectCause cause)
    {
        Debug.LogError("Cause: " + cause);
        NotAvailableConnect();
    }

    private void NotAvailableConnect()
    {
        // In offline mode Photon runs the RPC locally, so this client loads a match alone through
        // the same path a full room uses.
        PhotonNetwork.offlineMode = true;
        Instance.photonView.RPC("StartLoadScene", PhotonTargets.All);
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {

        // Only the master acts. Once the room reaches its limit it is closed to new joins and
        // every client loads the match.
        if(!PhotonNetwork.isMasterClient)
        {
            return;
        }

        if(PhotonNetwork.room.PlayerCount == PhotonNetwork.room.MaxPlayers)
        {
            PhotonNetwork.room.IsOpen = false;

            Instance.photonView.RPC("StartLoadScene", PhotonTargets.All);
        }
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
    }

    public override void OnPhotonMaxCccuReached()
    {
        NotAvailableConnect();
    }

    public override void OnReceivedRoomListUpdate()
    {
    }

    public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
    }

    public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
    }

    [PunRPC]
    public void StartLoadScene()
    {
        // Pausing the message queue holds incoming network messages during the scene change;
        // GameManager.Awake turns it back on in the new scene.
        PhotonNetwork.isMessageQueueRunning = false;
        SceneManager.LoadScene("LoadGameScene");
    }
}
