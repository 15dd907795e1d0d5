// The game's scenes, built in code as the Unity player would load them: just the objects, names,
// child orders and components that the scripts look up. Art and sound are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using UnityEngine.Video;
using Pathfinding;
using TMPro;

/// <summary>
/// Each builder creates the objects of one scene. Engine calls it with lifecycle messages held back
/// and wakes the active behaviours only after it returns, so fields set through Add's callbacks are
/// in place before any Awake or OnEnable.
/// </summary>
public static class Scenes
{
    // Layers: 0 world, 2 ignore raycast, 8 player, 10 enemies, 11 glass, 12 pickups, 13 bodies.
    public const int World = 1 << 0, PlayerLayer = 1 << 8, Enemies = 1 << 10, Glass = 1 << 11, Bodies = 1 << 13;
    /// <summary>
    /// The par time in seconds given to menuScript in every level; the credits pass 0 instead.
    /// </summary>
    public const float ParTime = 30;
    // The one mixer asset that the options and the in-level menu share.
    static readonly AudioMixer Mixer = new AudioMixer();
    /// <summary>
    /// Indexed by weapon id, in step with MaxAmmo and the pickup pools: Pistol is 0 and Katana is
    /// 7.
    /// </summary>
    static readonly string[] WeaponNames = { "Pistol", "Bat", "Shotgun", "Knife", "Tommy Gun", "Silenced Pistol", "Wrench", "Katana" };
    /// <summary>
    /// -1 marks a weapon without ammo: Bat, Knife, Wrench and Katana. Enemies give those weapons a
    /// melee hitbox, and pickups start with this value as both ammo and maxAmmo.
    /// </summary>
    static readonly int[] MaxAmmo = { 4, -1, 2, -1, 12, 4, -1, -1 };
    /// <summary>
    /// Each entry is a cost, a space, then the text shown. For example, "3 LEVELS 4-6" becomes Cost
    /// "3" and Info "LEVELS 4-6".
    /// </summary>
    static readonly string[] Unlocks = { "3 LEVELS 4-6", "6 WRENCH", "9 LEVELS 7-9", "12 SLOWMO", "15 LEVELS 10-12", "18 MELEE ONLY",
        "21 TOMMY GUN", "24 LEVELS 13-15", "30 FAST...MO", "35 LEVELS 16-18", "40 REVERSED", "45 KATANA", "50 MARK PAN",
        "54 LEVELS 19-21", "60 GUNS ONLY", "66 SILENCED PISTOL", "72 MEGACOLD", "80 RANDOM", "84 MIRROR MODE" };

    /// <summary>Registers the builders by build index: 0 the title, 1 to 21 the levels, 22 the credits.</summary>
    public static void Register()
    {
        // The project's Script Execution Order: the options apply the saved settings, and take Pause, before menuScript.
        Engine.executionOrder[typeof(optionsMenu)] = -100;
        // The build index equals the list position, giving 23 scenes: Title at 0, the same Level
        // builder at 1 to 21, and Credits at 22.
        Engine.sceneBuilders.Add(Title);
        for (int i = 1; i <= 21; i++) Engine.sceneBuilders.Add(Level);
        Engine.sceneBuilders.Add(Credits);
    }

    // Small helpers, so that each object takes about a line.
    static GameObject Obj(string name, Transform parent = null, Vector3 pos = default, bool active = true, int layer = 0)
    {
        // The layer is set at creation. SetParent with false keeps the given local position
        // instead of converting it from world space.
        var g = new GameObject(name) { layer = layer };
        if (parent) g.transform.SetParent(parent, false);
        g.transform.localPosition = pos;
        // Activation comes last, after the parent and position are settled.
        g.SetActive(active);
        return g;
    }
    /// <summary>
    /// The callback runs straight after AddComponent, inside the builder, so before the component
    /// is woken.
    /// </summary>
    static T Add<T>(GameObject g, Action<T> set = null) where T : Component, new() { var c = g.AddComponent<T>(); set?.Invoke(c); return c; }
    static Text Label(string name, Transform parent, string text = "") => Add<Text>(Obj(name, parent), t => t.text = text);
    static Image Img(string name, Transform parent, float fill = 1) => Add<Image>(Obj(name, parent), i => i.fillAmount = fill);
    /// <summary>
    /// One channel at 1000 samples per second, so the sample count is the seconds times 1000; the
    /// default 0.5 s gives 500 samples.
    /// </summary>
    static AudioClip Clip(string name, float seconds = 0.5f) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    static AudioSource Source(GameObject g, AudioClip clip = null) => Add<AudioSource>(g, s => s.clip = clip);
    static BoxCollider Box(GameObject g, Vector3 size, Vector3 center = default, bool trigger = false) =>
        Add<BoxCollider>(g, c => { c.size = size; c.center = center; c.isTrigger = trigger; });
    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
    /// <summary>
    /// The eight corners of a unit cube centred on the origin, which `show` reports as 8 vertices.
    /// </summary>
    static Mesh Cube() => new Mesh { vertices = (from x in new[] { -0.5f, 0.5f } from y in new[] { -0.5f, 0.5f } from z in new[] { -0.5f, 0.5f } select V(x, y, z)).ToArray() };

