/*
 * Polls the observer address in two independent coroutines started in Start. One fetches the total
 * player list every GetPlayerInfo_Refreshrate seconds and raises OnGetTotalPlayerListEvent only
 * when a request succeeds. The other fetches circle info and then global info in sequence every
 * GetCircleInfo_Refreshrate seconds and raises its event each cycle, passing the last successfully
 * parsed values. Each wait starts after the responses arrive, so a cycle lasts the request time
 * plus the refresh rate.
 */
using Assets.Scripts.InGame.Types;
using Assets.Scripts.Types;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class TELMEVEL_Handler : MonoBehaviour
{
    /// <summary>
    /// Set by Login before this scene loads; it must end in a slash because endpoint names are
    /// appended directly.
    /// </summary>
    public static string TELMEVEL_URL = "http://localhost:10086/";

    [SerializeField] float GetCircleInfo_Refreshrate = 1f;
    [SerializeField] float GetPlayerInfo_Refreshrate = 0.2f;

    [SerializeField] private CircleInfo circleInfo;
    [SerializeField] private TELMEVELPlayerData[] playerInfoList;
    [SerializeField] private GameGlobalInfo gameGlobalInfo;

    public delegate void PlayerDataEventHandler(TELMEVELPlayerData[] playerDataArray);
    public delegate void GetCircleAndGlobalInfoEventHandler(GameGlobalInfo gameGlobalInfo, CircleInfo circleInfo);

    public event PlayerDataEventHandler OnGetTotalPlayerListEvent;
    public event GetCircleAndGlobalInfoEventHandler OnGetCircleAndGlobalInfoEvent;
    IEnumerator GetCircleAndGlobalInfo()
    {
        while (true)
        {
            // The using block disposes each request before the next one is built.
            using (UnityWebRequest webRequest = UnityWebRequest.Get(TELMEVEL_URL + "getcircleinfo"))
            {
                yield return webRequest.SendWebRequest();

                switch (webRequest.result)
                {
                    case UnityWebRequest.Result.ConnectionError:
                    case UnityWebRequest.Result.DataProcessingError:
                        Debug.LogError(": Error: " + webRequest.error);
                        break;
                    case UnityWebRequest.Result.ProtocolError:
                        Debug.LogError(": HTTP Error: " + webRequest.error);
                        break;
                    case UnityWebRequest.Result.Success:
                        // A successful body is expected to be a JSON object with a circleInfo key.
                        Newtonsoft.Json.Linq.JObject jsonResponse = Newtonsoft.Json.Linq.JObject.Parse(webRequest.downloadHandler.text);

                        circleInfo = jsonResponse["circleInfo"].ToObject<CircleInfo>();

                        break;
                }

            }

            using (UnityWebRequest webRequest = UnityWebRequest.Get(TELMEVEL_URL + "getgameglobalinfo"))
            {
                yield return webRequest.SendWebRequest();

                switch (webRequest.result)
                {
                    case UnityWebRequest.Result.ConnectionError:
                    case UnityWebRequest.Result.DataProcessingError:
                        Debug.LogError(": Error: " + webRequest.error);
                        break;
                    case UnityWebRequest.Result.ProtocolError:
                        Debug.LogError(": HTTP Error: " + webRequest.error);
                        break;
                    case UnityWebRequest.Result.Success:
                        Newtonsoft.Json.Linq.JObject jsonResponse = Newtonsoft.Json.Linq.JObject.Parse(webRequest.downloadHandler.text);

                        gameGlobalInfo = jsonResponse["gameGlobalInfo"].ToObject<GameGlobalInfo>();

                        break;
                }

            }

            // Raised even when both requests failed, so listeners may get values from an earlier
            // cycle or the serialised defaults.
            OnGetCircleAndGlobalInfoEvent?.Invoke(gameGlobalInfo, circleInfo);

            yield return new WaitForSeconds(GetCircleInfo_Refreshrate);
        }
    }

    IEnumerator GetTotalPlayerList()
    {
        while (true)
        {
            using (UnityWebRequest webRequest = UnityWebRequest.Get(TELMEVEL_URL + "gettotalplayerlist"))
            {
                yield return webRequest.SendWebRequest();

                switch (webRequest.result)
                {
                    case UnityWebRequest.Result.ConnectionError:
                    case UnityWebRequest.Result.DataProcessingError:
                        Debug.LogError(": Error: " + webRequest.error);
                        break;
                    case UnityWebRequest.Result.ProtocolError:
                        Debug.LogError(": HTTP Error: " + webRequest.error);
                        break;
                    case UnityWebRequest.Result.Success:
                        Newtonsoft.Json.Linq.JObject jsonResponse = Newtonsoft.Json.Linq.JObject.Parse(webRequest.downloadHandler.text);

                        playerInfoList = jsonResponse["playerInfoList"].ToObject<TELMEVELPlayerData[]>();

                        // Only reached on success, so InGameController never sees a list from a
                        // failed poll.
                        OnGetTotalPlayerListEvent?.Invoke(playerInfoList);
                        break;
                }

            }

            // A refresh rate of 0.2 gives at most five polls a second, fewer when requests are
            // slow.
            yield return new WaitForSeconds(GetPlayerInfo_Refreshrate);
        }
    }

    void Start()
    {
        // Both loops run side by side and stop when this object is destroyed or deactivated.
        StartCoroutine(GetTotalPlayerList());
        StartCoroutine(GetCircleAndGlobalInfo());
    }
}
