/*
 * Tests that run the game's scenes frame by frame through Engine, PhotonNetwork, PhotonCloud and
 * CrossPlatformInputManager, then check scene objects, Text and InputField contents, and the lines
 * written to the console. The constructor resets the shared state and starts Scenes, so each test
 * begins at the splash. Wait advances time in whole frames, and Find, Shown, Car and Drive look
 * objects up by name or by PlayerType. Play takes a test from the splash to mode selection and
 * presses one mode button. Count and the EndsWith checks read every line printed since the test
 * began.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

// The game keeps static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as a new user, with no PlayerPrefs file, through Scenes and the engine
// stand-in as the host runs them, and reads what the stand-ins print.
public class GameTests
{
    /// <summary>
    /// Holds all console output of the current test, so counts include messages from every earlier
    /// step of that test.
    /// </summary>
    private readonly StringWriter _output = new StringWriter();

    /// <summary>
    /// The prefs file is deleted and the output is redirected before Scenes.Start, so the game
    /// starts as a new user and its startup messages land in _output.
    /// </summary>
    public GameTests()
    {
        File.Delete("PlayerPrefs.txt");
        PhotonNetwork.Disconnect();
        PhotonCloud.reachable = true;
        CrossPlatformInputManager.SetAxis("Vertical", 0f);
        Console.SetOut(_output);
        Scenes.Start();
    }

    private static void Wait(float seconds)
    {
        // Turns seconds into a rounded frame count; with a 0.02 s step, 0.5 s gives 25 frames, and
        // a wait shorter than half a step runs no frame.
        for(int frames = (int)Math.Round(seconds / Time.deltaTime); frames > 0; frames--)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Yields the first object with that name; the CountDown check expects null once that object is
    /// gone.
    /// </summary>
    private static GameObject Find(string name) => Engine.Objects.Find(o => o.name == name);

    /// <summary>
    /// Reads a Text label when there is one and otherwise the InputField text, so the nickname can
    /// be read from either kind of field.
    /// </summary>
    private static string Shown(string name) => Find(name).GetComponent<Text>()?.text ?? Find(name).GetComponent<InputField>().text;

    /// <summary>
    /// The argument is a regex pattern, and it counts non-overlapping matches over all output so
    /// far.
    /// </summary>
    private int Count(string text) => Regex.Matches(_output.ToString(), text).Count;

    /// <summary>
    /// Objects without a CarController give null and are skipped by ?.; Single throws unless
    /// exactly one car has the type.
    /// </summary>
    private static CarController Car(PlayerType type) => Engine.Objects.Select(o => o.GetComponent<CarController>()).Single(c => c?.PlayerType == type);

    private static RCC_CarControllerV3 Drive(PlayerType type) => Car(type).GetComponent<RCC_CarControllerV3>();

    // From the splash to select mode, then the mode's button.
    private static void Play(Action<MenuScene> mode)
    {
        // Two seconds covers the splash, which reaches MenuScene by then according to the splash
        // test.
        Wait(2f);
        MenuScene.Instance.ToSelectMode();
        mode(MenuScene.Instance);
        Wait(0.1f);
    }

    private static void AssertPanels(params string[] shown)
    {
        foreach(string panel in new[] { "MenuPanel", "SelectModePanel", "WaitingPanel", "BackButton" })
        {
            // All four panels are checked each time: the named ones must be active and the rest
            // inactive.
            Assert.Equal(shown.Contains(panel), Find(panel).activeSelf);
        }
    }

    [Fact]
    public void SplashFillsTheBarThenOpensTheMenu()
    {
        Wait(0.5f);
        // Half a second into the splash, the bar must be partly filled, between 0.2 and 0.8.
        Assert.InRange(Find("LoadProgress").GetComponent<Image>().fillAmount, 0.2f, 0.8f);
        Wait(1.5f);
        Assert.Equal("MenuScene", Engine.ActiveScene);
        AssertPanels("MenuPanel");
    }

    [Fact]
    public void NicknameIsMadeOnceAndKeptAndCupsShowVictories()
    {
        Wait(2f);
        string nickname = Shown("Nickname");
        Assert.Matches("^RC_[0-9]+$", nickname);
        Assert.Equal("0", Shown("Cups"));
        // Restarting keeps the saved PlayerPrefs, so the generated nickname must come back
        // unchanged.
        Scenes.Start();
        Wait(2f);
        Assert.Equal(nickname, Shown("Nickname"));
        MenuScene.Instance.SetNickname("Bob");
        PlayerPrefs.SetInt("victories", 3);
        PlayerPrefs.Save();
        Scenes.Start();
        Wait(2f);
        Assert.Equal("Bob", Shown("Nickname"));
        Assert.Equal("3", Shown("Cups"));
    }

    [Fact]
    public void MenuStatesSwitchPanelsAndLeavingWaitingDisconnects()
    {
        Play(menu => menu.ToBackState());
        AssertPanels("MenuPanel");
        MenuScene.Instance.ToSelectMode();
        AssertPanels("SelectModePanel", "BackButton");
        MenuScene.Instance.MultiPlayer();
        AssertPanels("WaitingPanel", "BackButton");
        Assert.True(PhotonNetwork.inRoom);
        MenuScene.Instance.ToBackState();
        Assert.False(PhotonNetwork.connected);
        AssertPanels("SelectModePanel", "BackButton");
        // The count covers every interstitial since the test began, including those from the
        // earlier state changes.
        Assert.Equal(3, Count("interstitial shown"));
        MenuScene.Instance.ToMenu();
        AssertPanels("MenuPanel");
    }

    [Fact]
    public void SocialButtonsOpenTheirPages()
    {
        Wait(2f);
        MenuScene.Instance.ToFacebook();
        MenuScene.Instance.ToVk();
        Assert.EndsWith("Opening https://www.facebook.com/example-game-page\nOpening https://vk.com/examplegamepage\n", _output.ToString());
    }

    [Fact]
    public void OneAdManagerShowsAdsAndResumesTheSdk()
    {
        Play(menu => menu.SinglePlayer());
        GameManager.Instance.ToMenu();
        Wait(0.1f);
        Assert.Single(Engine.Objects, o => o.name == "AdManager");
        Assert.Single(Engine.Objects, o => o.name == "NetworkManager");
        // Exactly one initialization after going to a match and back shows the ad setup runs once.
        Assert.Equal(1, Count("interstitial initialized, app key YOUR_APPODEAL_APP_KEY\nAppodeal: interstitial auto-cache True"));
        AdManager.ShowInter();
        AdManager.ShowRewarded();
        Engine.Send("OnApplicationFocus", true);
        // Rewarded video reports it is not initialized, while the interstitial shows and the focus
        // message resumes the SDK.
        Assert.EndsWith("interstitial shown\nAppodeal: rewarded video not shown, not initialized\nAppodeal: resumed\n", _output.ToString());
    }

    [Fact]
    public void SinglePlayerMatchJoinsTheCarsThenCountsDown()
    {
        Play(menu => menu.SinglePlayer());
        Assert.True(PhotonNetwork.offlineMode);
        CarController player = Car(PlayerType.Player), ai = Car(PlayerType.Ai);
        // The player spawns at x = -5 and the computer car at x = 5, and each joint connects to
        // the other car's rigidbody.
        Assert.Equal(-5f, player.transform.position.x);
        Assert.Equal(5f, ai.transform.position.x);
        Assert.Same(ai.GetComponent<Rigidbody>(), player.GetComponent<Joint>().connectedBody);
        Assert.Same(player.GetComponent<Rigidbody>(), ai.GetComponent<Joint>().connectedBody);
        Assert.Same(player.transform.Find("FixPoint"), Find("LeftAnchor").transform.parent);
        Assert.Same(ai.transform.Find("FixPoint"), Find("RightAnchor").transform.parent);
        // After 0.5 s the countdown shows 3, 2 and 1 for one second each, then GO!.
        Wait(0.5f);
        foreach(string count in new[] { "3", "2", "1" })
        {
            Assert.Equal(count, Shown("CountDown"));
            Wait(1f);
        }
        Assert.Equal("GO!", Shown("CountDown"));
        CrossPlatformInputManager.SetAxis("Vertical", 0.5f);
        Wait(1f);
        Assert.Null(Find("CountDown"));
        // One second after GO the timer reads 00:01, the computer car is at full gas, and the
        // player's gas follows the 0.5 axis.
        Assert.Equal("00:01", Shown("Time"));
        Assert.Equal(1f, Drive(PlayerType.Ai).gasInput);
        Assert.Equal(0.5f, Drive(PlayerType.Player).gasInput);
    }

    [Fact]
    public void LineCrossingDecidesTheMatchOnceHoweverLongItLasts()
    {
        Play(menu => menu.SinglePlayer());
        GameManager match = GameManager.Instance;
        // With the player's axis at zero and the computer car's power cut to 0.2, the match is
        // lost at 00:08. The 12.5 s wait shows the result and the GameManager stay unchanged after
        // that.
        Drive(PlayerType.Ai).enginePower = 0.2f;
        Wait(12.5f);
        Assert.Same(match, GameManager.Instance);
        Assert.True(Find("Lose").activeSelf);
        Assert.False(Find("Victory").activeSelf);
        Assert.Equal("00:08", Shown("VictoryTime"));
        Assert.Equal(2, Count("interstitial shown"));
        GameManager.Instance.RestartScene();
        // This covers the restart countdown, then a stronger player car drives at full axis before
        // its position is moved to the origin.
        Wait(3.2f);
        (Drive(PlayerType.Player).enginePower, Drive(PlayerType.Ai).enginePower) = (20f, 10f);
        CrossPlatformInputManager.SetAxis("Vertical", 1f);
        Wait(3f);
        Car(PlayerType.Player).transform.position = Vector3.zero;
        Wait(0.1f);
        Assert.True(Find("Victory").activeSelf);
        Assert.False(Find("Lose").activeSelf);
        // A win raises the cups to 1, and the menu still shows 1 afterwards.
        Assert.Equal("1", Shown("Cups"));
        GameManager.Instance.ToMenu();
        Wait(0.1f);
        Assert.Equal("1", Shown("Cups"));
    }

    [Fact]
    public void MatchButtonsPauseSwapCamerasRestartAndLeave()
    {
        Play(menu => menu.SinglePlayer());
        GameManager.Instance.ToPause();
        Assert.True(Find("PausePanel").activeSelf);
        GameManager.Instance.Continue();
        Assert.False(Find("PausePanel").activeSelf);
        GameManager.Instance.ChangeCamera();
        Assert.True(Find("UpCamera").activeSelf);
        Assert.False(Find("SideCamera").activeSelf);
        // Waiting 4 s lets the countdown finish, so the restart visibly resets it to "3".
        Wait(4f);
        GameManager.Instance.RestartScene();
        Wait(0.1f);
        Assert.Equal("3", Shown("CountDown"));
        GameManager.Instance.ToMenu();
        Wait(0.1f);
        Assert.Equal("MenuScene", Engine.ActiveScene);
    }

    [Fact]
    public void CarInputReadsVirtualAxesAndButtons()
    {
        CrossPlatformInputManager.SetAxis("Vertical", -0.5f);
        Assert.Equal(-0.5f, CarController.GetAxis("Vertical"));
        // A button set down counts as pressed this frame only; after one Engine.Frame it is held
        // but not down, until SetButtonUp releases it.
        CrossPlatformInputManager.SetButtonDown("Space");
        Assert.True(CarController.GetKeyDown(KeyCode.Space));
        Engine.Frame();
        Assert.False(CarController.GetKeyDown(KeyCode.Space));
        Assert.True(CarController.GetKey(KeyCode.Space) && CarController.GetButton("Space"));
        CrossPlatformInputManager.SetButtonUp("Space");
        Assert.False(CarController.GetKey(KeyCode.Space));
    }

    [Fact]
    public void LoneOnlinePlayerGetsTheComputerCarAfterTenSeconds()
    {
        Play(menu => menu.MultiPlayer());
        // The connect message joins the saved nickname, region eu and version 1.0.
        Assert.Contains(PlayerPrefs.GetString("nickname") + " connected to eu, version 1.0", _output.ToString());
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Equal(2, PhotonNetwork.room.MaxPlayers);
        // The room stays open just under ten seconds; checks at 9.5 s and 10.1 s bracket the
        // moment it closes and the computer car is added.
        Wait(9.5f);
        Assert.True(PhotonNetwork.room.IsOpen);
        Wait(0.6f);
        Assert.False(PhotonNetwork.room.IsOpen);
        Assert.Equal("GameScene", Engine.ActiveScene);
        Assert.False(PhotonNetwork.offlineMode);
        Assert.Equal(-5f, Car(PlayerType.Player).transform.position.x);
        Assert.Equal(5f, Car(PlayerType.Ai).transform.position.x);
    }

    [Theory]
    [InlineData("rU", CloudRegionCode.ru)]
    [InlineData("xx", CloudRegionCode.eu)]
    public void RegionComesFromMyRegion(string saved, CloudRegionCode region)
    {
        // "rU" maps to ru regardless of case, and an unknown code such as "xx" falls back to eu.
        PlayerPrefs.SetString("MyRegion", saved);
        NetworkManager.ConnectToGame();
        Assert.Equal(region, PhotonCloud.region);
    }

    [Fact]
    public void SecondPlayerClosesTheRoomAndEachSpawnsOnlyItsOwnCar()
    {
        Play(menu => menu.MultiPlayer());
        // A joining opponent closes the room at once, and this client spawns only its own car.
        PhotonCloud.AddOpponent();
        Assert.False(PhotonNetwork.room.IsOpen);
        Wait(0.1f);
        Assert.Equal(-5f, Car(PlayerType.Player).transform.position.x);
        Assert.Single(Engine.Objects, o => o.GetComponent<CarController>() != null);
    }

    [Fact]
    public void FailedConnectionFallsBackToAnOfflineMatch()
    {
        // With the cloud unreachable, multiplayer falls back to an offline match, which the idle
        // player has lost by six seconds.
        PhotonCloud.reachable = false;
        Play(menu => menu.MultiPlayer());
        Assert.True(PhotonNetwork.offlineMode);
        Wait(6f);
        Assert.True(Find("Lose").activeSelf);
    }

    [Fact]
    public void RemoteCopyReadsTheStreamInOrderAndFollowsThePose()
    {
        Play(menu => menu.SinglePlayer());
        CrossPlatformInputManager.SetAxis("Vertical", -0.5f);
        Wait(0.1f);
        // The writing stream fills five slots that the reading stream consumes in the same order.
        // The copy owned by id 2 becomes the Enemy car, so the -0.5 axis arrives as zero gas and
        // 0.5 brake.
        object[] data = new object[5];
        Car(PlayerType.Player).OnPhotonSerializeView(new PhotonStream(true, data), null);
        GameObject copy = Engine.Prefabs["Car1"]();
        copy.transform.position = new Vector3(0f, 0f, 20f);
        (copy.GetComponent<PhotonView>().ownerId, copy.GetComponent<PhotonView>().instantiationData) = (2, new object[] { true, false });
        copy.SetActive(true);
        Car(PlayerType.Enemy).OnPhotonSerializeView(new PhotonStream(false, data), null);
        Assert.Equal((0f, 0.5f), (Drive(PlayerType.Enemy).gasInput, Drive(PlayerType.Enemy).brakeInput));
        Wait(0.1f);
        // In 0.1 s the copy moves from z = 20 toward the player's pose without reaching it.
        Assert.InRange(copy.transform.position.x, -5f, -0.5f);
        Assert.InRange(copy.transform.position.z, 5f, 19f);
    }
}
