// The main scene as the Unity editor would hold it, built in code: the objects, names, children and inspector
// fields the game's scripts look up, with blank art. The player and the tests load it with LabScene.Build().
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class LabScene
{
    /// <summary>
    /// Builds between EngineHost.BeginScene and EngineHost.StartScene: first the placed objects and
    /// waypoints, then managers, canvas UI and prefabs, and last the cross-references, so every
    /// field is set before StartScene is called. Make fills only null art fields, so each component
    /// reference the scripts read has to be assigned explicitly below.
    /// </summary>
    public static void Build()
    {
        EngineHost.BeginScene();
        // The camera sits at (0, 40, 90) looking along (0, -40, -130), down toward negative z
        // where the spawns and exits lie; the original-position marker gets the same place and
        // rotation.
        var view = Quaternion.LookRotation(new Vector3(0, -40, -130));
        var cam = Put("Camera", 0, 40, 90, typeof(Camera)).GetComponent<Camera>();
        var camPos = Put("MainCameraOriginalPosition", 0, 40, 90).transform;
        cam.transform.rotation = camPos.rotation = view;
        var level = Put("Level", 0, 0, 0, typeof(MeshRenderer));
        // The floor box spans y -11 to -1, x -200 to 200 and z -300 to 300, so its top face is at
        // y = -1, where the bottoms of the unit and waypoint boxes below also sit.
        var floor = Put("HitPlane", 0, 0, 0, typeof(BoxCollider)).GetComponent<BoxCollider>();
        floor.center = new Vector3(0, -6, 0);
        floor.size = new Vector3(400, 10, 600);
        Put("HeroSpawnPoint", 0, 4, 35);
        var standing = Put("HeroStandingPoint", 0, 4, 35).transform;
        // Far below the floor; every pool below gets it as restLocation.
        var rest = Put("RestLocation", 0, -1000, 0).transform;
        var anchor = Put("WarningAnchor", 0, 10, -12);
        // Way takes x and z and puts the waypoint at y = 0; the exits are given no next waypoints.
        var left = Way("LeftExit", 7.45f, -12.3f);
        var right = Way("RightExit", -11.69f, -12.3f);
        var humanExit = Way("HumanExit", -2, 0); // humans only, kept away from the landmines at the other two
        // One chained assignment marks all three exits as escape points and adds one flag to each:
        // nearLeftLandmine, nearRightLandmine and forHumanOnly.
        left.isEscapePoint = left.nearLeftLandmine = right.isEscapePoint = right.nearRightLandmine = humanExit.isEscapePoint = humanExit.forHumanOnly = true;
        // Routes run in two hops: each of four spawns at z = -150 links to all four middle points
        // at z = -80, and each middle point links to all three exits, so any spawn can reach any
        // exit.
        var middle = new[] { -30f, -10, 10, 30 }.Select((x, i) => Way("Middle" + i, x, -80, left, right, humanExit)).ToArray();
        var spawns = new[] { -45f, -15, 15, 45 }.Select((x, i) => Way("Spawn" + i, x, -150, middle)).ToArray();
        // Four corners of a rectangle, x ±40 by z -110 to -50, handed in this order to
        // npc.carRoutePoints.
        var route = new[] { (-40, -110), (40, -110), (40, -50), (-40, -50) }.Select((p, i) => Put("CarRoute" + i, p.Item1, 0, p.Item2).transform).ToArray();
        Put("CarExitPoint", 0, 0, -250);

        // Managers are root objects named after their scripts; Add puts the named script first and
        // returns it, with an AudioSource where a field below takes one.
        var gm = Add<GameManager>(null, "GameManager", typeof(AudioSource));
        var sm = Add<ScoreManager>(null, "ScoreManager", typeof(AudioSource));
        var npc = Add<NpcManager>(null, "NpcManager");
        var blood = Add<BloodParticleManager>(null, "BloodParticleManager");
        var arrows = Add<ArrowManager>(null, "ArrowManager");
        var dummy = Add<DummyArrowManager>(null, "DummyArrowManager");
        var objects = Add<ObjectManager>(null, "ObjectManager");
        var lines = Add<ElectricLineManager>(null, "ElectricLineManager");
        var sparks = Add<ElectricParticleSystemManager>(null, "ElectricParticleSystemManager");
        var explosions = Add<ExplosionParticleSystemManager>(null, "ExplosionParticleSystemManager");
        var combos = Add<ComboScoreDisplayBehaviourManager>(null, "ComboScoreDisplayBehaviourManager");
        var effects = Add<LevelEffectManager>(null, "LevelEffectManager", typeof(AudioSource));
        Make(effects.transform, "DoorExplosion", typeof(ParticleSystem));
        var mines = Add<LandmineSystem>(null, "LandmineSystem", typeof(AudioSource));
        // Systems no field here refers to are still made as root objects named by type name, so
        // lookups by name find them, as ChallengeManager.Instance does with
        // GameObject.Find("ChallengeManager").
        foreach (var t in new[] { typeof(BonusManager), typeof(FenzyBonus), typeof(SocialSystem), typeof(FacebookSystem), typeof(PurchaseSystem),
            typeof(InventorySystem), typeof(DataStorageSystem), typeof(ChallengeManager), typeof(MainSceneManager), typeof(ShieldLocation) }) Make(null, t.Name, t);
        Make(null, "CentralAudioSource", typeof(CentralAudioSource), typeof(AudioSource));
        var spark = Add<SparkParticles>(null, "SparkParticles", typeof(ParticleSystem), typeof(AudioSource));

        var canvas = MakeCanvas();
        var canvasAudio = canvas.GetComponent<AudioSource>();
        Make(canvas, "MusicPlayer", typeof(AudioSource));
        // Make creates Background for the first child and finds it for the later ones, so all the
        // dialog's labels and buttons share one Background.
        var alert = Make(canvas, "AlertBox", typeof(AlertBox)).transform;
        Make(alert, "Blocker", typeof(RawImage));
        Make(alert, "Background/TitleLabel", typeof(Text));
        Make(alert, "Background/MessageLabel", typeof(Text));
        // Each of the three buttons gets its own child named Text.
        foreach (var b in new[] { "CloseButton", "NoButton", "YesButton" }) Make(Make(alert, "Background/" + b, typeof(Button), typeof(Image)).transform, "Text", typeof(Text));
        Make(alert, "Background/DontAskNextTime", typeof(Toggle));
        // Deactivated after its children exist, so the whole dialog starts hidden.
        alert.gameObject.SetActive(false);
        var content = Make(canvas, "Content").transform;
        var top = Add<CanvasTop>(content, "Top", typeof(AudioSource));
        var shopButton = Add<ShopButton>(top.transform, "ShopButton", typeof(Button), typeof(Image));
        Make(shopButton.transform, "TitleCoinAmount", typeof(Text));
        Make(shopButton.transform, "NotificationBackground", typeof(Image));
        Make(shopButton.transform, "NotificationText", typeof(Text));
        // The path creates a Bottom object under Content, which the leaderboard button then
        // reuses.
        var settingsButton = Add<SettingsButton>(content, "Bottom/SettingsButton", typeof(Button), typeof(Image));
        Add<LeaderboardButton>(content, "Bottom/LeaderboardButton", typeof(Button), typeof(Image));
        var redButton = Add<RedButton>(content, "RedButton", typeof(Image), typeof(Button));
        Make(redButton.transform, "HandCursor", typeof(Image), typeof(AnimatedSpriteSheet));
        redButton.gameObject.SetActive(false);
        var pause = Off(Make(content, "PauseButton", typeof(Button), typeof(Image)));
        var timeLabel = Label(content, "TimeLabel", "00:00");
        var timeIcon = Off(Make(content, "TimeLabelIcon", typeof(Image)));
        var scoreLabel = Label(content, "ScoreLabel", "0").gameObject;
        var scoreIcon = Off(Make(content, "ScoreLabelIcon", typeof(Image)));
        // Time and score labels and icons all start hidden; Label returns the Text, so its
        // gameObject is what gets switched off.
        Off(timeLabel.gameObject);
        Off(scoreLabel);
        var dynamiteButton = Add<DynamiteButton>(content, "DynamiteButton");
        Make(dynamiteButton.transform, "CountLabel", typeof(Text));
        Make(dynamiteButton.transform, "DynamiteButtonImage", typeof(Button), typeof(Image));
        var dontShoot = Label(content, "DontShootHumanLabel", "Don't shoot humans!").gameObject;
        // Off returns the object, so the behaviour is added to the already inactive label.
        Off(dontShoot).AddComponent<DontShootHumanLabelBehaviour>();

        // Prefab makes a root object like Make and passes it through EngineHost.KeepAsPrefab,
        // using what that returns.
        var menu = Prefab("MainMenu", typeof(RectTransform), typeof(MenuPadBehaviour), typeof(AudioSource));
        // Component references on the same object are wired by hand, since Make never fills fields
        // of component type.
        menu.GetComponent<MenuPadBehaviour>().rectTransformComponent = menu.GetComponent<RectTransform>();
        Make(menu.transform, "PlayButton", typeof(Button), typeof(Image));
        var pauseMenu = Prefab("PauseMenu", typeof(RectTransform));
        Make(pauseMenu.transform, "ResumeButton", typeof(Button), typeof(Image));
        Make(pauseMenu.transform, "ReloadButton", typeof(Button), typeof(Image));
        var endPanel = Prefab("EndGamePanel", typeof(RectTransform), typeof(EndGamePanel));
        Label(endPanel.transform, "Description", "");
        Off(Make(endPanel.transform, "DieImage", typeof(Image)));
        Off(Make(endPanel.transform, "ScratchesImage", typeof(Image)));
        Make(endPanel.transform, "ContinueButton", typeof(Button), typeof(Image));
        var freeCoins = Prefab("FreeCoinsPanel", typeof(RectTransform), typeof(FreeCoinsPanel));
        Label(freeCoins.transform, "CoinAmountLabel", "");
        Make(freeCoins.transform, "ContinueButton", typeof(Button), typeof(Image));
        var scorePad = Prefab("ScorePad", typeof(RectTransform), typeof(ScorePadController), typeof(AudioSource));
        var padController = scorePad.GetComponent<ScorePadController>();
        padController.audioSource = scorePad.GetComponent<AudioSource>();
        padController.rectTransformComponent = scorePad.GetComponent<RectTransform>();
        Label(scorePad.transform, "TitleLabel", "Game over");
        // Twelve score-pad labels as name and starting text, each hidden.
        foreach (var (n, t) in new[] { ("DurationLabel", "Time"), ("DurationValueLabel", ""), ("ScoreLabel", "Score"), ("ScoreValueLabel", ""),
            ("BonusLabel", "Long shots"), ("BonusLabel2", "bonus"), ("BonusValueLabel", ""), ("TotalScoreLabel", ""),
            ("NewHighScoreSticker", "New high score!"), ("NewBestTimeTicker", "New best time!"), ("YourBestLabel", ""), ("MessageLabel", "") })
            Off(Label(scorePad.transform, n, t).gameObject);
        Make(scorePad.transform, "ShareButton", typeof(Button), typeof(Image));
        Off(Make(scorePad.transform, "ReplayButton", typeof(Button), typeof(Image)));
        Off(Make(scorePad.transform, "MessageOkButton", typeof(Button), typeof(Image)));
        var challengeWindow = Prefab("ChallengeCompletedWindow", typeof(RectTransform), typeof(ChallengeCompletedWindow));
        Make(challengeWindow.transform, "ContinueButton", typeof(Button), typeof(Image));
        Label(challengeWindow.transform, "RewardCoinAmountLabel", "");
        Make(challengeWindow.transform, "Coin", typeof(Image));
        Label(challengeWindow.transform, "RewardReasonLabel", "");
        var settings = Prefab("SettingsMenu", typeof(RectTransform), typeof(SettingsMenu));
        Make(settings.transform, "MusicVolumeSlider", typeof(Slider));
        Make(settings.transform, "SoundVolumeSlider", typeof(Slider));
        // Vibration starts on; the two sliders keep their default values.
        Make(settings.transform, "DeviceVibrationToggle", typeof(Toggle)).GetComponent<Toggle>().isOn = true;
        // Clicking SaveButton calls SaveButton_Click on the SettingsMenu of this same prefab.
        Make(settings.transform, "SaveButton", typeof(Button), typeof(Image)).GetComponent<Button>().onClick.AddListener(settings.GetComponent<SettingsMenu>().SaveButton_Click);
        var help = Prefab("PointingHelp", typeof(RectTransform));
        Make(help.transform, "Button", typeof(Button), typeof(Image));
        Make(help.transform, "Background/Image", typeof(Image));

        var shop = Prefab("Shop", typeof(RectTransform), typeof(ShoppingCart), typeof(AudioSource));
        var cart = shop.GetComponent<ShoppingCart>();
        cart.audioSourceComponent = shop.GetComponent<AudioSource>();
        Make(shop.transform, "CloseButton", typeof(Button), typeof(Image));
        Make(shop.transform, "Background/TitleCoinAmount", typeof(Text));
        // Background already exists from the line above and is found; Scroll View, Viewport and
        // Content are created under it.
        var list = Make(shop.transform, "Background/Scroll View/Viewport/Content").transform;
        // Each row gets a BuyButton with a Text child and a Thumbnail, and only ShopItem rows get
        // an Amount label. A Seperator is added to the list after every row, so the list
        // alternates row and separator.
        T Row<T>(string name) where T : Component
        {
            var row = Add<T>(list, name);
            Make(Make(row.transform, "BuyButton", typeof(Button), typeof(Image)).transform, "Text", typeof(Text));
            Make(row.transform, "Thumbnail", typeof(Button), typeof(Image));
            if (row is ShopItem) Make(row.transform, "Amount", typeof(Text));
            Make(list, "Seperator");
            return row;
        }
        // Tuples are name, item id, amount per purchase, price and the words for the prompt;
        // "Dynamite" gives "Buy 3 dynamites for {0} coins?", with {0} kept as a placeholder.
        foreach (var (name, id, amount, price, what) in new[] { ("Dynamite", 1, 3, 30, "3 dynamites"), ("Landmines", 2, 2, 40, "2 landmines"),
            ("FastArrows", 0, 1, 20, "fast arrows for one game"), ("PermanentFastArrows", 7, 1, 150, "fast arrows for good") })
        {
            var item = Row<ShopItem>(name);
            item.itemId = id; item.itemAmountPerTransaction = amount; item.price = price; item.shoppingCart = cart;
            item.amountFormat = "You have {0}"; item.confirmationMessage = "Buy " + what + " for {0} coins?";
        }
        foreach (var coins in new[] { 250, 1250 })
        {
            var pack = Row<AppStoreShopItem>("Coins" + coins);
            // For 250 coins the id is "LabOutbreak250Coins".
            pack.appStoreId = "LabOutbreak" + coins + "Coins"; pack.coinAmount = coins;
            pack.confirmationTitle = "Buy coins"; pack.confirmationDesc = "Buy " + coins + " coins?";
        }

        // A unit prefab with movement, animator, rigidbody, box collider and skinned mesh. A type
        // given takes EnemyBehaviour's place in the component list, and the wiring below reads it
        // back through GetComponent<EnemyBehaviour>().
        GameObject Unit(string name, Type type = null)
        {
            var unit = Prefab(name, type ?? typeof(EnemyBehaviour), typeof(MovementBehaviour), typeof(Animator), typeof(Rigidbody), typeof(BoxCollider), typeof(SkinnedMeshRenderer));
            var enemy = unit.GetComponent<EnemyBehaviour>();
            var movement = enemy.movementBehaviourComponent = unit.GetComponent<MovementBehaviour>();
            // The animator and rigidbody are shared between the enemy script and its movement
            // script.
            enemy.animator = movement.animatorComponent = unit.GetComponent<Animator>();
            enemy.rigidBodyComponent = movement.rigidBodyComponent = unit.GetComponent<Rigidbody>();
            movement.maxVelocity = 10;
            movement.rigidBodyComponent.mass = 100;
            var box = unit.GetComponent<BoxCollider>();
            // A box centred 4 up with height 10 spans y -1 to 9, so its bottom meets the floor's
            // top at y = -1.
            box.center = new Vector3(0, 4, 0); box.size = new Vector3(6, 10, 6);
            return unit;
        }
        var person = Unit("Person");
        person.GetComponent<EnemyBehaviour>().isHuman = true;
        var fire = Unit("SkeletonFire", typeof(SkelentonFireBehaviour));
        // Creates LowerArm.L as an empty child and FireExt under it.
        Make(fire.transform, "LowerArm.L/FireExt");
        // FlyingFireExt starts hidden and holds its own particle system child.
        Make(Off(Make(fire.transform, "FlyingFireExt", typeof(FlyingFireExtBehaviour))).transform, "Particle System", typeof(ParticleSystem));
        fire.GetComponent<SkelentonFireBehaviour>().warningIconPrefab = Prefab("WarningIcon", typeof(RectTransform), typeof(Image), typeof(WarningIconBehaviour));
        var redCarrier = Unit("SkeletonRedButton");
        redCarrier.GetComponent<EnemyBehaviour>().redButtonReward = true;
        var reactorCarrier = Unit("SkeletonFireReactor");
        reactorCarrier.GetComponent<EnemyBehaviour>().reactorReward = true;
        var reactor = Make(reactorCarrier.transform, "Reactor", typeof(ReactorBehaviour), typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource), typeof(MeshRenderer));
        // The reactor child starts kinematic, with its collider disabled.
        reactor.GetComponent<Rigidbody>().isKinematic = true;
        reactor.GetComponent<BoxCollider>().enabled = false;
        var discoCarrier = Unit("SkeletonNurseDisco");
        discoCarrier.GetComponent<EnemyBehaviour>().discoReward = true;
        // The Discoball sits under UpperArm.L and spins about Y.
        Make(discoCarrier.transform, "UpperArm.L/Discoball", typeof(Discoball), typeof(SelfRotateBehaviour)).GetComponent<SelfRotateBehaviour>().rotateY = true;

        var car = Prefab("LiftCar", typeof(LiftCarBehaviour), typeof(CarMovementEngine), typeof(KillOnCollision), typeof(Rigidbody), typeof(BoxCollider),
            typeof(AudioSource), typeof(MeshRenderer));
        var lift = car.GetComponent<LiftCarBehaviour>();
        var engine = lift.carEngineComponent = car.GetComponent<CarMovementEngine>();
        // One rigidbody is shared by the lift script and its engine.
        var carBody = lift.rigidBodyComponent = engine.rigidBodyComponent = car.GetComponent<Rigidbody>();
        var carBox = car.GetComponent<BoxCollider>();
        engine.colliderComponent = carBox;
        // A box 10 × 6 × 14 centred 2 up spans y -1 to 5, again with its bottom at the floor top.
        carBox.center = new Vector3(0, 2, 0); carBox.size = new Vector3(10, 6, 14); carBody.mass = 1000; carBody.drag = 1;
        lift.carMesh = car.GetComponent<MeshRenderer>();
        // One AudioSource serves the lift and both engine audio fields.
        lift.audioSourceComponent = engine.engineAudioSource = engine.mainAudioSource = car.GetComponent<AudioSource>();
        engine.loop = true; engine.minVelocity = 20; engine.maxVelocity = 40; engine.force = 40000;
        // Wheels get colliders that are disabled, leaving the car's own box as its one enabled
        // collider.
        GameObject Wheel(string name)
        {
            var wheel = Make(car.transform, name, typeof(BoxCollider), typeof(MeshRenderer));
            wheel.GetComponent<BoxCollider>().enabled = false;
            return wheel;
        }
        engine.frontWheelL = Wheel("FrontWheelL"); engine.frontWheelR = Wheel("FrontWheelR");
        engine.backWheelL = Wheel("BackWheelL"); engine.backWheelR = Wheel("BackWheelR");
        engine.carLights = new[] { Make(car.transform, "LightL", typeof(MeshRenderer)), Make(car.transform, "LightR", typeof(MeshRenderer)) };
        Make(car.transform, "Body", typeof(SkinnedMeshRenderer));
        Make(car.transform, "BlastPoint");

        // Arrows fly without gravity, on layer 8.
        var arrow = Prefab("Arrow", typeof(ArrowBehavior), typeof(Rigidbody), typeof(BoxCollider));
        var arrowBody = arrow.GetComponent<ArrowBehavior>().rigidBodyComponent = arrow.GetComponent<Rigidbody>();
        arrowBody.useGravity = false;
        arrow.layer = 8;
        // Global layer settings: layer 8 objects ignore each other and layer 11.
        Physics.IgnoreLayerCollision(8, 8);
        Physics.IgnoreLayerCollision(8, 11);
        // A thin 0.2 × 0.2 × 1 box.
        arrow.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 1);
        var line = Prefab("ElectricLine", typeof(LineRenderer), typeof(ElectricLineAnimator));
        Make(line.transform, "ParticleSystem", typeof(ParticleSystem));
        var explosion = Prefab("Explosion", typeof(ParticleSystem));
        Make(explosion.transform, "ExplosionRockParticleSystem", typeof(ParticleSystem));
        var popup = Prefab("ScorePopup", typeof(SimpleScoreDisplayBehaviour));
        popup.GetComponent<SimpleScoreDisplayBehaviour>().scoreAmountLabel = Make(popup.transform, "Label", typeof(TextMesh));
        var combo = Prefab("ComboScoreDisplay", typeof(RectTransform), typeof(Text), typeof(ComboScoreDisplayBehaviour));
        var dynamite = Prefab("Dynamite", typeof(Dynamite));
        // The dynamite prefab is turned 180° about Y.
        dynamite.transform.rotation = Quaternion.Euler(0, 180, 0);
        var landmine = Prefab("Landmine", typeof(Landmine), typeof(Rigidbody), typeof(BoxCollider));
        landmine.GetComponent<BoxCollider>().size = new Vector3(3, 1, 3);
        Make(landmine.transform, "LandmineMesh", typeof(MeshRenderer));
        var hero = Prefab("Hero", typeof(Hero), typeof(Animator));

        // Six pools, each given its prefab and the shared rest location; the Blood and
        // ElectricParticles prefabs are made inline.
        foreach (var (pool, prefab) in new (ReusablePrefabManager, GameObject)[] { (arrows, arrow), (blood, Prefab("Blood", typeof(ParticleSystem))),
            (lines, line), (sparks, Prefab("ElectricParticles", typeof(ParticleSystem))), (explosions, explosion), (combos, combo) })
        {
            pool.instancePrefab = prefab;
            pool.restLocation = rest;
        }
        // From here on the references the managers read are assigned; the same cam, camPos, level
        // and canvas objects go to several managers.
        arrows.dummyArrowManager = dummy;
        arrows.scoreManager = sm;
        gm.mainMenuPrefab = menu; gm.pauseMenuPrefab = pauseMenu; gm.heroPrefab = hero; gm.pauseLabel = pause;
        gm.endGamePanelPrefab = endPanel; gm.freeCoinsPanelPrefab = freeCoins; gm.audioSourceComponent = gm.GetComponent<AudioSource>();
        gm.scoreCountingMenuPrefab = scorePad; gm.challengeCompletedWindowPrefab = challengeWindow; gm.uiTimeLabel = timeLabel;
        gm.uiTimeLabelIcon = timeIcon; gm.uiScoreLabel = scoreLabel; gm.uiScoreLabelIcon = scoreIcon; gm.canvasScaler = canvas.GetComponent<CanvasScaler>();
        gm.level = level; gm.mainCamera = cam; gm.mainCameraOriginalPosition = camPos; gm.npcManager = npc; gm.scoreManager = sm;
        gm.dummyArrowManager = dummy; gm.bloodParticleManager = blood; gm.arrowManager = arrows; gm.objectManager = objects;
        sm.scoreLabel = scoreLabel; sm.mainCamera = cam; sm.cameraOriginalPosition = camPos; sm.levelMesh = level; sm.canvas = canvas.gameObject;
        sm.simpleScoreDisplayPrefab = popup; sm.comboScoreDisplayPrefab = combo; sm.audioSourceComponent = sm.GetComponent<AudioSource>();
        // The storm prefab is made inline, and the exit waypoints are passed as GameObjects.
        sm.comboX6StormPrefab = Prefab("Storm", typeof(ParticleSystem)); sm.leftExitWayPoint = left.gameObject; sm.rightExitWayPoint = right.gameObject;
        sm.explosionParticleSystemManager = explosions; sm.npcManager = npc; sm.warningAnchorForUI = anchor; sm.escapeFlashColor = Color.red;
        npc.mainCamera = cam; npc.carRoutePoints = route; npc.bloodParticleManager = blood; npc.scoreManager = sm; npc.canvas = canvas.GetComponent<Canvas>();
        npc.objectManager = objects; npc.electricLineManager = lines; npc.dontShootHumanLabel = dontShoot; npc.spawnPoints = spawns;
        // Unit builds the nurse, melee, fire-melee and zapper prefabs inline; the zapper gets
        // Zapper added on top of its EnemyBehaviour.
        npc.skelentonNursePrefab = Unit("SkeletonNurse"); npc.skelentonMelePrefab = Unit("SkeletonMelee"); npc.personPerfab = person;
        npc.skelentonFirePrefab = fire; npc.skelentonFireMelePrefab = Unit("SkeletonFireMelee"); npc.zapperPrefab = Unit("Zapper").AddComponent<Zapper>().gameObject;
        npc.skelentonRedButton = redCarrier; npc.liftCarPrefab = car; npc.skelentonFireReactorPrefab = reactorCarrier; npc.skelentonNurseDiscoPrefab = discoCarrier;
        effects.mainCamera = cam; effects.levelMesh = level; effects.cameraOriginalPosition = camPos; effects.audioSourceComponent = effects.GetComponent<AudioSource>();
        mines.landMinePrefab = landmine; mines.audioSource = mines.GetComponent<AudioSource>(); spark.audioSourceComponent = spark.GetComponent<AudioSource>();
        top.audioSourceComponent = top.GetComponent<AudioSource>(); top.pointingHelp = help; shopButton.shopPrefab = shop; settingsButton.settingsMenuPrefab = settings;
        // The red button and the dynamite button both play through the canvas's AudioSource.
        redButton.rectTransformComponent = redButton.GetComponent<RectTransform>(); redButton.canvasAudioSource = canvasAudio;
        dynamiteButton.dynamitePrefab = dynamite; dynamiteButton.dynamiteThrowStartPoint = standing; dynamiteButton.audioSourceComponent = canvasAudio;
        // These listeners tie the buttons' onClick to their scripts' Click methods, which is what
        // a click command invokes.
        settingsButton.GetComponent<Button>().onClick.AddListener(settingsButton.Click);
        redButton.GetComponent<Button>().onClick.AddListener(redButton.Click);
        // Called last, after all wiring.
        EngineHost.StartScene();
    }

    /// <summary>The canvas test scene: the main scene's canvas with its Content layer, and the manager that stops scaled time.</summary>
    public static void BuildCanvasTest()
    {
        EngineHost.BeginScene();
        // Content is created under the canvas, as in the main scene.
        Make(MakeCanvas(), "Content");
        Make(null, "CanvasTestSceneManager", typeof(CanvasTestSceneManager));
        EngineHost.StartScene();
    }

    private static Transform MakeCanvas()
    {
        // Listing RectTransform makes Make add it before any other component; the rest are added
        // in list order.
        return Make(null, "Canvas", typeof(RectTransform), typeof(MainCanvas), typeof(Canvas), typeof(CanvasScaler), typeof(AudioSource), typeof(CanvasAutoScaleFactor)).transform;
    }

    private static GameObject Make(Transform parent, string path, params Type[] types)
    {
        // A path of several segments needs a non-null parent: each leading segment is found under
        // parent or created bare, and only the last gets the components. "Background/TitleLabel"
        // creates Background once, and later paths reuse it.
        var parts = path.Split('/');
        foreach (var part in parts.Take(parts.Length - 1)) parent = parent.Find(part) ?? Make(parent, part).transform;
        var go = new GameObject(parts[^1]);
        // A UI parent or a requested RectTransform gives the object a RectTransform first, and the
        // loop below skips that type so it is not added twice.
        if (parent is RectTransform || types.Contains(typeof(RectTransform))) go.AddComponent<RectTransform>();
        // False keeps the local position, rotation and scale as they are rather than adjusting
        // them to the parent.
        go.transform.SetParent(parent, false);
        foreach (var type in types.Where(t => t != typeof(RectTransform)))
        {
            var component = go.AddComponent(type);
            // Every renderer gets a new Standard material.
            if (component is Renderer renderer) renderer.material = new Material(Shader.Find("Standard"));
            if (!(component is MonoBehaviour)) continue;
            // Public fields still null get blank art by type: an AudioClip named after the field,
            // a shader found by the field name, a material from that shader, a sprite, or two
            // sprites for an array. Fields of any other type stay null for Build to wire.
            foreach (var field in type.GetFields().Where(f => f.GetValue(component) == null))
            {
                var art = field.FieldType == typeof(AudioClip) ? new AudioClip(field.Name, 1) : field.FieldType == typeof(Shader) ? Shader.Find(field.Name)
                    : field.FieldType == typeof(Sprite) ? new Sprite() : field.FieldType == typeof(Material) ? new Material(Shader.Find(field.Name))
                    : field.FieldType == typeof(Sprite[]) ? new[] { new Sprite(), new Sprite() } : (object)null;
                if (art != null) field.SetValue(component, art);
            }
        }
        return go;
    }

    private static T Add<T>(Transform parent, string path, params Type[] types) where T : Component
    {
        // T is put first in the list, then returned through GetComponent.
        return Make(parent, path, types.Prepend(typeof(T)).ToArray()).GetComponent<T>();
    }

    private static GameObject Put(string name, float x, float y, float z, params Type[] types)
    {
        var go = Make(null, name, types);
        // The position is in world space, since Put objects have no parent.
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    private static GameObject Prefab(string name, params Type[] types) { return EngineHost.KeepAsPrefab(Make(null, name, types)); }
    private static GameObject Off(GameObject go) { go.SetActive(false); return go; }

    private static Text Label(Transform parent, string path, string text)
    {
        var label = Make(parent, path, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The waypoint sits at y = 0 with a trigger box 8 × 10 × 8 centred 4 up, so y -1 to 9; with no
    /// next arguments nextWayPoints is an empty array.
    /// </summary>
    private static WaypointBehavior Way(string name, float x, float z, params WaypointBehavior[] next)
    {
        var waypoint = Put(name, x, 0, z, typeof(BoxCollider), typeof(WaypointBehavior));
        var box = waypoint.GetComponent<BoxCollider>();
        box.isTrigger = true; box.center = new Vector3(0, 4, 0); box.size = new Vector3(8, 10, 8);
        var behaviour = waypoint.GetComponent<WaypointBehavior>();
        behaviour.nextWayPoints = next;
        return behaviour;
    }
}
