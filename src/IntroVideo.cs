using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class IntroVideo : MonoBehaviour
{
    [SerializeField] private float FadeSpeed = 5f;

    VideoPlayer videoPlayer;
    [SerializeField] private CanvasGroup LoginCanvasGroup;

    // Start is called before the first frame update
    void Start()
    {
        videoPlayer = GetComponent<VideoPlayer>();
        StartCoroutine(ShowLogoVideoThenTransitionToLogin());
    }

    IEnumerator ShowLogoVideoThenTransitionToLogin()
    {
        // Starts the fade 50 frames before the logo video ends. The frame count is 0 until the
        // video is prepared.
        while(videoPlayer.frameCount == 0 || videoPlayer.frame <= (long)(videoPlayer.frameCount - 50))
        {
            yield return null;
        }

        while (videoPlayer.targetCameraAlpha > 0f)
        {
            // At FadeSpeed 5, the alpha drops from 1 to 0 in about 0.2 s.
            videoPlayer.targetCameraAlpha -= Time.deltaTime * FadeSpeed;
            yield return null;
        }

        while (LoginCanvasGroup.alpha < 1f)
        {
            LoginCanvasGroup.alpha += Time.deltaTime * FadeSpeed;
            yield return null;
        }
        
        // Keeps the finished video on screen for one more second, then removes this object.
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }
}
