/*
 * Receives telemetry events from the handler and turns them into scene objects. On the first
 * non-empty player list it spawns one PlayerController per player. Later lists are forwarded to
 * the existing controllers, and dead players are removed. Circle and global info set the safe,
 * dashed and blue zone transforms and the plane path line. These are placed by adding
 * offsetX/offsetY to game coordinates, dividing by ActualMapSize, multiplying by UnityMapSize and
 * flipping y. Editing an offset field redraws all of them. Start creates the Utilities whose team
 * logos the spawned players read.
 */
using Assets.Scripts.Types;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts {
    public class TelemetryController : MonoBehaviour {
        [SerializeField] private TELMEVEL_Handler telmeVel_Handler;

        /// <summary>
        /// Set by the first Awake. Any later copy destroys its own GameObject.
        /// </summary>
        private static TelemetryController instance;
        public static TelemetryController Instance => instance;

        [SerializeField] private GameObject PlayerPrefab;
        /// <summary>
        /// Replaced by OnMapChanged. With the defaults, 816000 game units map onto 2048 Unity
        /// units, so one Unity unit covers 398.4375 game units.
        /// </summary>
        [SerializeField] private float ActualMapSize = 816000f;
        [SerializeField] private float UnityMapSize = 2048;
        public float ActualMapSize_ => ActualMapSize;
        public float UnityMapSize_ => UnityMapSize;
        [SerializeField] public float PlayerSizeRatio = 0.1f;
        [SerializeField] public float PlayerSizeMax = 75f;
        public MapController mapController;

        /// <summary>
        /// Added to every circle and plane coordinate before scaling. Changed through the
        /// OffsetX/OffsetY input fields.
        /// </summary>
        public int offsetX = 5000;
        public int offsetY = 5000;

        /// <summary>
        /// Added to each circle's diameter (Size * 2) before it is turned into a scale.
        /// </summary>
        public int sizeOffset = 5000;

        [SerializeField] private CircleData[] CircleArray;
        [SerializeField] private CircleInfo circleInfo;
        [SerializeField] private TELMEVELPlayerData[] playerInfoList;
        [SerializeField] private GameGlobalInfo gameGlobalInfo;
        [SerializeField] private LineRenderer PlanePath;

        /// <summary>
        /// Keyed by player uId. An entry is removed when its player's liveState becomes Dead.
        /// </summary>
        private Dictionary<long, PlayerController> PlayersDictionary = new Dictionary<long, PlayerController>();
        public Transform SafeZone_Trans;
        public Transform DashedZone_Trans;
        public Transform BlueZone_Trans;

        [SerializeField] private InputField OffsetX;
        [SerializeField] private InputField OffsetY;
        [SerializeField] private InputField SizeOffset;

        private bool IsPlayersInstantiated;
        public Utilities utilities;
        /// <summary>
        /// Stays true until the first circle info with a non-empty array has placed the blue zone
        /// on the dashed zone.
        /// </summary>
        private bool _InitBlueZone = true;
        /// <summary>
        /// Prevents a second shrink coroutine from starting while one is running or in its
        /// 10-second hold.
        /// </summary>
        private bool UpdateBlueZoneCore_running = false;

        private void Awake() {
            // Only the first instance becomes the shared one.
            if (instance == null) {
                instance = this;
            } else {
                Destroy(gameObject);
            }

            telmeVel_Handler.OnGetTotalPlayerListEvent += OnGetTotalPlayerList;
            telmeVel_Handler.OnGetCircleAndGlobalInfoEvent += OnGetCircleAndGlobalInfo;
        }

        private void Start() {
            // PlayerController.Start reads TeamLogos from this object, so the logos must be loaded
            // before players are spawned.
            this.utilities = new Utilities();
            this.utilities.LoadPlayerLogos();
            mapController.OnMapChanged += OnMapChanged;
            OffsetX.onValueChanged.AddListener(OnOffSetXChanged);
            OffsetY.onValueChanged.AddListener(OnOffSetYChanged);
            SizeOffset.onValueChanged.AddListener(OnSizeOffsetChanged);
        }

        private void OnDestroy() {
            telmeVel_Handler.OnGetTotalPlayerListEvent -= OnGetTotalPlayerList;
            telmeVel_Handler.OnGetCircleAndGlobalInfoEvent -= OnGetCircleAndGlobalInfo;
            mapController.OnMapChanged -= OnMapChanged;
            // Destroys every loaded logo texture and sprite.
            utilities.Dispose();
        }

        private void OnMapChanged(object s, MapController.PubGMap pubGMap) {
            // Only the stored size changes. Zones are redrawn with it on the next circle update or
            // offset edit.
            ActualMapSize = pubGMap.ActualMapSize;
        }

        private void Update() {
            if (Input.GetKeyDown(KeyCode.P)) {
                TogglePlanePath();
            }
        }

        private void TogglePlanePath() {
            GameObject toggle = PlanePath.gameObject;
            toggle.SetActive(toggle.activeSelf == false);
        }

        private void OnGetTotalPlayerList(TELMEVELPlayerData[] playerInfoList) {
            // The first list creates all players from its data and returns without running the
            // update loop. An empty list leaves the flag false, so the next list tries again.
            if (!IsPlayersInstantiated) {
                InstantiatePlayersIfNotInitialized(playerInfoList);
                return;
            }

            // Only uIds already in the dictionary are updated. A uId that first appears after the
            // initial list is never spawned.
            foreach (TELMEVELPlayerData _playerData in playerInfoList) {
                if (PlayersDictionary.TryGetValue(_playerData.uId, out var targetPlayer)) {
                    // The final data is applied before the marker is destroyed and its entry
                    // removed. Later lists for that uId are then skipped.
                    targetPlayer.Update_playerData(_playerData);
                    if (_playerData.liveState == (int)LiveState.Dead) {
                        Destroy(targetPlayer.gameObject);
                        PlayersDictionary.Remove(_playerData.uId);
                    }
                }
            }

        }

        private void OnGetCircleAndGlobalInfo(GameGlobalInfo _gameGlobalInfo, CircleInfo _circleInfo) {
            // The last element is treated as the safe circle and the one before it as the
            // dashed/blue circle in the methods below.
            CircleArray = _gameGlobalInfo.CircleArray.ToArray();

            gameGlobalInfo = _gameGlobalInfo;
            circleInfo = _circleInfo;

            // Runs before InitBlueZone, so the dashed zone already has its new position and scale
            // when the blue zone copies it.
            UpdateAllCircle();

            // Runs once, on the first update whose circle array is non-empty.
            if (_InitBlueZone && CircleArray.Length != 0) {
                InitBlueZone();
                _InitBlueZone = false;
            }
        }

        private void OnOffSetXChanged(string value) {
            offsetX = 0;
            // Reads the field's text rather than the passed value. Empty or non-numeric text gives
            // 0.
            if (!int.TryParse(OffsetX.text, out offsetX)) {
                offsetX = 0;
            }

            UpdateAllCircle();
        }

        private void OnOffSetYChanged(string value) {
            offsetY = 0;
            if (!int.TryParse(OffsetY.text, out offsetY)) {
                offsetY = 0;
            }

            UpdateAllCircle();
        }
        //Increase / Decrease 
        private void OnSizeOffsetChanged(string value) {
            sizeOffset = 0;
            if (!int.TryParse(SizeOffset.text, out sizeOffset)) {
                sizeOffset = 0;
            }

            UpdateAllCircle();
        }

        /// <summary>
        /// Each zone method returns early when the circle array is too short. The plane path is
        /// always redrawn.
        /// </summary>
        private void UpdateAllCircle() {
            UpdateSafeZone();
            UpdateDashedZone();
            UpdateBlueZone();
            UpdatePlanePath();
        }

        private void InstantiatePlayersIfNotInitialized(TELMEVELPlayerData[] playerInfoList) {
            if (IsPlayersInstantiated) {
                return;
            }
            // Leaves IsPlayersInstantiated false for an empty list so a later list can still spawn
            // players.
            if (playerInfoList.Length != 0) {
                foreach (TELMEVELPlayerData _playerData in playerInfoList) {
                    // The new controller's Start has not run yet, so Update_playerData only stores
                    // the data. The marker moves to its location on the next list.
                    var playerController = Instantiate(PlayerPrefab).GetComponent<PlayerController>();
                    playerController.Update_playerData(_playerData);

                    PlayersDictionary.Add(_playerData.uId, playerController);
                }
                IsPlayersInstantiated = true;
            }
            
        }

        /// <summary>
        /// Example: x = 408000 with offsetX 5000 and default sizes gives 413000 / 816000 * 2048 ≈
        /// 1036.5. y goes through the same steps and comes out negative.
        /// </summary>
        private Vector3 ConvertFromActualMapToUnityMapWithOffset(Vector3 input) {
            input = new Vector3(input.x + offsetX, input.y + offsetY, -1f);

            input = input / ActualMapSize * UnityMapSize;
            input.y = input.y * -1;
            // Dividing and multiplying also scaled the z of -1, so it is reset.
            input.z = -1f;
            return input;
        }

        private void UpdatePlanePath() {
            Vector3 planeStartPath = ConvertFromActualMapToUnityMapWithOffset(new Vector3(gameGlobalInfo.PlaneStartLocX, gameGlobalInfo.PlaneStartLocY, -1f));
            Vector3 planeEndPath = ConvertFromActualMapToUnityMapWithOffset(new Vector3(gameGlobalInfo.PlaneStopLocX, gameGlobalInfo.PlaneStopLocY, -1f));

            PlanePath.SetPosition(0, planeStartPath);
            PlanePath.SetPosition(1, planeEndPath);
        }

        private void UpdateSafeZone() {
            if (CircleArray.Length == 0) {
                return;
            }

            // The safe zone is drawn at z -3, behind the dashed zone at -1 and the blue zone at
            // -2.
            var SafeCircle = CircleArray[CircleArray.Length - 1];
            Vector3 Circle = Vector3.zero;
            Circle.x = (SafeCircle.X + offsetX) / ActualMapSize * UnityMapSize;
            Circle.y = (SafeCircle.Y + offsetY) / ActualMapSize * UnityMapSize * -1;
            Circle.z = -3f;
            SafeZone_Trans.position = Circle;
            // Example: Size 100000 with sizeOffset 5000 gives (200000 + 5000) / 816000 ≈ 0.2512.
            // This is not multiplied by UnityMapSize.
            float scale = (SafeCircle.Size * 2 + sizeOffset) / ActualMapSize;
            SafeZone_Trans.localScale = new Vector3(scale, scale, 1f);
        }

        private void UpdateDashedZone() {
            // Needs at least two circles, since it reads the second-to-last one.
            if (CircleArray.Length <= 1) {
                return;
            }

            var BlueCircle = CircleArray[CircleArray.Length - 2];
            Vector3 Circle = Vector3.zero;
            Circle.x = (BlueCircle.X + offsetX) / ActualMapSize * UnityMapSize;
            Circle.y = (BlueCircle.Y + offsetY) / ActualMapSize * UnityMapSize * -1;
            Circle.z = -1f;
            DashedZone_Trans.position = Circle;
            float scale = (BlueCircle.Size * 2 + sizeOffset) / ActualMapSize;
            DashedZone_Trans.localScale = new Vector3(scale, scale, 1f);
        }

        private System.Collections.IEnumerator UpdateBlueZoneCore() {
            Debug.Log("UpdateBlueZoneCore Started");
            UpdateBlueZoneCore_running = true;
            // Moves and shrinks the blue zone from the second-to-last circle to the last one over
            // circleInfo.MaxTime seconds. Position and scale are both lerped by the same fraction.
            var SafeCircle = CircleArray[CircleArray.Length - 1];

            CircleData BlueCircle;
            if (CircleArray.Length == 1) {
                // With only one circle there is no previous circle to start from. A circle of Size
                // 571200 is placed at the map centre, and the offsets are still added below.
                BlueCircle = new CircleData() {
                    X = (ActualMapSize / 2),
                    Y = (ActualMapSize / 2),
                    Size = 571200f
                };
            } else {
                BlueCircle = CircleArray[CircleArray.Length - 2];
            }

            Vector3 BlueCirclePos = Vector3.zero;
            BlueCirclePos.x = (BlueCircle.X + offsetX) / ActualMapSize * UnityMapSize;
            BlueCirclePos.y = (BlueCircle.Y + offsetY) / ActualMapSize * UnityMapSize * -1;
            BlueCirclePos.z = -2f;

            Vector3 SafeCirclePos = Vector3.zero;
            SafeCirclePos.x = (SafeCircle.X + offsetX) / ActualMapSize * UnityMapSize;
            SafeCirclePos.y = (SafeCircle.Y + offsetY) / ActualMapSize * UnityMapSize * -1;
            SafeCirclePos.z = -2f;

            var startingPosition = BlueCirclePos;
            var destinationPosition = SafeCirclePos;
            // Keeps z fixed at the start's value so the lerp moves only in x and y.
            destinationPosition.z = startingPosition.z;

            float start_size = (BlueCircle.Size * 2 + sizeOffset) / ActualMapSize;
            float destination_size = (SafeCircle.Size * 2 + sizeOffset) / ActualMapSize;

            float elapsedTime = 0;
            // If MaxTime is 0 or less, the loop is skipped and the zone jumps straight to the safe
            // position and size.
            while (elapsedTime < circleInfo.MaxTime) {
                float percentageComplete = elapsedTime / circleInfo.MaxTime;
                BlueZone_Trans.position = Vector3.Lerp(startingPosition, destinationPosition, percentageComplete);
                
                float new_scale = Mathf.Lerp(start_size, destination_size, percentageComplete);
                BlueZone_Trans.localScale = new Vector3(new_scale, new_scale, 1f);

                // Because the loop stops once elapsedTime reaches MaxTime, the last lerp fraction
                // is below 1. The assignments after the loop snap to the exact destination.
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            BlueZone_Trans.position = (destinationPosition);
            BlueZone_Trans.localScale = new Vector3(destination_size, destination_size, 1f);

            // The running flag stays set for 10 more seconds. UpdateBlueZone calls in that window
            // start nothing.
            yield return new WaitForSeconds(10);

            Debug.Log("UpdateBlueZoneCore Completed");
            UpdateBlueZoneCore_running = false;
        }

        private void InitBlueZone() {
            // Copies whatever the dashed zone currently shows, so the blue zone starts where the
            // dashed circle is.
            BlueZone_Trans.position = DashedZone_Trans.position;
            BlueZone_Trans.localScale = DashedZone_Trans.localScale;
        }

        private void UpdateBlueZone() {
            // Only the Close status starts a shrink. In other states the blue zone stays where it
            // was left.
            if (circleInfo.CircleStatus != (int)CircleInfo.EStatus.Close) {
                return;
            }
            if (CircleArray.Length == 0) {
                return;
            }
            if (UpdateBlueZoneCore_running) {
                return;
            }

            StartCoroutine(UpdateBlueZoneCore());
        }
    }
}
