// Stand-in for Unity's engine (UnityEngine), which can't be had here: the plain members that src/ and the start
// call, and EngineLoop, the host's frame loop. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed;

    public static implicit operator bool(Object o) => o != null && !o.destroyed;

    /// <summary>
    /// The clone here drops its children, as Transform.CloneTo starts an empty child list; Unity's
    /// Instantiate copies the whole hierarchy.
    /// </summary>
    public static GameObject Instantiate(GameObject original) => original.Clone();

    /// <summary>
    /// Only GameObjects are destroyed here, and at once; Unity also destroys a component passed to
    /// it and delays destruction until the end of the frame.
    /// </summary>
    public static void Destroy(Object o) => (o as GameObject)?.Kill();

    public static T FindObjectOfType<T>() where T : Object => EngineLoop.Live().OfType<T>().FirstOrDefault();
}

public class GameObject : Object
{
    internal static List<GameObject> all = new List<GameObject>();
    internal List<Component> components = new List<Component>();
    public string tag = "Untagged";
    public bool activeSelf { get; private set; } = true;
    // Every object carries a RectTransform, so that GetComponent<RectTransform>() finds it.
    public Transform transform { get; private set; }

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<RectTransform>();
        all.Add(this);
    }

    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Deactivation sends no OnDisable here, unlike Unity.
    /// </summary>
    public void SetActive(bool value)
    {
        var was = activeInHierarchy;
        activeSelf = value;
        if (!was && activeInHierarchy) Enable(this);
    }

    static void Enable(GameObject g)
    {
        foreach (var c in g.components.ToArray()) c.Send("OnEnable");
        foreach (Transform t in g.transform) if (t.gameObject.activeSelf) Enable(t.gameObject);
    }

    /// <summary>
    /// Only OnEnable is sent here; Unity calls Awake first.
    /// </summary>
    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        if (transform != null && activeInHierarchy) c.Send("OnEnable");
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// Any tag string is accepted here; Unity throws when the tag is not defined in the project.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

    internal GameObject Clone()
    {
        var g = new GameObject(name + "(Clone)") { tag = tag, activeSelf = activeSelf };
        g.components = components.Select(c => c.CloneTo(g)).ToList();
        g.transform = (Transform)g.components[0];
        if (g.activeSelf) Enable(g);
        return g;
    }

    internal void Kill()
    {
        destroyed = true;
        activeSelf = false;
        all.Remove(this);
        transform.SetParent(null);
        foreach (Transform t in transform) t.gameObject.Kill();
    }
}

public class Component : Object
{
    public GameObject gameObject;
    internal bool started;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    // Calls a message method (Start, Update, OnEnable) by reflection, private or public, as the engine does.
    internal void Send(string message) =>
        GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);

    internal virtual Component CloneTo(GameObject g)
    {
        var c = (Component)MemberwiseClone();
        c.gameObject = g;
        c.started = false;
        return c;
    }
}

public class MonoBehaviour : Component
{
    public void StartCoroutine(IEnumerator routine) => EngineLoop.Run(routine);
}

public class Transform : Component, IEnumerable
{
    public Transform parent;
    List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Vector3 localScale = new Vector3(1, 1, 1);

    public void SetParent(Transform p)
    {
        parent?.children.Remove(this);
        parent = p;
        p?.children.Add(this);
    }

    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

    internal override Component CloneTo(GameObject g)
    {
        var t = (Transform)base.CloneTo(g);
        t.parent = null;
        t.children = new List<Transform>();
        return t;
    }
}

public class RectTransform : Transform
{
    public Vector2 sizeDelta;
}

// The host's part: one call runs one frame; Restart clears the scene as when the game starts again.
public static class EngineLoop
{
    internal static float now;
    static List<IEnumerator> routines = new List<IEnumerator>();

    internal static Component[] Live() => GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToArray();

    // Runs Start, Update and the waiting coroutines once; true while coroutines are still pending.
    public static bool Frame()
    {
        foreach (var c in Live())
            if (!c.started && c.gameObject.activeInHierarchy)
            {
                c.started = true;
                c.Send("Start");
            }
        foreach (var c in Live()) c.Send("Update");
        now += 0.1f;
        foreach (var r in routines.ToArray())
            if (!(r.Current is WaitForSeconds w) || w.until <= now)
            {
                routines.Remove(r);
                Run(r);
            }
        return routines.Count > 0;
    }

    internal static void Run(IEnumerator routine)
    {
        if (routine.MoveNext()) routines.Add(routine);
    }

