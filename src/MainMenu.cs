/*
 * Wires each configured button to load its scene by build index; the first click wins and later
 * clicks on any button are ignored.
 */
using Assets.Scripts.Types;
using Assets.Scripts.InGame.Types;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    [System.Serializable] struct SceneButton { public Button button; public int SceneID; }

    [SerializeField] private SceneButton[] sceneButtons;

    bool BtnClicked = false;
    private void SceneButtonClick(SceneButton sceneButton)
    {
        if (BtnClicked == true)
            return;
        BtnClicked = true;

        SceneManager.LoadScene(sceneButton.SceneID);
    }

    // Start is called before the first frame update
    void Start()
    {
        foreach (var sb in sceneButtons)
        {
            // Each loop iteration captures its own sb, so every listener loads its own button's
            // scene.
            sb.button.onClick.AddListener(() => SceneButtonClick(sb));
        }
    }
}
