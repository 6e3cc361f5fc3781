/*
 * Runs the match scene. It makes sure a Photon room exists, going offline when there is no
 * connection, and spawns the cars with their side and AI flags. It counts car announcements from
 * CarController to start a three-second countdown, which then sets the static GameNow flag that
 * lets the cars and the clock run. It also drives the match UI: timer, pause panel, camera switch
 * and the end panel that records wins in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    [SerializeField] private GameObject _pausePanel;
    [SerializeField] private Text _timeText;
    private float _gameTime;
    [SerializeField] private GameObject _victoryPanel;
    [SerializeField] private GameObject _victory;
    [SerializeField] private GameObject _lose;
    [SerializeField] private Text _victoryTimeText;
    [SerializeField] private Text _cups;
    [SerializeField] private Transform _leftAnchor;
    [SerializeField] private Transform _leftPoint;
    [SerializeField] private Transform _rightAnchor;
    [SerializeField] private Transform _rightPoint;
    [SerializeField] private GameObject _sideCamera;
    [SerializeField] private GameObject _upCamera;
    [SerializeField] private Text _countDownText;

    private bool _gameEnded;
    private int _readyPlayers;
    /// <summary>
    /// Static, so it outlives the scene; Awake resets it to false on every load.
    /// </summary>
    public static bool GameNow;

    [SerializeField] private GameObject[] _cars;

    public Transform GetLeftAnchor()
    {
        return _leftAnchor;
    }
   
    public Transform GetRightAnchor()
    {
        return _rightAnchor;
    }

    void Awake()
    {
        GameNow = false;
        // With no connection the scene switches to offline mode and joins a random room, giving a
        // local room for the Photon calls in Start.
        if(!PhotonNetwork.connected)
        {
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.JoinRandomRoom();
        }
        Instance = this;
        CarController.OnPlayerSetted += OnPlayerSet;
        // Turns message handling back on after NetworkManager.StartLoadScene paused it for the
        // scene change.
        PhotonNetwork.isMessageQueueRunning = true;
    }

    void OnPlayerSet(CarController player)
    {
        _readyPlayers ++;    
        // The countdown starts on the second announcement, one for each car.
        if(_readyPlayers == 2)
        {
            CountDown();
        }
    }

    void Start()
    {
        // Offline, or alone in the room, this client spawns both cars. Its own car goes on the
        // left with flags {false,false}, meaning left anchor and Player. An AI car goes on the
        // right as a scene object with {true,true}, meaning right anchor and AI. Prefabs are
        // picked at random and spawned by name.
        if(PhotonNetwork.offlineMode || PhotonNetwork.inRoom && PhotonNetwork.room.PlayerCount == 1)
        {
            PhotonNetwork.Instantiate(_cars[UnityEngine.Random.Range(0, _cars.Length)].name, _leftPoint.position, _leftPoint.rotation, 0, new object[] { false, false });
            PhotonNetwork.InstantiateSceneObject(_cars[UnityEngine.Random.Range(0, _cars.Length)].name, _rightPoint.position, _rightPoint.rotation, 0, new object[] { true, true });
            return;
        }
        // With two players each client spawns one car. The master takes the left with side flag
        // false, the other client the right with true, and both have the AI flag false.
        Transform selfPoint = PhotonNetwork.isMasterClient ? _leftPoint : _rightPoint;
        PhotonNetwork.Instantiate(_cars[UnityEngine.Random.Range(0, _cars.Length)].name, selfPoint.position, selfPoint.rotation, 0, new object[] { !PhotonNetwork.isMasterClient, false });
    }

    void Update()
    {
        if(_gameEnded || !GameNow)
        {
            return;
        }
        _gameTime += Time.deltaTime;

        // Shows mm:ss. TimeSpan.Minutes wraps at 60, so 75.4 s shows 01:15 and 3675 s also shows
        // 01:15.
        TimeSpan timeSpan = TimeSpan.FromSeconds(_gameTime);
        _timeText.text = string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
    }

    public void ToPause()
    {
        _pausePanel.SetActive(true);
    }

    public void ToMenu()
    {
        NetworkManager.Disconnect();
        SceneManager.LoadScene("MenuScene");
    }

    public void ShowVictoryPanel(bool victory)
    {
        // Only the first call in a match takes effect; later calls return at once.
        if(_gameEnded)
        {
            return;
        }
        _gameEnded = true;

        AdManager.ShowInter();

        _victoryPanel.SetActive(true);

        _victory.SetActive(victory);
        _lose.SetActive(!victory);

        // Wins persist in PlayerPrefs under victories and are saved right away; the menu shows the
        // same count.
        if(victory)
        {
            PlayerPrefs.SetInt("victories", PlayerPrefs.GetInt("victories", 0) + 1);
        }
        _cups.text = PlayerPrefs.GetInt("victories", 0).ToString();
        PlayerPrefs.Save();

        TimeSpan timeSpan = TimeSpan.FromSeconds(_gameTime);
        _victoryTimeText.text = string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
    }

    public void Continue()
    {
        _pausePanel.SetActive(false);
    }

    public void ChangeCamera()
    {
        // Each camera is flipped on its own, so with one active and the other inactive they swap.
        _upCamera.SetActive(!_upCamera.activeSelf);
        _sideCamera.SetActive(!_sideCamera.activeSelf);
    }

    public void RestartScene()
    {
        // After disconnecting, the reloaded GameManager finds no connection and starts an offline
        // match.
        PhotonNetwork.Disconnect();
        SceneManager.LoadScene("LoadGameScene");
    }

    void OnDestroy()
    {
        Instance = null;
        CarController.OnPlayerSetted -= OnPlayerSet;
    }
    public void StartGame()
    {
        _countDownText.text = "GO!";
        Destroy(_countDownText.gameObject, 1f);
        GameNow = true;
    }
    public void CountDown()
    {
        StartCoroutine(CountDownCoroutine());
    }
    private IEnumerator CountDownCoroutine()
    {
        // Shows 3, 2, 1 at one-second steps, so GameNow turns true three seconds after the second
        // car announces itself.
        int counter = 3;
        while(counter > 0)
        {
            _countDownText.text = counter.ToString();
            counter--;
            yield return new WaitForSeconds(1f);
        }
        StartGame();
        yield break;
    }
}
