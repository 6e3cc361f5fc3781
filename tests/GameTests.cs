using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

// The game keeps static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as a new user would, with no PlayerPrefs file, through Scenes and the
/// engine stand-in as the host runs them.
/// </summary>
public class GameTests
{
    public GameTests()
    {
        File.Delete("PlayerPrefs.txt");
        PhotonNetwork.Disconnect();
        PhotonCloud.reachable = true;
        CrossPlatformInputManager.SetAxis("Vertical", 0f);
        Scenes.Start();
    }

    private static void Wait(float seconds)
    {
        for(int frames = (int)System.Math.Round(seconds / Time.deltaTime); frames > 0; frames--)
        {
            Engine.Frame();
        }
    }

    private static GameObject Find(string name) => Engine.Objects.Find(o => o.name == name);

    private static string Shown(string name) => Find(name).GetComponent<Text>()?.text ?? Find(name).GetComponent<InputField>().text;

    // What the stand-ins print from here on.
    private static StringWriter Output()
    {
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        return output;
    }

    private static int Count(StringWriter output, string text) => Regex.Matches(output.ToString(), text).Count;

    private static void AssertPanels(params string[] shown)
    {
        foreach(string panel in new[] { "MenuPanel", "SelectModePanel", "WaitingPanel", "BackButton" })
        {
            Assert.Equal(shown.Contains(panel), Find(panel).activeSelf);
        }
    }

    [Fact]
    public void SplashFillsTheBarThenOpensTheMenu()
    {
        Wait(0.5f);
        Assert.InRange(Find("LoadProgress").GetComponent<Image>().fillAmount, 0.2f, 0.8f);
        Assert.Equal("LoadScene", Engine.ActiveScene);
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
        Wait(2f);
        StringWriter output = Output();
        MenuScene.Instance.ToSelectMode();
        AssertPanels("SelectModePanel", "BackButton");
        Assert.Equal(1, Count(output, "interstitial shown"));
        MenuScene.Instance.ToBackState();
        AssertPanels("MenuPanel");
        MenuScene.Instance.ToSelectMode();
        MenuScene.Instance.MultiPlayer();
        AssertPanels("WaitingPanel", "BackButton");
        Assert.True(PhotonNetwork.inRoom);
        MenuScene.Instance.ToBackState();
        Assert.False(PhotonNetwork.connected);
        AssertPanels("SelectModePanel", "BackButton");
        Assert.Equal(3, Count(output, "interstitial shown"));
        MenuScene.Instance.ToMenu();
        AssertPanels("MenuPanel");
    }

    [Fact]
    public void SocialButtonsOpenTheirPages()
    {
        Wait(2f);
        StringWriter output = Output();
        MenuScene.Instance.ToFacebook();
        MenuScene.Instance.ToVk();
        Assert.Equal("Opening https://www.facebook.com/example-game-page\nOpening https://vk.com/examplegamepage\n", output.ToString());
    }

    [Fact]
    public void OneAdManagerShowsAdsAndResumesTheSdk()
    {
        StringWriter output = Output();
        Wait(2f);
        GameObject adManager = Find("AdManager");
        Assert.Contains("interstitial initialized, app key YOUR_APPODEAL_APP_KEY\nAppodeal: interstitial auto-cache True", output.ToString());
        MenuScene.Instance.SinglePlayer();
        Wait(1f);
        GameManager.Instance.ToMenu();
        Wait(0.1f);
        Assert.Same(adManager, Engine.Objects.Single(o => o.name == "AdManager"));
        Assert.Single(Engine.Objects, o => o.name == "NetworkManager");
        Assert.Equal(1, Count(output, "initialized"));
        AdManager.ShowInter();
        AdManager.ShowRewarded();
        Engine.Send("OnApplicationFocus", true);
        Assert.EndsWith("interstitial shown\nAppodeal: rewarded video not shown, not initialized\nAppodeal: resumed\n", output.ToString());
    }
}
