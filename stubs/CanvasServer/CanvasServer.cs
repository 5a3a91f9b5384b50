// Stand-in for the game's canvas server, which can't be had here: a console program that keeps
// each chunk's history of placed pixels in memory and answers ChunkNetwork's PUTs over the
// protocol in ../shared/PROJECT.md. Arguments: PORT (default 8080), then chunks as ox,oy,width,height.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

public class CanvasServer
{
    public class Chunk
    {
        public int ox, oy, width, height;
        /// <summary>The pixels placed on the chunk, in order.</summary>
        public List<(ushort x, ushort y, byte color)> history = new List<(ushort, ushort, byte)>();
        public Chunk(int ox, int oy, int width, int height) { this.ox = ox; this.oy = oy; this.width = width; this.height = height; }
    }

    public uint version = 0x01000001;
    public List<Chunk> chunks = new List<Chunk>();
    readonly HttpListener listener = new HttpListener();

    public CanvasServer(int port)
    {
        listener.Prefixes.Add("http://localhost:" + port + "/");
    }

    public static void Main(string[] args)
    {
        var server = new CanvasServer(args.Length > 0 ? int.Parse(args[0]) : 8080);
        foreach (var arg in args.Skip(1))
        {
            var v = arg.Split(',').Select(int.Parse).ToArray();
            server.chunks.Add(new Chunk(v[0], v[1], v[2], v[3]));
        }
        if (server.chunks.Count == 0)
        {
            server.chunks.Add(new Chunk(0, 0, 100, 100));
            server.chunks.Add(new Chunk(100, 0, 100, 100));
        }
        server.Start();
        Console.WriteLine("Canvas server listening on " + server.listener.Prefixes.First());
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        Task.Run(Serve);
    }

    public void Stop() => listener.Close();

    async Task Serve()
    {
        while (listener.IsListening)
        {
            var context = await listener.GetContextAsync();
            var request = new MemoryStream();
            context.Request.InputStream.CopyTo(request);
            try
            {
                var reply = Answer(request.ToArray());
                context.Response.OutputStream.Write(reply, 0, reply.Length);
            }
            catch (EndOfStreamException)
            {
                context.Response.StatusCode = 400;
            }
            context.Response.Close();
        }
    }

    /// <summary>
    /// Adds the request's pixel, if any, to its chunk, then lists every chunk with the pixels
    /// placed after the index that the client holds for it.
    /// </summary>
    byte[] Answer(byte[] request)
    {
        var reader = new BinaryReader(new MemoryStream(request));
        var reply = new MemoryStream();
        var writer = new BinaryWriter(reply);
        writer.Write(version);
        if (reader.ReadUInt32() != version)
        {
            return reply.ToArray();
        }
        var known = new Dictionary<(int, int), uint>();
        for (int n = reader.ReadUInt16(); n > 0; n--)
        {
            int ox = reader.ReadInt32();
            int oy = reader.ReadInt32();
            known[(ox, oy)] = reader.ReadUInt32();
        }
        if (reader.BaseStream.Position < request.Length)
        {
            int ox = reader.ReadInt32();
            int oy = reader.ReadInt32();
            ushort x = reader.ReadUInt16();
            ushort y = reader.ReadUInt16();
            byte color = reader.ReadByte();
            var chunk = chunks.Find(c => c.ox == ox && c.oy == oy && x < c.width && y < c.height);
            if (chunk != null)
            {
                chunk.history.Add((x, y, color));
                Console.WriteLine($"Pixel ({x}, {y}) of chunk ({ox}, {oy}) set to colour {color}");
            }
        }
        writer.Write((ushort)chunks.Count);
        using (var deflate = new BinaryWriter(new DeflateStream(reply, CompressionMode.Compress, true)))
        {
            foreach (var chunk in chunks)
            {
                known.TryGetValue((chunk.ox, chunk.oy), out uint from);
                if (from > chunk.history.Count)
                {
                    from = 0;
                }
                var changes = chunk.history.Skip((int)from).Take(ushort.MaxValue).ToList();
                deflate.Write(chunk.ox);
                deflate.Write(chunk.oy);
                deflate.Write((ushort)chunk.width);
                deflate.Write((ushort)chunk.height);
                deflate.Write((uint)(from + changes.Count));
                deflate.Write((ushort)changes.Count);
                foreach (var pixel in changes)
                {
                    deflate.Write(pixel.x);
                    deflate.Write(pixel.y);
                    deflate.Write(pixel.color);
                }
            }
        }
        return reply.ToArray();
    }
}
