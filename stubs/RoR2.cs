// Stand-in for the game's code (namespace RoR2): the skin, body and language types that the plug-in
// and the example call, and the call by which the game fills the body catalog.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    public class SkinDef : ScriptableObject
    {
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;

        // The game's own Awake work is not rebuilt; Unity calls it from CreateInstance.
        private void Awake()
        {
        }

        // Puts each renderer info's material and each replacement mesh onto its renderer.
        public void Apply(GameObject modelObject)
        {
            foreach (var rendererInfo in rendererInfos)
                rendererInfo.renderer.sharedMaterial = rendererInfo.defaultMaterial;
            foreach (var meshReplacement in meshReplacements)
                ((SkinnedMeshRenderer)meshReplacement.renderer).sharedMesh = meshReplacement.mesh;
        }

        public struct GameObjectActivation
        {
        }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct MinionSkinReplacement
        {
        }

        public struct ProjectileGhostReplacement
        {
        }
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }
    }

    public class UnlockableDef : ScriptableObject
    {
        public string cachedName;
    }

    public enum BodyIndex
    {
        None = -1
    }

    // Runs what it was given once it is made available, and at once after that.
    public class ResourceAvailability
    {
        private Action onAvailable;
        private bool available;

        public void CallWhenAvailable(Action callback)
        {
            if (available) callback();
            else onAvailable += callback;
        }

        public void MakeAvailable()
        {
            if (available) return;
            available = true;
            onAvailable?.Invoke();
            onAvailable = null;
        }
    }

    public static class BodyCatalog
    {
        private static GameObject[] bodyPrefabs = new GameObject[0];
        public static readonly ResourceAvailability availability = new ResourceAvailability();
        public static SkinDef[][] skins = new SkinDef[0][];

        // The game's load of its bodies: each body's skins come from its model's skin controller.
        public static void SetBodyPrefabs(GameObject[] newBodyPrefabs)
        {
            bodyPrefabs = newBodyPrefabs;
            skins = bodyPrefabs.Select(body => body.GetComponent<ModelLocator>()?.modelTransform?.gameObject
                .GetComponent<ModelSkinController>()?.skins ?? new SkinDef[0]).ToArray();
            availability.MakeAvailable();
        }

        public static GameObject FindBodyPrefab(string bodyName) => bodyPrefabs.FirstOrDefault(body => body.name == bodyName);

        public static BodyIndex FindBodyIndex(GameObject bodyPrefab) => (BodyIndex)Array.IndexOf(bodyPrefabs, bodyPrefab);
    }

    public class Language
    {
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        // Loads the language afresh; its files are not rebuilt, so it starts with no strings.
        public void LoadStrings()
        {
            strings.Clear();
        }

        public void SetStringByToken(string token, string localizedString)
        {
            strings[token] = localizedString;
        }

        public string GetLocalizedStringByToken(string token) =>
            strings.TryGetValue(token, out var localizedString) ? localizedString : token;
    }
}

namespace RoR2.ContentManagement
{
    public static class ContentManager
    {
        public static UnlockableDef[] unlockableDefs = new UnlockableDef[0];
    }
}
