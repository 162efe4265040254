// Stand-in for the Unity engine: plain objects, components and a transform tree, only the members
// that the plug-in, the replacements and the example call. Nothing is rendered or simulated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object exists) => exists != null && !exists.destroyed;

        // Copies a GameObject with its children under the given parent; the stand-in keeps the name.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var copy = new GameObject(original.name);
            // Only child GameObjects are copied, without their components, where Unity's
            // Instantiate clones every component of the original and its children.
            foreach (Transform child in (original as GameObject).transform)
                Instantiate(child.gameObject, copy.transform);
            copy.transform.parent = parent;
            return copy as T;
        }

        // Done at once here, where Unity waits for the end of the frame.
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            // Unity also destroys a GameObject's children; here only the object itself is marked
            // destroyed and detached from its parent.
            if (obj is GameObject gameObject) gameObject.transform.parent = null;
            if (obj is Component component) component.gameObject.components.Remove(component);
        }

        internal static T Blank<T>(string name) where T : Object
        {
            var blank = (T)Activator.CreateInstance(typeof(T));
            blank.name = name;
            return blank;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        /// <summary>
        /// Unity names an object made this way "New Game Object"; this stub leaves the name empty.
        /// </summary>
        public GameObject() : this("")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// includeInactive is ignored, as the stub has no active state, so all matches below are
        /// returned.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            components.OfType<T>().Concat(transform.children.SelectMany(child =>
                child.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();

        // Calls the named method on every MonoBehaviour of this object, as Unity calls Start.
        public void SendMessage(string methodName)
        {
            // A missing method is skipped silently, where Unity's SendMessage by default logs an
            // error when nothing receives it.
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
                behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public |
                                                          BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
    }

    public class ScriptableObject : Object
    {
        // Runs the new object's Awake, as Unity does.
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var instance = Blank<T>("");
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(instance, null);
            return instance;
        }
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        /// <summary>
        /// Unity's Material needs a shader or material to construct; here none is needed and shader
        /// starts null.
        /// </summary>
        public Shader shader { get; set; }
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class AnimationCurve
    {
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    // Reads the placeholder bundle: one asset path a line. Each listed path gives one blank asset,
    // the same object on every load; a path not listed gives null.
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            using (var reader = new StreamReader(stream))
                for (var path = reader.ReadLine(); path != null; path = reader.ReadLine())
                    bundle.assets[path] = null;
            loaded.Add(bundle);
            return bundle;
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => loaded;

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!assets.TryGetValue(name, out var asset)) return null;
            if (asset == null)
                assets[name] = asset = Blank<T>(Path.GetFileNameWithoutExtension(name.Replace('\\', '/')));
            return asset as T;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    // The game's own assets by key: one blank asset per key, named by it.
    public static class Addressables
    {
        private static readonly Dictionary<object, Object> assets = new Dictionary<object, Object>();

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object
        {
            if (!assets.TryGetValue(key, out var asset)) assets[key] = asset = Object.Blank<T>(key.ToString());
            return new AsyncOperationHandle<T>((T)asset);
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<T>
    {
        internal AsyncOperationHandle(T result)
        {
            Result = result;
        }

        public T Result { get; }

        public T WaitForCompletion() => Result;
    }
}
