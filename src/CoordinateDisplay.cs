/*
 * Each frame after updates, shows the pixel under the camera in its chunk, with y flipped so row 0
 * is the chunk's top; in a chunk 256 high, cy 0 shows as 255, and outside any chunk the text is
 * empty.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class CoordinateDisplay : MonoBehaviour {
    Text text;
    CanvasRenderer renderer;

    void OnEnable() {
        text = GetComponent<Text>();
    }

    void LateUpdate() {
        var camPos = Camera.main.transform.localPosition;
        int cx;
        int cy;
        var chunk = CanvasChunk.GetChunkAndPixel(camPos.x, camPos.y, out cx, out cy);
        if (chunk) {
            text.text = string.Format("({0}, {1})", cx, chunk.height - cy - 1);
        }
        else {
            text.text = string.Empty;
        }
    }
}
