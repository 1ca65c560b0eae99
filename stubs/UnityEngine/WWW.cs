// Stand-in for UnityEngine.WWW: a real HTTP GET through System.Net.Http, started by the constructor and
// run on a Task. isDone reads whether the Task has finished. While the request is out, the first read of
// isDone in a frame gives it up to one frame's worth of real time, so the game's clock (which the loop may
// step faster than real time) never outruns the network: a 10 s wait in game time is at least 10 s here.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
    public class WWW : CustomYieldInstruction, IDisposable {
        static readonly HttpClient client = new HttpClient();

        class Result {
            public byte[] bytes;
            public string error;
        }

        readonly Task<Result> request;
        int waitedFrame = -1;

        public WWW(string url) {
            this.url = url;
            request = Get(url);
        }

        public string url { get; private set; }

        public bool isDone {
            get {
                if (!request.IsCompleted && waitedFrame != Time.frameCount) {
                    waitedFrame = Time.frameCount;
                    request.Wait(TimeSpan.FromSeconds(EngineLoop.frameTime));
                }
                return request.IsCompleted;
            }
        }

        public float progress { get { return isDone ? 1f : 0f; } }

        public override bool keepWaiting { get { return !isDone; } }

        // Null when the request succeeded; the status line ("404 Not Found") or the failure otherwise.
        public string error { get { return isDone ? request.Result.error : null; } }

        public byte[] bytes { get { return isDone ? request.Result.bytes : new byte[0]; } }

        public string text { get { return isDone ? Encoding.UTF8.GetString(request.Result.bytes) : ""; } }

        // Gives the texture the size of the downloaded PNG or JPEG image.
        public void LoadImageIntoTexture(Texture2D texture) {
            if (texture != null) texture.LoadImage(bytes);
        }

        public void Dispose() { }

        static async Task<Result> Get(string url) {
            Result r = new Result { bytes = new byte[0] };
            try {
                using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false)) {
                    r.bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) r.error = (int) response.StatusCode + " " + response.ReasonPhrase;
                }
            } catch (Exception e) {
                r.error = e is AggregateException a && a.InnerException != null ? a.InnerException.Message : e.Message;
            }
            return r;
        }
    }
}