    // Scene 0: the title menu.
    static void Title()
    {
        var canvas = Obj("Canvas").transform;
        // Starts hidden; both mainMenu and levelSelect hold a reference to it.
        var loading = Obj("Loading Screen", canvas, active: false);
        Add<Image>(loading);
        Add<mainMenu>(Obj("Main Menu", canvas), m => { m.faderPlayer = FaderAndMusicPlayer(); m.loadscreen = loading; });
        // The panel is created active, as its name asks.
        Options("Options MUST START VISIBLE", canvas);

        var select = Obj("Level Select", canvas, active: false);
        Label("Title", select.transform, "LEVEL SELECT");
        Add<Button>(Obj("Back", select.transform));
        Label("Text", Obj("Hint", select.transform).transform);
        // Each of the 21 level buttons carries four badge images, always in the order Complete,
        // Time, Melee, Guns.
        for (int i = 1; i <= 21; i++)
        {
            var button = Obj("Level " + i, select.transform);
            Add<Button>(button);
            foreach (var badge in new[] { "Complete", "Time", "Melee", "Guns" }) Img(badge, button.transform);
        }
        Img("Fill", select.transform);
        Img("Map", select.transform);
        // There are 22 map sprites, Map 0 to Map 21, one more than the number of levels.
        Add<levelSelect>(select, l => { l.loadscreen = loading; l.maps = Enumerable.Range(0, 22).Select(i => new Sprite { name = "Map " + i }).ToArray(); });

        var unlocks = Obj("Unlocks", canvas, active: false);
        var list = Obj("List", unlocks.transform);
        foreach (var unlock in Unlocks)
        {
            var row = Obj("Unlock", list.transform);
            // Splitting into at most two parts keeps the rest of the text whole, while Cost takes
            // only the first word.
            Label("Info", row.transform, unlock.Split(' ', 2)[1]);
            Label("Cost", row.transform, unlock.Split(' ')[0]);
        }
        // End follows all the Unlock rows as the last child of List.
        Obj("End", list.transform);
        // The unlocks menu gets its count label, the blocker, the row list and a scrollbar, all
        // built as children of Unlocks.
        Add<unlocksMenu>(unlocks, u => { u.text = Label("Count", unlocks.transform); u.blocker = Img("Blocker", unlocks.transform); u.buttons = list.transform; u.scroll = Add<Scrollbar>(Obj("Scrollbar", unlocks.transform)); });

        // The splash is the canvas's last child, drawn with a video player and a raw image.
        var splashScreen = Obj("Splash", canvas);
        Add<VideoPlayer>(splashScreen);
        Add<RawImage>(splashScreen);
        Add<splash>(splashScreen);
    }

    // The fader and music player that mainMenu instantiates; it lives across scenes.
    static GameObject FaderAndMusicPlayer()
    {
        var fader = Obj("_LEVEL FADER AND MUSIC PLAYER_");
        Source(fader);
        // The menu song comes first at 60 s, followed by the three level songs of 20, 25 and 30 s.
        Add<musicPlayer>(fader, m => { m.songs = new[] { Clip("Menu Song", 60), Clip("Song 1", 20), Clip("Song 2", 25), Clip("Song 3", 30) }; m.cheevo = Clip("Cheevo"); });
        Add<SteamManager>(fader);
        Img("Blackness", fader.transform);
        Label("Tip", fader.transform);
        var unlock = Img("Unlock", fader.transform);
        // The unlock banner and its text start fully transparent.
        unlock.color = Color.clear;
        Label("Text", unlock.transform).color = Color.clear;
        // MakePrefab takes the object out of the scene's roots, so it exists only as the template
        // that mainMenu copies.
        return Engine.MakePrefab(fader);
    }

