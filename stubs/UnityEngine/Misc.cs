// Stand-in for the game engine: audio, UI, web requests, the ad service and the Android bridge.
// The ad service and the Android bridge are not rebuilt: they print what they were asked to do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        float until = -1;
        /// <summary>
        /// No sound is made: this is true until the clip's length has passed on the scaled
        /// Time.time, ignoring pitch, unlike Unity, where playback runs on the audio clock whatever
        /// the timeScale.
        /// </summary>
        public bool isPlaying => Time.time < until;
        public void Play() { if (enabled) until = Time.time + (clip?.length ?? 0); }
        public void PlayOneShot(AudioClip c) { if (enabled) until = Math.Max(until, Time.time + (c?.length ?? 0)); }
    }

    public static class AudioListener
    {
        /// <summary>
        /// Only stored, since no sound plays here.
        /// </summary>
        public static bool pause { get; set; }
    }

    /// <summary>A form posted as url-encoded fields.</summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));
        public void AddField(string name, int value) => AddField(name, value.ToString());
    }

    /// <summary>Posts a real HTTP request through the standard proxy setting and waits for the answer.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public string text { get; } = string.Empty;
        public string error { get; }

        /// <summary>
        /// Blocks the caller until the answer or the ten-second timeout, unlike Unity, whose WWW
        /// runs in the background; error is an empty string on success here, where Unity gives
        /// null.
        /// </summary>
        public WWW(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = client.PostAsync(url, new FormUrlEncodedContent(form.fields)).GetAwaiter().GetResult();
                text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                error = response.IsSuccessStatusCode ? string.Empty : (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
        }
    }

    namespace UI
    {
        public class Graphic : Behaviour
        {
            public Color color = Color.white;
        }
        public class Text : Graphic
        {
            public string text = string.Empty;
        }
        public class Image : Graphic
        {
            public Sprite sprite;
        }
        public class RawImage : Graphic
        {
            public Texture texture;
        }
        public class Slider : Behaviour
        {
            public float value;
        }
        public class InputField : Behaviour
        {
            public string text = string.Empty;
        }
        public class Dropdown : Behaviour
        {
            public class OptionData
            {
                public string text;
                public OptionData(string text) { this.text = text; }
            }
            public List<OptionData> options = new List<OptionData>();
            public int value;
            public Text captionText;
            /// <summary>Closes the open option list; no list is drawn here.</summary>
            public void Hide() { }
        }
    }

    namespace EventSystems
    {
        public class EventSystem : Behaviour
        {
            public GameObject currentSelectedGameObject;
        }
    }

    namespace Advertisements
    {
        public enum ShowResult { Failed, Skipped, Finished }
        public class ShowOptions
        {
            public Action<ShowResult> resultCallback;
        }
        /// <summary>The ad service is not rebuilt: every placement is ready and every view finishes.</summary>
        public static class Advertisement
        {
            public static bool IsReady(string placementId) => true;
            public static void Show(string placementId) => Show(placementId, null);
            public static void Show(string placementId, ShowOptions options)
            {
                Console.WriteLine("Ad shown: " + placementId);
                options?.resultCallback?.Invoke(ShowResult.Finished);
            }
        }
    }

    /// <summary>The phone's Java bridge is not rebuilt: objects record their calls, and starting an
    /// activity prints the intent's action, type and extras.</summary>
    public class AndroidJavaObject
    {
        internal readonly string className;
        internal readonly List<(string method, object[] args)> calls = new List<(string, object[])>();
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            if (args.Length > 0) calls.Add(("new", args));
        }

        public T Call<T>(string method, params object[] args)
        {
            calls.Add((method, args));
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)this : default;
        }
        public void Call(string method, params object[] args)
        {
            calls.Add((method, args));
            if (method != "startActivity") return;
            AndroidJavaObject intent = (args[0] as AndroidJavaObject)?.calls.Select(c => c.args.FirstOrDefault()).OfType<AndroidJavaObject>().FirstOrDefault() ?? args[0] as AndroidJavaObject;
            Console.WriteLine("Share intent: " + string.Join(" ", intent.calls.Select(c => c.method + "(" + string.Join(", ", c.args.Select(Describe)) + ")")));
        }
        static string Describe(object a) => a is AndroidJavaObject o ? o.className + (o.calls.Count > 0 ? "[" + string.Join(",", o.calls.SelectMany(c => c.args).Select(Describe)) + "]" : "") : a?.ToString();

        public T GetStatic<T>(string field) =>
            typeof(T) == typeof(string) ? (T)(object)(className + "." + field) : (T)(object)new AndroidJavaObject(className + "." + field);
        public T CallStatic<T>(string method, params object[] args)
        {
            var result = new AndroidJavaObject(className + "." + method);
            result.calls.Add((method, args));
            return (T)(object)result;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SocialPlatforms
{
    // The level list names this namespace but calls nothing in it.
    internal static class Unused { }
}
