// Working replacement for the dynamic-skins library, written from the plug-in's calls: it keeps the
// parts of each skin and attaches them, with their DynamicBone settings, whenever that skin is applied.
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using RoR2;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RuneFoxMods.DynamicSkins
{
    // One part of a skin: a prefab of the bundle, put under a bone of the body's model.
    public class Modification
    {
        public string prefabPath;
        public string boneName;
        public string bodyName;
        public string skinNameToken;
        public int number;
        public bool flag; // no caller names what it means; kept as given
        public AssetBundle assetBundle;
        public DynamicBoneData dynamicBoneData;

        public Modification(string prefabPath, string boneName, string bodyName, string skinNameToken, int number,
            bool flag, AssetBundle assetBundle)
        {
            this.prefabPath = prefabPath;
            this.boneName = boneName;
            this.bodyName = bodyName;
            this.skinNameToken = skinNameToken;
            this.number = number;
            this.flag = flag;
            this.assetBundle = assetBundle;
        }
    }

    public class DynamicBoneData
    {
        public string boneName;
        public float damping;
        public AnimationCurve dampingDistribution;
        public float elasticity;
        public AnimationCurve elasticityDistribution;
        public float stiffness;
        public AnimationCurve stiffnessDistribution;
        public float inert;
        public AnimationCurve inertDistribution;
        public float radius;
        public AnimationCurve radiusDistribution;
        public float endLength;
        public Vector3 endOffset;
        public Vector3 gravity;
        public Vector3 force;
        public List<DynamicBoneColliderData> colliders;
        public List<string> exclusions;
        public DynamicBone.FreezeAxis freezeAxis;

        public DynamicBoneData(string boneName, float damping, AnimationCurve dampingDistribution, float elasticity,
            AnimationCurve elasticityDistribution, float stiffness, AnimationCurve stiffnessDistribution, float inert,
            AnimationCurve inertDistribution, float radius, AnimationCurve radiusDistribution, float endLength,
            Vector3 endOffset, Vector3 gravity, Vector3 force, List<DynamicBoneColliderData> colliders,
            List<string> exclusions, DynamicBone.FreezeAxis freezeAxis)
        {
            this.boneName = boneName;
            this.damping = damping;
            this.dampingDistribution = dampingDistribution;
            this.elasticity = elasticity;
            this.elasticityDistribution = elasticityDistribution;
            this.stiffness = stiffness;
            this.stiffnessDistribution = stiffnessDistribution;
            this.inert = inert;
            this.inertDistribution = inertDistribution;
            this.radius = radius;
            this.radiusDistribution = radiusDistribution;
            this.endLength = endLength;
            this.endOffset = endOffset;
            this.gravity = gravity;
            this.force = force;
            this.colliders = colliders;
            this.exclusions = exclusions;
            this.freezeAxis = freezeAxis;
        }
    }

    public class DynamicBoneColliderData
    {
        public string boneName;
        public DynamicBoneCollider.Direction direction;
        public Vector3 center;
        public DynamicBoneCollider.Bound bound;
        public float radius;
        public float height;

        public DynamicBoneColliderData(string boneName, DynamicBoneCollider.Direction direction, Vector3 center,
            DynamicBoneCollider.Bound bound, float radius, float height)
        {
            this.boneName = boneName;
            this.direction = direction;
            this.center = center;
            this.bound = bound;
            this.radius = radius;
            this.height = height;
        }
    }

    public class DynamicSkinManager
    {
        public ManualLogSource InstanceLogger;

        private readonly Dictionary<string, Dictionary<int, Modification>> modifications =
            new Dictionary<string, Dictionary<int, Modification>>();
        private readonly HashSet<SkinDef> skinDefs = new HashSet<SkinDef>();
        private readonly Dictionary<GameObject, List<Object>> attached = new Dictionary<GameObject, List<Object>>();

        public void AddModification(string skinNameToken, int number, Modification modification)
        {
            if (!modifications.TryGetValue(skinNameToken, out var parts))
                modifications[skinNameToken] = parts = new Dictionary<int, Modification>();
            parts[number] = modification;
        }

        public void AddSkinDef(SkinDef skinDef)
        {
            skinDefs.Add(skinDef);
        }

        // Hooked on SkinDef.Apply: applies the skin, takes off the parts attached to the model before,
        // and attaches the parts of the skin where it is one of the added skins.
        public void SkinDefApply(Action<SkinDef, GameObject> orig, SkinDef self, GameObject model)
        {
            orig(self, model);
            if (attached.TryGetValue(model, out var previous)) previous.ForEach(Object.Destroy);
            var added = attached[model] = new List<Object>();
            if (!skinDefs.Contains(self) || !modifications.TryGetValue(self.nameToken, out var parts)) return;
            foreach (var modification in parts.Values)
            {
                var bone = FindBone(model.transform, modification.boneName);
                var prefab = modification.assetBundle.LoadAsset<GameObject>(modification.prefabPath);
                if (!bone || !prefab)
                {
                    InstanceLogger.LogWarning("Skipped \"" + modification.prefabPath + "\": " +
                                              (bone ? "prefab" : "bone \"" + modification.boneName + "\"") + " not found");
                    continue;
                }
                var part = Object.Instantiate(prefab, bone);
                added.Add(part);
                var data = modification.dynamicBoneData;
                var dynamicBone = part.AddComponent<DynamicBone>();
                dynamicBone.root = FindBone(part.transform, data.boneName);
                dynamicBone.damping = data.damping;
                dynamicBone.dampingDistribution = data.dampingDistribution;
                dynamicBone.elasticity = data.elasticity;
                dynamicBone.elasticityDistribution = data.elasticityDistribution;
                dynamicBone.stiffness = data.stiffness;
                dynamicBone.stiffnessDistribution = data.stiffnessDistribution;
                dynamicBone.inert = data.inert;
                dynamicBone.inertDistribution = data.inertDistribution;
                dynamicBone.radius = data.radius;
                dynamicBone.radiusDistribution = data.radiusDistribution;
                dynamicBone.endLength = data.endLength;
                dynamicBone.endOffset = data.endOffset;
                dynamicBone.gravity = data.gravity;
                dynamicBone.force = data.force;
                dynamicBone.exclusions = data.exclusions.Select(name => FindBone(part.transform, name)).ToList();
                dynamicBone.freezeAxis = data.freezeAxis;
                foreach (var colliderData in data.colliders)
                {
                    var colliderBone = FindBone(model.transform, colliderData.boneName);
                    if (!colliderBone)
                    {
                        InstanceLogger.LogWarning("Skipped a collider of \"" + modification.prefabPath + "\": bone \"" +
                                                  colliderData.boneName + "\" not found");
                        continue;
                    }
                    var collider = colliderBone.gameObject.AddComponent<DynamicBoneCollider>();
                    collider.direction = colliderData.direction;
                    collider.center = colliderData.center;
                    collider.bound = colliderData.bound;
                    collider.radius = colliderData.radius;
                    collider.height = colliderData.height;
                    dynamicBone.colliders.Add(collider);
                    added.Add(collider);
                }
            }
        }

        // The transform of that name among the given one and all below it, or null.
        private static Transform FindBone(Transform transform, string boneName)
        {
            if (transform.name == boneName) return transform;
            foreach (Transform child in transform)
            {
                var bone = FindBone(child, boneName);
                if (bone) return bone;
            }
            return null;
        }
    }
}