    // The options panel: a hub, then the Controls, Game, Graphics and Sound panels as children 1 to 4.
    static void Options(string name, Transform parent)
    {
        var panel = Obj(name, parent);
        // Every options panel, on the title and in each level's pause menu, writes to the same
        // Mixer.
        var menu = Add<optionsMenu>(panel, m => m.myMixer = Mixer);
        // HUB is created first, so it is child 0 and the panels made by Sub follow as children 1
        // to 4.
        Obj("HUB", panel.transform);
        // The sub-panels start hidden.
        Transform Sub(string title) => Obj(title, panel.transform, active: false).transform;
        // Every toggle, slider and dropdown made by these helpers calls UpdateSettings whenever
        // its value changes.
        void Tick(Transform p, string n) => Add<Toggle>(Obj(n, p)).onValueChanged.AddListener(_ => menu.UpdateSettings());
        // Each slider also gets a child named Label.
        void Slide(Transform p, string n) { var s = Add<Slider>(Obj(n, p)); Label("Label", s.transform); s.onValueChanged.AddListener(_ => menu.UpdateSettings()); }
        void Drop(Transform p, string n) => Add<Dropdown>(Obj(n, p)).onValueChanged.AddListener(_ => menu.UpdateSettings());

        var controlsPanel = Sub("Controls");
        Tick(controlsPanel, "Gamepad Enabled"); Slide(controlsPanel, "Mouse Sensitivity"); Tick(controlsPanel, "Invert Mouse");
        var game = Sub("Game");
        Tick(game, "Show Crosshair");
        // Mirror Mode is the one control wired to ApplyMirrorMode rather than UpdateSettings.
        Add<Toggle>(Obj("Mirror Mode", game)).onValueChanged.AddListener(_ => menu.ApplyMirrorMode());
        Drop(game, "Weapon Mode"); Drop(game, "Game Speed");
        // The delete confirmation starts hidden.
        Label("DeleteSaveConfirmation", game, "ARE YOU SURE?").gameObject.SetActive(false);
        var graphics = Sub("Graphics");
        foreach (var n in new[] { "Vsync", "Shadows", "Particles", "Post Effects", "Head bobbing", "Screen Shake" }) Tick(graphics, n);
        Slide(graphics, "FOV");
        var sound = Sub("Sound");
        foreach (var n in new[] { "Master", "Music", "Sfx" }) Slide(sound, n);
    }

