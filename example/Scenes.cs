// The scenes of the game, built in code with the data that Unity's inspector would hold. Sprites
// and sounds are blank placeholders.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds in code the objects and field values a scene file would hold. Register makes the shared
/// prefabs and settings arrays once, then registers one builder for the main menu, one for the
/// loading screen and one per level.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// DeclaredOnly limits each lookup to one type's own instance fields. That is why Set and Wire
    /// walk up the BaseType chain themselves.
    /// </summary>
    const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>
    /// A single Stats number fans out into all four helicopter properties. The list order is the
    /// index that LEVELS uses for RequiredHeli.
    /// </summary>
    static readonly (string Name, HeliType Type, int Price, float Stats)[] HELIS =
    {
        ("Scout", HeliType.Basic, 0, 0.4f),
        ("Hornet", HeliType.Medium, 300, 0.55f),
        ("Titan", HeliType.Heavy, 900, 0.7f),
        ("Phantom", HeliType.Limited, 5000, 0.9f),
    };

    /// <summary>
    /// Levels 4 and 6 need the second and third helicopter. Level 1 is the tutorial, with time to
    /// spare.
    /// </summary>
    static readonly (int RequiredHeli, int Checkpoints, float TimeLimit)[] LEVELS =
    {
        (-1, 2, 600f), (-1, 3, 60f), (-1, 3, 60f), (1, 4, 75f), (1, 4, 75f), (2, 5, 90f),
    };

    /// <summary>
    /// Register fills these, and the scene builders read them afterwards, so Register has to run
    /// before any scene is built.
    /// </summary>
    static HeliSettings[] s_Helis;
    static LevelSettings[] s_Levels;
    static Joysticks s_Joysticks;

    public static void Register()
    {
        // The Joysticks prefab is made once, and every level's ControlPanel is handed the same
        // component.
        s_Joysticks = Engine.Prefab("Joysticks", BuildJoysticks, typeof(RectTransform), typeof(Joysticks)).GetComponent<Joysticks>();
        // For Hornet, Stats 0.55 gives Speed 0.55, Acceleration 0.6, Controls 0.65 and Overall
        // 0.55, and the ID is "heli-hornet".
        s_Helis = HELIS.Select((h, i) => new HeliSettings
        {
            ID = "heli-" + h.Name.ToLowerInvariant(),
            Name = h.Name,
            Price = h.Price,
            HeliType = h.Type,
            Icon = new Sprite(h.Name + "Icon"),
            Properties = new HeliProperties { Speed = h.Stats, Acceleration = h.Stats + 0.05f, Controls = h.Stats + 0.1f, Overall = h.Stats },
            MissionPrefab = Engine.Prefab(h.Name, BuildMissionHeli, typeof(Rigidbody), typeof(BoxCollider), typeof(HeliController)),
            HangarPrefab = Engine.Prefab(h.Name + "Hangar", go => { }),
        }).ToArray();
        // For i = 3 the level is "Level4", with ID "level-4" and Reward 250. The ad rewards are
        // 80, 105 and 130. RequiredHeli 1 gives "heli-hornet", and -1 gives an empty string.
        s_Levels = LEVELS.Select((l, i) => new LevelSettings
        {
            ID = "level-" + (i + 1),
            Image = new Sprite("Level" + (i + 1) + "Image"),
            Level = "Level" + (i + 1),
            RequiredHeli = l.RequiredHeli >= 0 ? s_Helis[l.RequiredHeli].ID : "",
            Reward = 100 + 50 * i,
            Ad1Reward = 50 + 10 * i,
            Ad2Reward = 75 + 10 * i,
            Ad3Reward = 100 + 10 * i,
        }).ToArray();

        Engine.RegisterScene("MainMenu", BuildMainMenu);
        Engine.RegisterScene("LoadingScreen", () => { });
        for (int i = 0; i < LEVELS.Length; i++)
        {
            // The copy gives each lambda its own index. The for variable is a single shared
            // variable, so without the copy every builder would read LEVELS[6] and throw.
            int index = i;
            Engine.RegisterScene(s_Levels[i].Level, () => BuildLevel(LEVELS[index].Checkpoints, LEVELS[index].TimeLimit));
        }
    }

    static void BuildMissionHeli(GameObject heli)
    {
        // The tag and collider settings live on the prefab, so every instance made from it carries
        // them.
        heli.tag = "Player";
        heli.GetComponent<Rigidbody>().drag = 0.3f;
        heli.GetComponent<BoxCollider>().size = new Vector3(2f, 1f, 4f);
    }

    static void BuildJoysticks(GameObject root)
    {
        var joysticks = root.GetComponent<Joysticks>();
        foreach (var side in new[] { EJoystickType.Left, EJoystickType.Right })
        {
            var stick = Ui(side + "Stick", root.transform, typeof(Image), typeof(RadioControllJoystick));
            // Places the left stick at x 200 and the right stick at x 1080, both at y 200, each
            // 200 by 200.
            stick.transform.position = new Vector3(side == EJoystickType.Left ? 200f : 1080f, 200f, 0f);
            ((RectTransform)stick.transform).sizeDelta = new Vector2(200f, 200f);
            var joystick = stick.GetComponent<RadioControllJoystick>();
            Set(joystick, "m_Joysticktype", side);
            Set(joystick, "m_SmoothingCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
            Set(joystick, "m_FingerIndicator", Ui("FingerIndicator", stick.transform, typeof(Image)).GetComponent<Image>());
            // The side's name forms the field names. Left gives m_LeftJoystick for the tutorial
            // holder and LeftJoystick for the stick itself.
            var field = typeof(Joysticks).GetField("m_" + side + "Joystick", FIELDS);
            // Passing true lets Activator use a non-public parameterless constructor.
            var tutorial = Activator.CreateInstance(field.FieldType, true);
            foreach (var arrow in new[] { "UpArrow", "DownArrow", "LeftArrow", "RightArrow" })
                Set(tutorial, arrow, Ui(arrow, stick.transform));
            Set(tutorial, "Joystick", joystick);
            field.SetValue(joysticks, tutorial);
            Set(joysticks, side + "Joystick", joystick);
        }
    }

    static void BuildMainMenu()
    {
        var game = new GameObject("Game", typeof(Game), typeof(MonetizationManager), typeof(AnalyticsManager));
        // The arrays made in Register are handed to each Game built here.
        Set(game.GetComponent<Game>(), "m_HeliSettings", s_Helis);
        Set(game.GetComponent<Game>(), "m_LevelSettings", s_Levels);
        Set(game.GetComponent<Game>(), "m_ButtonClicked", new AudioClip("click"));
        new GameObject("Player", typeof(Player));

        var canvas = Canvas<GuiMainMenu>("GuiMainMenu");
        // m_PrevoiusButton is named as unset, so Wire creates no child for it and the field stays
        // null.
        View<StartScreen>(canvas, "m_PrevoiusButton");
        var hangarScreen = View<HangarScreen>(canvas);
        Set(hangarScreen, "m_MoneyChangedAudio", new AudioClip("coins"));
        // Find relies on Wire, inside View, having already made a child named after the field.
        // First throws if no such child exists.
        Find(hangarScreen, "UnlockPreviousHeliFirstText").gameObject.AddComponent<Text>().text = "Unlock the previous helicopter first";
        // Passing false to SetParent keeps the local values, so PriceText and MoneyText keep their
        // layout under their new boxes.
        Find(hangarScreen, "PriceText").SetParent(Find(hangarScreen, "Price"), false);
        Find(hangarScreen, "MoneyText").SetParent(Find(hangarScreen, "MoneyBox"), false);

        var map = Ui("MapScreen", canvas, typeof(MapScreen)).GetComponent<MapScreen>();
        Set(map, "m_ColumnsCount", 2);
        Set(map, "m_RowsCount", 2);
        var grid = Ui("ButtonGrid", map.transform, typeof(GridLayoutGroup));
        ((RectTransform)grid.transform).sizeDelta = new Vector2(410f, 410f);
        grid.GetComponent<GridLayoutGroup>().spacing = new Vector2(10f, 10f);
        // The template button is kept out of ButtonEffects by passing it to Finish below.
        var template = Ui("LevelButton", grid.transform, typeof(Image), typeof(Button), typeof(LevelButton));
        Set(template.GetComponent<LevelButton>(), "m_Button", template.GetComponent<Button>());
        // The template's name is the prefix, so a field m_Label on LevelButton would get a child
        // named LevelButtonLabel.
        Wire(template.GetComponent<LevelButton>(), template.name);
        Set(map, "m_ButtonGrid", grid.GetComponent<GridLayoutGroup>());
        Set(map, "m_LevelButton", template.GetComponent<LevelButton>());
        // m_ButtonGrid and m_LevelButton are already set, so Wire skips them. m_NextButton is left
        // null.
        Wire(map, "", "m_NextButton");

        View<RewardPopup>(canvas);
        View<RateUsPopup>(canvas);
        var shop = View<MonetizationPopup>(canvas);
        // The product id is the application identifier followed by ".phantom".
        var purchase = Ui("PurchaseButton", shop.transform, typeof(Image), typeof(IAPButton)).GetComponent<IAPButton>();
        purchase.productId = Application.identifier + ".phantom";
        purchase.onPurchaseComplete.AddListener(shop.OnIAPSucceed);
        // The lambda drops the arguments the event passes, because OnIAPFailed is called with
        // none.
        purchase.onPurchaseFailed.AddListener(product => shop.OnIAPFailed());
        View<BuyBetterHeliPopup>(canvas);
        View<IAPFailedPopup>(canvas);
        // Finish runs after every view exists, so every button gets ButtonEffects and every view
        // is closed.
        Finish(canvas, template);

        var hangar = new GameObject("Hangar", typeof(HangarRotator));
        var rotation = Child("RotationObject", hangar.transform, Vector3.zero);
        var rotator = hangar.GetComponent<HangarRotator>();
        Set(rotator, "m_CurrentHeli", Child("CurrentHeli", rotation, Vector3.zero));
        Set(rotator, "m_RotationObject", rotation);
        Set(rotator, "m_AutoRotationSpeed", 20f);
        Set(rotator, "m_UserRotationSpeedPerCm", 60f);
        // The dummies stand 6 units to the left and right of the hangar's origin.
        Set(rotator, "m_LeftDummy", Child("LeftDummy", hangar.transform, new Vector3(-6f, 0f, 0f)));
        Set(rotator, "m_RightDummy", Child("RightDummy", hangar.transform, new Vector3(6f, 0f, 0f)));
        Set(rotator, "m_SpeedOfChange", 12f);
    }

    static void BuildLevel(int checkpoints, float timeLimit)
    {
        var canvas = Canvas<GuiMission>("GuiMission");
        var hud = Ui("HUD", canvas, typeof(HUD)).GetComponent<HUD>();
        Set(hud, "m_MissionTimer", Ui("MissionTimer", hud.transform, typeof(Text), typeof(MissionTimer)).GetComponent<MissionTimer>());
        Set(hud, "m_CountDown", Ui("CountDown", hud.transform, typeof(Text), typeof(MissionCountDown)).GetComponent<Text>());
        // MissionTimer and CountDown are set first, so Wire leaves them as they are.
        Wire(hud, "");
        View<PauseScreen>(canvas);
        var settings = View<JoystickSettingsScreen>(canvas);
        var group = settings.gameObject.AddComponent<ToggleGroup>();
        // Passing true includes inactive toggles. In a ToggleGroup, turning one toggle on turns
        // the others off.
        foreach (var toggle in settings.GetComponentsInChildren<Toggle>(true))
            toggle.group = group;
        Ui("Message", View<SucceedScreen>(canvas).transform, typeof(Text)).GetComponent<Text>().text = "Mission complete";
        Ui("Message", View<FailedScreen>(canvas).transform, typeof(Text)).GetComponent<Text>().text = "Mission failed";
        // With no template, every button in the mission canvas gets ButtonEffects.
        Finish(canvas, null);

        Set(new GameObject("ControlPanel", typeof(ControlPanel)).GetComponent<ControlPanel>(), "m_JoysiticksPrefab", s_Joysticks);
        var mission = new GameObject("Mission", typeof(Mission)).GetComponent<Mission>();
        // The start point sits 0.5 above the Mission object's origin.
        mission.HelicopterDefaultTransform = Child("StartPoint", mission.transform, new Vector3(0f, 0.5f, 0f));

        var rig = new GameObject("CameraRig", typeof(FollowTargetCamera));
        // The camera sits 4 up and 12 back from the rig, and the arrow sits 2 up and 6 ahead of
        // it.
        var camera = Child("Main Camera", rig.transform, new Vector3(0f, 4f, -12f));
        camera.gameObject.tag = "MainCamera";
        camera.gameObject.AddComponent<Camera>();
        Child("Arrow", rig.transform, new Vector3(0f, 2f, 6f)).gameObject.AddComponent<ArrowController>();

        var controller = new GameObject("Checkpoints", typeof(CheckpointController)).GetComponent<CheckpointController>();
        Set(controller, "m_TimeLimit", timeLimit);
        // Checkpoint i is placed at z = 30·i and y = 8, with x at 0 for odd i and 6 for even i.
        // Three checkpoints give (0,8,30), (6,8,60) and (0,8,90).
        Set(controller, "m_Checkpoints", Enumerable.Range(1, checkpoints).Select(i =>
        {
            var checkpoint = Child("Checkpoint" + i, controller.transform, new Vector3(i % 2 == 0 ? 6f : 0f, 8f, 30f * i));
            // Each checkpoint gets a 20 by 20 trigger that is 2 deep along the flight path.
            Box(checkpoint.gameObject, new Vector3(20f, 20f, 2f), true);
            var component = checkpoint.gameObject.AddComponent<Checkpoint>();
            // Each checkpoint gets an Active child and an Inactive child.
            Set(component, "m_Active", Child("Active", checkpoint, Vector3.zero).gameObject);
            Set(component, "m_Inactive", Child("Inactive", checkpoint, Vector3.zero).gameObject);
            return component;
        }).ToArray());

        // A box 2 high centred at y -1 puts the ground's top face at y 0.
        Box(Child("Ground", null, new Vector3(0f, -1f, 0f)).gameObject, new Vector3(1000f, 2f, 1000f), false);
        // The warning box spans x -60 to 60, y -20 to 80 and z -60 to 260. The death box spans x
        // -100 to 100, y -20 to 120 and z -120 to 320, so it holds the warning box.
        Box(new GameObject("PlayerAreaWithoutWarning", typeof(PlayerAreaWithoutWarning)), new Vector3(120f, 100f, 320f), true).transform.position = new Vector3(0f, 30f, 100f);
        Box(new GameObject("PlayerAreaWithoutDeath", typeof(PlayerAreaWithoutDeath)), new Vector3(200f, 140f, 440f), true).transform.position = new Vector3(0f, 50f, 100f);

        new GameObject("Windmill", typeof(RotatingItem)).transform.position = new Vector3(30f, 0f, 50f);
        var fireworks = new GameObject("Fireworks", typeof(PlayAnimOnKeyUp)).GetComponent<PlayAnimOnKeyUp>();
        fireworks.mainProjectile = Child("Projectile", fireworks.transform, Vector3.zero).gameObject;
        // The projectile starts inactive, with a particle system lasting 2 seconds.
        fireworks.mainProjectile.SetActive(false);
        fireworks.mainParticleSystem = fireworks.mainProjectile.AddComponent<ParticleSystem>();
        fireworks.mainParticleSystem.duration = 2f;
        var projector = new GameObject("ShadowProjector", typeof(Camera), typeof(ShadowProjUtility));
        projector.transform.position = new Vector3(0f, 50f, 0f);
        // Pitching 90 degrees points the projector camera straight down from 50 units up.
        projector.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        new GameObject("CombinedMesh", typeof(MeshBrush.SaveCombinedMesh));
        var environment = new GameObject("Environment", typeof(Environment)).GetComponent<Environment>();
        // The Clouds child is the effect, with an activation height of 40.
        Set(environment, "m_ActivationHeight", 40f);
        Set(environment, "m_Effect", Child("Clouds", environment.transform, Vector3.zero).gameObject);
        new GameObject("FPSDisplay", typeof(FPSDisplay));
    }

    static Transform Canvas<T>(string name) where T : GuiFrontend
    {
        // The canvas is a root object, with a full Image child as its fader and a fade time of
        // 0.5.
        var canvas = Ui(name, null, typeof(Canvas), typeof(T));
        Set(canvas.GetComponent<T>(), "m_Fader", Ui("Fader", canvas.transform, typeof(Image)).GetComponent<Image>());
        Set(canvas.GetComponent<T>(), "m_FadinTime", 0.5f);
        return canvas.transform;
    }

    static T View<T>(Transform canvas, params string[] unset) where T : View
    {
        // The view is named after its type, for example "HangarScreen". An empty prefix names its
        // wired children after their fields alone.
        var view = Ui(typeof(T).Name, canvas, typeof(T)).GetComponent<T>();
        Wire(view, "", unset);
        return view;
    }

    /// <summary>
    /// Views start inactive, as in the scene file, and every button but the level template gets
    /// ButtonEffects.
    /// </summary>
    static void Finish(Transform canvas, GameObject levelTemplate)
    {
        // Passing true includes buttons on inactive objects. The template is excluded by comparing
        // game objects.
        foreach (var button in canvas.GetComponentsInChildren<Button>(true).Where(b => b.gameObject != levelTemplate))
            button.gameObject.AddComponent<ButtonEffects>();
        // Views are closed only after building, so Find and Wire could already reach their
        // children.
        foreach (var view in canvas.GetComponentsInChildren<View>(true))
            view.gameObject.SetActive(false);
    }

    /// <summary>
    /// Gives each serialized reference field that is still empty a new child named after the field
    /// (prefixed with the owner's name below a view), and wires the game's own components in turn.
    /// </summary>
    static void Wire(Component owner, string prefix, params string[] unset)
    {
        // The walk goes from the owner's type up to, but not including, MonoBehaviour, reading
        // each level's own fields.
        for (var type = owner.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (var field in type.GetFields(FIELDS))
            {
                // A field counts as serialized when it is public or marked SerializeField.
                bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField));
                // Only component and GameObject references get a child. Numbers, arrays and other
                // values are left alone.
                bool reference = typeof(Component).IsAssignableFrom(field.FieldType) || field.FieldType == typeof(GameObject);
                // Fields already set, or named in unset, are skipped, so earlier Set calls
                // survive.
                if (!serialized || !reference || unset.Contains(field.Name) || field.GetValue(owner) != null)
                    continue;
                // The name loses the m_ prefix, so m_NextButton with an empty prefix becomes
                // "NextButton".
                var name = prefix + (field.Name.StartsWith("m_") ? field.Name.Substring(2) : field.Name);
                var child = Ui(name, owner.transform);
                if (field.FieldType == typeof(GameObject))
                {
                    field.SetValue(owner, child);
                    continue;
                }
                // Ui already gave the child a RectTransform, so a RectTransform field takes the
                // child's transform. Any other field type gets a new component of that type.
                var component = field.FieldType == typeof(RectTransform) ? child.transform : child.AddComponent(field.FieldType);
                field.SetValue(owner, component);
                // Only components of the game's own assembly are wired in turn, with the child's
                // name as their prefix. Library types such as Button are not walked.
                if (field.FieldType.Assembly == typeof(Game).Assembly)
                    Wire(component, name);
            }
        }
    }

    static Transform Find(Component parent, string name)
    {
        // Only direct children are searched, and First throws InvalidOperationException when none
        // has the name.
        return parent.transform.Cast<Transform>().First(t => t.name == name);
    }

    static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        // RectTransform is placed first, ahead of the requested components.
        var go = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        go.transform.SetParent(parent, false);
        return go;
    }

    static Transform Child(string name, Transform parent, Vector3 localPosition)
    {
        var go = new GameObject(name);
        // With a null parent the object stays at the root, and its localPosition is its world
        // position.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go.transform;
    }

    static GameObject Box(GameObject go, Vector3 size, bool trigger)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    /// <summary>
    /// Sets a field as Unity's scene loader would, private ones included.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        // Starts at the most derived type, so a field there wins over a base field of the same
        // name. A misspelled name throws MissingFieldException.
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, FIELDS);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
