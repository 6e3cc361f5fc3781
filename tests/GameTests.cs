using System.IO;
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

    [Fact]
    public void SplashFillsTheBarThenOpensTheMenu()
    {
        Wait(0.5f);
        Assert.InRange(Find("LoadProgress").GetComponent<Image>().fillAmount, 0.2f, 0.8f);
        Assert.Equal("LoadScene", Engine.ActiveScene);
        Wait(1.5f);
        Assert.Equal("MenuScene", Engine.ActiveScene);
        Assert.True(Find("MenuPanel").activeSelf);
        Assert.False(Find("SelectModePanel").activeSelf);
        Assert.False(Find("WaitingPanel").activeSelf);
        Assert.False(Find("BackButton").activeSelf);
    }
}
