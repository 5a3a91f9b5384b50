/*
 * Keeps the canvas in step with a server by periodically sending a binary PUT to url that lists
 * each child CanvasChunk's origin and history index, plus at most one pending pixel edit. The
 * reply carries a version and chunk count in the clear, followed by deflate-compressed chunk
 * records. Matching child chunks are kept, chunks with a new size are replaced, and chunks the
 * reply no longer names are destroyed. The static waiting and isReady flags let other scripts see
 * whether a request is in flight or a refresh is still running.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using Unity.IO.Compression;

public class ChunkNetwork : MonoBehaviour {
    public string url;
    public CanvasChunk pendingPixelChunk;
    public int pendingPixelX;
    public int pendingPixelY;
    public int pendingPixelColor;
    /// <summary>
    /// Written as the first field of every request; a reply whose first field differs aborts the
    /// refresh.
    /// </summary>
    const uint currentVersion = 0x01000001;
    /// <summary>
    /// Scratch list refilled from the child chunks on each refresh and reused to match reply
    /// records.
    /// </summary>
    List<CanvasChunk> chunks = new List<CanvasChunk>();
    /// <summary>
    /// Collects the chunks named in the current reply so the rest can be destroyed; cleared at the
    /// end of each successful refresh.
    /// </summary>
    List<CanvasChunk> foundChunks = new List<CanvasChunk>();
    /// <summary>
    /// This variable is false while a refresh with the server is in progress,
    /// and true once it has finished
    /// </summary>
    public static bool isReady = true;
    /// <summary>
    ///  This variable is used to check whether the network is busy during remote fetch update
    /// </summary>
    public static bool waiting;

    void OnEnable() {
        // Runs the first refresh at once, then every 20 seconds while enabled.
        InvokeRepeating("Refresh", 0, 20);
    }

    void OnDisable() {
        CancelInvoke();
    }

    void Refresh() {
        StartCoroutine(DoRefresh());
    }

    public static bool isNetworkAvailable
    {
        get {
            // Each read of this property with no connection also shows a warning toast, so every
            // skipped refresh shows one.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Toast.DisplayToast("No Network Found.\nPlease Check you Internet Connection", Toast.ToastTypes.Warning);
                DebugLogger.LogDebug("Network not Available");
                return false;
            }
            return true;
        }
    }

    IEnumerator DoRefresh() {
        // Skips a refresh while a request is still outstanding, so timed refreshes never overlap.
        if (waiting || !isNetworkAvailable) {
            yield break;
        }
        isReady = false;
        GetComponentsInChildren(chunks);
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(currentVersion);
        // The count is sent as a ushort.
        writer.Write((ushort)chunks.Count);
        foreach (CanvasChunk chunk in chunks) {
            writer.Write(chunk.ox);
            writer.Write(chunk.oy);
            writer.Write(chunk.historyIndex);
        }

        if (pendingPixelChunk != null) {
            writer.Write(pendingPixelChunk.ox);
            writer.Write(pendingPixelChunk.oy);
            writer.Write((ushort)pendingPixelX);
            writer.Write((ushort)pendingPixelY);
            writer.Write((byte)pendingPixelColor);
            // Cleared once written, so the same pixel is sent only in this request.
            pendingPixelChunk = null;
        }

        stream.Position = 0;
        byte[] data = new byte[stream.Length];
        // Copies the bytes out before Close, because closing the writer also closes the
        // MemoryStream.
        stream.Read(data, 0, (int)stream.Length);

        writer.Close();

        waiting = true;
        var request = UnityWebRequest.Put(url, data);
        yield return request.Send();
        waiting = false;
        // Every early exit sets isReady back to true, so the flag does not stay false after a
        // failed request.
        if(!string.IsNullOrEmpty(request.error)) {
            Debug.LogError("Unable to fetch from server: " + request.error);
            isReady = true;
            yield break;
        }
        if(request.responseCode != 200) {
            Debug.LogError("Request wasn't successful: " + request.responseCode);
            isReady = true;
            yield break;
        }

        stream = new MemoryStream(request.downloadHandler.data);
        BinaryReader reader = new BinaryReader(stream);
        // The version and count are read through the plain reader before the first deflate read,
        // so decompression starts after those six header bytes.
        DeflateStream dstream = new DeflateStream(stream, CompressionMode.Decompress, true);
        BinaryReader dreader = new BinaryReader(dstream);

        var version = reader.ReadUInt32();
        if(version != currentVersion) {
            Debug.LogError("Please download the latest version");
            isReady = true;
            yield break;
        }

        int chunkCount = reader.ReadUInt16();
        for (int i = 0; i < chunkCount; i++) {
            int ox = dreader.ReadInt32();
            int oy = dreader.ReadInt32();
            int width = dreader.ReadUInt16();
            int height = dreader.ReadUInt16();
            CanvasChunk chunk = null;
            // Chunks are matched by origin; a match with a different size is destroyed, and a
            // fresh chunk is created below in its place.
            foreach (var c in chunks) {
                if (c.ox == ox && c.oy == oy) {
                    if(c.width == width && c.height == height) {
                        chunk = c;
                    }
                    else {
                        Destroy(c.gameObject);
                    }
                }
            }
            if (chunk == null) {
                var go = new GameObject("chunk");
                go.transform.parent = transform;
                chunk = go.AddComponent<CanvasChunk>();
                chunk.ox = ox;
                chunk.oy = oy;
                chunk.width = width;
                chunk.height = height;
                chunk.enabled = true;
            }
            chunk.historyIndex = dreader.ReadUInt32();
            foundChunks.Add(chunk);
            int changes = dreader.ReadUInt16();
            // The reader and change count are handed to the chunk; Apply uploads the texture only
            // when UpdatePixels returns true.
            if(chunk.UpdatePixels(dreader, changes)) {
                chunk.texture.Apply();
            }
        }

        reader.Close();
        ///Destroying the chunks
        foreach (CanvasChunk chunk in chunks) {
            // Unity's bool check is false for destroyed chunks, so they are skipped.
            if(!chunk) {
                continue;
            }
            if(!foundChunks.Contains(chunk)) {
                Destroy(chunk.gameObject);
            }
        }
        foundChunks.Clear();

        // A pixel queued during the request triggers another refresh right away instead of waiting
        // up to 20 seconds.
        if (pendingPixelChunk != null) {
            Invoke("Refresh", 0);
        }
        isReady = true;
    }
}