    // The in-level menu and HUD; its canvas (child 2) holds the crosshair first.
    static void Meta(float parTime)
    {
        var meta = Obj("_Meta");
        // The tick clip is 0.1 s long, which is 100 samples.
        Source(meta, Clip("Tick", 0.1f));
        var hud = Obj("HUD", meta.transform);
        var bar = Img("Health Bar Filling", hud.transform);
        // The trail follows the health bar's transform, cast to RectTransform.
        Add<delayedBar>(Obj("Health Trail", hud.transform), d => d.target = (RectTransform)bar.transform);
        Label("Health Text", hud.transform);
        foreach (var n in new[] { "Top CH", "Bottom CH", "Left CH", "Right CH" }) Img(n, hud.transform);
        Add<hudManager>(hud);
        // EventSystem is child 1, so Canvas comes next as child 2.
        Obj("EventSystem", meta.transform);

        var canvas = Obj("Canvas", meta.transform).transform;
        var crosshair = Obj("Crosshair", canvas).transform;
        // Crosshair is the canvas's first child, with its four arms in the order Down, Up, Right,
        // Left.
        foreach (var n in new[] { "Down", "Up", "Right", "Left" }) Img(n, crosshair);
        var pause = Obj("Pause Menu", canvas).transform;
        Label("Main Pause Screen", pause, "PAUSED");
        // The pause menu holds its own options panel, which shares the title's Mixer.
        Options("Options", pause);
        var stats = Obj("Stats", pause).transform;
        // Each stats row has a label and a snowflake, both dimmed. Color.white * 0.5 scales alpha
        // as well, giving 0.5,0.5,0.5,0.5.
        foreach (var n in new[] { "CLEARED", "TIME", "MELEE ONLY", "GUNS ONLY" }) { var row = Obj(n, stats).transform; Label("Text", row, n).color = Color.white * 0.5f; Img("Snowflake", row).color = Color.white * 0.5f; }
        var over = Obj("Game Over Popup", canvas).transform;
        var shade = Img("Fade", over);
        // The Game Over fade starts transparent, and its fade component is set to fade in.
        shade.color = Color.clear;
        Add<fade>(shade.gameObject, f => f.fadeIn = true);
        Label("Kills", over);
        Obj("Loading Popup", canvas);
        var complete = Obj("Level Complete", canvas).transform;
        // The Level Complete rows are labelled in capitals, and each row's snowflake carries an
        // Animation.
        foreach (var n in new[] { "Cleared", "Time", "Melee", "Guns" }) { var row = Obj(n, complete).transform; Label("Text", row, n.ToUpper()); Add<Animation>(Img("Snowflake", row).gameObject); }
        // The overlay image starts with a fill of 0.
        Img("Overlay", complete, 0);
        Add<popup>(Img("Card", complete).gameObject, p => p.cards = new[] { new Sprite { name = "Card 1" }, new Sprite { name = "Card 2" } });
        Label("Timer", canvas);
        Add<menuScript>(meta, m => { m.parTime = parTime; m.snowFlake = new Sprite { name = "Snowflake" }; m.goldSound = Clip("Gold"); m.myMixer = Mixer; });
    }

