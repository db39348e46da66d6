/*
 * Pressing M shows the next map sprite, wrapping to the first after the last, and passes the
 * selected PubGMap with its size to OnMapChanged listeners.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class MapController : MonoBehaviour
{
    public System.EventHandler<PubGMap> OnMapChanged;

    SpriteRenderer MapSpriteRenderer;
    [System.Serializable]
    public struct PubGMap
    {
        public Sprite Map;
        public float ActualMapSize;
    }
    [SerializeField] PubGMap[] Maps;

    int CurrentMapIndex = 0;

    void Start()
    {
        MapSpriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            CurrentMapIndex++;
            // With an empty Maps array the index resets to 0 and the lookup below throws.
            if(CurrentMapIndex >= Maps.Length)
            {
                CurrentMapIndex = 0;
            }
            MapSpriteRenderer.sprite = Maps[CurrentMapIndex].Map;

            OnMapChanged?.Invoke(this, Maps[CurrentMapIndex]);
        }
    }
}
