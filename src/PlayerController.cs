/*
 * Draws one player marker. Telemetry data arrives through Update_playerData, which converts the
 * game location to map coordinates. The marker then glides there over MoveDeltaTime seconds. It
 * shows the player's name, team logo and a live-state icon, scales with camera zoom, and widens
 * the name background to fit the name. Start fills trans and the map sizes, so data that arrives
 * before Start is only stored. Each marker takes its own z from a shared counter so markers sit at
 * different depths.
 */
using UnityEngine;
using Assets.Scripts.Types;
using TMPro;

public class PlayerController : MonoBehaviour {
    [SerializeField] private TELMEVELPlayerData playerData;
    [SerializeField] private float MoveDeltaTime = 0.1f;
    private Transform trans;
    [SerializeField] private float ActualMapSize;
    private float UnityMapSize;
    private Vector3 startingPosition = Vector3.zero;
    private Vector3 destinationPosition = Vector3.zero;
    private TELMEVEL_Handler telmevel_handler;
    [SerializeField] private TextMeshPro PlayerName_Text;
    [SerializeField] private SpriteRenderer PlayerLogo;
    [SerializeField] private float PlayerNameResizeRatio;
    [SerializeField]
    private Transform TextBG;
    private Camera cam;

    [SerializeField] private SpriteRenderer LiveStateLogo;
    [SerializeField] private Sprite DriveLogo;
    [SerializeField] private Sprite ParachuteLogo;
    [SerializeField] private Sprite Knock;

    private float sortID;
    /// <summary>
    /// Shared by all markers. Each SetSortID call takes the current value and lowers it by 0.001,
    /// so markers get 0, -0.001, -0.002 and so on.
    /// </summary>
    private static float SortID;

    private Assets.Scripts.TelemetryController telemetryController;
    private float elapsedTime;

    private void OnMapChanged(object s, MapController.PubGMap pubGMap) {
        ActualMapSize = pubGMap.ActualMapSize;
    }

    private void Start() {
        telemetryController = Assets.Scripts.TelemetryController.Instance;
        telmevel_handler = GameManager.Instance.telmevel_handler;

        ActualMapSize = telemetryController.ActualMapSize_;
        UnityMapSize = telemetryController.UnityMapSize_;

        trans = transform;
        // Making start and destination equal keeps MovePlayerSmoothly from moving the marker
        // before data arrives.
        startingPosition = destinationPosition = trans.position;

        PlayerName_Text.text = playerData.playerName;

        // With no logo for the team id, an error is logged and the prefab's sprite stays.
        if (telemetryController.utilities.TeamLogos.ContainsKey(playerData.teamId)) {
            PlayerLogo.sprite = telemetryController.utilities.TeamLogos[playerData.teamId].sprite;
        }
        else {
            Debug.LogError("Logo for TeamID: " + playerData.teamId + " Not Found!");
        }

        cam = Camera.main;
        telemetryController.mapController.OnMapChanged += OnMapChanged;
        SetSortID();
    }

    private void OnDestroy() {
        telemetryController.mapController.OnMapChanged -= OnMapChanged;
    }

    void UpdateLiveState(TELMEVELPlayerData _playerData) {
        // States other than parachute, vehicle and knocked hide the icon.
        switch((LiveState)_playerData.liveState) {
            case LiveState.OnParachute:
                LiveStateLogo.sprite = ParachuteLogo;
                LiveStateLogo.gameObject.SetActive(true);
            break;
            case LiveState.OnVehicle:
                LiveStateLogo.sprite = DriveLogo;
                LiveStateLogo.gameObject.SetActive(true);
            break;
            case LiveState.DBNO:
                LiveStateLogo.sprite = Knock;
                LiveStateLogo.gameObject.SetActive(true);
            break;
            default:
                LiveStateLogo.gameObject.SetActive(false);
            break;
        }
    }

    public void Update_playerData(TELMEVELPlayerData _playerData) {
        playerData = _playerData;
        // Before Start runs, trans is null, so the data is stored but no movement is set up.
        if (trans == null) {
            return;
        }

        // A new glide starts from the marker's current position, even if the previous glide had
        // not finished.
        startingPosition = trans.position;
        elapsedTime = 0f;

        float x = playerData.location.x;
        float y = playerData.location.y;
        // Example with default sizes: location (408000, 204000) becomes (1024, 512), then (1024,
        // -512) after the flip. The scaled z is later replaced by sortID.
        Vector3 vector = new Vector3(x, y, transform.position.z) / ActualMapSize * UnityMapSize;
        vector.y = vector.y * -1;

        destinationPosition = vector;

        UpdateLiveState(_playerData);
    }

    public void SetSortID() {
        Vector3 _position = transform.position;
        _position.z = SortID;
        transform.position = _position;
        sortID = SortID;
        SortID -= 0.001f;
    }
    private void MovePlayerSmoothly() {
        // z is overwritten every frame, so only x and y come from the telemetry location.
        startingPosition.z = sortID;
        destinationPosition.z = sortID;
        // Once elapsedTime passes MoveDeltaTime, the marker stays put until Update_playerData
        // resets it.
        if (elapsedTime <= MoveDeltaTime) {
            // The step that passes MoveDeltaTime lands on the destination.
            elapsedTime += Time.deltaTime;
            float percentageComplete = elapsedTime / MoveDeltaTime;
            trans.position = Vector3.Lerp(startingPosition, destinationPosition, percentageComplete);
        }
    }

    private void ResizeOnCameraZoom() {
        // Example with ratio 0.1: orthographicSize 500 gives (50, 50, 1), magnitude ≈ 70.7, which
        // is kept. Size 600 gives (60, 60, 1), magnitude ≈ 84.9, clamped to 75 as about (53.0,
        // 53.0, 0.88).
        var scale = Vector3.one * cam.orthographicSize * telemetryController.PlayerSizeRatio;
        scale.z = 1f;
        scale = Vector3.ClampMagnitude(scale, telemetryController.PlayerSizeMax);

        trans.localScale = scale;
    }

    private void ResizePlayerTextBox() {
        int length = PlayerName_Text.text.Length;

        Vector3 textBGScale = TextBG.localScale;
        // Only x changes. A 12-character name gives 12 * PlayerNameResizeRatio.
        textBGScale.x = length * PlayerNameResizeRatio;

        TextBG.localScale = textBGScale;
    }

    private void Update() {
        MovePlayerSmoothly();
        ResizeOnCameraZoom();
        ResizePlayerTextBox();
    }
}