    // Scenes 1 to 21: one level layout.
    static void Level()
    {
        // Every pool is a child of Pool Master, created in the order below.
        var master = Obj("Pool Master");
        Add<poolMaster>(master);
        // Each pool gets its prefab, its size, whether it holds particles, and a per-frame cap
        // that is -1 unless given.
        void Pool(string name, GameObject prefab, int size, bool particles = false, int cap = -1) =>
            Add<objectPooler>(Obj(name, master.transform), p => { p.pooledObj = prefab; p.poolSize = size; p.isParticle = particles; p.maxPerFrame = cap; });
        Pool("Pool_PlayerBullets", Bullet(true), 10);
        Pool("Pool_EnemyBullets", Bullet(false), 20);
        // Sparks are the only pool given a cap, 4 per frame.
        Pool("Pool_Sparks", Effect("Sparks", true), 6, true, 4);
        Pool("Pool_Blood", Effect("Blood", false), 6, true);
        Pool("Pool_DeadSuitmen", Ragdoll("Dead Suitman"), 4);
        Pool("Pool_CorpseText", CorpseText(), 6);
        Pool("Pool_BulletHoles", BulletHole(), 4);
        Pool("Pool_DeadDoggies", Ragdoll("Dead Dog"), 2);
        var pools = new[] { "Pistols", "Bats", "Shotguns", "Knives", "Tommys", "SilencedPistols", "Wrenches", "Katanas" };
        // The weapon pools follow weapon id, so Pool_ + pools[i] holds copies of Pickup(i); for
        // example, Pool_Pistols holds id 0.
        for (int i = 0; i < 8; i++) Pool("Pool_" + pools[i], Pickup(i), 4);

        var decals = Obj("Decal Pools");
        Add<ParticleSystem>(Obj("Bullet Decals", decals.transform));
        Add<ParticleSystem>(Obj("Splat Decals", decals.transform));
        Add<ParticleDecalPools>(decals);
        Add<enemyManager>(Obj("Enemy Manager"));
        // Builds the in-level menu and HUD with the level's par time.
        Meta(ParTime);
        Player();
        // Three enemies stand at z 30, facing the player's spawn at z -3: a pistol suitman, a bat
        // suitman and a dog.
        Enemy("Suitman", V(0, 0, 30), 0);
        Enemy("Melee Suitman", V(4, 0, 30), 1);
        Enemy("Dog", V(-4, 0, 30), 0, true);
        // The spawn elevator sits on the player's start, and the exit elevator lies beyond the
        // enemies at z 40.
        Elevator("Spawn Elevator", V(0, 0, -3), true);
        Elevator("Exit Elevator", V(0, 0, 40), false);

        var door = Obj("Door", null, V(8, 0, 8));
        // The door's trigger box is 2 wide, 3 high and 0.3 thick, centred 1.5 up so that it stands
        // on the floor.
        Box(door, V(2, 3, 0.3f), V(0, 1.5f, 0), true);
        Add<Rigidbody>(door); Add<HingeJoint>(door); Source(door, Clip("Creak"));
        // Its children are Intact, Broken Forward and Broken Back, in that order.
        Broken(door, "Intact", "Broken Forward", "Broken Back");
        Add<dieOnTriggerEnter>(door); Add<doorSound>(door);
        // Layer 11 is the bit in the Glass mask that bullets are given.
        var glass = Obj("Glass", null, V(-8, 1, 8), layer: 11);
        Box(glass, V(2, 2, 0.1f), default, true);
        Broken(glass, "Pane", "Shards Forward", "Shards Back");
        Add<dieOnTriggerEnter>(glass);

        // Three lamps: one lit, one off from the start, and one lit far past the exit at z 45.
        Lamp("Lamp", V(0, 3, 4), true); Lamp("Broken Lamp", V(4, 3, 4), false); Lamp("Far Lamp", V(0, 3, 45), true);
        // Melee Spawn sets mele to true, while Gun Spawn leaves the default.
        Add<weaponSpawnPoint>(Obj("Melee Spawn", null, V(2, 0, 2)), w => w.mele = true);
        Add<weaponSpawnPoint>(Obj("Gun Spawn", null, V(-2, 0, 2)));
        var walls = Obj("Walls");
        // Each wall is a unit cube scaled to size. The side walls are 60 long and centred at z 20,
        // so they run from z -10 to 50; the far wall spans x -12 to 12 at z 52.
        foreach (var (n, p, s) in new[] { ("Left Wall", V(-12, 2, 20), V(1, 4, 60)), ("Right Wall", V(12, 2, 20), V(1, 4, 60)), ("Far Wall", V(0, 2, 52), V(24, 4, 1)) })
        {
            var wall = Obj(n, walls.transform, p);
            Add<MeshFilter>(wall, f => f.sharedMesh = Cube()); Add<MeshRenderer>(wall); Box(wall, Vector3.one);
            wall.transform.localScale = s;
        }
        // The material sits only on the Walls parent, alongside combineChildren.
        Add<MeshRenderer>(walls, r => r.sharedMaterial = new Material("Wall"));
        Add<combineChildren>(walls);
        Add<followBone>(Obj("Santa Hat", null, V(0, 2.3f, 30)));
        // The sensor at z 36 reacts only to the player's layer, checking continuously within a box
        // of half extents 1.
        Add<ReliableTrigger>(Obj("Door Sensor", null, V(0, 1, 36)), t => { t.halfExtents = V(1, 1, 1); t.hitLayers = PlayerLayer; t.continuousCheck = true; });
    }

    // A breakable's children: whole, then broken to the front and to the back, each broken one with a piece thrown that way.
    static void Broken(GameObject breakable, params string[] names)
    {
        // The whole version is child 0 and stays active, while the two broken versions start
        // hidden.
        Obj(names[0], breakable.transform);
        for (int i = 1; i < 3; i++)
        {
            var piece = Obj("Piece", Obj(names[i], breakable.transform, active: false).transform);
            // The back piece is turned 180 degrees about up, so veryForward throws it the opposite
            // way to the forward piece.
            piece.transform.localRotation = Quaternion.AngleAxis(i == 1 ? 0 : 180, Vector3.up);
            Add<Rigidbody>(piece); Add<randomVelOnEnable>(piece, v => v.veryForward = true);
        }
    }

