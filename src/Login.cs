/*
 * Sends the entered username and password as JSON to the server's login endpoint on a thread-pool
 * task. Success means a 2xx response whose JSON body has a token key; any other body is kept as
 * the error text. Update polls the task on the main thread, loads scene 1 on success and shows the
 * stored error. The observer address from the IP field is stored in TELMEVEL_Handler before each
 * request.
 */
using System.Threading.Tasks;
using UnityEngine;
using Newtonsoft.Json;
using System;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Text;
using UnityEngine.SceneManagement;

public class Login : MonoBehaviour
{
    [SerializeField] private InputField Username;
    [SerializeField] private InputField Password;
    [SerializeField] private InputField IP;
    [SerializeField] private Button Submit_Btn;
    [SerializeField] private Text Error_Txt;
    [SerializeField] private string LoadSceneName;

    private string Error = "";
    [SerializeField] private string EC_Server_URL = "https://app.tournament-portal.example";

    private Task SendLoginRequest_Task;
    /// <summary>
    /// Set and cleared by the request itself, so a click while a request is in flight starts no
    /// second one.
    /// </summary>
    private bool SendLoginRequest_IsRunning = false;

    private bool LoginSuccess = false;

    private async Task SendLoginRequest()
    {
        SendLoginRequest_IsRunning = true;

        var user = new { username = Username.text, password = Password.text };

        using (HttpClient client = new HttpClient())
        {
            // The anonymous object serialises to a body of the form {"username":…,"password":…}.
            HttpContent content = new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json");
            try
            {
                HttpResponseMessage response = await client.PostAsync(EC_Server_URL + "/api/auth/login", content);

                if (response.IsSuccessStatusCode)
                {
                    string responseBody = await response.Content.ReadAsStringAsync();
                    Debug.Log("Response received.");

                    JObject jsonObject = JObject.Parse(responseBody);
                    // Only the key's presence is checked; the token value is not kept.
                    if (jsonObject.ContainsKey("token"))
                    {
                        LoginSuccess = true;
                    }
                    else
                    {
                        // The raw response body becomes the message shown in Error_Txt.
                        Error = responseBody;
                    }

                }
                else
                {
                    Debug.Log("Request failed. Status code: " + response.StatusCode);
                }
            }
            catch (Exception e)
            {
                Debug.Log("An error occurred: " + e.Message);
            }
        }

        SendLoginRequest_IsRunning = false;
    }

    private delegate void RequestSuccessCallback(string json);
    private void OnSubmitClick()
    {
        // The observer address is stored statically before the login finishes, so TELMEVEL_Handler in
        // the next scene polls it.
        TELMEVEL_Handler.TELMEVEL_URL = IP.text;

        if (SendLoginRequest_IsRunning == false)
        {
            SendLoginRequest_Task = Task.Run(SendLoginRequest);
        }
    }

    void Start()
    {
        Submit_Btn.onClick.AddListener(OnSubmitClick);
    }

    void Update()
    {
        // Exceptions are caught inside SendLoginRequest, so the task ends as RanToCompletion even
        // when the request fails.
        if (SendLoginRequest_Task != null && SendLoginRequest_Task.Status == TaskStatus.RanToCompletion)
        {
            if (LoginSuccess == true)
            {
                SceneManager.LoadScene(1);
            }
            Error_Txt.text = Error;

            // Clearing the task makes the result handled once; a new click creates the next task.
            SendLoginRequest_Task = null;
        }
    }
}
