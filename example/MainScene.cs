// The Main scene: GameManager and everything it reads, the player, camera, terrain, enemies, items and UI.
// Prefabs are kept under an inactive holder and placed with Instantiate, so they carry Unity's "(Clone)" names.
using System.Linq;
using EnemyAI;
using ThirdPersonCameraWithLockOn;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The spawn point; the items lie along +Z from it.</summary>
        public static readonly Vector3 Spawn = new Vector3(500, 0, 500);

        /// <summary>
        /// The hand is everything before the last slash, ending at hand_r. BuildPlayer builds that
        /// chain first, then the full path to add Sword under it.
        /// </summary>
        public const string SwordPath = "root/pelvis/spine_01/spine_02/spine_03/clavicle_r/upperarm_r/lowerarm_r/hand_r/Sword";
        /// <summary>
        /// This is the bone chain Enemy4's sword hangs from, built by Path with every link at zero
        /// local offset.
        /// </summary>
        const string EnemyHand = "Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand";
        /// <summary>
        /// This prefix is shared by the big enemy's leg and head chains. BuildMain appends the neck
        /// and head names to it again to find the head on the placed copy.
        /// </summary>
        const string BigThorax = "root/Rostrokarck_Thorax";

        /// <summary>
        /// Order matters here. The holder comes first so templates can sit under it, BuildPlayer
        /// runs before the wall and PlayerPos that read gm.player, and the HUD and battery exist
        /// before EnemyParts and the enemy templates use them.
        /// </summary>
        static void BuildMain()
        {
            GameObject prefabs = Obj("Prefabs");
            // The holder is deactivated before anything is added, so every template under it is
            // inactive in hierarchy and skipped by Host's Active and Screen. Copies that
            // Instantiate puts under another parent are not under it.
            prefabs.SetActive(false);
            Transform hold = prefabs.transform;

            var gm = Obj("GameManager").AddComponent<GameManager>();
            gm.gameObject.AddComponent<AudioSource>();
            Sounds(gm);
            // The player and enemy settings below match pair for pair except the base values, 30
            // for the player and 60 for the enemy.
            gm.m_basicExp = 30;
            gm.m_nextExpInterval = 10;
            gm.m_levelMax = 11;
            gm.m_basicExpE = 60;
            gm.m_nextExpIntervalE = 10;
            gm.m_levelMaxE = 11;
            // Each From and To pair gives two ends GameManager reads: attack 2 to 20 and defence
            // 0.1 to 5 on both sides, and enemy HP 40 to 200.
            gm.attackFrom = 2;
            gm.attackTo = 20;
            gm.defenseFrom = 0.1f;
            gm.defenseTo = 5;
            gm.enemyAttackFrom = 2;
            gm.enemyAttackTo = 20;
            gm.enemyDefenseFrom = 0.1f;
            gm.enemyDefenseTo = 5;
            gm.enemyHPMaxFrom = 40;
            gm.enemyHPMaxTo = 200;
            // Order counts here: Sky is at index 0 and EndingSky at index 1.
            gm.skyBoxMat = new[] { Mat("Sky"), Mat("EndingSky") };

            // World
            var terrain = Obj("Terrain").AddComponent<Terrain>();
            // The terrain sits at the origin, so Spawn (500, 0, 500) is the middle of its 1000 by
            // 1000 ground; 600 is its height.
            terrain.terrainData = new TerrainData { name = "TerrainData", size = new Vector3(1000, 600, 1000) };
            gm.terrain = terrain;
            Obj("PSpawnPoint", null, Spawn, "PSpawnPoint");

            // The camera is three up and eight behind the spawn, at (500, 3, 492), and Camera tags
            // it MainCamera.
            GameObject cam = Camera("Main Camera", Spawn + new Vector3(0, 3, -8));
            cam.AddComponent<ThirdPersonCamera>();
            cam.AddComponent<CameraFilterPack_TV_Noise>();
            gm.mainCamera = cam;
            var volume = Obj("PostProcessVolume").AddComponent<PostProcessVolume>();
            volume.profile = new PostProcessProfile { name = "Profile" };
            // The profile is new and holds only ChromaticAberration settings.
            volume.profile.AddSettings<ChromaticAberration>();
            gm.volume = volume;
            gm.bgm1 = Obj("BGM1");
            gm.bgm2 = Obj("BGM2");
            gm.windSound = Obj("WindSound");
            foreach (GameObject s in new[] { gm.bgm1, gm.bgm2, gm.windSound }) s.AddComponent<AudioSource>();

            // The tower stands at (550, 0, 550), scaled to 10 wide and 20 tall. Its camera is 20
            // short of it on Z at (550, 0, 530) and, not being main, stays untagged.
            var tower = Obj("Tower", null, new Vector3(550, 0, 550)).AddComponent<Tower>();
            tower.transform.localScale = new Vector3(10, 20, 10);
            gm.tower = tower.gameObject;
            GameObject towerCam = Camera("TowerCamera", new Vector3(550, 0, 530), false);
            towerCam.AddComponent<TowerCamera>().tower = tower.transform;
            gm.towerCamera = towerCam;
            GameObject endingCam = Camera("EndingCamera", new Vector3(500, 50, 400), false);
            // One 5 s clip whose end signal calls gm.EndingTextOn.
            Animator(endingCam, Controller("EndingCamera", null, Signal("End", 5f, () => gm.EndingTextOn())));
            gm.endingCamera = endingCam;
            gm.endingPlayer = Obj("EndingPlayer");
            gm.endingPlayer.SetActive(false);

            // Prefabs placed by the game
            gm.baseObject = Obj("Base", hold);
            // The camp template has tag Camp, a trigger of radius 2, and a Canvas whose Image
            // child starts inactive; UI nested in UI puts the Image on layer 5.
            GameObject camp = Obj("Camp", hold, null, "Camp");
            camp.AddComponent<CampObject>();
            Trigger<SphereCollider>(camp, 2f);
            UI("Image", UI("Canvas", camp.transform).transform).SetActive(false);
            gm.campPlace = camp;
            gm.campPlace2 = Obj("Marker", hold);
            // The battery template has radius 0.5. It is also every enemy's drop through
            // EnemyParts and the source of the copy placed 5 from the spawn.
            GameObject battery = Obj("Battery", hold, null, "Battery");
            Trigger<SphereCollider>(battery, 0.5f);

            // Player
            PlayerAction playerA = BuildPlayer(gm, hold);

            // UI
            BuildMainUI(gm, playerA);
            // gm.iconSelector holds the object, not the IconSelector component the builder
            // returns.
            IconSelector icons = BuildStatusPanel(gm);
            gm.iconSelector = icons.gameObject;
            BuildConsole(gm);

            // Enemies, each under its master
            gm.enemyMaster = Obj("EnemyMaster");
            // The masters sit at the origin. The positions given to Instantiate below are world
            // positions, with the master only as parent.
            gm.bigMaster = Obj("BigMaster");
            gm.bossMaster = Obj("BossMaster");
            gm.supplyMaster = Obj("SupplyMaster");
            var hud = Obj("HealthHUD", hold);
            hud.AddComponent<HealthBillboardManager>();
            // Bar is created with a RectTransform component type so the cast below holds. Layer 5
            // is set by hand, since UI is not used here.
            var bar = new GameObject("Bar", typeof(RectTransform)) { layer = UILayer };
            bar.transform.SetParent(hud.transform, false);
            ((RectTransform)bar.transform).sizeDelta = new Vector2(100, 10);
            // EnemyParts needs the HUD and battery built above and adds its effect templates under
            // the holder.
            var effects = new EnemyParts(hold, hud, battery);
            // The Enemy4 template is built under the holder, then copied 25 east of the spawn and
            // turned -90 degrees so it faces -X, toward the spawn.
            Object.Instantiate(Enemy4(effects), new Vector3(525, 0, 500), Quaternion.Euler(0, -90, 0), gm.enemyMaster.transform);
            // The big enemy's copy stands 100 west of the spawn, turned 90 degrees to face +X,
            // toward it.
            GameObject big = Object.Instantiate(BigEnemy(effects), new Vector3(400, 0, 500), Quaternion.Euler(0, 90, 0), gm.bigMaster.transform);
            // The head is looked up on the copy, so rooter points at the placed enemy; the
            // template's BossHead is not given one here.
            big.transform.Find(BigThorax + "/Rostrokarck_Neck1/Rostrokarck_Neck2/Rostrokarck_Head").GetComponent<BossHead>().rooter = big;
            // Three junk points lie near the big enemy, between x = 380 and 410.
            foreach (Vector3 p in new[] { new Vector3(390, 0, 480), new Vector3(410, 0, 520), new Vector3(380, 0, 510) })
                Obj("JunkPoint", null, p, "JunkPoint");
            // The dog stands 40 south of the spawn, unrotated, so it faces +Z toward it.
            Object.Instantiate(Dog(effects), new Vector3(500, 0, 460), Quaternion.identity, gm.bossMaster.transform);
            // The supply drop is built live under its master, 60 above ground at (490, 60, 490),
            // not copied from a template.
            BuildSupplyDrop(gm.supplyMaster.transform, new Vector3(490, 60, 490));

            // Items near the spawn point, along +Z
            Object.Instantiate(battery, Spawn + new Vector3(0, 0, 5), Quaternion.identity);
            // A battery copy lies at +5. Along +Z from the spawn come the console at +10, the
            // mushroom at +15 and the credit at +20, each a 0.5 trigger with its own tag.
            Trigger<SphereCollider>(Obj("Console", null, Spawn + new Vector3(0, 0, 10), "Console"), 0.5f);
            GameObject mushroom = Obj("Mushroom", null, Spawn + new Vector3(0, 0, 15), "Mushroom");
            Trigger<SphereCollider>(mushroom, 0.5f);
            mushroom.AddComponent<Mushroom>();
            Trigger<SphereCollider>(Obj("Credit", null, Spawn + new Vector3(0, 0, 20), "Credit"), 0.5f);
            // Each trash item is a Trash{kind} trigger tagged with its own name, at the local
            // origin of a TrashBox{kind} parent placed z along +Z from the spawn.
            void Trash(int kind, float z) =>
                Trigger<SphereCollider>(Obj("Trash" + kind, Obj("TrashBox" + kind, null, Spawn + new Vector3(0, 0, z)).transform, null, "Trash" + kind), 0.5f);
            // Kinds 1, 2 and 3 land at z = 25, 30 and 35.
            for (int i = 1; i <= 3; i++) Trash(i, 20 + 5 * i);
            // Three more Trash1 boxes past the house, so the five-icon cap is reached by play.
            foreach (float z in new[] { 55f, 60f, 65f }) Trash(1, z);
            Trigger<SphereCollider>(Obj("Gem", Obj("GemStone", null, Spawn + new Vector3(0, 0, 40)).transform, null, "Gem"), 0.5f);
            // Past the gem at +40, the man lies at +45 with a 2 s Wake clip and a SmokeEffect
            // child, and the house stands at +50 with a unit box trigger.
            GameObject man = Obj("Man", null, Spawn + new Vector3(0, 0, 45), "Man");
            Trigger<SphereCollider>(man, 0.5f);
            Animator(man, Controller("Man", null, Clip("Wake", 2f)));
            Obj("SmokeEffect", man.transform);
            GameObject house = Obj("House", null, Spawn + new Vector3(0, 0, 50), "House");
            Trigger<BoxCollider>(house, 1f);
            // The fan's position is a world position set after parenting: 3 above the house, at
            // (500, 3, 550).
            Obj("Fan", house.transform, Spawn + new Vector3(0, 3, 50)).AddComponent<JustRotate>();
            // The wall stands 25 behind the spawn at z = 475, a solid 6 by 4 by 0.5 box, not a
            // trigger.
            var wall = Obj("Wall", null, Spawn + new Vector3(0, 0, -25)).AddComponent<WallObj>();
            wall.gameObject.AddComponent<BoxCollider>().size = new Vector3(6, 4, 0.5f);
            // This line reads gm.player, so it must follow BuildPlayer; the PlayerPos lines below
            // do too.
            wall.player = gm.player.transform;
            var spawner = Obj("PlayerPos").AddComponent<PlayerPos>();
            spawner.player = gm.player;
            // PlayerPos gets the base template, which lives under the inactive holder.
            spawner.baseObject = gm.baseObject;

            Obj("EventSystem").AddComponent<EventSystem>();
        }

        /// <summary>
        /// BuildPlayer fills gm.player last and returns the PlayerAction, so BuildMainUI can hand
        /// it the stamina bar and the mushroom menus.
        /// </summary>
        static PlayerAction BuildPlayer(GameManager gm, Transform hold)
        {
            GameObject player = Obj("Player", null, Spawn, "Player");
            player.AddComponent<CharacterController>();
            var capsule = player.AddComponent<CapsuleCollider>();
            // The capsule is centred 1 above the feet with radius 0.4, beside the
            // CharacterController, and the Rigidbody is kinematic.
            capsule.center = new Vector3(0, 1, 0);
            capsule.radius = 0.4f;
            player.AddComponent<Rigidbody>().isKinematic = true;
            player.AddComponent<AudioSource>();
            var playerC = player.AddComponent<PlayerController>();
            var playerA = player.AddComponent<PlayerAction>();
            player.AddComponent<SimplePlayerHealth>();
            Sounds(playerC);
            Sounds(playerA);
            playerC.rotateSpeed = 10f;
            // In Attack, SwordP and StaminaMinus both fire at 0.1 s. The hit box is on from 0.2 to
            // 0.5 s, 0.3 s in all, and AttackDelay comes at 0.7 s of 0.8.
            var clips = new[]
            {
                Clip("Attack", 0.8f, (0.1f, "SwordP"), (0.1f, "StaminaMinus"), (0.2f, "BoxOn"), (0.5f, "BoxOff"), (0.7f, "AttackDelay")),
                Clip("Eat", 1f, (0.8f, "Eat")),
                Clip("Hunger", 1f, (0.9f, "HungerOn")),
                Clip("Craft", 1.5f, (0.5f, "CampS")),
            };
            // Both controllers share the clips above, and the animator starts on animC1.
            playerC.animC1 = Controller("PlayerFree", null, clips);
            playerC.animC2 = Controller("PlayerLockOn", null, clips);
            Animator(player, playerC.animC1);
            GameObject voice = Obj("Voice", player.transform);
            voice.AddComponent<AudioSource>();
            playerA.voice = voice;

            // Every link Path creates has zero local offset, so setting the hand's local position
            // puts it (0.3, 1.2, 0.3) from the player's origin. The second Path reuses this chain
            // and adds only Sword.
            GameObject hand = Path(player, SwordPath.Substring(0, SwordPath.LastIndexOf('/')));
            hand.transform.localPosition = new Vector3(0.3f, 1.2f, 0.3f);
            GameObject sword = Path(player, SwordPath);
            Obj("sm_spear", sword.transform).AddComponent<Tiny.Trail>();
            // The blade's edges, from its base to its tip.
            var ends = new[] { ("Start", 0f, 0.3f), ("End", 0f, 3.2f), ("Start2", 0.2f, 0.3f), ("End2", 0.2f, 3.2f) }.Select(e =>
            {
                // Each tuple is a name, a local x and a local z on the sword. Start and End are at
                // x 0, Start2 and End2 at x 0.2, and both pairs run from z 0.3 to 3.2, a 2.9-long
                // edge.
                Transform t = Obj(e.Item1, sword.transform).transform;
                t.localPosition = new Vector3(e.Item2, 0, e.Item3);
                return t;
            }).ToArray();
            // The trail collider is a root object, not a sword child. It is tied to the blade only
            // by the four edge transforms and to the player by rooter.
            var trail = Obj("TrailCollider").AddComponent<TrailCollider>();
            trail.rooter = player;
            trail.startPosition = ends[0];
            trail.endPosition = ends[1];
            trail.startPosition2 = ends[2];
            trail.endPosition2 = ends[3];
            playerA.trailObject = trail.gameObject;
            // This is an empty array, so the player has no sword effects.
            playerA.swordeffect = new GameObject[0];
            playerA.trailEffect = Obj("TrailEffect", sword.transform);
            // The block effect is a template under the holder; the other effects are live children
            // of the sword, hand or player.
            playerA.blockEffect = Obj("BlockEffect", hold);
            playerA.flameSword = Obj("FlameSword", sword.transform);
            // fireWeapon and flameSword are one object.
            gm.fireWeapon = playerA.flameSword;
            gm.playerWeapon = sword;
            gm.hammerObj = Obj("Hammer", hand.transform);
            gm.handMushRoom = Obj("HandMushroom", hand.transform);
            gm.healEffect = Obj("HealEffect", player.transform);
            gm.healArm = Obj("HealArm", player.transform);
            gm.fireArm = Obj("FireArm", player.transform);
            gm.stunArm = Obj("StunArm", player.transform);
            gm.shieldArm = Obj("ShieldArm", player.transform);
            // gm.player is set last, and the wall and PlayerPos in BuildMain read it afterwards.
            gm.player = player;
            return playerA;
        }

        static void BuildMainUI(GameManager gm, PlayerAction playerA)
        {
            // MainUI and NormalCanvas are separate root UI objects, and the HUD pieces below are
            // children of MainUI.
            Transform main = UI("MainUI", null).transform;
            gm.mainUI = main.gameObject;
            gm.normalCanvas = UI("NormalCanvas", null);
            gm.levelText = Text("Level", main, "1").gameObject;
            gm.expBar = UI("ExpBar", main).AddComponent<SimpleHealthBar>();
            // One bar component is shared by GameManager and PlayerAction.
            gm.staminaBar = playerA.staminaBar = UI("StaminaBar", main).AddComponent<SimpleHealthBar>();
            gm.campNumberText = Text("CampNumber", main).gameObject;
            gm.mushRoomNumberText = Text("MushroomNumber", main).gameObject;
            gm.systemSuccessNumberText = Text("SystemSuccessNumber", main).gameObject;
            gm.batteryNumberText = Text("BatteryNumber", main).gameObject;
            gm.killedBossNumberText = Text("KilledBossNumber", main).gameObject;
            // Host's Describe reports this object's level as its negated local y, so a y of -2.5
            // shows as level 2.5.
            gm.foodLevel = UI("FoodLevel", main);
            gm.control1 = UI("Controls1", main, "CONTROLS 1");
            gm.control2 = UI("Controls2", main, "CONTROLS 2");
            gm.batteryText = UI("BatteryText", main, "BATTERY +1");
            gm.getIconText = UI("GetIconText", main, "GET ICON");
            gm.getExpText = UI("GetExpText", main, "");
            gm.saveText = UI("SaveText", main, "SAVE");
            // Progress holds a legacy Text and the SliderValuePass that receives each new slider
            // value through onValueChanged. The host command "slide Slider 0.5" sets that slider.
            GameObject progress = UI("Progress", main);
            progress.AddComponent<Text>();
            var pass = progress.AddComponent<SliderValuePass>();
            UI("Slider", main).AddComponent<Slider>().onValueChanged.AddListener(pass.UpdateProgress);

            // The stage title's controller starts in StageTitle, a 3 s clip whose end signal calls
            // gm.PlayerPos.
            var stageAnim = Controller("StageText", "StageTitle", Signal("StageTitle", 3f, () => gm.PlayerPos()));
            gm.stageText = UI("StageText", null, "STAGE 1");
            Animator(gm.stageText, stageAnim);
            gm.tutorialPanel = UI("TutorialPanel", null);
            // Each language holds a single text object under the tutorial panel.
            gm.englishInfo = new[] { UI("TutorialEnglish", gm.tutorialPanel.transform, "How to play (English)") };
            gm.japaneseInfo = new[] { UI("TutorialJapanese", gm.tutorialPanel.transform, "How to play (Japanese)") };
            gm.gameOverText = UI("GameOver", null, "GAME OVER");
            // The assignment inside the call sets the field and passes the same object, which gets
            // an empty controller named after it.
            Animator(gm.retryText = UI("Retry", gm.gameOverText.transform, "2: RETRY"));
            Animator(gm.quitText = UI("Quit", gm.gameOverText.transform, "3: QUIT"));
            gm.quitTheGameText = UI("QuitTheGame", null, "QUIT THE GAME?");
            Animator(gm.yesText = UI("Yes", gm.quitTheGameText.transform, "2: YES"));
            Animator(gm.noText = UI("No", gm.quitTheGameText.transform, "3: NO"));
            gm.endingText = UI("EndingText", null, "THE END");
            gm.endingText2 = UI("EndingText2", null, "THANK YOU FOR PLAYING");
            gm.uploadOKText = UI("UploadOK", null, "UPLOAD OK");
            gm.uploadFailText = UI("UploadFail", null, "UPLOAD FAILED");

            GameObject mushroomMenu = UI("MushroomCanvas", null);
            // The menu starts inactive, so Host can't click Get or Send until it is shown.
            mushroomMenu.SetActive(false);
            playerA.mushRoomCanvas = mushroomMenu;
            playerA.mushRoomButton = Button("Get", mushroomMenu.transform, gm.GetMushRoom);
            Button("Send", mushroomMenu.transform, gm.SendMushRoom);
            GameObject stockMenu = UI("StockCanvas", null);
            stockMenu.SetActive(false);
            playerA.stockMushRoomCanvas = stockMenu;
            // Take and Exit likewise wait for the stock menu to be active, and its two number
            // texts sit beside them.
            playerA.stockButton = Button("Take", stockMenu.transform, gm.TakeMushRoom);
            Button("Exit", stockMenu.transform, gm.ExitStock);
            gm.mushRoomNumberText2 = Text("HandNumber", stockMenu.transform).gameObject;
            gm.stockMushRoomNumberText = Text("StockNumber", stockMenu.transform).gameObject;
        }

        static IconSelector BuildStatusPanel(GameManager gm)
        {
            Transform panel = UI("StatusPanel", null).transform;
            gm.statusPanel = panel.gameObject;
            gm.attackPointText = Text("AttackPoint", panel).gameObject;
            gm.defensePointText = Text("DefensePoint", panel).gameObject;
            // These buttons call GameManager directly, and Host clicks them by name, as in "click
            // HP+".
            Button("HP+", panel, gm.HPPlus);
            Button("Attack+", panel, gm.AttackPlus);
            Button("Defense+", panel, gm.DefensePlus);
            Button("Stamina+", panel, gm.StaminaPlus);
            Button("Decide", panel, gm.Decide);

            // IconSelector is a root object off the UI layer, so Screen never lists it; its images
            // and texts are children of the panel.
            GameObject go = Obj("IconSelector");
            go.AddComponent<AudioSource>();
            var icons = go.AddComponent<IconSelector>();
            Sounds(icons);
            icons.weaponCanvas = panel.gameObject;
            // The library holds 59 sprites, Icon0 through Icon58.
            icons.iconLibrary = Sprites("Icon", 59).ToList();
            // There are five inventory slots, each with a matching selector overlay: Inventory0–4
            // and Selector0–4.
            icons.inventoryIcons = Enumerable.Range(0, 5).Select(i => UI("Inventory" + i, panel).AddComponent<Image>()).ToArray();
            icons.selectorOverlays = Enumerable.Range(0, 5).Select(i => UI("Selector" + i, panel).AddComponent<Image>()).ToArray();
            icons.leftIconDisplay = UI("LeftIcon", panel).AddComponent<Image>();
            icons.rightIconDisplay = UI("RightIcon", panel).AddComponent<Image>();
            icons.resultText = Text("Result", panel);
            icons.healEffectText = Text("HealEffectText", panel);
            icons.burnEffectText = Text("BurnEffectText", panel);
            // The damage-reduction text is named ShieldEffectText on screen.
            icons.damageReductionEffectText = Text("ShieldEffectText", panel);
            icons.stunEffectText = Text("StunEffectText", panel);
            return icons;
        }

        static void BuildConsole(GameManager gm)
        {
            gm.consoleWindow = UI("ConsoleWindow", null, "CONSOLE");
            GameObject game = UI("MemoryCode", null);
            // The memory game starts inactive, and its buttons with it.
            game.SetActive(false);
            game.AddComponent<AudioSource>();
            var code = game.AddComponent<MemoryCode>();
            Sounds(code);
            code.displayText = Text("Display", game.transform);
            code.feedbackText = Text("Feedback", game.transform);
            code.buttons = new Button[5];
            for (int i = 0; i < 5; i++)
            {
                // Each pass takes a fresh copy, so the lambda captures index, not the shared loop
                // variable i, which would be 5 for every button once the loop ends.
                int index = i;
                code.buttons[i] = Button("Code" + i, game.transform, () => code.OnButtonPress(index));
                // Each button gets a child label from 'A' + i, so the labels run A to E.
                Text("Symbol" + i, code.buttons[i].transform, ((char)('A' + i)).ToString());
            }
            gm.memoryGameObject = game;
        }

        /// <summary>The effects, HUD and drop every enemy prefab shares.</summary>
        sealed class EnemyParts
        {
            /// <summary>
            /// There is one template of each, shared by every enemy built with this EnemyParts.
            /// </summary>
            public readonly GameObject hud, battery, blood, damage, death, blade, crack, mine, homing, ground;

            public EnemyParts(Transform hold, GameObject hud, GameObject battery)
            {
                this.hud = hud;
                this.battery = battery;
                blood = Obj("BloodSample", hold);
                damage = Obj("DamageEffect", hold);
                death = Obj("DeathEffect", hold);
                blade = Obj("BladeEffect", hold);
                crack = Obj("CrackEffect", hold);
                homing = Obj("HomingMissile", hold);
                ground = Obj("GroundEffect", hold);
                // The mine carries tag Mine and a 0.5 trigger.
                mine = Obj("Mine", hold, null, "Mine");
                Trigger<SphereCollider>(mine, 0.5f);
            }
        }

        /// <summary>The parts every enemy has: body, health with its HUD, sounds and the Canvas child its death hides.</summary>
        static GameObject EnemyBase(string name, EnemyParts parts, float radius)
        {
            // The enemy is parented to the HUD's parent, the holder, so each one is itself an
            // inactive template tagged Enemy.
            GameObject e = Obj(name, parts.hud.transform.parent, null, "Enemy");
            var cc = e.AddComponent<CharacterController>();
            cc.radius = radius;
            // The centre height is the radius but at least 1, and the height is twice that, so the
            // capsule's bottom is at the object's origin. Radius 0.5 gives centre 1 and height 2;
            // radius 1.5 gives 1.5 and 3.
            cc.center = new Vector3(0, System.Math.Max(1f, radius), 0);
            cc.height = cc.center.y * 2;
            e.AddComponent<Rigidbody>().isKinematic = true;
            e.AddComponent<NavMeshAgent>();
            e.AddComponent<AudioSource>();
            Obj("Canvas", e.transform);
            var health = e.AddComponent<EnemyHealth>();
            Sounds(health);
            health.healthHUD = parts.hud;
            health.bloodSample = parts.blood;
            // Both damage effects point to the same template.
            health.damageEffect = health.damageEffect2 = parts.damage;
            health.deathEffect = parts.death;
            health.battery = parts.battery;
            // There are two skinned bodies, each with its own material from Renderer. enemyMat and
            // enemyMat2 are one-slot arrays left holding null.
            health.enemyBody = new[] { Renderer<SkinnedMeshRenderer>("Body", e.transform).gameObject };
            health.enemyBody2 = new[] { Renderer<SkinnedMeshRenderer>("Body2", e.transform).gameObject };
            health.enemyMat = new Material[1];
            health.enemyMat2 = new Material[1];
            return e;
        }

        static EnemyA4 EnemyAI(GameObject e, EnemyParts parts)
        {
            // This is added after EnemyBase, so the health component and bodies already exist. The
            // blade and crack effects are shared templates; the effect and stop points are
            // children of this enemy.
            var ai = e.AddComponent<EnemyA4>();
            Sounds(ai);
            ai.bladeEffect = parts.blade;
            ai.crackEffect = parts.crack;
            ai.effectPoint = Obj("EffectPoint", e.transform);
            ai.stopEffect = Obj("StopEffect", e.transform);
            return ai;
        }

        /// <summary>EnemyParent with the far (idle) and near (fighting) animator controllers.</summary>
        static GameObject DistanceSwitch(GameObject e, string box2On, string box2Off)
        {
            // animator1 is the far set, one 1 s Idle clip with Idle as its default state. The
            // animator itself starts on animator2, the near set.
            var parent = e.AddComponent<EnemyParent>();
            parent.animator1 = Controller(e.name + "Far", "Idle", Clip("Idle", 1f));
            parent.animator2 = EnemyNear(e.name + "Near", box2On, box2Off);
            Animator(e, parent.animator2);
            return e;
        }

        /// <summary>
        /// There are nine clips. Combo runs the BoxOn hit from 0.3 to 0.6 s and the second box from
        /// 0.8 to 1.0 s, and Combo2 swaps that order. Enemy4 passes BoxOn and BoxOff, so its second
        /// hit reuses the first box; the big enemy passes BoxOn2 and BoxOff2. Block plays under
        /// state Shield and Sword_Hit_R_2 under damage_A.
        /// </summary>
        static RuntimeAnimatorController EnemyNear(string name, string box2On, string box2Off) => Controller(name, null,
            Clip("Fire", 1f, (0.1f, "EDodge"), (0.2f, "SwordP"), (0.3f, "BoxOn"), (0.6f, "BoxOff"), (0.6f, "DDodge"), (0.9f, "AttackDelay")),
            Clip("Combo", 1.4f, (0.1f, "EDodge"), (0.3f, "BoxOn"), (0.6f, "BoxOff"), (0.8f, box2On), (1.0f, box2Off), (1.0f, "DDodge"), (1.3f, "AttackDelay")),
            Clip("Combo2", 1.4f, (0.1f, "EDodge"), (0.3f, box2On), (0.6f, box2Off), (0.8f, "BoxOn"), (1.0f, "BoxOff"), (1.0f, "DDodge"), (1.3f, "AttackDelay")),
            Clip("Dodge", 0.6f), Clip("DodgeR", 0.6f), Clip("DodgeL", 0.6f),
            State("Shield", Clip("Block", 0.5f, (0f, "SBoxOn"), (0.5f, "SBoxOff"))), State("damage_A", Clip("Sword_Hit_R_2", 0.4f)),
            Clip("Stun", 0.2f, (0.2f, "DamageOff")));

        static GameObject Enemy4(EnemyParts parts)
        {
            GameObject e = EnemyBase("Enemy4", parts, 0.5f);
            e.AddComponent<StateController>();
            EnemyAI(e, parts);
            GameObject hand = Path(e, EnemyHand);
            // The hand offset is the same as the player's, (0.3, 1.2, 0.3) from the enemy's
            // origin.
            hand.transform.localPosition = new Vector3(0.3f, 1.2f, 0.3f);
            GameObject sword = Obj("Sword", hand.transform, null, "GSword");
            var box = Trigger<BoxCollider>(sword);
            // The trigger starts as a unit cube, then becomes a 0.2 by 0.2 by 4.5 box centred 2.25
            // ahead, so it runs from the hand to 4.5 in front of it.
            box.center = new Vector3(0, 0, 2.25f);
            box.size = new Vector3(0.2f, 0.2f, 4.5f);
            Obj("SwordD", hand.transform).AddComponent<Tiny.Trail>();
            return DistanceSwitch(e, "BoxOn", "BoxOff");
        }

        static GameObject BigEnemy(EnemyParts parts)
        {
            GameObject e = EnemyBase("BigEnemy", parts, 1.5f);
            EnemyAI(e, parts);
            e.AddComponent<BossOut>();
            foreach (string leg in new[] { "Right", "Left" })
            {
                GameObject thumb = Path(e, BigThorax + $"/Rostrokarck_Leg{leg}Front1/Rostrokarck_Leg{leg}Front2/Rostrokarck_Leg{leg}Front3/Rostrokarck_Leg{leg}FrontThumb");
                // The front thumbs sit 1 to either side, 1 up and 2.5 forward of the origin.
                thumb.transform.localPosition = new Vector3(leg == "Right" ? 1f : -1f, 1f, 2.5f);
                // A leg reaches a player anywhere within 10, where the creature starts its attacks.
                var reach = Trigger<BoxCollider>(Obj("Cube", thumb.transform, null, "ESword"), 1.5f);
                // Centre 3.5 and length 9 make the box run from 1 behind to 8 ahead of the thumb,
                // which puts its front 10.5 ahead of the enemy's origin.
                reach.center = new Vector3(0, 0, 3.5f);
                reach.size = new Vector3(1.5f, 1.5f, 9f);
            }
            GameObject head = Path(e, BigThorax + "/Rostrokarck_Neck1/Rostrokarck_Neck2/Rostrokarck_Head");
            head.transform.localPosition = new Vector3(0, 2f, 2.2f);
            // The head has a solid cube collider of edge 2, plus a 1.2 cube trigger child tagged
            // ESword, 0.8 ahead of it.
            head.AddComponent<BoxCollider>().size = Vector3.one * 2f;
            head.AddComponent<BossHead>();
            Trigger<BoxCollider>(Obj("Cube", head.transform, null, "ESword"), 1.2f).center = new Vector3(0, 0, 0.8f);
            return DistanceSwitch(e, "BoxOn2", "BoxOff2");
        }

        static GameObject Dog(EnemyParts parts)
        {
            // Radius 0.6 is below 1, so the controller's centre is 1 and its height 2.
            GameObject e = EnemyBase("Dog", parts, 0.6f);
            // A body box for hits, as the controller's own collider is off during an attack.
            var body = e.AddComponent<BoxCollider>();
            // The box matches the controller's span, 2 tall from the origin up.
            body.center = new Vector3(0, 1, 0);
            body.size = new Vector3(1.2f, 2, 1.2f);
            var dog = e.AddComponent<DogController>();
            Sounds(dog);
            foreach (string side in new[] { "R", "L" })
            {
                GameObject claw = Obj("Claw" + side, e.transform, null, "GSword");
                // The claws sit 0.3 to either side, 0.5 up and 0.5 forward.
                claw.transform.localPosition = new Vector3(side == "R" ? 0.3f : -0.3f, 0.5f, 0.5f);
                // Each claw reaches a player within 7, where the dog starts its attacks.
                var box = Trigger<BoxCollider>(claw);
                // Centre 3.3 and length 6.6 run the box from the claw to 6.6 ahead of it, which is
                // 7.1 ahead of the dog's origin.
                box.center = new Vector3(0, 0, 3.3f);
                box.size = new Vector3(0.6f, 1f, 6.6f);
                if (side == "R") dog.clawR = claw;
                else dog.clawL = claw;
            }
            dog.stopEffect = Obj("StopEffect", e.transform);
            dog.bladeEffect = parts.blade;
            dog.homingMissle = parts.homing;
            dog.homingPoint = Obj("HomingPoint", e.transform);
            dog.mines = parts.mine;
            dog.groundEffect = parts.ground;
            dog.groundPos = Obj("GroundPos", e.transform);
            dog.normalBody = new[] { Obj("NormalBody", e.transform) };
            dog.batEffectBody = new[] { Obj("BatBody", e.transform) };
            // The bat body starts hidden while the normal body stays shown.
            dog.batEffectBody[0].SetActive(false);
            dog.fireEffect = Obj("FireEffect", e.transform);
            dog.electricEffect = Obj("ElectricEffect", e.transform);
            dog.poisonEffect = Obj("PoisonEffect", e.transform);
            // Attack1 uses the BoxOn and BoxOff events and sends Mine at 0.5 s. Attack2 uses
            // LBoxOn and LBoxOff and sends Homing at 0.4 s.
            Animator(e, Controller("Dog", null,
                Clip("Attack1", 1f, (0.1f, "EDodge"), (0.3f, "BoxOn"), (0.4f, "GroundSound"), (0.5f, "Mine"), (0.6f, "BoxOff"), (0.6f, "DDodge")),
                Clip("Attack2", 1f, (0.1f, "EDodge"), (0.3f, "LBoxOn"), (0.4f, "Homing"), (0.6f, "LBoxOff"), (0.6f, "DDodge"))));
            return e;
        }

        static void BuildSupplyDrop(Transform master, Vector3 position)
        {
            GameObject root = Obj("SupplyDrop", master, position);
            // The root's Rigidbody keeps its defaults, unlike the kinematic ones on the player and
            // enemies.
            var rb = root.AddComponent<Rigidbody>();
            var drop = root.AddComponent<SupplyDrop>();
            Sounds(drop);
            drop.supplyDrop = root;
            drop.distanceSphere = Obj("DistanceSphere", root.transform);
            drop.supplyDropMesh = Obj("SupplyDropMesh", root.transform);
            // The mesh animator holds four clips, Deploy being 8.33 s, and names no default state.
            Animator(drop.supplyDropMesh, Controller("SupplyDrop", null, Clip("Initial", 1f), Clip("Deploy", 8.33f), Clip("Falling", 1f), Clip("Land", 1f)));
            drop.supplyDropCollider = Obj("SupplyDropCollider", root.transform);
            var box = drop.supplyDropCollider.AddComponent<BoxCollider>();
            // This is a solid 1.5 cube centred 0.75 up, so its bottom is at the root.
            box.center = new Vector3(0, 0.75f, 0);
            box.size = new Vector3(1.5f, 1.5f, 1.5f);
            drop.openCrate = Obj("OpenCrate", root.transform);
            // The crate pickup is a 0.5 trigger tagged Crate, 0.5 up under OpenCrate.
            Trigger<SphereCollider>(Obj("Crate", drop.openCrate.transform, null, "Crate"), 0.5f).center = new Vector3(0, 0.5f, 0);
            GameObject overlap = Obj("OverlapBox", root.transform);
            // This is a 3 cube trigger centred 0.75 up. Its OverlapAction is given this drop and
            // the single tag Player.
            var trigger = Trigger<BoxCollider>(overlap, 3f);
            trigger.center = new Vector3(0, 0.75f, 0);
            var action = overlap.AddComponent<OverlapAction>();
            action.supplyDrop = drop;
            action.overlapTags = new[] { "Player" };
            // These fields are private, so Set writes them by name after the objects they point to
            // exist.
            Set(drop, "overlapBox", overlap);
            Set(drop, "closedCrateBone", Obj("ClosedCrateBone", drop.supplyDropMesh.transform));
            Set(drop, "parachuteBone1", Obj("ParachuteBone1", drop.supplyDropMesh.transform));
            Set(drop, "parachuteBone2", Obj("ParachuteBone2", drop.supplyDropMesh.transform));
        }

        /// <summary>Sets a private [SerializeField] field, as the inspector does.</summary>
        static void Set(Object target, string field, object value) =>
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }
}
