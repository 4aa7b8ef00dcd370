// Stand-in for the rest of the Unity engine that the scripts use: time, random numbers, player
// prefs, application state, input, camera, audio, animator, colliders, resources, the web request
// and scene loading. Each member does what the engine does, plainly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float timeScale = 1f;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>An int from min up to max, max excluded.</summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);

        /// <summary>A float from min to max, both ends included.</summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Saved key/value strings, kept in the file the host names.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string file;

        public static void UseFile(string path)
        {
            file = path;
            values = path != null && File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();
        }

        public static string GetString(string key) => values.TryGetValue(key, out string v) ? v : "";

        public static void SetString(string key, string value) { values[key] = value; Save(); }

        public static void DeleteAll() { values.Clear(); Save(); }

        static void Save() { if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(values)); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public static class QualitySettings
    {
        public static int level = 2;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>The mouse, as the host sets it.</summary>
    public static class Input
    {
        static bool held;
        static int downFrame = -1;
        public static Vector3 mousePosition;

        public static void SetMouse(bool down, Vector3 position)
        {
            if (down && !held) downFrame = Engine.frameCount;
            held = down;
            mousePosition = position;
        }

        public static bool GetMouseButton(int button) => button == 0 && held;

        public static bool GetMouseButtonDown(int button) => button == 0 && held && downFrame == Engine.frameCount;
    }

    public class Camera : Behaviour
    {
        public const float pixelWidth = 1280, pixelHeight = 720;

        public static Camera main =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class Animator : Behaviour
    {
        public string state = "";
        public bool applyRootMotion;
        public void Play(string stateName) => state = stateName;
    }

    /// <summary>A sphere around the object's position.</summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
        public bool isTrigger;
        public bool enabled = true;
    }

    /// <summary>Walks on the ground plane y = 0.</summary>
    public class CharacterController : Collider
    {
        public bool isGrounded => transform.position.y <= 0.0001f;

        public void Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            if (p.y < 0) p.y = 0;
            transform.position = p;
        }
    }

    public class Sprite : Object { }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(Sprite)) return (T)Get("sprite:" + path, () => new Sprite { name = path });
            return Load(path) as T;
        }

        public static Object Load(string path) => Get("prefab:" + path, () =>
        {
            string file = Path.Combine(Engine.DataPath, "Resources", path + ".prefab");
            return File.Exists(file) ? Engine.Build(SceneFile.Read(file), true)[0] : null;
        });

        static Object Get(string key, Func<Object> make)
        {
            if (!loaded.TryGetValue(key, out Object o)) loaded[key] = o = make();
            return o;
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    /// <summary>A real HTTP POST of the form, sent when it is made.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public string text { get; private set; } = "";
        public string error { get; private set; }
        public bool isDone { get; private set; }

        public WWW(string url, WWWForm form)
        {
            try
            {
                using var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) };
                // a new connection each time: a kept-alive one stalls on delayed acknowledgements
                request.Headers.ConnectionClose = true;
                using HttpResponseMessage response = client.Send(request);
                using var reader = new StreamReader(response.Content.ReadAsStream());
                text = reader.ReadToEnd();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            isDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>At the end of the frame every scene object is destroyed and the scene is built again.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}
