using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One chunk of the shared canvas: a width x height texture whose bottom-left corner stands at
/// (ox, oy), one world unit a pixel, kept in sync by the ChunkNetwork above it.
/// </summary>
public class CanvasChunk : MonoBehaviour {
    public int ox;
    public int oy;
    public int width;
    public int height;
    public uint historyIndex;
    public Texture2D texture;

    static List<CanvasChunk> liveChunks = new List<CanvasChunk>();

    void OnEnable() {
        liveChunks.Add(this);
    }

    void OnDisable() {
        liveChunks.Remove(this);
    }

    /// <summary>
    /// The live chunk under a world point, with the point's pixel counted from the chunk's
    /// bottom-left corner; null when no chunk is there.
    /// </summary>
    public static CanvasChunk GetChunkAndPixel(float x, float y, out int cx, out int cy) {
        foreach (CanvasChunk chunk in liveChunks) {
            cx = Mathf.FloorToInt(x) - chunk.ox;
            cy = Mathf.FloorToInt(y) - chunk.oy;
            if (cx >= 0 && cx < chunk.width && cy >= 0 && cy < chunk.height) {
                return chunk;
            }
        }
        cx = 0;
        cy = 0;
        return null;
    }

    /// <summary>
    /// Reads the changes of a reply and paints them; the texture is made, blank, on the first
    /// call, once ChunkNetwork has set the origin and size. Returns whether any pixel changed.
    /// </summary>
    public bool UpdatePixels(BinaryReader reader, int changes) {
        if (texture == null) {
            texture = new Texture2D(width, height);
            for (int x = 0; x < width; x++) {
                for (int y = 0; y < height; y++) {
                    texture.SetPixel(x, y, Color.white);
                }
            }
            transform.localPosition = new Vector3(ox, oy, 0);
            this.GetOrAddComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0, 0, width, height), Vector2.zero, 1);
        }
        for (int i = 0; i < changes; i++) {
            int x = reader.ReadUInt16();
            int y = reader.ReadUInt16();
            texture.SetPixel(x, y, Palette.Instance.paletteColors[reader.ReadByte()]);
        }
        return changes > 0;
    }

    /// <summary>
    /// Hands the pixel to the ChunkNetwork, which sends it at once; it is painted when the reply
    /// brings it back.
    /// </summary>
    public void SetPixel(int x, int y, int colorIndex) {
        ChunkNetwork network = GetComponentInParent<ChunkNetwork>();
        network.pendingPixelChunk = this;
        network.pendingPixelX = x;
        network.pendingPixelY = y;
        network.pendingPixelColor = colorIndex;
        network.Invoke("Refresh", 0);
    }
}
