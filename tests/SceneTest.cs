using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game's scene as the Player builds it, against the server stand-in in-process, from
/// empty prefs; what the game prints is kept for the assertions.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly CanvasServer server;
    protected readonly string url;
    protected readonly StringWriter output = new StringWriter();

    protected SceneTest()
    {
        EngineLoop.Reset();
        PlayerPrefs.DeleteAll();
        ChunkNetwork.waiting = false;
        ChunkNetwork.isReady = true;
        CameraController.OnTouchLifted_Listener = CameraController.OnPinchZoom_Listener = null;
        Palette.onColorSelected_Listener = null;
        int port = FreePort();
        url = "http://localhost:" + port + "/";
        server = new CanvasServer(port);
        server.chunks.Add(new CanvasServer.Chunk(0, 0, 100, 100));
        server.chunks.Add(new CanvasServer.Chunk(100, 0, 100, 100));
        server.Start();
        Console.SetOut(output);
        Console.SetError(output);
    }

    public void Dispose() => server.Stop();

    protected static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Builds the scene, with the tutorial done unless told otherwise, and waits for the first sync.</summary>
    protected void Launch(bool tutorialDone = true)
    {
        if (tutorialDone) TutorialManager.TutorialsCompleted = 4;
        Player.BuildScene(url);
        Sync();
    }

    /// <summary>A new scene on the same prefs, as when the app starts again.</summary>
    protected void Restart(bool tutorialDone = true)
    {
        EngineLoop.Reset();
        Launch(tutorialDone);
    }

    /// <summary>Runs a frame of that length, then frames until a refresh that it started has ended.</summary>
    protected void Sync(float seconds = 0.1f)
    {
        Player.Frame(seconds);
        for (int i = 0; !ChunkNetwork.isReady; i++)
        {
            Assert.True(i < 1000, "the refresh did not end");
            Thread.Sleep(5);
            Player.Frame(0);
        }
    }

    protected static void Frames(int count, float seconds = 0.1f)
    {
        for (int i = 0; i < count; i++) Player.Frame(seconds);
    }

    /// <summary>Takes a player's command and runs the frames that it needs.</summary>
    protected static void Do(string command)
    {
        Player.Do(command);
        Frames(3);
    }

    protected static string TextOf(string name) => GameObject.Find(name)?.GetComponent<Text>().text;
    protected static Color Colour(int index) => Palette.Instance.paletteColors[index];
}
