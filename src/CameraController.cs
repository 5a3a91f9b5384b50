using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Moves the main camera over the canvas: one finger drags the canvas along, two fingers pinch to
/// zoom.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour {
    public static UnityAction OnTouchLifted_Listener;
    public static UnityAction OnPinchZoom_Listener;
    Camera camera;

    void OnEnable() {
        camera = GetComponent<Camera>();
    }

    void Update() {
        for (int i = 0; i < Input.touchCount; i++) {
            TouchPhase phase = Input.GetTouch(i).phase;
            if ((phase == TouchPhase.Ended || phase == TouchPhase.Canceled) && OnTouchLifted_Listener != null) {
                OnTouchLifted_Listener();
            }
        }
        if (Input.touchCount == 1) {
            // The canvas follows the finger: the camera moves the other way.
            float unitsPerPixel = 2 * camera.orthographicSize / Screen.height;
            transform.localPosition -= (Vector3)(Input.GetTouch(0).deltaPosition * unitsPerPixel);
        }
        else if (Input.touchCount == 2) {
            Touch a = Input.GetTouch(0);
            Touch b = Input.GetTouch(1);
            float previous = Vector2.Distance(a.position - a.deltaPosition, b.position - b.deltaPosition);
            float current = Vector2.Distance(a.position, b.position);
            if (current != previous) {
                camera.orthographicSize *= previous / current;
                if (OnPinchZoom_Listener != null) {
                    OnPinchZoom_Listener();
                }
            }
        }
    }
}
