/*
 * Drives the main menu as three panel states switched by SetMode: main, mode select, and waiting
 * for an opponent. It fills in the stored nickname and win count. Single player loads the game
 * scene directly; multiplayer connects through NetworkManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuScene : MonoBehaviour
{
    public static MenuScene Instance;

    [SerializeField] private InputField _nickname;
    [SerializeField] private GameObject _menuGameObject;
    [SerializeField] private GameObject _selectMode;
    [SerializeField] private GameObject _waitingGameObject;
    [SerializeField] private GameObject _backButton;
    [SerializeField] private Text _cups;
    private float _timer;

    private int _currentState;

    void Awake()
    {
        Instance = this;
        SetMode(0);
    }

    private IEnumerator Start()
    {
        string nickname = PlayerPrefs.GetString("nickname", string.Empty);
        // On a first run the nickname is RC_ plus a number from 9999 to 99999998, saved so later
        // runs reuse it.
        if(nickname == string.Empty)
        {
            nickname = "RC_" + UnityEngine.Random.Range(9999, 99999999);
            PlayerPrefs.SetString("nickname", nickname);
            PlayerPrefs.Save();
        }
        _nickname.text = nickname;

        _cups.text = PlayerPrefs.GetInt("victories", 0).ToString();

        // Keeps disconnecting every 0.1 s until Photon reports no connection, closing any session
        // left open from a match.
        while(PhotonNetwork.connected)
        {
            yield return new WaitForSeconds(0.1f);
            NetworkManager.Disconnect();
        }
    }

    public void SetNickname(string str)
    {
        PlayerPrefs.SetString("nickname", str);
        PlayerPrefs.Save();
    }

    public void ToMenu()
    {
        SetMode(0);
    }

    public void ToSelectMode()
    {
        SetMode(1);
    }

    public void SinglePlayer()
    {
        // Loads the game without connecting, so GameManager goes offline and spawns an AI
        // opponent.
        SceneManager.LoadScene("LoadGameScene");
    }

    public void MultiPlayer()
    {
        SetMode(2);
        NetworkManager.ConnectToGame();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void SetMode(int mode)
    {
        // Leaving the waiting state drops the connection MultiPlayer opened. MultiPlayer sets the
        // mode before connecting, so this check does not cut the new connection.
        if(_currentState == 2)
        {
            NetworkManager.Disconnect();
        }

        _currentState = mode;
        switch(mode)
        {
            case 0:
                _menuGameObject.SetActive(true);
                _selectMode.SetActive(false);
                _waitingGameObject.SetActive(false);
                _backButton.SetActive(false);
                break;
            case 1:
                // Entering mode select shows an interstitial ad each time.
                AdManager.ShowInter();
                _menuGameObject.SetActive(false);
                _waitingGameObject.SetActive(false);
                _selectMode.SetActive(true);
                _backButton.SetActive(true);
                break;
            case 2:
                _menuGameObject.SetActive(false);
                _selectMode.SetActive(false);
                _waitingGameObject.SetActive(true);
                _backButton.SetActive(true);
                break;
        }
    }

    public void  ToFacebook()
    {
        Application.OpenURL("https://www.facebook.com/example-game-page");
    }
   
    public void ToVk()
    {
        Application.OpenURL("https://vk.com/examplegamepage");
    }

    public void ToBackState()
    {
        // Steps back one state: waiting goes to mode select, and mode select goes to main.
        SetMode(_currentState - 1);
    }
}
