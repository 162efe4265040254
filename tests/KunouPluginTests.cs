/*
 * Checks that starting the plug-in gives its bundled material the game's standard shader and adds
 * a Kunou skin to the catalog's commando body. When the body or a part the skin needs is missing,
 * the skin is not added and a warning is logged. The skin's name also resolves on every language
 * load, and the skin attaches tail and ear bones once, which another skin removes. The static Game
 * class starts the plug-in a single time and holds the shared body and bundle, and tests run one
 * at a time because they swap the catalog's body prefabs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using Kunou;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // The plug-in's state is static, so it is started once, as in the example, and the catalog is
    // made available with the example's CommandoBody; a test that changes the catalog puts it back.
    public static class Game
    {
        /// <summary>
        /// Static field initializers run before the static constructor body, so this body already
        /// exists when it is put into the catalog below.
        /// </summary>
        public static readonly GameObject Body = Program.CommandoBody();
        public static readonly AssetBundle Bundle;

        static Game()
        {
            var manager = new GameObject("BepInEx_Manager");
            manager.AddComponent<KunouPlugin>();
            // Unity is not running a frame loop here, so Start is invoked by message on the added
            // component.
            manager.SendMessage("Start");
            // Single throws unless exactly one bundle is loaded, which ties the shared bundle to
            // the one the plug-in loaded.
            Bundle = AssetBundle.GetAllLoadedAssetBundles().Single();
            BodyCatalog.SetBodyPrefabs(new[] { Body });
        }

        /// <summary>
        /// Throws if the body has no ModelLocator, so callers pass bodies that still have one.
        /// </summary>
        public static GameObject Model(GameObject body) => body.GetComponent<ModelLocator>().modelTransform.gameObject;

        public static string Logged(Action action)
        {
            // The previous writer is kept so the finally block can restore it even when the action
            // throws; otherwise later tests would write into this buffer.
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }
    }

    public class KunouPluginTests
    {
        [Fact]
        public void StartGivesTheBundledMaterialTheGameShader()
        {
            Assert.Same(Addressables.LoadAssetAsync<Shader>("RoR2/Base/Shaders/HGStandard.shader").WaitForCompletion(),
                Game.Bundle.LoadAsset<Material>("Assets/kunou/kunou.mat").shader);
        }

        [Fact]
        public void AvailableCatalogGivesCommandoBodyKunouSkin()
        {
            var model = Game.Model(Game.Body);
            var skins = model.GetComponent<ModelSkinController>().skins;
            var renderer = model.GetComponentsInChildren<Renderer>(true)[6];
            var kunou = skins.Last();
            Assert.Equal(new[] { "CommandoDefault", "KunouSkin" }, skins.Select(skin => skin.name));
            // The catalog's entry for the body must hold the same skins as the model's controller.
            Assert.Equal(skins, BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(Game.Body)]);
            Assert.Equal(new[] { skins[0] }, kunou.baseSkins);
            Assert.Same(renderer, kunou.rendererInfos.Single().renderer);
            Assert.Same(Game.Bundle.LoadAsset<Material>("Assets/kunou/kunou.mat"), kunou.rendererInfos.Single().defaultMaterial);
            Assert.Same(renderer, kunou.meshReplacements.Single().renderer);
            Assert.Same(Game.Bundle.LoadAsset<Mesh>("Assets\\SkinMods\\Kunou\\Meshes\\kunou-dynamic.mesh"),
                kunou.meshReplacements.Single().mesh);
        }

        [Theory]
        [InlineData("CommandoBody", "because \"CommandoBody\" doesn't exist")]
        [InlineData("ModelLocator", "because it doesn't have \"ModelLocator\" component")]
        [InlineData("ModelSkinController", "because it doesn't have \"ModelSkinController\" component")]
        [InlineData("Renderer", "Field causing issue: Renderer Infos")]
        public void CatalogWithoutWhatTheSkinNeedsWarnsAndAddsNoSkin(string missing, string warning)
        {
            // The shared body is kept so the catalog can be pointed back at it once the check is
            // done.
            var commando = Game.Body;
            // A fresh body is damaged instead of the shared one, so other tests still see a
            // complete model.
            var body = Program.CommandoBody();
            var controller = Game.Model(body).GetComponent<ModelSkinController>();
            // Renaming the body is enough for the plug-in's lookup by name to miss it.
            if (missing == "CommandoBody") body.name = "OtherBody";
            if (missing == "ModelLocator") Object.Destroy(body.GetComponent<ModelLocator>());
            if (missing == "ModelSkinController") Object.Destroy(controller);
            if (missing == "Renderer") Object.Destroy(Game.Model(body).GetComponentsInChildren<Renderer>(true).Last());
            var catalogSkins = default(SkinDef[][]);
            var log = Game.Logged(delegate
            {
                BodyCatalog.SetBodyPrefabs(new[] { body });
                // The private static catalog hook is invoked through reflection, because the
                // catalog's own initialisation is not run here.
                typeof(KunouPlugin).GetMethod("BodyCatalogInit", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, null);
                // The skins are read before the catalog is restored, because restoring replaces
                // them.
                catalogSkins = BodyCatalog.skins;
                BodyCatalog.SetBodyPrefabs(new[] { commando });
            });
            Assert.Contains(warning, log);
            // The controller keeps only its default skin.
            Assert.Single(controller.skins);
            Assert.DoesNotContain(catalogSkins.SelectMany(skins => skins), skin => skin.name == "KunouSkin");
        }

        [Fact]
        public void EveryLanguageLoadNamesTheSkinKunou()
        {
            // Reading Game.Body runs the static constructor, so the plug-in is started before the
            // language loads its strings.
            Assert.NotNull(Game.Body);
            var language = new Language();
            language.LoadStrings();
            Assert.Equal("Kunou", language.GetLocalizedStringByToken("NIX_SKIN_KUNOUSKIN_NAME"));
            // Loading a second time checks that the name is still added after a reload, not just
            // on the first load.
            language.LoadStrings();
            Assert.Equal("Kunou", language.GetLocalizedStringByToken("NIX_SKIN_KUNOUSKIN_NAME"));
        }

        [Fact]
        public void KunouSkinAttachesTheTailsAndEarsOnceAndAnotherSkinTakesThemOff()
        {
            var model = Game.Model(Game.Body);
            var skins = model.GetComponent<ModelSkinController>().skins;
            // Applying the skin twice checks that no part is attached a second time.
            skins.Last().Apply(model);
            skins.Last().Apply(model);
            var parts = model.GetComponentsInChildren<DynamicBone>(true);
            Assert.Equal(
                new[] { "head/earsL", "head/earsR", "pelvis/tailL", "pelvis/tailLB", "pelvis/tailLM", "pelvis/tailR", "pelvis/tailRB", "pelvis/tailRM" },
                parts.Select(part => part.transform.parent.name + "/" + part.name).OrderBy(name => name, StringComparer.Ordinal));
            var tailR = parts.Single(part => part.name == "tailR");
            Assert.Same(tailR.transform, tailR.root);
            Assert.Equal(0.416f, tailR.damping);
            Assert.Equal("pelvis", tailR.colliders.Single().name);
            Assert.Equal(new Vector3(0f, -0.08f, 0f), tailR.colliders.Single().center);
            // Eight colliders match the eight parts, one each.
            Assert.Equal(8, model.GetComponentsInChildren<DynamicBoneCollider>(true).Length);

            // Applying the default skin must remove every part and collider the Kunou skin added.
            skins[0].Apply(model);
            Assert.Empty(model.GetComponentsInChildren<DynamicBone>(true));
            Assert.Empty(model.GetComponentsInChildren<DynamicBoneCollider>(true));
        }

        [Fact]
        public void PartWhoseBoneIsMissingIsSkippedWithAWarning()
        {
            var kunou = Game.Model(Game.Body).GetComponent<ModelSkinController>().skins.Last();
            // A new body is used, so the shared model keeps its head bone.
            var model = Game.Model(Program.CommandoBody());
            Object.Destroy(model.GetComponentsInChildren<Transform>(true).Single(bone => bone.name == "head").gameObject);
            var log = Game.Logged(() => kunou.Apply(model));
            Assert.Contains("Skipped \"earsL.prefab\": bone \"head\" not found", log);
            // Six parts remain: the eight minus the two ears whose bone was removed.
            Assert.Equal(6, model.GetComponentsInChildren<DynamicBone>(true).Length);
        }
    }
}
