/*
 * Covers the start and menu scenes: the intro video hands over to the sign-in canvas, and sign-in
 * against a Portal server either shows the portal's error or loads the menu and keeps the typed
 * observer address. The menu acts only on its first click, F5 reloads the live map, and Escape
 * leaves it.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static Harness;

public class StartTests
{
    [Fact]
    public void IntroFadesFromItsLastFiftyFramesIntoTheSignInScreen()
    {
        Load(0);
        var video = Find<VideoPlayer>("IntroVideo");
        var login = Find<CanvasGroup>("LoginCanvas");
        // The fade must begin within the last 50 frames, the canvas reaches full alpha only once
        // the video alpha is 0, and the video object goes about a second later.
        Assert.True(Until(() => video.targetCameraAlpha < 1f));
        Assert.True(video.frame > (long)video.frameCount - 50);
        Assert.True(Until(() => login.alpha >= 1f));
        Assert.Equal(0f, video.targetCameraAlpha);
        float shown = Time.time;
        Assert.True(Until(() => video == null));
        Assert.InRange(Time.time - shown, 0.95f, 1.1f);
    }

    [Fact]
    public void SignInLoadsTheMenuForAKnownAccountAndShowsThePortalMessageOtherwise()
    {
        string prefix = LocalPrefix();
        using (Portal.Serve(prefix, new Dictionary<string, string> { ["operator"] = "secret" }))
        {
            // PortalUrl takes the prefix without its trailing slash.
            Scenes.PortalUrl = prefix.TrimEnd('/');
            Load(0);
            Do("type Username operator", "type Password wrong", "type IP http://localhost:1/", "click Submit_Btn");
            Assert.True(Until(() => Find<Text>("Error_Txt").text.Contains("Invalid username or password.")));
            // A rejected sign-in stays on scene 0.
            Assert.Equal(0, Scene);

            Do("type Password secret", "click Submit_Btn");
            Assert.True(Until(() => Scene == 1));
            Assert.Equal("http://localhost:1/", TELMEVEL_Handler.TELMEVEL_URL);
        }
    }

    [Fact]
    public void OnlyTheFirstMenuClickLoadsItsScene()
    {
        Load(1);
        Do("wait 0.05");
        // Both clicks land in the same frame; only the first one, the team board scene 3, may
        // load.
        Find<Button>("TeamBoard_Btn").onClick.Invoke();
        Find<Button>("LiveMap_Btn").onClick.Invoke();
        Do("wait 0.05");
        Assert.Equal(3, Scene);
    }

    [Fact]
    public void F5ReloadsTheSceneAndEscapeReturnsToTheMenu()
    {
        Load(2);
        Do("wait 0.05");
        var first = Find<GameManager>("GameManager");
        Do("key F5", "wait 0.05");
        Assert.Equal(2, Scene);
        // Reloading destroys the old GameManager, and the new Instance takes the parent of
        // dataPath as its DataDir.
        Assert.True(first == null);
        Assert.Equal(Path.GetDirectoryName(Application.dataPath), GameManager.Instance.DataDir);
        Do("key Escape", "wait 0.05");
        Assert.Equal(1, Scene);
    }
}
