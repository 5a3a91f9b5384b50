/*
 * Places a sprite crosshair on the centre of the canvas pixel under the main camera and rescales
 * its children each frame so they keep a steady on-screen size; in play mode it also takes the
 * selected palette colour and hides while the timer blocks or the HUD is hidden.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class Crosshair : MonoBehaviour {
    SpriteRenderer renderer;

    float dpiFactor {
        // Scales against a 96-dpi baseline; a 192-dpi screen doubles the crosshair size, and an
        // unknown dpi (0) keeps the baseline.
        get { return Screen.dpi > 0 ? Screen.dpi / 96f : 1f; }
    }

    void OnEnable() {
        renderer = GetComponent<SpriteRenderer>();
    }

    void LateUpdate() {
        var cam = Camera.main;
        var camPos = cam.transform.localPosition;
        // Flooring and adding 0.5 centres the crosshair in a pixel cell; a camera x of 3.7 gives
        // 3.5.
        transform.localPosition = new Vector3(Mathf.FloorToInt(camPos.x) + 0.5f, Mathf.FloorToInt(camPos.y) + 0.5f, 0);
        // orthographicSize is half the view height in world units, so 540 over a 1080-pixel screen
        // gives 0.5 before the dpi factor.
        float size = cam.orthographicSize / Screen.height * dpiFactor;
        for (int i = 0; i < transform.childCount; i++) {
            transform.GetChild(i).localScale = new Vector3(size, size, 1);
        }
        // Edit mode skips this block, because the singletons it reads are set only at run time.
        if (Application.isPlaying && Palette.Instance) {
            renderer.color = Palette.Instance.currentSelectedColor;
            renderer.enabled = !Timer.Instance.isBlocked && HUD.Instance.isHudVisible;
            for (int i = 0; i < transform.childCount; i++) {
                transform.GetChild(i).gameObject.SetActive(!Timer.Instance.isBlocked && HUD.Instance.isHudVisible);
            }
        }

    }
}
