/*
 * Runs one of the two cars in a match. It takes its side and role from the Photon instantiation
 * data and links its Joint to the other car when that car announces itself through the static
 * OnPlayerSetted event. It feeds AI throttle once GameManager.GameNow is set and syncs remote cars
 * by streaming inputs, pose and velocity. Touching the finish trigger ends the match through
 * GameManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public class CarController : Photon.MonoBehaviour, IPunObservable
{
    /// <summary>
    /// Static event shared by every car and by GameManager. Each car subscribes in Awake and raises
    /// it with itself in Start; GameManager counts these calls, and other cars attach to the
    /// announced car. The empty delegate lets it be raised with no subscribers.
    /// </summary>
    public static Action<CarController> OnPlayerSetted = delegate { };

    private Vector3 _playerOffset;

    /// <summary>
    /// Last pose and velocity received from the owner, and the local Time.time when they arrived.
    /// FixedUpdate predicts non-owned cars from these.
    /// </summary>
    private Vector3 _correctPlayerPos;
    private Quaternion _correctPlayerRot;
    private Vector3 _currentVelocity = Vector3.zero;
    private float _updateTime;

    private RCC_CarControllerV3 _vehicleController;
    protected Rigidbody Rigidbody;
    public PlayerType PlayerType;
    private float _aiInput = 0f;

    private void OnTriggerEnter(Collider other)
    {
        // A car touching the object named Line decides the match. The local player's own car
        // touching it is a loss; an AI or enemy car touching it is a win.
        if(other.name == "Line")
        {
            GameManager.Instance.ShowVictoryPanel(PlayerType != PlayerType.Player);
            enabled = false;
        }
    }

    private void Awake()
    {
        OnPlayerSetted += OnPlayerSet;

        // instantiationData[0] is the side flag set by GameManager: true takes the right anchor,
        // false the left. The anchor is moved onto this car's FixPoint child at zero local offset.
        if((bool)photonView.instantiationData[0])
        {
            GameManager.Instance.GetRightAnchor().SetParent(transform.Find("FixPoint"), false);
            GameManager.Instance.GetRightAnchor().localPosition = Vector3.zero;
        }
        else
        {
            GameManager.Instance.GetLeftAnchor().SetParent(transform.Find("FixPoint"), false);
            GameManager.Instance.GetLeftAnchor().localPosition = Vector3.zero;
        }

        // A car owned by this client is the Player unless instantiationData[1] marks it as AI; a
        // car owned by another client is the Enemy.
        if(photonView.isMine)
        {
            if(!(bool)photonView.instantiationData[1])
            {
                PlayerType = PlayerType.Player;
            }
            else
            {
                PlayerType = PlayerType.Ai;
            }
        }
        else
        {
            PlayerType = PlayerType.Enemy;
        }

        _vehicleController = GetComponent<RCC_CarControllerV3>();
        Rigidbody = GetComponent<Rigidbody>();

        //stream transform
        _correctPlayerPos = transform.position;
        // Seeding the sync state with the spawn pose keeps FixedUpdate from pulling a remote car
        // toward the origin before any update arrives.
        _correctPlayerRot = transform.rotation;
        _currentVelocity = Rigidbody.velocity;
    }

    private void Start()
    {
        OnPlayerSetted(this);
    }

    private void OnPlayerSet(CarController carController)
    {
        // A car ignores announcements from any car with the same Photon owner, itself included;
        // otherwise its Joint connects to the announced car's Rigidbody.
        if(carController.photonView.ownerId == photonView.ownerId)
        {
            return;
        }

        GetComponent<Joint>().connectedBody = carController.Rigidbody;
    }

    private void Update()
    {
        if(!GameManager.GameNow)
        {
            return;
        }
        switch(PlayerType)
        {
            case PlayerType.Player:
                break;
            case PlayerType.Ai:
                // AI throttle rises by 3 per second and clamps at 1. With 0.02 s frames it gains
                // 0.06 per frame and is full after 17 frames. The Player case sets nothing here.
                _aiInput = Mathf.Clamp01(_aiInput + Time.deltaTime * 3f);
                _vehicleController.gasInput = _aiInput;
                _vehicleController.brakeInput = 0f;
                break;
        }
    }

    void FixedUpdate()
    {
        // Only cars owned by other clients are smoothed here.
        if(photonView.isMine)
        {
            return;
        }
        // Predicted position is the last received one plus velocity times seconds since arrival; 2
        // m/s and 0.1 s puts it 0.2 m ahead. Each Lerp then closes 4 × deltaTime of the gap, 0.08
        // at a 0.02 s step.
        Vector3 playerPos = _correctPlayerPos + _currentVelocity * (Time.time - _updateTime);

        transform.position = Vector3.Lerp(transform.position, playerPos, Time.deltaTime * 4);
        transform.rotation = Quaternion.Lerp(transform.rotation, _correctPlayerRot, Time.deltaTime * 4);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Writer and reader must keep the same order: gas, brake, position, rotation, velocity.
        // The reader also copies the owner's gas and brake into its own vehicle controller.
        if(stream.isWriting)
        {
            stream.SendNext(_vehicleController.gasInput);
            stream.SendNext(_vehicleController.brakeInput);
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
            stream.SendNext(Rigidbody.velocity);
        }
        else
        {
            _vehicleController.gasInput = (float)stream.ReceiveNext();
            _vehicleController.brakeInput = (float)stream.ReceiveNext();

            _correctPlayerPos = (Vector3)stream.ReceiveNext();
            _correctPlayerRot = (Quaternion)stream.ReceiveNext();

            _currentVelocity = (Vector3)stream.ReceiveNext();
            _updateTime = Time.time;
        }
    }

    public static float GetAxis(string axisName)
    {
        return CrossPlatformInputManager.GetAxis(axisName);
    }

    /// <summary>
    /// KeyCode overloads use the key's enum name as the virtual button name, so KeyCode.Space looks
    /// up Space.
    /// </summary>
    public static bool GetKey(KeyCode keyName)
    {
        return CrossPlatformInputManager.GetButton(keyName.ToString());
    }

    public static bool GetButton(string keyName)
    {
        return CrossPlatformInputManager.GetButton(keyName);
    }

    public static bool GetKeyDown(KeyCode keyName)
    {
        return CrossPlatformInputManager.GetButtonDown(keyName.ToString());
    }

    private void OnDestroy()
    {
        // The event is static, so a destroyed car must unsubscribe or it would still be called.
        OnPlayerSetted -= OnPlayerSet;
    }
}