    // Drops every object and coroutine and reads PlayerPrefs back from persistentDataPath.
    public static void Restart()
    {
        GameObject.all.Clear();
        routines.Clear();
        PlayerPrefs.prefs = null;
    }
}

public class WaitForSeconds
{
    internal float until;
    public WaitForSeconds(float seconds) => until = EngineLoop.now + seconds;
}

public class ExecuteInEditMode : Attribute { }

public record struct Vector2(float x, float y);

public record struct Vector3(float x, float y, float z);

public record struct Color(float r, float g, float b, float a);

public record struct Color32(byte r, byte g, byte b, byte a)
{
    public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
}

public record struct Rect(float x, float y, float width, float height);

public enum TextureFormat { ARGB32 }

public enum SystemLanguage { English, Russian, Unknown }

// Keeps the image's bytes; they are not decoded, as nothing is rendered.
public class Texture2D : Object
{
    public int width, height;
    public TextureFormat format;
    public byte[] bytes;

    public Texture2D(int width, int height, TextureFormat format, bool mipChain) => (this.width, this.height, this.format) = (width, height, format);

    public bool LoadImage(byte[] data)
    {
        bytes = data;
        return data.Length > 0;
    }
}

public class Sprite : Object
{
    public Texture2D texture;

    /// <summary>
    /// The rect and pivot are ignored here.
    /// </summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
}

public class TextAsset : Object
{
    public string text;
}

public class AudioClip : Object { }

// Prints the clip it would play: there is no speaker.
public class AudioSource : Component
{
    public void PlayOneShot(AudioClip clip) => Console.WriteLine("Sound: " + clip.name);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
}

// Files under the build output's Resources/, by path without extension.
public static class Resources
{
    public static Object Load(string path)
    {
        var file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path)), Path.GetFileName(path) + ".*").FirstOrDefault();
        if (file == null) return null;
        var name = Path.GetFileNameWithoutExtension(file);
        if (!file.EndsWith(".png") && !file.EndsWith(".jpg")) return new TextAsset { name = name, text = File.ReadAllText(file) };
        var texture = new Texture2D(0, 0, TextureFormat.ARGB32, false) { name = name, bytes = File.ReadAllBytes(file) };
        return Sprite.Create(texture, new Rect(), new Vector2());
    }

    public static T Load<T>(string path) where T : Object => Load(path) as T;

    /// <summary>
    /// Does nothing here, unlike Unity, which unloads assets that are no longer referenced.
    /// </summary>
    public static void UnloadUnusedAssets() { }
}

public static class JsonUtility
{
    public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
}

// Kept in memory; Save writes them to persistentDataPath, read back when the game starts again.
public static class PlayerPrefs
{
    internal static Dictionary<string, object> prefs;
    static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
    static Dictionary<string, object> Prefs => prefs ??= File.Exists(FilePath)
        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
        : new Dictionary<string, object>();

    public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue;
    public static void SetInt(string key, int value) => Prefs[key] = (long)value;
    public static string GetString(string key) => Prefs.TryGetValue(key, out var v) && v is string s ? s : "";
    public static void SetString(string key, string value) => Prefs[key] = value;
    public static bool HasKey(string key) => Prefs.ContainsKey(key);
    public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs));
}

public static class Application
{
    // PERSISTENT_DATA_PATH, else a folder under the user's local application data.
    public static string persistentDataPath => Directory.CreateDirectory(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FactOrFiction")).FullName;

    public static SystemLanguage systemLanguage =>
        Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(" (")[0], out SystemLanguage language) ? language : SystemLanguage.Unknown;

    /// <summary>
    /// Prints the URL, where Unity opens it in a browser or the matching app.
    /// </summary>
    public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
}

// Fetches its http or file:// URL when created; no bytes and an error when the fetch fails, as with no network.
public class WWW : IDisposable
{
    public byte[] bytes;
    public string error;

    /// <summary>
    /// The fetch blocks the constructor here; Unity's WWW downloads in the background and is waited
    /// on by yielding it from a coroutine.
    /// </summary>
    public WWW(string url)
    {
        try
        {
            bytes = url.StartsWith("file://") ? File.ReadAllBytes(new Uri(url).LocalPath) : new HttpClient().GetByteArrayAsync(url).Result;
        }
        catch (Exception e)
        {
            Debug.LogWarning("WWW " + url + ": " + e.Message);
            bytes = new byte[0];
            error = e.Message;
        }
    }

    public void Dispose() => bytes = null;

    public Texture2D texture => new Texture2D(0, 0, TextureFormat.ARGB32, false) { bytes = bytes };
}
