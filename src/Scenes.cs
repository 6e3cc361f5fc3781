using System.Reflection;
using Obi;
using UnityEngine;
using UnityEngine.UI;

// The scenes and car prefabs in their plainest form, in place of the Unity assets. A builder makes
// its objects inactive, sets their serialized fields, then activates them. LoadScene comes first.
public static class Scenes
{
    public static void Start()
    {
        Engine.Scenes["LoadScene"] = Loading<LoadManager>;
        Engine.Scenes["MenuScene"] = Menu;
        Engine.Scenes["LoadGameScene"] = Loading<LoadGameManager>;
        Engine.Scenes["GameScene"] = Game;
        Engine.Prefabs["Car1"] = () => Car("Car1", 10f);
        Engine.Prefabs["Car2"] = () => Car("Car2", 14f);
        Engine.Boot("LoadScene");
    }

    private static void Loading<T>() where T : MonoBehaviour, new()
    {
        GameObject canvas = Make("Canvas");
        Set(canvas.AddComponent<T>(), "_loadProgress", Make("LoadProgress", canvas).AddComponent<Image>());
        canvas.SetActive(true);
    }

    private static void Menu()
    {
        GameObject canvas = Make("Canvas"), menu = Make("MenuPanel", canvas), ads = Make("AdManager"), network = Make("NetworkManager");
        Set(canvas.AddComponent<MenuScene>(), "_nickname", Make("Nickname", menu).AddComponent<InputField>(), "_cups", Label("Cups", menu),
            "_menuGameObject", menu, "_selectMode", Make("SelectModePanel", canvas), "_waitingGameObject", Make("WaitingPanel", canvas), "_backButton", Make("BackButton", canvas));
        ads.AddComponent<AdManager>();
        network.AddComponent<PhotonView>();
        network.AddComponent<NetworkManager>();
        Activate(canvas, ads, network);
    }

    private static void Game()
    {
        GameObject canvas = Make("Canvas"), victoryPanel = Make("VictoryPanel", canvas, false), rope = Make("Rope"), line = Make("Line"), sideCamera = Make("SideCamera");
        GameObject cursor = Make("RopeCursor", rope), leftPoint = Point("LeftPoint", -5f, -90f), rightPoint = Point("RightPoint", 5f, 90f);
        rope.AddComponent<RopeController>();
        cursor.AddComponent<ObiRope>();
        cursor.AddComponent<ObiRopeCursor>();
        Collider lineBox = line.AddComponent<Collider>();
        (lineBox.isTrigger, lineBox.size) = (true, new Vector3(0.2f, 10f, 10f));
        Set(canvas.AddComponent<GameManager>(), "_pausePanel", Make("PausePanel", canvas, false), "_timeText", Label("Time", canvas),
            "_countDownText", Label("CountDown", canvas), "_victoryPanel", victoryPanel, "_victory", Make("Victory", victoryPanel),
            "_lose", Make("Lose", victoryPanel), "_victoryTimeText", Label("VictoryTime", victoryPanel), "_cups", Label("Cups", victoryPanel),
            "_leftAnchor", Make("LeftAnchor", rope).transform, "_rightAnchor", Make("RightAnchor", rope).transform,
            "_leftPoint", leftPoint.transform, "_rightPoint", rightPoint.transform, "_sideCamera", sideCamera,
            "_upCamera", Make("UpCamera"), "_cars", new[] { Make("Car1"), Make("Car2") });
        Activate(canvas, rope, line, sideCamera, leftPoint, rightPoint);
    }

    // The car prefab, built inactive: PhotonNetwork.Instantiate places and activates it.
    private static GameObject Car(string name, float enginePower)
    {
        GameObject car = Make(name);
        car.AddComponent<PhotonView>();
        car.AddComponent<Rigidbody>();
        car.AddComponent<Joint>();
        car.AddComponent<Collider>().size = new Vector3(2f, 1f, 2f);
        car.AddComponent<RCC_CarControllerV3>().enginePower = enginePower;
        car.AddComponent<CarController>();
        Make("FixPoint", car);
        return car;
    }

    // A root is made inactive; a child keeps its own flag under it.
    private static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        GameObject obj = new GameObject(name);
        obj.SetActive(false);
        obj.transform.SetParent(parent?.transform, false);
        obj.SetActive(active && parent != null);
        return obj;
    }

    private static Text Label(string name, GameObject parent) => Make(name, parent).AddComponent<Text>();

    private static GameObject Point(string name, float x, float yaw)
    {
        GameObject point = Make(name);
        (point.transform.position, point.transform.rotation) = (new Vector3(x, 0f, 0f), Quaternion.Euler(0f, yaw, 0f));
        return point;
    }

    // Serialized fields by name, as Unity deserializes a scene: name, value, name, value...
    private static void Set(object target, params object[] fields)
    {
        for(int i = 0; i < fields.Length; i += 2)
        {
            target.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
        }
    }

    private static void Activate(params GameObject[] roots)
    {
        foreach(GameObject root in roots)
        {
            root.SetActive(true);
        }
    }
}
