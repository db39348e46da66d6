/*
 * Keeps one GameManager per scene: the Instance getter finds an existing one or creates a new
 * GameObject for it, and Awake destroys any later duplicate. The surviving instance records the
 * directory above the application's data folder in DataDir. Each frame F5 reloads the active scene
 * and Escape loads the scene at MainMenuSceneIndex.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

public class GameManager : MonoBehaviour
{
    [SerializeField] private int MainMenuSceneIndex = 1;

    static GameManager instance;
    public static GameManager Instance
    {
        get
        {
            if (instance == null)
            {
                // AddComponent runs Awake immediately, while instance is still null, so a created
                // manager also gets its DataDir set.
                instance = FindObjectOfType<GameManager>();

                if (instance == null)
                {
                    instance = new GameObject("GameManager").AddComponent<GameManager>();
                }
            }
            return instance;
        }
    }

    public string DataDir = null;
    void SetDataDir()
    {
        // Path.GetDirectoryName returns the parent of the data folder.
        DataDir = Path.GetDirectoryName(Application.dataPath);
    }

    public TELMEVEL_Handler telmevel_handler;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            // Destroys the whole GameObject, not just this component.
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            SetDataDir();
        }
    }

    public void ReloadScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F5))
        {
            ReloadScene();
        }

        if(Input.GetKeyDown(KeyCode.Escape))
        {
            SceneManager.LoadScene(MainMenuSceneIndex);
        }
    }
}
