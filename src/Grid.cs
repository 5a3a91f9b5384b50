/*
 * Draws GL grid lines over every child chunk of chunksRoot after the camera renders, but only when
 * zoom is close enough and the user setting is on; it also publishes itself as Instance for other
 * scripts to read the zoom test.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(Camera))]
public class Grid : MonoBehaviour {
    public ChunkNetwork chunksRoot;
    public Material material;
    Camera camera;
    public float gridMinZoom = 16;

    List<CanvasChunk> chunks = new List<CanvasChunk>();

    public static Grid Instance { get; private set; }
    public bool isZoomSuitableForGrid
    {
        // orthographicSize is half the view height, so the test passes when a world unit covers
        // more than 8 screen pixels; with a 1080-pixel screen the limit is 67.5.
        get { return camera.orthographicSize < (Screen.height/ gridMinZoom); }
    }

    void OnEnable() {
        Instance = this;
        camera = GetComponent<Camera>();
    }


    void OnPostRender () {
        if(isZoomSuitableForGrid && SettingsPanel.UserTurnedOnGrid)
        {
            chunksRoot.GetComponentsInChildren(chunks);
            foreach(CanvasChunk chunk in chunks)
            {
                DrawGrid(chunk);
            }
        }
	}

    void DrawGrid(CanvasChunk chunk)
    {
        // Turns the camera's visible rectangle into whole world units, rounded outward, before
        // clipping it to the chunk.
        int minX = Mathf.FloorToInt(camera.transform.localPosition.x - camera.orthographicSize * camera.aspect);
        int maxX = Mathf.CeilToInt(camera.transform.localPosition.x + camera.orthographicSize * camera.aspect);

        int minY = Mathf.FloorToInt(camera.transform.localPosition.y - camera.orthographicSize);
        int maxY = Mathf.CeilToInt(camera.transform.localPosition.y + camera.orthographicSize);

        // Clipping to the chunk's origin and size keeps lines inside that chunk.
        minX = Mathf.Max(minX, chunk.ox);
        maxX = Mathf.Min(maxX, chunk.ox + chunk.width);

        minY = Mathf.Max(minY, chunk.oy);
        maxY = Mathf.Min(maxY, chunk.oy + chunk.height);

        // The material pass must be set before GL.Begin, or the lines draw with no matching
        // material.
        material.SetPass(0);

        GL.Begin(GL.LINES);
        // Inclusive bounds draw a line on both edges, so a chunk 4 wide gets 5 vertical lines.
        for (int i = minX; i <= maxX; i++) {
            GL.Vertex3(i, minY, 0);
            GL.Vertex3(i, maxY, 0);
        }
        for (int i = minY; i <= maxY; i++) {
            GL.Vertex3(minX, i, 0);
            GL.Vertex3(maxX, i, 0);
        }
        GL.End();
    }
}
