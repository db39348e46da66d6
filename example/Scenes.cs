using System;
using System.IO;
using System.Reflection;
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
        string root = Path.GetDirectoryName(typeof(Scenes).Assembly.Location);
        while (!Directory.Exists(Path.Combine(root, "src", "Data"))) root = Path.GetDirectoryName(root);
        Application.dataPath = Path.Combine(root, "src", "Assets");
        Host.RegisterScene(0, Intro);
        Host.RegisterScene(1, Menu);
        Host.RegisterScene(2, () => new GameObject("GameManager", typeof(GameManager)));
        Host.RegisterScene(3, () => new GameObject("GameManager", typeof(GameManager)));
    }

    static T Add<T>(GameObject go, params object[] fields) where T : Component => Host.Set(go.AddComponent<T>(), fields);

    static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    public static void Intro()
    {
        var canvas = new GameObject("LoginCanvas", typeof(Canvas));
        var group = Add<CanvasGroup>(canvas, "alpha", 0f);
        Add<Login>(canvas,
            "Username", Child("Username", canvas).AddComponent<InputField>(),
            "Password", Child("Password", canvas).AddComponent<InputField>(),
            "IP", Child("IP", canvas).AddComponent<InputField>(),
            "Submit_Btn", Child("Submit_Btn", canvas).AddComponent<Button>(),
            "Error_Txt", Child("Error_Txt", canvas).AddComponent<Text>());
        if (PortalUrl != null) Host.Set(canvas.GetComponent<Login>(), "EC_Server_URL", PortalUrl);

        var intro = new GameObject("IntroVideo");
        Add<VideoPlayer>(intro, "frameCount", 180UL);
        Add<IntroVideo>(intro, "LoginCanvasGroup", group);
    }

    public static void Menu()
    {
        new GameObject("GameManager", typeof(GameManager));
        var menu = new GameObject("MainMenu", typeof(Canvas));
        Type sceneButton = typeof(MainMenu).GetNestedType("SceneButton", BindingFlags.NonPublic);
        Array buttons = Array.CreateInstance(sceneButton, 2);
        buttons.SetValue(Host.Set(Activator.CreateInstance(sceneButton), "button", Child("LiveMap_Btn", menu).AddComponent<Button>(), "SceneID", 2), 0);
        buttons.SetValue(Host.Set(Activator.CreateInstance(sceneButton), "button", Child("TeamBoard_Btn", menu).AddComponent<Button>(), "SceneID", 3), 1);
        Add<MainMenu>(menu, "sceneButtons", buttons);
    }
}