    static void Player()
    {
        // Layer 8 matches PlayerLayer, which enemy bullets and the door sensor look for.
        var player = Obj("Player", null, V(0, 0, -3), layer: 8);
        Add<Rigidbody>(player);
        Box(player, V(1, 2, 1), V(0, 1, 0));
        // Besides the solid 1×2×1 box, the player has a trigger sphere of radius 0.8 at height 1.
        Add<SphereCollider>(player, c => { c.isTrigger = true; c.radius = 0.8f; c.center = V(0, 1, 0); });
        Source(player);
        // The camera rides a holder at eye height 1.6.
        var cam = Obj("Main Camera", Obj("Camera Holder", player.transform, V(0, 1.6f, 0)).transform);
        Add<Camera>(cam); Add<PostProcessingBehaviour>(cam); Source(cam); Add<invertCamera>(cam);
        // Child 0 is the ears, which mirror mode turns round.
        Obj("Audio Listener", cam.transform);
        var gunCam = Obj("Gun Camera", cam.transform);
        Add<Camera>(gunCam); Add<PostProcessingBehaviour>(gunCam);
        // The held weapon's hitbox is on only while it swings: `set .../Held Weapon BoxCollider.enabled true`.
        var held = Obj("Held Weapon", gunCam.transform, V(0.3f, -0.3f, 0.8f));
        Box(held, V(0.3f, 0.3f, 1.2f), default, true).enabled = false;
        // Hits with the held weapon count as from the player, push with force 300, and use the
        // player as the damage origin.
        var damage = Add<damageOnTriggerEnter>(held, d => { d.fromPlayer = true; d.damageOrigin = player.transform; d.force = 300; d.charSound = Clip("Slash"); d.wallSound = Clip("Clang"); });
        var gun = Add<gun>(held, g => g.myDamage = damage);
        // The player's own damageOnTriggerEnter is the dive: it counts as from the player, uses
        // force 100 and does not kill.
        Add<damageOnTriggerEnter>(player, d => { d.dive = true; d.fromPlayer = true; d.kill = false; d.force = 100; d.charSound = Clip("Tackle"); d.wallSound = Clip("Bump"); });
        Add<controls>(player, c => { c.cameraTransform = cam.transform; c.currentGun = gun; });
        Add<health>(player, h => { h.hurtSounds = new[] { Clip("Ouch") }; h.deathColors = new PostProcessingProfile(); });
    }

    static void Enemy(string name, Vector3 position, int weapon, bool dog = false)
    {
        var enemy = Obj(name, null, position, layer: 10);
        // Faces -z, toward the player's spawn.
        enemy.transform.rotation = Quaternion.LookRotation(Vector3.back);
        // Held at floor height, where Unity's floor would hold them.
        Add<Rigidbody>(enemy, b => b.constraints = RigidbodyConstraints.FreezePositionY);
        // A dog's box is 1×1×1.5 centred at height 0.5; a suitman's is 1×2×1 centred at height 1.
        Box(enemy, dog ? V(1, 1, 1.5f) : V(1, 2, 1), dog ? V(0, 0.5f, 0) : V(0, 1, 0));
        Add<Animator>(enemy); Source(enemy); Add<Seeker>(enemy);
        Add<SkinnedMeshRenderer>(Obj("Body", enemy.transform));
        // A dog's head and eyes sit lower, at 0.8 and 0.7, against 1.8 and 1.6 for a suitman.
        Add<SkinnedMeshRenderer>(Obj("Head", enemy.transform, V(0, dog ? 0.8f : 1.8f, 0)));
        Source(Obj("Footsteps", enemy.transform));
        var alert = Obj("Alert Text", enemy.transform, V(0, 2.5f, 0));
        Add<TextMesh>(alert, t => t.text = "!"); Add<hideAfterTime>(alert);
        var eyes = Obj("Eyes", enemy.transform, V(0, dog ? 0.7f : 1.6f, 0)).transform;
        // Each hitbox goes on layer 2 (ignore raycast) with a trigger box reaching 0.3 forward,
        // and its damage gets hit and wall sounds.
        damageOnTriggerEnter Hitbox(GameObject g) { g.layer = 2; Box(g, V(0.4f, 0.4f, 1.2f), V(0, 0, 0.3f), true); return Add<damageOnTriggerEnter>(g, d => { d.charSound = Clip("Hit"); d.wallSound = Clip("Clang"); }); }
        Transform weapons, flashes = null;
        var hitboxes = new List<damageOnTriggerEnter>();
        if (dog)
        {
            weapons = Obj("Bite", enemy.transform, V(0, 0.5f, 0.8f)).transform;
            // A dog's only weapon is its bite, which is also its only hitbox.
            hitboxes.Add(Hitbox(weapons.gameObject));
        }
        else
        {
            weapons = Obj("Weapons", enemy.transform, V(0.4f, 1.2f, 0.5f)).transform;
            Source(weapons.gameObject);
            // All eight weapon models are inactive children named from WeaponNames. Only the ones
            // without ammo (Bat, Knife, Wrench and Katana) get hitboxes.
            for (int i = 0; i < 8; i++)
            {
                var w = Obj(WeaponNames[i], weapons, active: false);
                if (MaxAmmo[i] == -1) hitboxes.Add(Hitbox(w));
            }
            flashes = Obj("Flashes", enemy.transform, V(0.4f, 1.3f, 0.9f)).transform;
            // The flashes are named by the ids of the guns with ammo (0, 2, 4 and 5), each with
            // particles and a shot sound.
            foreach (var n in new[] { "0", "2", "4", "5" }) { var f = Obj(n, flashes); Add<ParticleSystem>(f); Source(f, Clip("Shot")); }
        }
        Add<coreAI>(enemy, ai =>
        {
            // flashes stays null for a dog.
            ai.weapon = weapon; ai.imADog = dog; ai.eyes = eyes; ai.weapons = weapons; ai.flashes = flashes;
            ai.alertNoise = new[] { Clip("Hey") }; ai.fastSteps = Clip("Run", 60); ai.slowSteps = Clip("Walk", 60); ai.stunSound = Clip("Stun");
            ai.suits = new[] { new Material("Red Suit"), new Material("Green Suit") };
            // Only the World layer blocks sight and chasing.
            ai.blockingLayers = World; ai.chaseBlockingLayers = World;
        });
        // health holds every hitbox built above, and a dead-body id of 2 for a dog and 1
        // otherwise.
        Add<health>(enemy, h => { h.deadBodyID = dog ? 2 : 1; h.hurtSounds = new[] { Clip("Grunt") }; h.damages = hitboxes.ToArray(); });
    }

