// Stand-in for the Unity engine: what the plug-in calls, and Engine.RunFrame for the host's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NLayer;
using StbImageSharp;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new();
        internal static List<IEnumerator> coroutines = new();

        internal static void Send(Component component, string message)
        {
            component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
        }

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (IEnumerator routine in coroutines.ToArray().Where(r => !r.MoveNext()))
            {
                coroutines.Remove(routine);
            }
            foreach (Component component in objects.Where(o => o.Active).SelectMany(o => o.components).ToArray())
            {
                Send(component, "Update");
            }
            objects.RemoveAll(o => (o.life -= deltaTime) <= 0f);
        }
    }

    public class Object
    {
        internal float life = float.PositiveInfinity;

        public static void Destroy(Object obj, float t) => obj.life = t;
    }

    public class GameObject : Object
    {
        private readonly string name;
        private bool active = true;
        internal List<Component> components = new();
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        internal bool Active => active && (transform.parent == null || transform.parent.gameObject.Active);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Engine.Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value) => active = value;

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.Active);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                Engine.coroutines.Add(routine);
            }
        }
    }

    public class Transform : Component
    {
        internal Transform parent;

        public void SetParent(Transform parent, bool worldPositionStays) => this.parent = parent;
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, pivot, anchoredPosition, sizeDelta;
    }

    public class CanvasRenderer : Component
    {
    }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => default;
    }

    public record struct Rect(float x, float y, float width, float height);

    public struct Color
    {
        public float a;
    }

    public enum TextureFormat
    {
        RGBA32
    }

    public class Texture2D : Object
    {
        public int width, height;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class ImageConversion
    {
        /// <summary>
        /// Only the decoded size is kept here, unlike Unity, which also fills the texture with the
        /// decoded pixels.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            try
            {
                ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                tex.width = image.Width;
                tex.height = image.Height;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class Sprite : Object
    {
        public Rect rect;

        /// <summary>
        /// The texture and pivot are ignored in this stub, which keeps only the rect; Unity's
        /// sprite draws from that texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect };
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    public static class Random
    {
        public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume;

        /// <summary>
        /// Plays nothing in this stub, unlike Unity, which starts the source's clip.
        /// </summary>
        public void Play()
        {
        }
    }

    public enum AudioType
    {
        MPEG
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = new Color { a = 1f };
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            Error
        }

        private readonly string url;
        internal AudioClip clip;
        public Result result;

        internal UnityWebRequest(string url)
        {
            this.url = url;
        }

        /// <summary>
        /// Decodes the whole file at once and returns the request itself, unlike Unity, which
        /// returns an asynchronous operation that finishes later.
        /// </summary>
        public UnityWebRequest SendWebRequest()
        {
            try
            {
                using MpegFile mp3 = new MpegFile(new Uri(url).LocalPath);
                float[] buffer = new float[4096];
                long samples = 0;
                for (int read; (read = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0;)
                {
                    samples += read;
                }
                clip = new AudioClip { length = (float)samples / mp3.Channels / mp3.SampleRate };
                result = samples > 0 ? Result.Success : Result.Error;
            }
            catch (Exception)
            {
                result = Result.Error;
            }
            return this;
        }

        public void Dispose()
        {
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string url, AudioType audioType) => new UnityWebRequest(url);
    }

    public static class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest request) => request.clip;
    }
}
