// Stand-in for the Unity engine: UnityEngine.Networking's UnityWebRequest, as far as ChunkNetwork
// uses it. The PUT is real, sent through HttpClient; AsyncOperation is done when it has ended.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AsyncOperation
    {
        readonly Task task;
        public AsyncOperation(Task task) { this.task = task; }
        public bool isDone => task.IsCompleted;
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data;
    }

    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient();
        string url;
        byte[] body;
        public string error;
        public long responseCode;
        public DownloadHandler downloadHandler = new DownloadHandler();

        public static UnityWebRequest Put(string url, byte[] bodyData) => new UnityWebRequest { url = url, body = bodyData };

        public AsyncOperation Send() => new AsyncOperation(Put());

        async Task Put()
        {
            try
            {
                var response = await client.PutAsync(url, new ByteArrayContent(body));
                responseCode = (long)response.StatusCode;
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
