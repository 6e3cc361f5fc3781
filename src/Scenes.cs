using System.Reflection;
using Obi;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scenes and car prefabs in their plainest form, in place of the Unity scene and prefab
/// assets. Each builder makes its objects inactive, sets their serialized fields, then activates
/// them. LoadScene is the first scene.
/// </summary>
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
        GameObject canvas = Make("Canvas");
        GameObject menu = Make("MenuPanel", canvas);
        Set(canvas.AddComponent<MenuScene>(),
            "_nickname", Make("Nickname", menu).AddComponent<InputField>(),
            "_cups", Label("Cups", menu),
            "_menuGameObject", menu,
            "_selectMode", Make("SelectModePanel", canvas),
            "_waitingGameObject", Make("WaitingPanel", canvas),
            "_backButton", Make("BackButton", canvas));
        GameObject ads = Make("AdManager");
        ads.AddComponent<AdManager>();
        GameObject network = Make("NetworkManager");
        network.AddComponent<PhotonView>();
        network.AddComponent<NetworkManager>();
        Activate(canvas, ads, network);
    }

    private static void Game()
    {
        GameObject canvas = Make("Canvas");
        GameObject victoryPanel = Make("VictoryPanel", canvas, false);
        GameObject rope = Make("Rope");
        rope.AddComponent<RopeController>();
        GameObject cursor = Make("RopeCursor", rope);
        cursor.AddComponent<ObiRope>();
        cursor.AddComponent<ObiRopeCursor>();
        GameObject line = Make("Line");
        Collider lineCollider = line.AddComponent<Collider>();
        lineCollider.isTrigger = true;
        lineCollider.size = new Vector3(0.2f, 10f, 10f);
        GameObject sideCamera = Make("SideCamera");
        GameObject upCamera = Make("UpCamera");
        Transform leftPoint = Point("LeftPoint", -5f, -90f);
        Transform rightPoint = Point("RightPoint", 5f, 90f);
        Set(canvas.AddComponent<GameManager>(),
            "_pausePanel", Make("PausePanel", canvas, false),
            "_timeText", Label("Time", canvas),
            "_countDownText", Label("CountDown", canvas),
            "_victoryPanel", victoryPanel,
            "_victory", Make("Victory", victoryPanel),
            "_lose", Make("Lose", victoryPanel),
            "_victoryTimeText", Label("VictoryTime", victoryPanel),
            "_cups", Label("Cups", victoryPanel),
            "_leftAnchor", Make("LeftAnchor", rope).transform,
            "_rightAnchor", Make("RightAnchor", rope).transform,
            "_leftPoint", leftPoint,
            "_rightPoint", rightPoint,
            "_sideCamera", sideCamera,
            "_upCamera", upCamera,
            "_cars", new[] { Make("Car1"), Make("Car2") });
        Activate(canvas, rope, line, sideCamera, leftPoint.gameObject, rightPoint.gameObject);
    }

    /// <summary>
    /// The car prefab, built inactive: PhotonNetwork.Instantiate places and wakes it.
    /// </summary>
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

    /// <summary>
    /// A root object is made inactive; a child keeps its own active flag under its inactive root.
    /// </summary>
    private static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        GameObject obj = new GameObject(name);
        obj.SetActive(false);
        if(parent != null)
        {
            obj.transform.SetParent(parent.transform, false);
            obj.SetActive(active);
        }
        return obj;
    }

    private static Text Label(string name, GameObject parent) => Make(name, parent).AddComponent<Text>();

    private static Transform Point(string name, float x, float yaw)
    {
        Transform point = Make(name).transform;
        point.position = new Vector3(x, 0f, 0f);
        point.rotation = Quaternion.Euler(0f, yaw, 0f);
        return point;
    }

    /// <summary>
    /// Sets serialized fields by name, as Unity deserializes a scene: name, value, name, value...
    /// </summary>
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