    static void Elevator(string name, Vector3 position, bool spawn)
    {
        var lift = Obj(name, null, position);
        // The body is kinematic, so physics does not move the elevator.
        Add<Rigidbody>(lift, b => b.isKinematic = true);
        Source(lift, Clip("Hum"));
        Add<Animation>(lift);
        // Two children share the name Floor Number, so a path reaches the second one as Floor
        // Number#2.
        Add<TextMesh>(Obj("Floor Number", lift.transform));
        Add<TextMesh>(Obj("Floor Number", lift.transform));
        // The doorway trigger starts hidden.
        Box(Obj("Doorway", lift.transform, active: false), V(2, 3, 2), V(0, 1.5f, 0), true);
        Add<elevator>(lift, e => { e.spawnElevator = spawn; e.ding = Clip("Ding"); });
    }

    static void Lamp(string name, Vector3 position, bool on)
    {
        var lamp = Obj(name, null, position);
        var renderer = Add<MeshRenderer>(lamp, r => r.sharedMaterial = new Material("Lamp On"));
        var bulb = Add<Light>(Obj("Bulb", lamp.transform));
        // The renderer starts with Lamp On, and offMat is the material swapped in when the light
        // is out.
        Add<light>(lamp, l => { l.on = on; l.myLight = bulb; l.myRenderer = renderer; l.offMat = new Material("Lamp Off"); });
    }

    // Prefabs that the pools copy.
    static GameObject Bullet(bool fromPlayer)
    {
        var bullet = Obj(fromPlayer ? "Player Bullet" : "Enemy Bullet");
        Add<Rigidbody>(bullet);
        Add<bulletTracker>(bullet, b =>
        {
            b.fromPlayer = fromPlayer; b.kill = true; b.force = 100; b.thickness = 0.05f; b.glass = Glass; b.enemiesOnly = Enemies;
            // Player bullets hit World, Bodies and Enemies, mask 1 | 8192 | 1024 = 9217. Enemy
            // bullets hit World, Bodies and the player, mask 1 | 8192 | 256 = 8449.
            b.layamask = World | Bodies | (fromPlayer ? Enemies : PlayerLayer); b.ignoreSelf = fromPlayer ? Enemies : PlayerLayer;
        });
        Add<TimedDestroy>(bullet, t => { t.time = 3; t.hideOnly = true; });
        return Engine.MakePrefab(bullet);
    }

