// The start: does the host's part (the mod loader's and the game's) and prints what the plugin made of it.
using AllyClarity;
using BepInEx;
using BepInEx.Bootstrap;
using EntityStates.VagrantMonster;
using EntityStates.VagrantNovaItem;
using RiskOfOptions;
using RiskOfOptions.Options;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

// Must run first: every later step reads what the plugin set up when it was started inside Load.
Host.Load();

Console.WriteLine($"Options page: {ModSettingsManager.description}");
// Reads a sprite the plugin must have set; icon stays null otherwise, and this line would throw.
Console.WriteLine($"  icon: {ModSettingsManager.icon.texture.width}x{ModSettingsManager.icon.texture.height}");
// Prints each option's type, config key and current value in the order the plugin added them, the
// order the index below relies on.
foreach(BaseOption option in ModSettingsManager.options) Console.WriteLine($"  {option.GetType().Name} {option.Entry.Definition.Key} = {option.Entry.BoxedValue}");

CharacterBody viewer = Host.Body("viewer", TeamIndex.Player, player: true);
// Makes the viewer the first local user, the one GetFirstLocalUser returns; the camera below
// carries the same master separately.
Host.View(viewer.master);
CharacterBody teammate = Host.Body("teammate", TeamIndex.Player, player: true);
// The third argument sets the owner master: drone is a minion of the viewer and teammateDrone of
// the teammate, while the turret has no owner.
CharacterBody drone = Host.Body("viewer's drone", TeamIndex.Player, viewer.master);
CharacterBody teammateDrone = Host.Body("teammate's drone", TeamIndex.Player, teammate.master);
Host.Body("unowned turret", TeamIndex.Player);
CharacterBody enemy = Host.Body("enemy", TeamIndex.Monster);
// Same owner as drone, but its model is cloaked, the only body here not left at Visible.
Host.Body("viewer's cloaked drone", TeamIndex.Player, viewer.master).gameObject.GetComponent<CharacterModel>().visibility = VisibilityLevel.Cloaked;

OutlineHighlight outline = Host.Camera(viewer.master);
// OnPreRender clears the list and raises the outline event only while some object has requested
// the pass, so an empty list can also mean nobody asked.
outline.OnPreRender();
Console.WriteLine("Outlines:");
// Each renderer sits on its body's object, so every line names the body and gives the color as six
// hex digits.
foreach((Renderer renderer, Color color) in outline.highlights) Console.WriteLine($"  {renderer.gameObject.name}: #{Hex(color)}");

// Index 2 is the third option the plugin added, and the cast throws if it is not a checkbox.
// Setting Value stands for the player changing it, and it raises SettingChanged only when the new
// value differs.
CheckBoxOption outlineAllies = (CheckBoxOption)ModSettingsManager.options[2];
outlineAllies.Value = false;
outline.OnPreRender();
Console.WriteLine($"Outlines with OutlineAllies off: {outline.highlights.Count}");
// Set back to true, so the sections below run with the option on.
outlineAllies.Value = true;

Console.WriteLine("Pings:");
foreach(CharacterBody target in new[] { drone, teammateDrone, enemy }) {
    PingIndicator ping = Host.Ping(viewer.gameObject, target.gameObject);
    // The game's part as written marks any target with a CharacterBody as an enemy and shows only
    // the enemy parts; all three targets have one, so "default" here means something changed that
    // choice.
    string shown = ping.defaultPingGameObjects[0].activeInHierarchy ? "default" : "enemy";
    // Chat.log[^1] is the newest message overall, so a ping that adds none prints an earlier one.
    Console.WriteLine($"  {Chat.log[^1]} (ping #{Hex(ping.pingColor)}, text #{Hex(ping.pingText.color)}, {shown} parts)");
}

Console.WriteLine("Genesis Loop:");
// Each call builds fresh charge and area effects in the vanilla blue and runs the OnEnter hooks on
// them.
foreach(CharacterBody body in new[] { drone, enemy }) Console.WriteLine($"  {body.name}'s charge: {Looks(Host.Charge(body).chargeVfxInstance)}");
// One explosion object serves both bodies, as a pooled effect would, so whatever the first Explode
// changes and the second does not set again carries over to the second line.
EffectComponent explosion = Host.Effect(Host.NovaIndex);
foreach(CharacterBody body in new[] { drone, enemy }) Console.WriteLine($"  explosion on {body.name}: {Looks(Host.Explode(explosion, body))}");

