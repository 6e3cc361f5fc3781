// The console host, in place of the Unity player and the phone: it starts the game, then reads
// commands, one a line, and prints the screen after each.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

Scenes.Start();
Print();
for(string line; (line = Console.ReadLine()) != null; Print())
{
    string[] words = line.Trim().Split(' ', 3);
    int frames = words[0] == "wait" ? (int)Math.Round(float.Parse(words[1]) / Time.deltaTime) : 1;
    switch(words[0])
    {
        case "press":
            // A button or a field: the public method on the first active behaviour that has it.
            MonoBehaviour target = Engine.Behaviours().FirstOrDefault(b => b.GetType().GetMethod(words[1]) != null);
            target?.GetType().GetMethod(words[1]).Invoke(target, words.Length > 2 ? new object[] { words[2] } : null);
            break;
        case "gas":
            CrossPlatformInputManager.SetAxis("Vertical", Math.Clamp(float.Parse(words[1]), -1f, 1f));
            break;
        case "opponent":
            PhotonCloud.AddOpponent();
            break;
        case "cloud":
            PhotonCloud.reachable = words[1] == "on";
            break;
        case "focus":
            Engine.Send("OnApplicationFocus", true);
            break;
    }
    for(; frames > 0; frames--)
    {
        Engine.Frame();
    }
}

static void Print()
{
    Room room = PhotonNetwork.room;
    Console.WriteLine("== " + Engine.ActiveScene + (PhotonNetwork.offlineMode ? ", offline" : room is null ? "" : $", room {room.PlayerCount}/{room.MaxPlayers} {(room.IsOpen ? "open" : "closed")}"));
    Engine.Objects.Where(o => o.transform.parent == null).ToList().ForEach(o => PrintObject(o.transform, "  "));
}

// An active object with its text, fill, or car's driver and x, then its children.
static void PrintObject(Transform transform, string indent)
{
    GameObject obj = transform.gameObject;
    if(obj.activeSelf)
    {
        CarController car = obj.GetComponent<CarController>();
        string shown = obj.GetComponent<Text>()?.text ?? obj.GetComponent<InputField>()?.text ?? obj.GetComponent<Image>()?.fillAmount.ToString("fill 0.00") ?? (car is null ? null : car.PlayerType + " x=" + car.transform.position.x.ToString("0.00"));
        Console.WriteLine(indent + obj.name + (shown is null ? "" : ": " + shown));
        foreach(Transform child in transform)
        {
            PrintObject(child, indent + "  ");
        }
    }
}