    static GameObject Effect(string name, bool sparks)
    {
        var effect = Obj(name);
        var particles = Obj("Particles", effect.transform);
        Add<ParticleSystem>(particles);
        // Sparks get a ricochet sound played on enable, while blood particles get splatOnColission
        // instead.
        if (sparks)
        {
            Source(effect, Clip("Ricochet"));
            Add<playSoundOnEnable>(effect);
        }
        else Add<splatOnColission>(particles);
        Add<playParticleOnEnable>(effect);
        Add<TimedDestroy>(effect, t => { t.time = 0.5f; t.hideOnly = true; });
        Add<particle>(effect);
        return Engine.MakePrefab(effect);
    }

    static GameObject BulletHole()
    {
        var hole = Obj("Bullet Hole");
        // The mark sits 0.1 forward of the hole.
        Add<lerpToZero>(Obj("Mark", hole.transform, V(0, 0, 0.1f)), l => { l.finalScale = V(0.5f, 0.5f, 0.5f); l.speed = 5; });
        Add<resetLerpToZeroOnEnable>(hole);
        Add<TimedDestroy>(hole, t => { t.time = 5; t.hideOnly = true; });
        return Engine.MakePrefab(hole);
    }

    static GameObject Ragdoll(string name)
    {
        // Layer 13 is the Bodies bit that bullets include.
        var body = Obj(name, layer: 13);
        var hips = Obj("Hips", body.transform, V(0, 1, 0), layer: 13);
        Box(hips, V(0.5f, 0.5f, 0.5f));
        // The hips rigidbody is the ragdoll's root body.
        var root = Add<Rigidbody>(hips);
        Add<SkinnedMeshRenderer>(Obj("Body", body.transform));
        Add<ragdoll>(body, r => r.rootBody = root);
        return Engine.MakePrefab(body);
    }

    static GameObject CorpseText()
    {
        var text = Obj("Corpse Text");
        Add<TextMeshPro>(text); Source(text, Clip("Chime")); Add<corpseText>(text);
        return Engine.MakePrefab(text);
    }

    static GameObject Pickup(int id)
    {
        // Each pickup is on layer 12 and is named after its weapon.
        var pickup = Obj(WeaponNames[id], layer: 12);
        Add<Rigidbody>(pickup);
        Add<SphereCollider>(pickup, c => { c.isTrigger = true; c.radius = 0.6f; });
        var model = Obj("Model", pickup.transform);
        Add<MeshRenderer>(model, r => r.sharedMaterial = new Material(WeaponNames[id]));
        // The model's box starts disabled.
        Box(model, V(0.2f, 0.2f, 0.8f)).enabled = false;
        var glint = Obj("Glint", pickup.transform, V(0, 0.3f, 0));
        Add<MeshFilter>(glint, f => f.sharedMesh = Cube()); Add<sinBob>(glint, s => { s.amount = 0.1f; s.speed = 2; s.spinSpeed = 90; });
        Source(pickup, Clip("Clatter"));
        Add<noiseOnContact>(pickup);
        // ammo and maxAmmo both start at MaxAmmo[id], which is -1 for melee weapons.
        Add<grabbableWeapon>(pickup, w => { w.weaponID = id; w.maxAmmo = w.ammo = MaxAmmo[id]; w.full = new Material("Full"); w.empty = new Material("Empty"); w.other = new Material("Partly Full"); });
        // Pickups deal damage as from the player with force 200, and only the Knife (3) and Katana
        // (7) kill.
        Add<damageOnTriggerEnter>(pickup, d => { d.fromPlayer = true; d.kill = id == 3 || id == 7; d.force = 200; d.charSound = Clip("Thud"); d.wallSound = Clip("Clang"); });
        return Engine.MakePrefab(pickup);
    }

    // Scene 22: the credits roll.
    static void Credits()
    {
        // The credits reuse the in-level menu with a par time of 0.
        Meta(0);
        var roll = Obj("Credits");
        Label("Thanks", roll.transform, "THANKS FOR PLAYING");
        Add<credits>(roll);
    }
}