// Clamps each channel to 0..1 and prints it as two hex digits, without alpha; VanillaBlue, about
// (0.2, 0.64, 1), prints 33A3FF.
string Hex(Color color) => ColorUtility.ToHtmlStringRGB(color);

string Looks(GameObject nova) {
    (Color particles, Color light, Material material, bool screenTint) = Host.Looks(nova);
    // GetColor gives black for a tint the material never had, which prints 000000.
    return $"particles #{Hex(particles)}, light #{Hex(light)}, tint #{Hex(material.GetColor(Host.TintColor))}, screen tint {(screenTint ? "on" : "off")}";
}

/// <summary>
/// The host's part: what the mod loader and the game do for the plugin.
/// </summary>
public static class Host {
    /// <summary>
    /// Hue 0.575, saturation 0.8 and value 1 give about r 0.2, g 0.64, b 1, the color every fresh
    /// Nova part starts with.
    /// </summary>
    public static readonly Color VanillaBlue = Color.HSVToRGB(0.575f, 0.8f, 1f);
    /// <summary>
    /// The same name gives the same id for the life of the run, so looking these properties up by
    /// name again finds the same ones.
    /// </summary>
    public static readonly int TintColor = Shader.PropertyToID("_TintColor"), RemapTex = Shader.PropertyToID("_RemapTex");

    /// <summary>
    /// The nova's material, shared by every instance as a game asset is.
    /// </summary>
    public static readonly Material NovaMaterial = new Material { name = "nova" };

    /// <summary>
    /// Set in Load once the prefab is registered; Effect hands it to the explosion, so the
    /// explosion's index matches the prefab's.
    /// </summary>
    public static EffectIndex NovaIndex { get; private set; }

    /// <summary>
    /// Loads the plugin with Risk of Options installed, then the game's content.
    /// </summary>
    public static void Load() {
        // Filled before the plugin starts, because AddComponent runs the plugin's Awake at once,
        // and anything Awake checks must already be in place.
        Chainloader.PluginInfos["com.rune580.riskofoptions"] = new PluginInfo();
        new GameObject("BepInEx_Manager").AddComponent<AllyClarityPlugin>();

        // A 4 by 1 ramp of the vanilla hue from dark to bright, with values 0.25, 0.5, 0.75 and 1:
        // the first pixel is about (0.05, 0.16, 0.25) and the last is VanillaBlue.
        Texture2D ramp = new Texture2D(4, 1, TextureFormat.RGBA32, false);
        ramp.SetPixels(new[] { 0.25f, 0.5f, 0.75f, 1f }.Select(value => Color.HSVToRGB(0.575f, 0.8f, value)).ToArray());
        // Every Nova's mesh holds this same material, so a change to its texture or tint shows on
        // all of them, the prefab included.
        NovaMaterial.SetTexture(RemapTex, ramp);
        NovaMaterial.SetColor(TintColor, VanillaBlue);

        // The prefab must exist and be registered before onLoad runs, so a subscriber can already
        // look up its index.
        FireMegaNova.novaEffectPrefab = Nova("nova prefab");
        NovaIndex = EffectCatalog.Register(FireMegaNova.novaEffectPrefab);
        RoR2Application.onLoad();
    }

    /// <summary>
    /// A body with its master, and a model with one renderer, on one object.
    /// </summary>
    public static CharacterBody Body(string name, TeamIndex team, CharacterMaster owner = null, bool player = false) {
        GameObject gameObject = new GameObject(name);
        CharacterBody body = gameObject.AddComponent<CharacterBody>();
        // Component and GameObject each keep their own name here, so the body's name is set too,
        // for the prints that read body.name.
        body.name = name;
        body.teamComponent.teamIndex = team;
        body.isPlayerControlled = player;
        body.master = gameObject.AddComponent<CharacterMaster>();
        body.master.minionOwnership.ownerMaster = owner;

        CharacterModel model = gameObject.AddComponent<CharacterModel>();
        model.body = body;
        // The one renderer is on the body's object too, so an outline of it reports the body's
        // name.
        model.baseRendererInfos = new[] { new CharacterModel.RendererInfo { renderer = gameObject.AddComponent<Renderer>() } };
        // Only models go into the tracker, so the tracker's list is the way to reach every model
        // made here.
        InstanceTracker.Add(model);
        return body;
    }

