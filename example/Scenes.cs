/*
 * Builds each scene's objects in code and fills their private serialized fields by name through
 * Host.Set, then registers one builder per build index with Host. Register must run before
 * Host.LoadScene, since it also sets Application.dataPath. A builder runs while Host is building,
 * so Awake comes only after the whole scene exists. The player marker, the board slot and the
 * elimination popup are built and then taken out of the scene with Host.Prefab, so the scripts
 * receive them as originals to copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.InGame;
using Assets.Scripts.Types;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Builds each scene's objects and sets their serialized fields as the scene files would.
/// Scenes by build index: 0 intro and sign-in, 1 main menu, 2 live map, 3 team board.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The portal's address for Login; null keeps Login's own.
    /// </summary>
    public static string PortalUrl;

    /// <summary>
    /// Points Application.dataPath at src/Assets of the checkout and registers the scenes.
    /// </summary>
    public static void Register()
    {
        // Climbs from the assembly's folder until one holds src/Data; if none does, root ends up
        // null and Path.Combine throws.
        string root = Path.GetDirectoryName(typeof(Scenes).Assembly.Location);
        while (!Directory.Exists(Path.Combine(root, "src", "Data"))) root = Path.GetDirectoryName(root);
        Application.dataPath = Path.Combine(root, "src", "Assets");
        // MainMenu's buttons below refer to scenes 2 and 3 by these numbers.
        Host.RegisterScene(0, Intro);
        Host.RegisterScene(1, Menu);
        Host.RegisterScene(2, LiveMap);
        Host.RegisterScene(3, TeamBoard);
    }

    /// <summary>
    /// Host.Set throws MissingFieldException for a name the component's type lacks, so a renamed
    /// script field stops the scene from building.
    /// </summary>
    static T Add<T>(GameObject go, params object[] fields) where T : Component => Host.Set(go.AddComponent<T>(), fields);

    /// <summary>
    /// SetParent keeps the world position, so a new child stays at world zero rather than at its
    /// parent. A child that needs a position gets it after Child, as the Header does.
    /// </summary>
    static GameObject Child(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent.transform);
        return go;
    }

    public static void Intro()
    {
        var canvas = new GameObject("LoginCanvas", typeof(Canvas));
        // The login canvas starts hidden at alpha 0, and this same CanvasGroup is what IntroVideo
        // receives below.
        var group = Add<CanvasGroup>(canvas, "alpha", 0f);
        Add<Login>(canvas,
            "Username", Child("Username", canvas).AddComponent<InputField>(),
            "Password", Child("Password", canvas).AddComponent<InputField>(),
            "IP", Child("IP", canvas).AddComponent<InputField>(),
            "Submit_Btn", Child("Submit_Btn", canvas).AddComponent<Button>(),
            "Error_Txt", Child("Error_Txt", canvas).AddComponent<Text>());
        // Only a --portal address replaces the URL that Login already holds.
        if (PortalUrl != null) Host.Set(canvas.GetComponent<Login>(), "EC_Server_URL", PortalUrl);

        var intro = new GameObject("IntroVideo");
        // The UL suffix is needed: FieldInfo.SetValue does not widen a boxed int to a ulong field
        // and would throw.
        Add<VideoPlayer>(intro, "clipFrameCount", 180UL);
        Add<IntroVideo>(intro, "LoginCanvasGroup", group);
    }

    public static void Menu()
    {
        new GameObject("GameManager", typeof(GameManager));
        var menu = new GameObject("MainMenu", typeof(Canvas));
        // SceneButton is a private type nested in MainMenu, so the array and its entries are made
        // by reflection and filled through Host.Set like any component.
        Type sceneButton = typeof(MainMenu).GetNestedType("SceneButton", BindingFlags.NonPublic);
        Array buttons = Array.CreateInstance(sceneButton, 2);
        buttons.SetValue(Host.Set(Activator.CreateInstance(sceneButton), "button", Child("LiveMap_Btn", menu).AddComponent<Button>(), "SceneID", 2), 0);
        buttons.SetValue(Host.Set(Activator.CreateInstance(sceneButton), "button", Child("TeamBoard_Btn", menu).AddComponent<Button>(), "SceneID", 3), 1);
        Add<MainMenu>(menu, "sceneButtons", buttons);
    }

    static Sprite Blank(string name)
    {
        // Every placeholder is a 1x1 texture, so the name is what tells sprites apart in Show's
        // output.
        var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f), 1f);
        sprite.name = name;
        return sprite;
    }

    static Transform Zone(string name)
    {
        var zone = new GameObject(name);
        zone.AddComponent<SpriteRenderer>().sprite = Blank(name);
        return zone.transform;
    }

    static TELMEVEL_Handler Observer()
    {
        // LiveMap and TeamBoard each build their own handler with an empty circle list and hand it
        // to a new GameManager.
        var handler = Add<TELMEVEL_Handler>(new GameObject("Observer"), "gameGlobalInfo", new GameGlobalInfo { CircleArray = new List<CircleData>() });
        Add<GameManager>(new GameObject("GameManager"), "telmevel_handler", handler);
        return handler;
    }

    /// <summary>
    /// Game units run from 0 to ActualMapSize; on screen the map spans 2048 units, y down.
    /// </summary>
    public static void LiveMap()
    {
        TELMEVEL_Handler handler = Observer();
        var map = new GameObject("Map");
        // Centre of the map, and of the camera below: x 1024 and y -1024 are half of 2048, with y
        // negative because it runs down.
        map.transform.position = new Vector3(1024f, -1024f, 0f);
        map.AddComponent<SpriteRenderer>().sprite = Blank("LargeMap");
        var mapController = Add<MapController>(map, "Maps", new[]
        {
            new MapController.PubGMap { Map = Blank("LargeMap"), ActualMapSize = 816000f },
            new MapController.PubGMap { Map = Blank("SmallMap"), ActualMapSize = 408000f }
        });

        var marker = new GameObject("Marker");
        var nameBackground = Child("NameBG", marker);
        nameBackground.AddComponent<SpriteRenderer>().sprite = Blank("NameBG");
        var liveState = Child("LiveState", marker).AddComponent<SpriteRenderer>();
        // The live-state icon starts hidden on the marker, and therefore on every copy made from
        // it.
        liveState.gameObject.SetActive(false);
        Add<PlayerController>(marker,
            "PlayerName_Text", Child("Name", marker).AddComponent<TextMeshPro>(),
            "PlayerLogo", Child("Logo", marker).AddComponent<SpriteRenderer>(),
            "TextBG", nameBackground.transform, "PlayerNameResizeRatio", 0.1f, "LiveStateLogo", liveState,
            "DriveLogo", Blank("Drive"), "ParachuteLogo", Blank("Parachute"), "Knock", Blank("Knock"));
        // Taken out of the scene, the marker itself gets no Awake or Update. Instantiate on it
        // repoints the copy's references to the Name, Logo, NameBG and LiveState children at the
        // copied children.
        Host.Prefab(marker);

        var canvas = new GameObject("Canvas", typeof(Canvas));
        Add<TelemetryController>(new GameObject("Telemetry"),
            "telmeVel_Handler", handler, "PlayerPrefab", marker, "mapController", mapController,
            "SafeZone_Trans", Zone("SafeZone"), "DashedZone_Trans", Zone("DashedZone"), "BlueZone_Trans", Zone("BlueZone"),
            "PlanePath", new GameObject("PlanePath").AddComponent<LineRenderer>(), "CircleArray", new CircleData[0],
            "OffsetX", Child("OffsetX", canvas).AddComponent<InputField>(),
            "OffsetY", Child("OffsetY", canvas).AddComponent<InputField>(),
            "SizeOffset", Child("SizeOffset", canvas).AddComponent<InputField>());

        var camera = new GameObject("Main Camera");
        camera.transform.position = new Vector3(1024f, -1024f, -10f);
        // An orthographic size is half the visible height, so 1024 shows the full 2048 units from
        // top to bottom.
        Add<Camera>(camera, "orthographicSize", 1024f);
        Add<CameraController>(camera, "zoomSpeed", 0.1f);
    }

    public static void TeamBoard()
    {
        TELMEVEL_Handler handler = Observer();
        // Passing RectTransform replaces the plain Transform, so these objects carry anchored
        // positions that Show prints.
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        var board = Child("Board", canvas, typeof(RectTransform));
        var header = Child("Header", board, typeof(RectTransform));
        header.transform.position = new Vector3(0f, 400f, 0f);
        header.AddComponent<Text>().text = "#  TEAM  PTS  ALIVE";

        var slot = new GameObject("Slot", typeof(RectTransform), typeof(Image));
        // Four status icons per slot, all hidden at first.
        var status = new Image[4];
        for (int i = 0; i < status.Length; i++)
        {
            status[i] = Child("Status" + (i + 1), slot).AddComponent<Image>();
            status[i].gameObject.SetActive(false);
        }
        Add<SlotController>(slot,
            "Rank", Child("Rank", slot).AddComponent<Text>(), "Logo", Child("Logo", slot).AddComponent<Image>(),
            "TeamName", Child("TeamName", slot).AddComponent<Text>(), "PTS", Child("PTS", slot).AddComponent<Text>(),
            "status", status, "Tint", Add<Image>(Child("Tint", slot), "color", new Color(1f, 1f, 1f, 0f)),
            "BlueCircleFadeInColor", new Color(0.2f, 0.4f, 1f), "BlueCircleFadeOutColor", Color.white,
            "BlueCircleTransitionDuration", 0.5f, "BlueCircleTintAlpha", 0.6f);
        Host.Prefab(slot);

        var popup = new GameObject("EliminationPopup", typeof(RectTransform));
        // The popup prefab is invisible at alpha 0, and each copy starts that way.
        Add<CanvasGroup>(popup, "alpha", 0f);
        Add<Elimination>(popup,
            "TeamName", Child("TeamName", popup).AddComponent<TextMeshProUGUI>(), "TeamLogo", Child("TeamLogo", popup).AddComponent<Image>(),
            "Rank", Child("Rank", popup).AddComponent<TextMeshProUGUI>(), "Elims", Child("Elims", popup).AddComponent<TextMeshProUGUI>());
        Host.Prefab(popup);

        var deadAlive = Add<DeadAliveController>(board,
            "Header", header.transform, "Footer", Child("Footer", board, typeof(RectTransform)).transform,
            "SlotsParent", Child("Slots", board, typeof(RectTransform)).transform, "SlotPrefab", slot,
            "ActiveSlots", new List<RectTransform>(), "AliveColor", new Color(0.2f, 0.8f, 0.2f), "KnockedColor", new Color(1f, 0.8f, 0f),
            "EliminatedColor", new Color(0.8f, 0.1f, 0.1f), "TeamDeadColor", new Color(0.3f, 0.3f, 0.3f));
        Add<InGameController>(new GameObject("InGame"), "telmeVel_Handler", handler, "DeadAliveController", deadAlive);
        // The start position lies 600 units left of the end position, and the elimination popup
        // sits 300 units below the centre.
        Add<PopupController>(canvas,
            "canvas", canvas.GetComponent<Canvas>(), "EliminationPrefab", popup, "PopupDuration", 3f, "PopupTransitionTime", 0.5f,
            "PopupStartPos", new Vector3(-600f, 0f, 0f), "PopupEndPos", new Vector3(0f, 0f, 0f), "EliminationPopupPos", new Vector3(0f, -300f, 0f));
    }
}
