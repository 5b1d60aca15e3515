/*
 * Registers the loading screen and the three level scenes with Engine, and builds the prefabs
 * those levels load from Resources. RegisterLevels must run first: it creates the flash text,
 * explosion, landmine, effect, trail and avatar prefabs and the flag and prop-preview resources,
 * and it fills m_Effects, which BuildLevel later reads. BuildLevel resets the view counter, then
 * creates the settings, network handlers, HUD, chat, joysticks, action button and main camera,
 * each wired through a Builder callback. It finishes with World's ground, props and spawns, and
 * networked objects get sequential view IDs from View.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The loading screen, the three level scenes (one builder, each with its own LevelSettings.Level)
/// and the prefabs the levels instantiate.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// This holds the last view ID handed out. View pre-increments it, so IDs start at 1, and
    /// BuildLevel sets it back to 0 so every build of a level numbers its views the same way in the
    /// same order.
    /// </summary>
    private static int m_ViewID;
    /// <summary>
    /// This is the flash text prefab, handed to the chat flash handler on each level build.
    /// </summary>
    private static TextWrapper m_FlashText;
    /// <summary>
    /// These are particle prefabs by effect name, filled once at registration and copied into each
    /// level's ParticleHandler fields.
    /// </summary>
    private static readonly Dictionary<string, ParticleEffect> m_Effects = new Dictionary<string, ParticleEffect>();

    private static void RegisterLevels()
    {
        Engine.RegisterScene("LoadingScreen", () =>
        {
            Builder.Make<LoadingScreenHandler>("LoadingScreenHandler");
        });
        foreach (Level level in new[] { Level.Smalltown, Level.Summerville, Level.HellValley })
        {
            // Each iteration has its own level variable, so every scene's builder builds the level
            // it was registered under.
            Engine.RegisterScene(level.ToString(), () => BuildLevel(level));
        }
        foreach (string country in new[] { "us", "gb", "de", "fr", "es", "it", "br", "jp" })
        {
            // Flag sprites are registered under Flags/ with the country_flag_ prefix that the
            // screen listing recognises.
            Engine.AddResource("Flags/country_flag_" + country, Builder.Blank("country_flag_" + country));
        }
        foreach (string prop in new[] { "Barrel", "Crate", "Bench" })
        {
            Engine.AddResource("PropPreview/Shared/" + prop, Builder.Blank(prop));
        }
        m_FlashText = Prefab<TextWrapper>("FlashText", wrapper =>
        {
            wrapper.m_TextAlt = Builder.Make<TextMesh>("Text", wrapper.gameObject, text =>
            {
                // The text sits on the Ignore Raycast layer, and its collider, 7 wide and 0.15
                // high, gives it a size.
                text.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
                text.gameObject.AddComponent<SmartTextMesh>();
                text.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(7, 0.15f);
            });
            RoundedBox box = (RoundedBox)Builder.Add(wrapper.gameObject, typeof(RoundedBox));
            // The rounded box's four corner sprites are shrunk to a quarter.
            foreach (SpriteRenderer corner in new[] { box.m_CornerNE, box.m_CornerSE, box.m_CornerSW, box.m_CornerNW })
            {
                corner.transform.localScale = new Vector3(0.25f, 0.25f, 1);
            }
            wrapper.m_RoundedBox = box;
            wrapper.m_BG = box.m_BG;
            Builder.Leave(wrapper, "m_Text");
        });
        // The explosion is made before the landmine and the survivor, which both hold it.
        Explosion explosion = Prefab<Explosion>("Explosion", explosionRoot =>
        {
            explosionRoot.gameObject.AddComponent<PhotonView>();
            explosionRoot.gameObject.AddComponent<AudioSource>();
        });
        Landmine landmine = Prefab<Landmine>("Landmine", mine =>
        {
            mine.gameObject.AddComponent<PhotonView>();
            mine.gameObject.AddComponent<Rigidbody>();
            // The mine's solid sphere has radius 0.3, while its child trigger sphere reaches out
            // to 1, so the trigger zone extends well past the body.
            mine.gameObject.AddComponent<SphereCollider>().radius = 0.3f;
            mine.m_Explosion = explosion;
            mine.m_ChildTrigger = Builder.Make<CollisionTrigger>("ChildTrigger", mine.gameObject, trigger =>
            {
                SphereCollider sphere = trigger.gameObject.AddComponent<SphereCollider>();
                sphere.isTrigger = true;
                sphere.radius = 1f;
            });
        });
        foreach (string effect in new[] { "TransformFX", "PlayerHitFX", "PlayerDisconnectFX", "MuzzleFX", "ExplosionFX", "BulletHitFX" })
        {
            // Each effect prefab is a particle system with one child part, stored by name for
            // ParticleHandler.
            m_Effects[effect] = Prefab<ParticleEffect>(effect, fx =>
            {
                fx.gameObject.AddComponent<ParticleSystem>();
                fx.m_Parts = new[] { Builder.Make<ParticleSystem>("Part", fx.gameObject).gameObject };
            });
        }
        // The trail needs no wiring, and Prefab skips a null wire.
        Transform trail = Prefab<BulletTrail>("BulletTrail", null).transform;
        Prefab<PlayerHunter>("PlayerHunter", hunter =>
        {
            Animator model = Avatar(hunter, "Hunter");
            hunter.m_Landmine = landmine;
            hunter.m_BulletTrail = trail;
            // A mask of 1 selects layer 0 only.
            hunter.m_GroundMask = 1;
            model.gameObject.AddComponent<TrooperAnimationEventReciever>().m_Owner = hunter;
            // The rig: the gun socket at chest height, inside the hunter's own capsule so that a shot
            // still hits a prop it touches, points ahead once Start turns it by (-90, 90, -90).
            hunter.m_Spine = Builder.Node("Spine", hunter.gameObject).transform;
            hunter.m_Spine.localPosition = new Vector3(0, 0.2f, 0);
            hunter.m_BulletSpawnSocket = Builder.Node("BulletSpawnSocket", hunter.gameObject).transform;
            hunter.m_BulletSpawnSocket.localPosition = new Vector3(0, 0.4f, 0.4f);
            hunter.m_BulletSpawnSocket.localRotation = Quaternion.Inverse(Quaternion.Euler(-90, 90, -90));
            hunter.m_GrenadeSpawnSocket = Builder.Node("GrenadeSpawnSocket", hunter.gameObject).transform;
            hunter.m_GrenadeSpawnSocket.localPosition = new Vector3(0.4f, 0.6f, 0);
            hunter.m_GrenadePreview = Builder.Node("GrenadePreview", hunter.gameObject, false).transform;
            // The clips' events: a shot each loop of Fire, the throw in Grenade, steps in the run.
            model.Events["Fire"] = new List<(float, string)> { (0.1f, "AnimationEventShoot") };
            model.Events["Grenade"] = new List<(float, string)> { (0.4f, "AnimationEventGrenade") };
        });
        Prefab<PlayerSurvivor>("PlayerSurvivor", survivor =>
        {
            Animator model = Avatar(survivor, "Survivor");
            // The survivor's alien object is the animated model itself.
            survivor.m_AlienObject = model.gameObject;
            survivor.m_ExplosionPrefab = explosion;
            model.gameObject.AddComponent<AlienAnimationEventReciever>().m_Owner = survivor;
        });
    }

    /// <summary>A prefab asset in Resources under its name; it is built inactive so nothing in it wakes.</summary>
    private static T Prefab<T>(string name, Action<T> wire) where T : Component
    {
        GameObject root = Builder.Node(name, null, false);
        // The component is added through Builder with the wire callback, then the root is
        // registered under its bare name, which Resources.Load uses later; a null wire leaves the
        // component unwired.
        T component = (T)Builder.Add(root, typeof(T), c => wire?.Invoke((T)c));
        Engine.AddResource(name, root);
        return component;
    }

    /// <summary>What both avatars hold: physics, sound, the animated model and the name tag.</summary>
    private static Animator Avatar(Player player, string layer)
    {
        GameObject root = player.gameObject;
        // The layer is looked up by name, Hunter or Survivor.
        root.layer = LayerMask.NameToLayer(layer);
        root.AddComponent<PhotonView>();
        root.AddComponent<Rigidbody>();
        CapsuleCollider capsule = root.AddComponent<CapsuleCollider>();
        // The capsule is 2 high with radius 0.5, centred on the root, so the name tag at 1.5 sits
        // half a unit above its top.
        capsule.height = 2f;
        capsule.radius = 0.5f;
        // The avatars (and their disguises) glide: they are moved by setting their velocity.
        capsule.material = player.m_PlayerMaterial = new PhysicMaterial { dynamicFriction = 0f };
        root.AddComponent<AudioSource>();
        root.AddComponent<AudioListener>();
        player.m_GroundLayer = 1;
        PlayerAnimator animator = root.AddComponent<PlayerAnimator>();
        animator.m_Animator = Builder.Make<Animator>("Model", root);
        // The controller: clips of half a second, the run blend tree stepping twice a loop.
        animator.m_Animator.DefaultState = "Blend Tree";
        animator.m_Animator.ClipLength = 0.5f;
        animator.m_Animator.Events["Blend Tree"] = new List<(float, string)> { (0.1f, "AnimationEventFootstep"), (0.35f, "AnimationEventFootstep") };
        // The bools Fire and Dead switch to states of the same name.
        animator.m_Animator.BoolStates["Fire"] = "Fire";
        animator.m_Animator.BoolStates["Dead"] = "Dead";
        root.AddComponent<PlayerNetwork>();
        player.m_NameTag = Builder.Make<GamePlayerNameTag>("NameTag", root, tag => tag.transform.localPosition = new Vector3(0, 1.5f, 0));
        return animator.m_Animator;
    }

    private static PhotonView View(Component component)
    {
        PhotonView view = component.gameObject.AddComponent<PhotonView>();
        view.viewID = ++m_ViewID;
        return view;
    }

    private static void BuildLevel(Level level)
    {
        // This reset comes before any view is made, so each build numbers its views from 1 in
        // build order, ending with the six props in World.
        m_ViewID = 0;
        // The level's sun, whose shadows the settings switch.
        Common(settings => settings.m_Light = Builder.Make<Light>("Sun"));
        Builder.Make<LevelSettings>("LevelSettings", null, settings =>
        {
            settings.Level = level;
            // The level scale is 2, the same factor World gives each prop.
            settings.LevelScale = Vector3.one * 2f;
        });
        Builder.Make<ConnectorGame>("ConnectorGame");
        Builder.Make<GameHandler>("GameHandler", null, game => View(game));
        Builder.Make<MasterClientHandler>("MasterClientHandler", null, master =>
        {
            View(master);
            // The avatar prefabs come back from Resources, where RegisterLevels put them, so
            // levels must be registered before one is built.
            master.m_PlayerHunterPrefab = Resources.Load<GameObject>("PlayerHunter").GetComponent<PlayerHunter>();
            master.m_PlayerSurvivorPrefab = Resources.Load<GameObject>("PlayerSurvivor").GetComponent<PlayerSurvivor>();
        });
        Builder.Make<ChatRPCHandler>("ChatRPCHandler", null, chat => View(chat));
        Builder.Make<VoteKickHandler>("VoteKickHandler", null, vote => View(vote));
        Builder.Make<ParticleHandler>("ParticleHandler", null, particles =>
        {
            foreach (string effect in new[] { "TransformFX", "PlayerHitFX", "PlayerDisconnectFX", "MuzzleFX", "ExplosionFX", "BulletHitFX" })
            {
                // Each effect goes into ParticleHandler's public field named m_ plus the effect
                // name, found by reflection.
                typeof(ParticleHandler).GetField("m_" + effect).SetValue(particles, m_Effects[effect]);
            }
        });
        foreach (Type type in new[] { typeof(GUIHandler), typeof(GUILobbyHandler), typeof(ChatHandler), typeof(TutorialHandler), typeof(LoadingBarHandler), typeof(SpectatorHandler), typeof(HunterWaitingTimeHandler), typeof(EndScreenHandler), typeof(PropHandler), typeof(PlayerStatsHandler), typeof(FPSHandler) })
        {
            // Each of these handlers gets a bare node named after its type.
            Builder.Add(Builder.Node(type.Name), type);
        }
        // This is the tutorial handler the loop just made, and each of its two prop holders gets a
        // text.
        TutorialHandler tutorial = UnityEngine.Object.FindObjectOfType<TutorialHandler>();
        foreach (Transform holder in new[] { tutorial.m_PropTopTutorialHolder, tutorial.m_PropBottomTutorialHolder })
        {
            Builder.Make<TMPro.TextMeshPro>("Text", holder.gameObject, text => text.text = "Prop tutorial");
        }
        // The loading bar is drawn by a sprite whose material cuts it off at the progress.
        Transform loadingBar = UnityEngine.Object.FindObjectOfType<LoadingBarHandler>().m_Bar;
        loadingBar.gameObject.AddComponent<SpriteRenderer>().sprite = Builder.Blank(loadingBar.name);
        Builder.Make<PlayerListHandler>("PlayerListHandler", null, list =>
        {
            list.m_Holder = Builder.Node("Holder", list.gameObject, false);
            list.m_RedArea = Builder.Make<SpriteRenderer>("RedArea", list.m_Holder, area => area.gameObject.AddComponent<BoxCollider2D>());
            list.m_BlueArea = Builder.Make<SpriteRenderer>("BlueArea", list.m_Holder, area => area.gameObject.AddComponent<BoxCollider2D>());
            list.m_LobbyHolder = Builder.Node("LobbyHolder", list.gameObject, false);
            // Nothing wires or shows the CPU player buttons, so the lobby holds none.
            Builder.Leave(list, "m_addCPUPlayers", "m_removeCPUPlayers");
            list.m_PropPlayers = new GameStatsPlayerObjectProp[5];
            list.m_HunterPlayers = new GameStatsPlayerObjectHunter[5];
            // Each team gets five rows, named PropPlayer1 to PropPlayer5 and HunterPlayer1 to
            // HunterPlayer5, all under the inactive holder.
            for (int i = 0; i < 5; i++)
            {
                list.m_PropPlayers[i] = Builder.Make<GameStatsPlayerObjectProp>("PropPlayer" + (i + 1), list.m_Holder, row => row.m_NameRenderer = Ellipsis(row.gameObject));
                list.m_HunterPlayers[i] = Builder.Make<GameStatsPlayerObjectHunter>("HunterPlayer" + (i + 1), list.m_Holder, row => row.m_NameRenderer = Ellipsis(row.gameObject));
            }
        });
        Builder.Make<GUIGameHandler>("GUIGameHandler", null, gui =>
        {
            gui.m_Holder = Builder.Node("Holder", gui.gameObject, false);
            GameObject screen = Builder.Make<SpriteRenderer>("Screen", gui.gameObject, s => s.gameObject.AddComponent<FillScreen>()).gameObject;
            // Rows 0 to 3 from the bottom hold the settings, stats, chat and fold buttons.
            gui.m_SettingsButton = Column("SettingsButton", gui.m_Holder, screen, 0);
            gui.m_StatsButton = Column("StatsButton", gui.m_Holder, screen, 1);
            gui.m_ChatButton = Column("ChatButton", gui.m_Holder, screen, 2);
            gui.m_FoldButton = Column("FoldButton", gui.m_Holder, screen, 3);
            foreach (string panel in new[] { "Health", "Time", "Mines" })
            {
                GameObject holder = Builder.Node(panel + "Panel", gui.m_Holder);
                // A panel whose text field GUIGameHandler lacks still gets its node but no text;
                // the time text is then placed in TimePanel separately.
                typeof(GUIGameHandler).GetField("m_" + panel + "AmountTextMesh") ?.SetValue(gui, Builder.Make<TMPro.TextMeshPro>(panel + "AmountTextMesh", holder));
            }
            gui.m_TimeTextMesh = Builder.Make<TMPro.TextMeshPro>("TimeTextMesh", gui.m_Holder.transform.Find("TimePanel").gameObject);
        });
        Builder.Make<ChatUIHandler>("ChatUIHandler", null, chat =>
        {
            // The window starts closed; its message area, input and scroll bar live inside it.
            chat.m_WindowContent = Builder.Node("WindowContent", chat.gameObject, false);
            chat.m_FlashContent = Builder.Node("FlashContent", chat.gameObject);
            chat.m_MessageContentButton = Builder.Make<Button>("MessageContentButton", chat.m_WindowContent, area =>
            {
                area.transform.position = new Vector3(-4.5f, -1.5f, 0);
                area.transform.localScale = new Vector3(10, 4, 1);
            });
            // The input takes at most 60 characters, and its box collider is set to 6.4 by 0.6.
            chat.m_Input = Builder.Make<TextInputField>("Input", chat.m_WindowContent, input =>
            {
                input.m_MaxCharLength = 60;
                input.transform.position = new Vector3(-4.5f, -3.4f, 0);
                input.GetComponent<BoxCollider2D>().size = new Vector2(6.4f, 0.6f);
            });
            chat.m_MessagesContent = Builder.Node("MessagesContent", chat.m_WindowContent).transform;
            chat.m_ScrollBar = Builder.Make<SpriteRenderer>("ScrollBar", chat.m_WindowContent, bar => bar.transform.position = new Vector3(-1, -1.5f, 0)).transform;
            // The PC input also carries a standard UI InputField.
            chat.m_InputPC = Builder.Make<TextInputFieldPC>("InputPC", chat.m_WindowContent, pc => pc.gameObject.AddComponent<UnityEngine.UI.InputField>());
            // The flash measures its slots against the screen wrapper while its messages' holder sits 100 above it.
            Builder.Make<ChatFlashHandler>("ChatFlashHandler", chat.m_FlashContent, flash =>
            {
                flash.transform.localPosition = new Vector3(0, 100, 0);
                flash.m_MessagesHolder = Builder.Node("MessagesHolder", flash.gameObject).transform;
                flash.m_ScreenWrapper = Builder.Make<SpriteRenderer>("ScreenWrapper", flash.gameObject, wrapper =>
                {
                    wrapper.transform.position = new Vector3(-5, 0.7f, 0);
                    wrapper.transform.localScale = new Vector3(12, 12, 1);
                });
                // The flash messages use the FlashText prefab made at registration.
                flash.m_TextPrefab = m_FlashText;
                Builder.Leave(flash, "test");
            });
            chat.m_ChatTextPrefab = Builder.Make<TextMesh>("ChatTextPrefab", chat.gameObject, text =>
            {
                text.gameObject.AddComponent<SmartTextMesh>();
                text.gameObject.AddComponent<GUIPositioner2>().m_Anchor = new Vector2(0, 1);
            });
            // The chat text template is wired first, then switched off so it stays hidden.
            chat.m_ChatTextPrefab.gameObject.SetActive(false);
        });
        Builder.Make<JoystickHandler>("JoystickHandler", null, joysticks =>
        {
            Camera gui = UnityEngine.Object.FindObjectOfType<GUICameraHandler>().GetComponent<Camera>();
            // The left stick is side -1 and the right is side 1, which places them at x = -6 and x
            // = 6.
            joysticks.LeftJoystick = Joystick("LeftJoystick", joysticks.gameObject, -1, gui);
            joysticks.RightJoystick = Joystick("RightJoystick", joysticks.gameObject, 1, gui);
        });
        Builder.Make<ActionButtonHandler>("ActionButtonHandler", null, handler =>
        {
            handler.m_ActionButton = Builder.Make<ActionButton>("ActionButton", handler.gameObject, button =>
            {
                Builder.Control(button.gameObject);
                // The action button also carries a joystick marked static, driven through the GUI
                // camera.
                Joystick joystick = button.gameObject.AddComponent<Joystick>();
                joystick.m_Static = true;
                joystick.m_GUICamera = UnityEngine.Object.FindObjectOfType<GUICameraHandler>().GetComponent<Camera>();
                // Each sprite set holds blank sprites named for its state: one for none and two
                // for each of the others.
                button.m_ActionButtonSurvivorNoneSprite = new[] { Builder.Blank("None") };
                button.m_ActionButtonSurvivorAlienSprite = new[] { Builder.Blank("Alien1"), Builder.Blank("Alien2") };
                button.m_ActionButtonSurvivorPropSprite = new[] { Builder.Blank("Prop1"), Builder.Blank("Prop2") };
                button.m_ActionButtonHunterSprite = new[] { Builder.Blank("Hunter1"), Builder.Blank("Hunter2") };
            });
        });
        Builder.Make<PlayerCamera>("MainCamera", null, camera =>
        {
            camera.gameObject.tag = "MainCamera";
            camera.gameObject.AddComponent<Camera>();
            camera.gameObject.AddComponent<AudioListener>();
            // The camera's mask holds only the Prop layer bit, the layer World puts hiding props
            // on.
            camera.m_Mask = 1 << LayerMask.NameToLayer("Prop");
            camera.m_ObscuringMaterial = new Material(Shader.Find("Transparent"));
            camera.transform.position = new Vector3(0, 10, -10);
        });
        // World runs last, after every handler exists.
        World();
    }

    /// <summary>A HUD button in the column at the screen's right edge, row 0 at the bottom (the fold button folds onto it).</summary>
    private static Button Column(string name, GameObject parent, GameObject screen, int row)
    {
        return Builder.Make<Button>(name, parent, button =>
        {
            GUIPositioner2 place = button.gameObject.AddComponent<GUIPositioner2>();
            place.m_Parent = screen;
            // The button sits at the right edge, 30% up the screen sprite, anchored at its bottom
            // right and raised 0.08 per row, so row 3, the fold button, sits 0.24 above row 0.
            place.m_PositionPercent = new Vector2(1, 0.3f);
            place.m_Anchor = new Vector2(1, 0);
            place.m_Margin = new Vector2(0, row * 0.08f);
        });
    }

    /// <summary>A name text cut to its collider's width; the collider is on a layer that touches ignore.</summary>
    private static TextMesh Ellipsis(GameObject parent)
    {
        return Builder.Make<TextMesh>("NameRenderer", parent, text =>
        {
            text.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            text.gameObject.AddComponent<TextEllipsis>();
            // The cut-off box is 3 wide and 0.3 high.
            text.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(3, 0.3f);
        });
    }

    private static Joystick Joystick(string name, GameObject parent, int side, Camera gui)
    {
        GameObject go = Builder.Node(name, parent);
        go.AddComponent<SpriteRenderer>().sprite = Builder.Blank(name);
        // Side -1 puts the stick at x = -6 and side 1 at x = 6, both at y = -3.
        go.transform.position = new Vector3(side * 6f, -3f, 0);
        Joystick joystick = go.AddComponent<Joystick>();
        joystick.m_Side = side;
        joystick.m_GUICamera = gui;
        return joystick;
    }

    /// <summary>The level's ground, its hiding props and the spawn points of both teams.</summary>
    private static void World()
    {
        GameObject ground = Builder.Node("Ground");
        BoxCollider floor = ground.AddComponent<BoxCollider>();
        // The floor is 80 by 80 and one unit thick, centred half a unit down, so its top face is
        // at y = 0, where props and spawns stand.
        floor.size = new Vector3(80, 1, 80);
        floor.center = new Vector3(0, -0.5f, 0);
        string[] props = { "Barrel", "Crate", "Bench", "Barrel", "Crate", "Bench" };
        for (int i = 0; i < props.Length; i++)
        {
            GameObject prop = Builder.Node(props[i]);
            prop.layer = LayerMask.NameToLayer("Prop");
            // Pivot at the base, scaled by the level's scale (a disguise takes half of it times LevelScale).
            prop.transform.position = new Vector3(-10 + i * 4, 0, 6);
            prop.transform.localScale = Vector3.one * 2f;
            // The mesh bounds run from 0 to 1 in height, so the pivot is at the base, and at scale
            // 2 a prop stands 2 high.
            prop.AddComponent<MeshFilter>().mesh = new Mesh { name = props[i], bounds = new Bounds(new Vector3(0, 0.5f, 0), Vector3.one) };
            prop.AddComponent<MeshRenderer>();
            // Barrel and crate boxes centre at half height, while the bench's seat box centres at
            // 0.25.
            prop.AddComponent<BoxCollider>().center = new Vector3(0, props[i] == "Bench" ? 0.25f : 0.5f, 0);
            if (props[i] == "Bench")
            {
                // A bench is two boxes on its one object, the seat and the back above it.
                prop.GetComponent<BoxCollider>().size = new Vector3(1, 0.5f, 1);
                // The back box spans 0.5 to 1, above the seat's 0 to 0.5.
                BoxCollider back = prop.AddComponent<BoxCollider>();
                back.center = new Vector3(0, 0.75f, 0);
                back.size = new Vector3(1, 0.5f, 1);
            }
            // Each prop gets a network view in turn.
            View(prop.AddComponent<Prop>());
        }
        for (int i = 0; i < 10; i++)
        {
            // The first five are hunter spawns at z = -12 and the last five are prop spawns at z =
            // 0. Both rows run x = -8, -4, 0, 4, 8 and are numbered 1 to 5.
            Team team = i < 5 ? Team.hunter : Team.prop;
            GameObject spawn = Builder.Node(team + "Spawn" + (i % 5 + 1));
            spawn.transform.position = new Vector3(-8 + (i % 5) * 4, 0, team == Team.hunter ? -12 : 0);
            spawn.AddComponent<MeshRenderer>();
            // The team is stored as its integer value.
            spawn.AddComponent<Spawn>().m_Team = (int)team;
        }
    }
}