    public static void View(CharacterMaster master) => LocalUserManager.localUsersList.Add(new LocalUser { cachedMaster = master });

    public static OutlineHighlight Camera(CharacterMaster viewerMaster) {
        OutlineHighlight outline = new GameObject("camera").AddComponent<OutlineHighlight>();
        // The viewer is reached through camera, rig and local user; this LocalUser is not added to
        // the local user list.
        outline.sceneCamera = new SceneCamera { cameraRigController = new CameraRigController { localUserViewer = new LocalUser { cachedMaster = viewerMaster } } };
        return outline;
    }

    public static PingIndicator Ping(GameObject owner, GameObject target) {
        GameObject gameObject = new GameObject("ping");
        PingIndicator ping = gameObject.AddComponent<PingIndicator>();
        ping.pingOwner = owner;
        ping.pingTarget = target;
        // The parts are children of the ping object, so each shows only while both it and the ping
        // are active.
        ping.defaultPingGameObjects = new[] { new GameObject("default part", gameObject) };
        ping.enemyPingGameObjects = new[] { new GameObject("enemy part", gameObject) };
        ping.pingText = gameObject.AddComponent<Text>();
        // Runs only after every field is set, because the game's part reads the target, the owner,
        // both part arrays and the text.
        ping.RebuildPing();
        return ping;
    }

    /// <summary>
    /// A Genesis Loop effect in the vanilla blue, with one part of each kind.
    /// </summary>
    public static GameObject Nova(string name) {
        GameObject nova = new GameObject(name);

        // main is a struct that writes through to its system, so setting startColor on this copy
        // colors the particles.
        ParticleSystem.MainModule main = new GameObject("particles", nova).AddComponent<ParticleSystem>().main;
        main.startColor = new ParticleSystem.MinMaxGradient(VanillaBlue);
        new GameObject("light", nova).AddComponent<Light>().color = VanillaBlue;
        // The setter copies the array but not the material, so the mesh holds the shared
        // NovaMaterial itself.
        new GameObject("mesh", nova).AddComponent<Renderer>().sharedMaterials = new[] { NovaMaterial };
        // A new volume starts enabled, so the screen tint starts on.
        new GameObject("screen tint", nova).AddComponent<PostProcessVolume>();
        return nova;
    }

    public static ChargeState Charge(CharacterBody body) {
        ChargeState charge = new ChargeState { attachedBody = body, chargeVfxInstance = Nova("charge"), areaIndicatorVfxInstance = Nova("area") };
        charge.OnEnter();
        return charge;
    }

    public static EffectComponent Effect(EffectIndex index) {
        // A new object built like the prefab, not a copy of it; without the index below it would
        // stay Invalid.
        EffectComponent effect = Nova("explosion").AddComponent<EffectComponent>();
        effect.effectIndex = index;
        return effect;
    }

    /// <summary>
    /// The pooled effect goes off again, on <paramref name="body"/>.
    /// </summary>
    public static GameObject Explode(EffectComponent effect, CharacterBody body) {
        // Set before Reset, so the Reset hooks run with the effect data already in place.
        effect.effectData = new EffectData { rootObject = body.gameObject };
        effect.Reset();
        return effect.gameObject;
    }

    /// <summary>
    /// The particle and light colors, the material and whether the screen tint is on.
    /// </summary>
    public static (Color particles, Color light, Material material, bool screenTint) Looks(GameObject nova) => (nova.GetComponentsInChildren<ParticleSystem>(true)[0].main.startColor.color,
        nova.GetComponentsInChildren<Light>(true)[0].color, nova.GetComponentsInChildren<Renderer>(true)[0].sharedMaterials[0], nova.GetComponentsInChildren<PostProcessVolume>(true)[0].enabled);
}
