// Stand-in for the Unity engine (namespace UnityEngine): game objects, components, behaviours and the
// frame that calls them, input, PlayerPrefs and the few services the game's scripts use. There is no
// renderer, speaker or browser here: sounds, URLs and screenshots print one line saying what happened.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original)
        {
            // Unity names the copy with a "(Clone)" suffix and runs Awake on its behaviours during
            // Instantiate; this stub keeps the original name and runs Awake only after a scene
            // load.
            GameObject copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                copy.Attach(component.Clone());
            }
            foreach (Transform child in original.transform)
            {
                Instantiate(child.gameObject).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>Takes a game object and its children out of the scene.</summary>
        public static void Destroy(Object obj)
        {
            // Unity delays destruction to the end of the frame and also destroys single
            // components; here the object leaves the live list at once, and a non-GameObject
            // argument fails the cast.
            GameObject gameObject = (GameObject)obj;
            GameObject.live.Remove(gameObject);
            foreach (Transform child in gameObject.transform)
            {
                Destroy(child.gameObject);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }

        /// <summary>The components of type T on the active objects of the scene and the kept ones.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return GameObject.live.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<RectTransform>();
            live.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool inScene => live.Contains(this);
        internal GameObject root => transform.parent == null ? this : transform.parent.gameObject.root;

        public static GameObject Find(string name)
        {
            return live.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>For the host: makes this object an asset, such as a prefab, that is not in the scene.</summary>
        public GameObject AsPrefab()
        {
            Destroy(this);
            return this;
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Attach(new T());
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>The object itself first, then its children, depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            // Inactive children are searched here, unlike Unity's GetComponentInChildren, which by
            // default skips inactive objects.
            T found = GetComponent<T>();
            foreach (Transform child in transform)
            {
                if (found == null)
                {
                    found = child.gameObject.GetComponentInChildren<T>();
                }
            }
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        internal virtual Component Clone()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    /// <summary>
    /// Awake, Start and Update are the behaviour's own methods, private or public, found by name as
    /// Unity finds them.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        internal void Call(string method)
        {
            try
            {
                GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }

    /// <summary>For the host: runs the frames, as the Unity player does.</summary>
    public static class Player
    {
        /// <summary>
        /// Every live, active behaviour gets Start before its first Update, then Update; then a
        /// pending scene change happens. Returns whether a scene was loaded.
        /// </summary>
        public static bool Frame()
        {
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                if (behaviour.gameObject.inScene)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.gameObject.inScene && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.Call("Update");
                }
            }
            Input.keysLastFrame = new HashSet<KeyCode>(Input.heldKeys);
            return SceneManager.LoadPendingScene();
        }

        internal static void Awake()
        {
            foreach (MonoBehaviour behaviour in GameObject.live.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()))
            {
                // Unlike Unity, which delays Awake until an inactive object is first activated,
                // this calls Awake on inactive objects too.
                if (!behaviour.awoken && behaviour.gameObject.inScene)
                {
                    behaviour.awoken = true;
                    behaviour.Call("Awake");
                }
            }
        }
    }

    public static class Debug
    {
        /// <summary>
        /// This is always true here; in Unity it is true only in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>Kept in a small file in the working directory, so that it outlives a restart.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Unity keeps PlayerPrefs in platform storage and writes them out on quit or
        /// PlayerPrefs.Save; this stub rewrites the whole file on every set or delete.
        /// </summary>
        private const string FileName = "PlayerPrefs.txt";

        private static Dictionary<string, string> Load()
        {
            return File.Exists(FileName) ? File.ReadAllLines(FileName).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        }

        private static void Save(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            prefs.Remove(key);
            if (value != null)
            {
                prefs.Add(key, value);
            }
            File.WriteAllLines(FileName, prefs.Select(p => p.Key + "\t" + p.Value));
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Load().TryGetValue(key, out string value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Load().TryGetValue(key, out string value) && int.TryParse(value, out int i) ? i : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Save(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetInt(string key, int value)
        {
            Save(key, value.ToString());
        }

        public static void DeleteKey(string key)
        {
            Save(key, null);
        }
    }

    public enum KeyCode { Escape, F1 }

    public struct Touch
    {
        public Vector2 position;
    }

    /// <summary>The host sets the held keys and the touches for a frame.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keysLastFrame = new HashSet<KeyCode>();
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;

        public static bool GetKey(KeyCode key)
        {
            return heldKeys.Contains(key);
        }

        /// <summary>True only on the frame that the key goes down.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return heldKeys.Contains(key) && !keysLastFrame.Contains(key);
        }
    }

    public record struct Vector2(float x, float y)
    {
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => new Vector3(0, 0, 0);
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color white => new Color(1, 1, 1, 1);
        public static Color yellow => new Color(1, 0.92f, 0.016f, 1);
        public static Color red => new Color(1, 0, 0, 1);
    }

    /// <summary>A 1080x1920 phone unless the host sets another size.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public void Play()
        {
            Console.WriteLine("(sound) " + clip?.name);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Console.WriteLine("(sound) " + clip?.name);
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            Console.WriteLine("(browser opens) " + url);
        }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes a blank placeholder file of that name.</summary>
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(filename, new byte[0]);
            Console.WriteLine("(screenshot saved) " + filename);
        }
    }
}
