// The host's part: builds CommandoBody as the game has it, starts the plug-in as BepInEx and Unity do,
// then plays the game's steps that reach the plug-in's jobs and prints what each one gave.
using System;
using System.Linq;
using Kunou;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            var body = CommandoBody();
            // The model is CommandoModel, the ModelLocator's target, not the body itself; skins
            // are applied to it and searched from it.
            var model = body.GetComponent<ModelLocator>().modelTransform.gameObject;

            // BepInEx puts the plug-in on a GameObject, and Unity calls its Start.
            var manager = new GameObject("BepInEx_Manager");
            manager.AddComponent<KunouPlugin>();
            manager.SendMessage("Start");
            // Single throws unless exactly one AssetBundle is loaded by now, and a path the bundle
            // does not list gives null, so material.name would then throw.
            var material = AssetBundle.GetAllLoadedAssetBundles().Single().LoadAsset<Material>("Assets/kunou/kunou.mat");
            // The stub's Addressables returns one object per key, so the comparison below is by
            // reference and holds only when the material's shader came from this key.
            var gameShader = Addressables.LoadAssetAsync<Shader>("RoR2/Base/Shaders/HGStandard.shader").WaitForCompletion();
            Console.WriteLine("Shader of " + material.name + ": " + material.shader?.name +
                              (material.shader == gameShader ? " (the game's)" : " (not the game's)"));

            // The game loads its bodies and makes the catalog available.
            BodyCatalog.SetBodyPrefabs(new[] { body });
            // FindBodyIndex is the body's position in the array set just above, here 0; a missing
            // body gives -1, and indexing with it throws.
            var skins = BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(body)];
            Console.WriteLine("CommandoBody skins: " + string.Join(", ", skins.Select(skin => skin.name)));
            // The catalog is read after SetBodyPrefabs ran its availability callbacks, so the last
            // entry is CommandoDefault itself unless the array gained a skin by then.
            var kunou = skins.Last();
            // FirstOrDefault on an empty struct array gives an entry with null fields, which ?.
            // prints as empty text; a null array would still throw.
            Console.WriteLine(kunou.name + ": token " + kunou.nameToken + ", base skin " + kunou.baseSkins?[0].name +
                              ", on " + kunou.rendererInfos.FirstOrDefault().renderer?.name + " material " +
                              kunou.rendererInfos.FirstOrDefault().defaultMaterial?.name + ", on " +
                              kunou.meshReplacements.FirstOrDefault().renderer?.name + " mesh " +
                              kunou.meshReplacements.FirstOrDefault().mesh?.name);

            var language = new Language();
            language.LoadStrings();
            // The stub's LoadStrings starts from no strings and a missing token reads back as
            // itself, so any text other than the token was set during or after this load.
            Console.WriteLine("NIX_SKIN_KUNOUSKIN_NAME reads: " + language.GetLocalizedStringByToken("NIX_SKIN_KUNOUSKIN_NAME"));

            kunou.Apply(model);
            PrintModel(kunou, model);
            // A DynamicBone's name is its GameObject's name; with no tailR under the model this is
            // null, and every ?. below prints empty text.
            var tailR = model.GetComponentsInChildren<DynamicBone>(true).FirstOrDefault(bone => bone.name == "tailR");
            var collider = tailR?.colliders.Single();
            Console.WriteLine("tailR: root " + tailR?.root?.name + ", damping " + tailR?.damping + ", elasticity " +
                              tailR?.elasticity + ", stiffness " + tailR?.stiffness + ", inert " + tailR?.inert +
                              ", radius " + tailR?.radius + ", freeze " + tailR?.freezeAxis + "; collider on " +
                              collider?.name + ": " + collider?.direction + ", centre " + collider?.center + ", " +
                              collider?.bound + ", radius " + collider?.radius + ", height " + collider?.height);
            // Index 0 is CommandoDefault; applying it after Kunou shows whether mesh6 regains the
            // commando material and mesh, and which parts remain.
            skins[0].Apply(model);
            PrintModel(skins[0], model);
        }

        // A body with a ModelLocator whose model holds a skin controller with the default skin,
        // seven renderers, and the bones pelvis and head.
        public static GameObject CommandoBody()
        {
            var body = new GameObject("CommandoBody");
            var model = Child("CommandoModel", body);
            body.AddComponent<ModelLocator>().modelTransform = model.transform;
            Child("head", Child("chest", Child("pelvis", model)));
            // Seven renderers so that index 6 exists; PrintModel finds mesh6 as the seventh
            // SkinnedMeshRenderer because the pelvis branch before them holds none.
            var renderers = Enumerable.Range(0, 7)
                .Select(i => Child("mesh" + i, model).AddComponent<SkinnedMeshRenderer>()).ToArray();
            var defaultSkin = ScriptableObject.CreateInstance<SkinDef>();
            defaultSkin.name = "CommandoDefault";
            defaultSkin.nameToken = "COMMANDO_DEFAULT_SKIN_NAME";
            defaultSkin.rootObject = model;
            defaultSkin.rendererInfos = new[]
            {
                new CharacterModel.RendererInfo { renderer = renderers[6], defaultMaterial = new Material { name = "commando" } }
            };
            defaultSkin.meshReplacements = new[]
            {
                new SkinDef.MeshReplacement { renderer = renderers[6], mesh = new Mesh { name = "commando" } }
            };
            // BodyCatalog reaches this array through ModelLocator.modelTransform, so the
            // controller must sit on the model object, not on the body.
            model.AddComponent<ModelSkinController>().skins = new[] { defaultSkin };
            return body;
        }

        private static GameObject Child(string name, GameObject parent)
        {
            var child = new GameObject(name);
            child.transform.parent = parent.transform;
            return child;
        }

        private static void PrintModel(SkinDef skin, GameObject model)
        {
            var renderer = model.GetComponentsInChildren<SkinnedMeshRenderer>(true)[6];
            var parts = model.GetComponentsInChildren<DynamicBone>(true);
            Console.WriteLine("After " + skin.name + ": " + renderer.name + " shows " + renderer.sharedMaterial?.name +
                              " / " + renderer.sharedMesh?.name + "; parts: " + (parts.Length == 0 ? "none" :
                                  string.Join(", ", parts.Select(part => part.transform.parent.name + "/" + part.name))));
        }
    }
}
