/*
 * Checks the canvas against the in-process server: launching builds a CanvasChunk per listed
 * server chunk, a sync brings in the pixels in the server's history, a version mismatch or a
 * failed request leaves chunks unchanged, a resized chunk is rebuilt and an unlisted one
 * destroyed, and confirming or drawing art sends pixels to the server. Each test starts from the
 * base class's two 100 by 100 chunks at (0, 0) and (100, 0).
 */
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;

public class CanvasTests : SceneTest
{
    [Fact]
    public void TheFirstRefreshBuildsTheChunksAndTheNextBringsTheServersPixels()
    {
        Launch();
        Assert.Equal(new[] { (0, 0), (100, 0) }, Object.FindObjectsOfType<CanvasChunk>().Select(c => (c.ox, c.oy)));
        // A history entry reads (x, y, colour index), as the assertions below show; this one puts
        // colour 6 at pixel (5, 7) of the second chunk.
        server.chunks[1].history.Add((5, 7, 6));
        Sync(20);
        // World (105.5, 7.2) lies in the chunk at x 100; 105 minus that origin gives pixel x 5,
        // and 7.2 gives pixel y 7.
        var chunk = CanvasChunk.GetChunkAndPixel(105.5f, 7.2f, out int cx, out int cy);
        Assert.Equal((100, 5, 7), (chunk.ox, cx, cy));
        Assert.Equal(Colour(6), chunk.texture.GetPixel(5, 7));
        // x -0.5 lies left of both chunks, so no chunk is returned.
        Assert.Null(CanvasChunk.GetChunkAndPixel(-0.5f, 7, out cx, out cy));
    }

    [Fact]
    public void AnotherVersionAFailedReplyAndAFailedRequestChangeNothing()
    {
        Launch();
        var network = Object.FindObjectOfType<ChunkNetwork>();
        server.chunks[0].history.Add((1, 1, 0));
        server.version = 2;
        Sync(20);
        var failing = new HttpListener();
        network.url = "http://localhost:" + FreePort() + "/";
        failing.Prefixes.Add(network.url);
        failing.Start();
        // Answers the first request it gets with status 500 and takes no more; once it is closed,
        // the next sync cannot reach the server at all.
        failing.BeginGetContext(result => { var context = failing.EndGetContext(result); context.Response.StatusCode = 500; context.Response.Close(); }, null);
        Sync(20);
        failing.Close();
        Sync(20);
        Assert.Contains("Please download the latest version", output.ToString());
        Assert.Contains("Request wasn't successful: 500", output.ToString());
        Assert.Contains("Unable to fetch from server", output.ToString());
        var chunk = CanvasChunk.GetChunkAndPixel(1, 1, out _, out _);
        Assert.Equal((0u, Color.white), (chunk.historyIndex, chunk.texture.GetPixel(1, 1)));
    }

    [Fact]
    public void AResizedChunkIsRebuiltAndAnUnlistedOneGoes()
    {
        Launch();
        var old = CanvasChunk.GetChunkAndPixel(1, 1, out _, out _);
        server.chunks[0] = new CanvasServer.Chunk(0, 0, 50, 60);
        server.chunks.RemoveAt(1);
        Sync(20);
        var chunk = Object.FindObjectsOfType<CanvasChunk>().Single();
        // The implicit bool conversion is false once the old chunk has been destroyed.
        Assert.False(old);
        Assert.Equal((0, 0, 50, 60), (chunk.ox, chunk.oy, chunk.texture.width, chunk.texture.height));
    }

    [Fact]
    public void ConfirmPaintsThePixelUnderTheCrosshairAndStartsTheCooldown()
    {
        Launch();
        var confirm = GameObject.Find("ConfirmButton");
        Player.Do("tap Palette_Color_Item_6");
        Player.Do("tap ConfirmButton");
        Sync();
        Assert.Equal("(50, 50, 6)", server.chunks[0].history.Single().ToString());
        Assert.Equal(Colour(6), CanvasChunk.GetChunkAndPixel(50, 50, out _, out _).texture.GetPixel(50, 50));
        Assert.True(Timer.Instance.isBlocked);
        Assert.False(confirm.activeSelf);
        // With no cooldown left, a single frame brings the confirm button back.
        Timer.Instance.secondsToBlockInput = 0;
        Frames(1);
        Assert.True(confirm.activeSelf);
    }

    [Fact]
    public void TheArtIsPaintedAtTheCrosshairInTheNearestPaletteColoursAndLeavesThePaletteAsItWas()
    {
        Launch();
        var palette = (Color[])Palette.Instance.paletteColors.Clone();
        var art = Object.FindObjectOfType<CreatePredefinedArt>();
        art.eaicon = new Texture2D(2, 2);
        art.eaicon.SetPixel(0, 0, new Color(0, 0.5f, 1));
        art.eaicon.SetPixel(1, 0, new Color(0, 0, 0.92f));
        art.eaicon.SetPixel(0, 1, new Color(0.9f, 0, 0));
        art.eaicon.SetPixel(1, 1, new Color(1, 1, 1));
        var crosshair = Camera.main.transform.localPosition;
        Camera.main.transform.localPosition = new Vector3(-5, 50, -10);
        Player.Do("tap Draw Ea Icon");
        Frames(30);
        Camera.main.transform.localPosition = crosshair;
        // Syncs up to 30 times, stopping as soon as all four pixels have reached the server.
        for (int i = 0; i < 30 && server.chunks[0].history.Count < 4; i++) Sync(1);
        // Texture row 0 lands on canvas row 50 and row 1 on row 49, so texture rows run down the
        // canvas.
        Assert.Equal("(50, 50, 13) (51, 50, 14) (50, 49, 6) (51, 49, 1)", string.Join(" ", server.chunks[0].history));
        Assert.Equal(palette, Palette.Instance.paletteColors);
    }
}
