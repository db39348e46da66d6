using Assets.Scripts;
using Assets.Scripts.Types;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Drag speed is also scaled by orthographicSize, so panning covers a similar share of the view
    /// at any zoom.
    /// </summary>
    [SerializeField] public float sensitivity = 2f; // The higher the value, the faster the camera moves.
    [SerializeField] public float MaxMovementSpeed = 1f;
    [SerializeField] public float smoothing = 1f;
    [SerializeField] public float zoomSpeed = 1f;    // The higher the value, the faster the camera zooms.

    [SerializeField] bool isMouseGrabbed = false;
    Vector3 initialMousePosition = Vector3.zero;

    Camera cam;
    TelemetryController telemetryController;
    /// <summary>
    /// Fraction of the dashed zone's world size used as the target orthographic size.
    /// </summary>
    [SerializeField] private float ZoomOnFocusRatio = 0.5f;

    public float movementDuration = 1f;

    bool DisableMouse = false;

    // Start is called before the first frame update
    void Start()
    {
        telemetryController = TelemetryController.Instance;
        cam = GetComponent<Camera>();
    }
    void MoveCamUsingMouse()
    {
        if (Input.GetMouseButtonDown(0))
        {
            initialMousePosition = Input.mousePosition;
            isMouseGrabbed = true;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            isMouseGrabbed = false;
        }

        if (isMouseGrabbed)
        {
            Vector3 currentMousePosition = Input.mousePosition;
            // initialMousePosition is reset below every frame, so this is the movement since the
            // last frame, not since the press.
            // The view is 2 * orthographicSize high, so at sensitivity 2 the camera moves as far as
            // the mouse does on screen, at any frame rate.
            Vector3 mouseDelta = (currentMousePosition - initialMousePosition) * sensitivity * cam.orthographicSize / Screen.height;

            // Per-axis, per-frame cap that also grows with zoom. Example: MaxMovementSpeed 1 and
            // size 50 allow at most 50 units.
            float maxMovement = MaxMovementSpeed * cam.orthographicSize;
            mouseDelta.x = Mathf.Clamp(mouseDelta.x, -maxMovement, maxMovement);
            mouseDelta.y = Mathf.Clamp(mouseDelta.y, -maxMovement, maxMovement);
            // Keeps the camera on its own z plane while panning.
            mouseDelta.z = 0f;

            transform.position += mouseDelta;
            initialMousePosition = currentMousePosition;
        }
    }

    void ZoomCamUsingMouse()
    {
        float scrollDelta = Input.mouseScrollDelta.y;

        if (Mathf.Abs(scrollDelta) > 0f)
        {
            // Calculate the new orthographic size of the camera
            float newZoom = cam.orthographicSize - scrollDelta * zoomSpeed * cam.orthographicSize;
            // Set the new orthographic size of the camera, clamping it to a minimum value
            newZoom = Mathf.Max(newZoom, 0.1f);

            cam.orthographicSize = newZoom;
        }
    }

    System.Collections.IEnumerator FocusOnDashedCircleOnKeyF()
    {
        // Blocks dragging, zooming and new F presses until the move ends, so only one focus runs
        // at a time.
        DisableMouse = true;

        Vector3 startingPosition = transform.position;
        Vector3 destination = telemetryController.DashedZone_Trans.position;
        destination.z = startingPosition.z;

        float starting_zoom = cam.orthographicSize;
        // Example: zone scale 0.2, map size 1000 and ratio 0.5 give a target size of 100.
        float destination_zoom = telemetryController.DashedZone_Trans.localScale.x * TelemetryController.Instance.UnityMapSize_ * ZoomOnFocusRatio;

        float elapsedTime = 0f;

        while (elapsedTime < movementDuration)
        {
            float t = elapsedTime / movementDuration;
            transform.position = Vector3.Lerp(startingPosition, destination, t);

            cam.orthographicSize = Mathf.Lerp(starting_zoom, destination_zoom, t);

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // The loop stops just short of both targets, and is skipped with movementDuration 0, so
        // both are snapped here.
        transform.position = destination;
        cam.orthographicSize = destination_zoom;
        DisableMouse = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (DisableMouse == true)
            return;

        if (Input.GetKeyDown(KeyCode.F))
        {
            StartCoroutine(FocusOnDashedCircleOnKeyF());
        }

        MoveCamUsingMouse();
        ZoomCamUsingMouse();
    }
}
