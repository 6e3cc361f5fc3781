// The console host: plays the part of the Unity engine's loop and of the phone's screen and touch.
// It starts the game at LoadScene, then reads commands, one a line, and prints the screen after each.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

Scenes.Start();
Print();
string line;
while((line = Console.ReadLine()) != null)
{
    string[] words = line.Trim().Split(' ', 3);
    switch(words[0])
    {
        case "wait":
            for(int frames = (int)Math.Round(float.Parse(words[1]) / Time.deltaTime); frames > 0; frames--)
            {
                Engine.Frame();
            }
            break;
        case "press":
            Press(words[1], words.Length > 2 ? words[2] : null);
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
        default:
            Console.WriteLine("Commands: wait S, press NAME [TEXT], gas V, opponent, cloud off, cloud on, focus");
            continue;
    }
    if(words[0] != "wait")
    {
        Engine.Frame();
    }
    Print();
}

// A button or a field: the public method of that name on the first active behaviour that has it.
static void Press(string name, string text)
{
    foreach(MonoBehaviour behaviour in Engine.Behaviours())
    {
        MethodInfo method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public);
        if(method != null)
        {
            method.Invoke(behaviour, text == null ? null : new object[] { text });
            return;
        }
    }
    Console.WriteLine("Nothing on screen has " + name + ".");
}

static void Print()
{
    Console.WriteLine("== " + Engine.ActiveScene);
    foreach(GameObject root in Engine.Objects.Where(o => o.transform.parent == null).ToList())
    {
        PrintObject(root.transform, "  ");
    }
}

// An active object with its text, fill, or car's driver and x position, then its children.
static void PrintObject(Transform transform, string indent)
{
    GameObject obj = transform.gameObject;
    if(!obj.activeSelf)
    {
        return;
    }
    CarController car = obj.GetComponent<CarController>();
    Console.WriteLine(indent + obj.name
        + (obj.GetComponent<Text>() is Text text ? ": " + text.text : "")
        + (obj.GetComponent<InputField>() is InputField field ? ": " + field.text : "")
        + (obj.GetComponent<Image>() is Image image ? ": fill " + image.fillAmount.ToString("0.00") : "")
        + (car is null ? "" : ": " + car.PlayerType + " x=" + car.transform.position.x.ToString("0.00")));
    foreach(Transform child in transform)
    {
        PrintObject(child, indent + "  ");
    }
}
