/*
 * Adds a custom skin to the game's CommandoBody and attaches extra physics-driven parts to it
 * through the DynamicSkins helper library. Start wires everything up in a fixed order: it
 * publishes the plugin instance, installs the SkinDef.Apply hook, loads the embedded asset bundle,
 * queues BodyCatalogInit for when the body catalog is ready, hooks language loading, swaps the
 * skin material's shader, and then builds and registers eight Modification objects. Once the
 * catalog is ready, BodyCatalogInit subscribes the skin-added handler and builds the SkinDef with
 * SkinDef.Awake suppressed. It then appends the SkinDef to the body's skin list and raises the
 * event that hands it to the shared DynamicSkinManager. Every stage shares the static assetBundle
 * and the static manager and extension instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using MonoMod.RuntimeDetour;
using MonoMod.RuntimeDetour.HookGen;
using RoR2;
using RoR2.ContentManagement;
using RuneFoxMods.DynamicSkins;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering;

namespace Kunou
{
    [BepInPlugin("com.Nix.Kunou", "Kunou", "1.0.0")]
    public class KunouPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Collects each bundle material whose shader ReplaceShaders has swapped; in this code,
        /// entries are only ever added.
        /// </summary>
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();
        /// <summary>
        /// Start assigns this before anything else, because DynamicSkinExtension.BeforeStart reads
        /// Instance.Logger and the skin-added event uses Instance as its sender.
        /// </summary>
        internal static KunouPlugin Instance { get; private set; }
        /// <summary>
        /// The null-conditional access yields null until Start has assigned Instance, so logging
        /// through it works only after that point.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource InstanceLogger => Instance?.Logger;

        public delegate void VoidDelegate();
        /// <summary>
        /// A single shared extension whose stage methods are chained onto the delegates below; it
        /// is static so the static catalog callbacks can reach it.
        /// </summary>
        private static DynamicSkinExtension _DynamicSkinExtension = new DynamicSkinExtension();
        /// <summary>
        /// The one manager that receives the SkinDef.Apply hook, the eight modifications and the
        /// new SkinDef; both the extension and onSkinAdded write into this instance.
        /// </summary>
        private static DynamicSkinManager _DynamicSkinManager = new DynamicSkinManager();
        /// <summary>
        /// Each of these four delegates is extended and then invoked inside its matching Before or
        /// After method, so the extension's step runs at that stage.
        /// </summary>
        private static VoidDelegate BeforeStartDelegate;
        private static VoidDelegate AfterStartDelegate;
        private static VoidDelegate BeforeBodyCatalogDelegate;
        private static VoidDelegate AfterBodyCatalogDelegate;

        /// <summary>
        /// Loaded once in Start from the embedded resource. ReplaceShaders, the skin fields and
        /// every Modification read from it, so it must be loaded before any of them run.
        /// </summary>
        private static AssetBundle assetBundle;
        /// <summary>
        /// BeforeBodyCatalogInit subscribes to this event and the end of
        /// AddCommandoBodyKunouSkinSkin raises it; BodyCatalogInit's call order makes sure the
        /// subscription comes first.
        /// </summary>
        private static event EventHandler<SkinAddedArgs> CommandoBodyKunouSkinSkinAddedEvent;

        /// <summary>
        /// Carries the newly built SkinDef and the body prefab it was added to, for subscribers of
        /// the skin-added event.
        /// </summary>
        public class SkinAddedArgs : EventArgs
        {
            public SkinDef skinDef { get; }
            public GameObject bodyPrefab { get; }

            public SkinAddedArgs(SkinDef newSkinDef, GameObject newGameObject)
            {
                skinDef = newSkinDef;
                bodyPrefab = newGameObject;
            }
        }


        private void Start()
        {
            // Must come before BeforeStart, which copies Instance.Logger into the manager.
            Instance = this;
            BeforeStart();
            // Reads the bundle from a resource embedded in this assembly; the using block disposes
            // the stream once AssetBundle.LoadFromStream has finished with it.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Kunou.nixkunou"))
            {
                assetBundle = AssetBundle.LoadFromStream(stream);
            }
            
            // Defers BodyCatalogInit until the body catalog is available, because building the
            // skin needs the Commando prefab and the catalog's skin table.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);
            
            // Detours Language.LoadStrings so the skin's name token is set every time the strings
            // are loaded.
            HookEndpointManager.Add(typeof(Language).GetMethod("LoadStrings"),
                new Action<Action<Language>, Language>(LanguageLoadStrings));
            // Runs after the bundle load because it pulls the material out of the bundle.
            ReplaceShaders();
            
            // AfterStart constructs the Modification objects, which take assetBundle, so it has to
            // follow the bundle load.
            AfterStart();
        }

        private void BeforeStart()
        {
            // Chains the extension's BeforeStart, which installs the SkinDef.Apply hook, and
            // invokes the chain immediately.
            BeforeStartDelegate += _DynamicSkinExtension.BeforeStart;
            
            BeforeStartDelegate?.Invoke();
        }

        private void AfterStart()
        {
            // Chains the step that builds, configures and registers the eight modifications, then
            // runs it.
            AfterStartDelegate += _DynamicSkinExtension.AfterStart;
            
            AfterStartDelegate?.Invoke();
        }

        private static void BeforeBodyCatalogInit()
        {
            // BodyCatalogInit calls this first; through the extension it subscribes onSkinAdded
            // before the skin is created and the event fires.
            BeforeBodyCatalogDelegate += _DynamicSkinExtension.BeforeBodyCatalogInit;
            
            BeforeBodyCatalogDelegate?.Invoke();
        }
        
        private static void AfterBodyCatalogInit()
        {
            AfterBodyCatalogDelegate += _DynamicSkinExtension.AfterBodyCatalogInit;
            
            AfterBodyCatalogDelegate?.Invoke();
        }
        
        private static void ReplaceShaders()
        {
            // The material path must name a material in the bundle; AddCommandoBodyKunouSkinSkin
            // uses the same path for the skin's renderer info.
            LoadMaterialsWithReplacedShader(
                "RoR2/Base/Shaders/HGStandard.shader",
                new[] { "Assets/kunou/kunou.mat" }
            );
        }
        
        private static void LoadMaterialsWithReplacedShader(string shaderPath, params string[] materialPaths)
        {
            // WaitForCompletion blocks until the Addressables load finishes, so the shader is
            // ready before any material is changed.
            var shader = Addressables.LoadAssetAsync<Shader>(shaderPath).WaitForCompletion();

            foreach (var materialPath in materialPaths)
            {
                // LoadAsset returns null for a path the bundle does not contain; the shader
                // assignment on the next line would then throw during Start.
                var material = assetBundle.LoadAsset<Material>(materialPath);

                // Points the bundle material at the game's own HGStandard shader, which is loaded
                // through Addressables.
                material.shader = shader;

                materialsWithRoRShader.Add(material);
            }
        }

        private static void LanguageLoadStrings(Action<Language> orig, Language self)
        {
            orig.Invoke(self); // remember to run the original first, as the original language file is loaded in this method
            // This token string is the same one used for skin.nameToken and for every Modification
            // and AddModification call, so changing it means changing all of them.
            self.SetStringByToken("NIX_SKIN_KUNOUSKIN_NAME", "Kunou");
        }

        /// <summary>
        /// Stands in for SkinDef.Awake while the hook is installed; it never calls orig, so Awake's
        /// body is skipped entirely.
        /// </summary>
        private static void Nothing(Action<SkinDef> orig, SkinDef self)
        {
        }
        
        /// <summary>
        /// The order is: subscribe the handler, suppress Awake, build and add the skin, restore
        /// Awake, then run the after-stage.
        /// </summary>
        private static void BodyCatalogInit()
        {
            BeforeBodyCatalogInit();
            
            //Disable any skin modifications cause by SkinDefs
            var skinDefMethodInfo = typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance);
            // CreateInstance<SkinDef> in AddCommandoBodyKunouSkinSkin triggers Awake; with this
            // hook in place, Awake does nothing for the still-empty skin.
            HookEndpointManager.Add(skinDefMethodInfo, new Action<Action<SkinDef>, SkinDef>(Nothing));
            
            AddCommandoBodyKunouSkinSkin();
            
            //Reenable skin modifications cause by SkinDefs
            HookEndpointManager.Remove(skinDefMethodInfo, new Action<Action<SkinDef>, SkinDef>(Nothing));
            
            AfterBodyCatalogInit();
        }
        
        // Event that is invoked when a new skin is added.
        private static void CommandoBodyKunouSkinSkinAdded(SkinDef skinDef, GameObject bodyPrefab)
        {
            // Raises the event with the plugin instance as sender; onSkinAdded is the subscriber
            // that BeforeBodyCatalogInit registered.
            CommandoBodyKunouSkinSkinAddedEvent(Instance, new SkinAddedArgs(skinDef, bodyPrefab));
        }

        // Adds a skin to the Commando Prefab
        private static void AddCommandoBodyKunouSkinSkin()
        {
            // bodyName and skinName feed the catalog lookup, the SkinDef's name and every warning
            // message below.
            var bodyName = "CommandoBody";
            var skinName = "KunouSkin";
            try // try to add the skin
            {
                var skin = default(SkinDef); // nullable because it might not have to be assigned
                var skinController = default(ModelSkinController); // nullable because it might not have to be assigned
                var renderers = default(Renderer[]); // nullable because it might not have to be assigned

                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                // Each missing-part check below logs a warning and returns before any skin is
                // created or any array is changed.
                if (!bodyPrefab) // abort if body prefab is not found
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName +
                                              "\" doesn't exist");
                    return;
                }

                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator) // abort if model locator is not found
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName +
                                              "\" because it doesn't have \"ModelLocator\" component");
                    return;
                }

                var model = modelLocator.modelTransform.gameObject;

                // The controller comes from the model object, not the body prefab, so the skins
                // array changed below belongs to the model.
                skinController = model ? model.GetComponent<ModelSkinController>() : null;
                if (!skinController) // abort if skin controller is not found
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName +
                                              "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // The true argument includes inactive renderers, so the fixed index used below
                // counts inactive ones too; a model with fewer than seven renderers makes those
                // two fields throw.
                renderers = model.GetComponentsInChildren<Renderer>(true);

                // ... Create skin ...
                //   ... Required: ...
                skin = ScriptableObject.CreateInstance<SkinDef>();
                // Each TryCatchThrow wraps one field under a label; if the field throws, that
                // label becomes the FieldException message that the first catch below logs.
                TryCatchThrow("Icon", delegate
                    {
                        skin.icon = assetBundle.LoadAsset<Sprite>(
                            "Assets\\SkinMods\\Kunou\\Icons\\KunouSkinIcon.png"
                        );
                    }
                );
                skin.name = skinName;
                skin.nameToken = "NIX_SKIN_KUNOUSKIN_NAME";
                skin.rootObject = model;
                // Copies from the body's first existing skin, so the controller must already hold
                // at least one skin; an empty array fails here as "Base Skins".
                TryCatchThrow("Base Skins",
                    delegate { skin.baseSkins = new[] { skinController.skins[0] }; });
                TryCatchThrow("Unlockable Name",
                    delegate
                    {
                        // FirstOrDefault returns null when no unlockable has cachedName "Kunou",
                        // which leaves the skin without an unlockable.
                        skin.unlockableDef = ContentManager.unlockableDefs.FirstOrDefault(def =>
                            def.cachedName == "Kunou");
                    });
                TryCatchThrow("Game Object Activations",
                    delegate
                    {
                        // Unused replacement lists get empty arrays rather than null.
                        skin.gameObjectActivations = new SkinDef.GameObjectActivation[]
                        {
                        };
                    });
                TryCatchThrow("Renderer Infos",
                    delegate
                    {
                        skin.rendererInfos = new[]
                        {
                            new CharacterModel.RendererInfo
                            {
                                // Uses the same bundle path as ReplaceShaders and the same
                                // renderer index as the mesh replacement below.
                                defaultMaterial = assetBundle.LoadAsset<Material>("Assets/kunou/kunou.mat"),
                                defaultShadowCastingMode = ShadowCastingMode.Off,
                                ignoreOverlays = false,
                                renderer = renderers[6]
                            }
                        };
                    });
                TryCatchThrow("Mesh Replacements",
                    delegate
                    {
                        skin.meshReplacements = new[]
                        {
                        new SkinDef.MeshReplacement
                        {
                            // Replaces the mesh on that same renderer, so this mesh and the
                            // material above apply to one part of the model.
                            mesh = assetBundle.LoadAsset<Mesh>(
                                "Assets\\SkinMods\\Kunou\\Meshes\\kunou-dynamic.mesh"
                            ),
                            renderer = renderers[6]
                        }
                    };
                    });
                TryCatchThrow("Minion Skin Replacements",
                    delegate
                    {
                        skin.minionSkinReplacements = new SkinDef.MinionSkinReplacement[]
                        {
                        };
                    });
                TryCatchThrow("Projectile Ghost Replacements",
                    delegate
                    {
                        skin.projectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
                        {
                        };
                    });

                // add the new skin to the current skins
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Array.Resize builds a new array one element longer and copies the old skins into
                // it; for example, 2 skins become a length of 3 and the new skin goes in index 2.
                // Because the array is new, the catalog's skin entry for this body is then pointed
                // at it so catalog lookups include the added skin.
                skinController.skins[skinController.skins.Length - 1] = skin;

                // add the new skin to the body prefab
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;

                // invoke the event
                CommandoBodyKunouSkinSkinAdded(skin, bodyPrefab);
            }
            catch (FieldException e)
            {
                // FieldException path: logs the failing field's label and then the underlying
                // exception.
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                // Any other failure, such as one from the lookups, the resize or the catalog
                // write, is logged in full.
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(e);
            }
        }

        /// <summary>
        /// Wraps a failure in one skin field, using the field label as the message and keeping the
        /// original exception as the inner exception.
        /// </summary>
        private class FieldException : Exception
        {
            public FieldException(string message, Exception innerException) : base(message, innerException)
            {
            }
        }

        /// <summary>
        /// Runs one field assignment; a null action does nothing, and any exception is rethrown as
        /// FieldException so the caller can report which field failed.
        /// </summary>
        private static void TryCatchThrow(string message, Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                throw new FieldException(message, e);
            }
        }

        /// <summary>
        /// Holds the eight dynamic-part Modifications and the per-stage steps the plugin runs
        /// through its delegates.
        /// </summary>
        public class DynamicSkinExtension
        {
            /// <summary>
            /// One Modification per bundle prefab: six tail prefabs built with the bone name
            /// "pelvis" and two ear prefabs built with "head".
            /// </summary>
            private Modification KunouSkintailRModification;
            private Modification KunouSkintailLModification;
            private Modification KunouSkintailRMModification;
            private Modification KunouSkintailRBModification;
            private Modification KunouSkintailLMModification;
            private Modification KunouSkintailLBModification;
            private Modification KunouSkinearsLModification;
            private Modification KunouSkinearsRModification;
            
            internal void BeforeStart()
            {
                // The logger is set before the hook so the manager can log from its first
                // SkinDef.Apply call.
                _DynamicSkinManager.InstanceLogger = KunouPlugin.Instance.Logger;
                // Routes every SkinDef.Apply call through the manager's SkinDefApply, which
                // receives the original method, the skin and the target object.
                new Hook(typeof(SkinDef).GetMethod("Apply"),
                    new Action<Action<SkinDef, GameObject>, SkinDef, GameObject>(_DynamicSkinManager.SkinDefApply)
                ).Apply();
            }

            internal void AfterStart()
            {
                // The order matters: bone data is assigned onto the objects
                // InitializeModifications creates, and registration then hands those completed
                // objects to the manager.
                InitializeModifications();
                InitializeDynamicBones();
                AddModificationsToList();

            }

            internal void BeforeBodyCatalogInit()
            {
                // Static handler subscribed once per call; BodyCatalogInit calls this a single
                // time.
                CommandoBodyKunouSkinSkinAddedEvent += onSkinAdded;
            }

            internal void AfterBodyCatalogInit()
            {
                
            }

            private void InitializeModifications()
            {
                // Each call passes the prefab name, a bone name, the body name, the skin's name
                // token, a number, true and the shared bundle; each number is repeated for the
                // same object in AddModificationsToList, so the two lists must be kept in step.
                KunouSkintailRModification = new Modification("tailR.prefab", "pelvis",
                    "CommandoBody", "NIX_SKIN_KUNOUSKIN_NAME", 72, true,
                    KunouPlugin.assetBundle);
                KunouSkintailLModification = new Modification("tailL.prefab", "pelvis",
                    "CommandoBody", "NIX_SKIN_KUNOUSKIN_NAME", 76, true,
                    KunouPlugin.assetBundle);
                KunouSkintailRMModification = new Modification("tailRM.prefab", "pelvis",
                    "CommandoBody", "NIX_SKIN_KUNOUSKIN_NAME", 80, true,
                    KunouPlugin.assetBundle);
                KunouSkintailRBModification = new Modification("tailRB.prefab", "pelvis",
                    "CommandoBody", "NIX_SKIN_KUNOUSKIN_NAME", 84, true,
                    KunouPlugin.assetBundle);
                KunouSkintailLMModification = new Modification("tailLM.prefab", "pelvis",
                    "CommandoBody", "NIX_SKIN_KUNOUSKIN_NAME", 88, true,
                    KunouPlugin.assetBundle);
                KunouSkintailLBModification = new Modification("tailLB.prefab", "pelvis",
                    "CommandoBody", "NIX_SKIN_KUNOUSKIN_NAME", 92, true,
                    KunouPlugin.assetBundle);
                KunouSkinearsLModification = new Modification("earsL.prefab", "head",
                    "CommandoBody", "NIX_SKIN_KUNOUSKIN_NAME", 61, true,
                    KunouPlugin.assetBundle);
                KunouSkinearsRModification = new Modification("earsR.prefab", "head",
                    "CommandoBody", "NIX_SKIN_KUNOUSKIN_NAME", 62, true,
                    KunouPlugin.assetBundle);
            }

            private void InitializeDynamicBones()
            {
                // Must run after InitializeModifications; otherwise each field is still null and
                // these assignments throw. Every tail uses an identical collider on "pelvis", and
                // both ears use an identical one on "head".
                KunouSkintailRModification.dynamicBoneData = new DynamicBoneData(
                    "tailR", 0.416f, null, 0.08f, null, 0.563f, null, 0.341f, null, 0.05f, null, 0f,
                    Vector3.zero, Vector3.zero, Vector3.zero,
                    new List<DynamicBoneColliderData>()
                    {
                        new DynamicBoneColliderData("pelvis", DynamicBoneCollider.Direction.Y,
                            new Vector3(0f, -0.08f, 0f),
                            DynamicBoneCollider.Bound.Outside, 0.23f, 0.81f)
                    },
                    new List<string>(), DynamicBone.FreezeAxis.None);

                KunouSkintailLModification.dynamicBoneData = new DynamicBoneData(
                    "tailL", 0.38f, null, 0.119f, null, 0.589f, null, 0.155f, null, 0.05f, null, 0f,
                    Vector3.zero, Vector3.zero, Vector3.zero,
                    new List<DynamicBoneColliderData>()
                    {
                        new DynamicBoneColliderData("pelvis", DynamicBoneCollider.Direction.Y,
                            new Vector3(0f, -0.08f, 0f),
                            DynamicBoneCollider.Bound.Outside, 0.23f, 0.81f)
                    },
                    new List<string>(), DynamicBone.FreezeAxis.None);

                KunouSkintailRMModification.dynamicBoneData = new DynamicBoneData(
                    "tailRM", 0.525f, null, 0.072f, null, 0.664f, null, 0.353f, null, 0.05f, null, 0f,
                    Vector3.zero, Vector3.zero, Vector3.zero,
                    new List<DynamicBoneColliderData>()
                    {
                        new DynamicBoneColliderData("pelvis", DynamicBoneCollider.Direction.Y,
                            new Vector3(0f, -0.08f, 0f),
                            DynamicBoneCollider.Bound.Outside, 0.23f, 0.81f)
                    },
                    new List<string>(), DynamicBone.FreezeAxis.None);

                KunouSkintailRBModification.dynamicBoneData = new DynamicBoneData(
                    "tailRB", 0.5f, null, 0.1f, null, 0.765f, null, 0.491f, null, 0.05f, null, 0f,
                    Vector3.zero, Vector3.zero, Vector3.zero,
                    new List<DynamicBoneColliderData>()
                    {
                        new DynamicBoneColliderData("pelvis", DynamicBoneCollider.Direction.Y,
                            new Vector3(0f, -0.08f, 0f),
                            DynamicBoneCollider.Bound.Outside, 0.23f, 0.81f)
                    },
                    new List<string>(), DynamicBone.FreezeAxis.None);

                KunouSkintailLMModification.dynamicBoneData = new DynamicBoneData(
                    "tailLM", 0.227f, null, 0.1f, null, 0.551f, null, 0.207f, null, 0.05f, null, 0f,
                    Vector3.zero, Vector3.zero, Vector3.zero,
                    new List<DynamicBoneColliderData>()
                    {
                        new DynamicBoneColliderData("pelvis", DynamicBoneCollider.Direction.Y,
                            new Vector3(0f, -0.08f, 0f),
                            DynamicBoneCollider.Bound.Outside, 0.23f, 0.81f)
                    },
                    new List<string>(), DynamicBone.FreezeAxis.None);

                KunouSkintailLBModification.dynamicBoneData = new DynamicBoneData(
                    "tailLB", 0.491f, null, 0.1f, null, 0.768f, null, 0.454f, null, 0.05f, null, 0f,
                    Vector3.zero, Vector3.zero, Vector3.zero,
                    new List<DynamicBoneColliderData>()
                    {
                        new DynamicBoneColliderData("pelvis", DynamicBoneCollider.Direction.Y,
                            new Vector3(0f, -0.08f, 0f),
                            DynamicBoneCollider.Bound.Outside, 0.23f, 0.81f)
                    },
                    new List<string>(), DynamicBone.FreezeAxis.None);

                // Both ear entries share every value except the bone name, so the left and right
                // sides behave alike.
                KunouSkinearsLModification.dynamicBoneData = new DynamicBoneData(
                    "earsL", 0.335f, null, 0.1f, null, 0.63f, null, 0.289f, null, 0.05f, null, 0f,
                    Vector3.zero, Vector3.zero, Vector3.zero,
                    new List<DynamicBoneColliderData>()
                    {
                        new DynamicBoneColliderData("head", DynamicBoneCollider.Direction.Y,
                            new Vector3(0f, 0.28f, 0f),
                            DynamicBoneCollider.Bound.Outside, 0.19f, 0f)
                    },
                    new List<string>(), DynamicBone.FreezeAxis.None);

                KunouSkinearsRModification.dynamicBoneData = new DynamicBoneData(
                    "earsR", 0.335f, null, 0.1f, null, 0.63f, null, 0.289f, null, 0.05f, null, 0f,
                    Vector3.zero, Vector3.zero, Vector3.zero,
                    new List<DynamicBoneColliderData>()
                    {
                        new DynamicBoneColliderData("head", DynamicBoneCollider.Direction.Y,
                            new Vector3(0f, 0.28f, 0f),
                            DynamicBoneCollider.Bound.Outside, 0.19f, 0f)
                    },
                    new List<string>(), DynamicBone.FreezeAxis.None);
            }

            private void AddModificationsToList()
            {
                // Registers each Modification under the skin's name token with the same number it
                // was constructed with; for example, tailR uses 72 in both places.
                _DynamicSkinManager.AddModification("NIX_SKIN_KUNOUSKIN_NAME", 72,
                    KunouSkintailRModification);
                _DynamicSkinManager.AddModification("NIX_SKIN_KUNOUSKIN_NAME", 76,
                    KunouSkintailLModification);
                _DynamicSkinManager.AddModification("NIX_SKIN_KUNOUSKIN_NAME", 80,
                    KunouSkintailRMModification);
                _DynamicSkinManager.AddModification("NIX_SKIN_KUNOUSKIN_NAME", 84,
                    KunouSkintailRBModification);
                _DynamicSkinManager.AddModification("NIX_SKIN_KUNOUSKIN_NAME", 88,
                    KunouSkintailLMModification);
                _DynamicSkinManager.AddModification("NIX_SKIN_KUNOUSKIN_NAME", 92,
                    KunouSkintailLBModification);
                _DynamicSkinManager.AddModification("NIX_SKIN_KUNOUSKIN_NAME", 61,
                    KunouSkinearsLModification);
                _DynamicSkinManager.AddModification("NIX_SKIN_KUNOUSKIN_NAME", 62,
                    KunouSkinearsRModification);
            }
            private static void onSkinAdded(object sender, SkinAddedArgs e)
            {
                // Passes the skin built in AddCommandoBodyKunouSkinSkin to the shared manager,
                // which already holds the modifications registered under the same token during
                // AfterStart.
                _DynamicSkinManager.AddSkinDef(e.skinDef);
            }
        }
    }
}
