// Stand-in for the Photon cloud: an in-process server for this one client. It keeps the rooms,
// records the region and game version the client connected with, refuses connections while not
// reachable (the host's `cloud off`), and seats a second player (the host's `opponent`).
using System.Collections.Generic;
using UnityEngine;

public static class PhotonCloud
{
    public static bool reachable = true;
    public static CloudRegionCode region;
    public static string version;
    internal static readonly List<Room> rooms = new();

    public static void AddOpponent()
    {
        Room room = PhotonNetwork.room;
        if(!rooms.Contains(room) || !room.joinable)
        {
            Debug.Log("No open room to join.");
            return;
        }
        room.PlayerCount++;
        Engine.Send("OnPhotonPlayerConnected", new PhotonPlayer(room.PlayerCount));
    }
}
