/*
 * Builds each scene in code: Register hands Menu to Engine.RegisterScene and then calls
 * RegisterLevels, and each scene method makes its objects through Builder when it runs. Every
 * scene with buttons starts from Common, which resets Builder's cells and then makes the camera,
 * touch input, sound, resources, Photon event, settings and alert objects in that order. Settings
 * takes a callback, so each scene can finish wiring the settings handler once its sliders exist.
 * Menu then adds the persistent managers and the menu's own handlers, and links the join list,
 * feedback stars and Everyplay button to their holders.
 */
using System;
using UnityEngine;

/// <summary>The scenes the engine would load from its scene files, built from the game's classes.</summary>
public static partial class Scenes
{
    public static void Register()
    {
        // Menu is passed as a method, not called, so none of its objects exist until Engine
        // invokes it.
        Engine.RegisterScene("Menu", Menu);
        RegisterLevels();
    }

    /// <summary>What every scene with buttons holds: the GUI camera, touch input, sound and the settings panel (settings wires what it holds only in this scene).</summary>
    private static void Common(Action<SettingsHandler> settings)
    {
        Builder.ResetCells();
        Builder.Make<GUICameraHandler>("GUICamera", null, handler =>
        {
            Camera camera = handler.gameObject.AddComponent<Camera>();
            camera.orthographic = true;
            // Half the view height is 5.4 units, so the camera shows 10.8 units top to bottom; at
            // z -10 it sits in front of objects placed at z 0 to -2.
            camera.orthographicSize = 5.4f;
            handler.transform.position = new Vector3(0, 0, -10);
        });
        // NameToLayer gives the layer index and 1 << index turns it into a mask bit: Unity's
        // built-in Ignore Raycast is layer 2, giving mask 4. An undefined layer name gives -1, and
        // 1 << -1 sets only the sign bit.
        Builder.Make<TouchHandler>("TouchHandler", null, touch => touch.m_IgnoreLayers = 1 << LayerMask.NameToLayer("Ignore Raycast"));
        Builder.Make<SoundHandler>("SoundHandler", null, sound =>
        {
            // Each footstep and fire slot gets a one-element array whose clip carries only a name.
            sound.m_PropFootstep = new[] { new AudioClip { name = "PropFootstep" } };
            sound.m_HunterFootstep = new[] { new AudioClip { name = "HunterFootstep" } };
            sound.m_HunterFire = new[] { new AudioClip { name = "HunterFire" } };
        });
        Builder.Make<ResourceHandler>("ResourceHandler", null, resources =>
        {
            resources.m_PingSprite = new[] { Builder.Blank("Ping1"), Builder.Blank("Ping2"), Builder.Blank("Ping3") };
        });
        Builder.Make<PhotonEventHandler>("PhotonEventHandler");
        // The scene's callback is passed on unchanged; a null one wires nothing, because Settings
        // calls it with ?.Invoke.
        Settings(settings);
        Builder.Make<AlertHandler>("AlertHandler", null, alert =>
        {
            // At z -2 the alert is nearer the camera than the settings panel at -1, so it draws in
            // front when both show.
            alert.transform.position = new Vector3(0, 0, -2);
            // The holder is made inactive, so the alert's contents, green button included, start
            // hidden.
            alert.m_Holder = Builder.Node("Holder", alert.gameObject, false);
            alert.m_GreenButton = Builder.Make<Button>("GreenButton", alert.m_Holder, button => button.gameObject.AddComponent<GUIPositioner2>());
        });
    }

    /// <summary>The settings panel: its sliders in rows of their own, so a drag moves only them.</summary>
    private static void Settings(Action<SettingsHandler> wire)
    {
        Builder.Make<SettingsHandler>("SettingsHandler", null, settings =>
        {
            settings.transform.position = new Vector3(0, 0, -1);
            // Must be set before the Slider calls below: each reads m_SettingsHolder to parent its
            // slider, and a null holder would throw there.
            settings.m_SettingsHolder = Builder.Node("SettingsHolder", settings.gameObject, false).transform;
            // Rows sit 0.8 apart at y -4.2, -3.4 and -2.6; music and SFX range from 0 to 100, FX
            // from 0 to 10.
            settings.m_MusicSlider = Slider("MusicSlider", settings, -4.2f, 100);
            settings.m_SFXSlider = Slider("SFXSlider", settings, -3.4f, 100);
            settings.m_FXSlider = Slider("FXSlider", settings, -2.6f, 10);
            // Runs last, so a scene's callback sees all three sliders already assigned.
            wire?.Invoke(settings);
        });
    }

    private static UISlider Slider(string name, SettingsHandler settings, float y, int max)
    {
        return Builder.Make<UISlider>(name, settings.m_SettingsHolder.gameObject, slider =>
        {
            slider.transform.position = new Vector3(0, y, -1);
            slider.m_ValueRange = new Vector2(0, max);
            SpriteRenderer area = Builder.Make<SpriteRenderer>("SliderArea", slider.gameObject);
            // Stretches the track to 6 units wide and 1 high in the slider's space.
            area.transform.localScale = new Vector3(6, 1, 1);
            slider.m_SliderArea = area;
            slider.m_SliderBarButton = Builder.Make<Button>("SliderBarButton", slider.gameObject);
            // The bar button starts at the slider's own world position, at x 0 on its row.
            slider.m_SliderBarButton.transform.position = slider.transform.position;
        });
    }

    private static void Menu()
    {
        // The menu exits by its back key, so its settings hold no quit button, and it has no level light.
        Common(settings => Builder.Leave(settings, "m_Light", "m_QuitGameButton"));
        GameObject managers = Builder.Node("Managers");
        managers.AddComponent<DontDestroy>();
        // Each type is added as a component of the one Managers object, in this order.
        foreach (Type type in new[] { typeof(Preferences), typeof(SystemHandeler), typeof(AdHandler), typeof(FacebookHandler), typeof(EveryplayHandler), typeof(NotificationHandler) })
        {
            Builder.Add(managers, type);
        }
        Builder.Make<VersionCheckHandler>("VersionCheckHandler");
        Builder.Make<GoogleAnalyticsV4>("GoogleAnalytics");
        Builder.Make<MenuHandler>("MenuHandler", null, menu =>
        {
            // Names typed here are capped at 16 characters.
            menu.m_NameInput = Builder.Make<TextInputField>("NameInput", menu.gameObject, input => input.m_MaxCharLength = 16);
            Builder.Leave(menu, "m_NameInputPC");
        });
        Builder.Make<ConnectorMenu>("ConnectorMenu", null, connector =>
        {
            Button icon = Builder.Make<Button>("ConnectIcon", connector.gameObject);
            icon.gameObject.AddComponent<Rotator>();
            // Taken from the button's own object, so this is whatever SpriteRenderer that object
            // holds, or null if it has none.
            connector.m_ConnectIcon = icon.GetComponent<SpriteRenderer>();
        });
        Builder.Make<RegionHandler>("RegionHandler", null, region =>
        {
            region.m_ActiveColor = Color.white;
            // Inactive regions show at half brightness against the white of the active one.
            region.m_InactiveColor = new Color(0.5f, 0.5f, 0.5f);
        });
        Builder.Make<LevelSelectHandler>("LevelSelectHandler");
        Builder.Make<CustomGameHandler>("CustomGameHandler");
        CustomGameJoinHandler join = Builder.Make<CustomGameJoinHandler>("CustomGameJoinHandler");
        // m_Empty and m_Rooms are read as soon as Make returns, so the friend list below hangs off
        // whatever m_Rooms holds at that moment.
        Builder.Notices.Add(join.m_Empty);
        GameObject rooms = join.m_Rooms;
        Builder.Make<CustomGameJoinUIHandler>("CustomGameJoinUIHandler", null, ui =>
        {
            ui.m_FriendObjectsHolder = Builder.Node("FriendObjectsHolder", rooms).transform;
            ui.m_FirstFriend = Builder.Make<CustomGameJoinFacebookFriend>("FirstFriend", rooms);
            // The row prefab is active, as an asset is, under a hidden holder, so its clones show.
            ui.m_FriendObjectPrefab = Builder.Make<CustomGameJoinFacebookFriend>("FriendObjectPrefab", Builder.Node("Prefabs", ui.gameObject, false), row => row.gameObject.AddComponent<GUIPositioner2>());
        });
        Builder.Make<FeedbackHandler>("FeedbackHandler", null, feedback =>
        {
            feedback.m_Holder = Builder.Node("Holder", feedback.gameObject, false);
            feedback.m_StarButtons = new Button[5];
            for (int i = 0; i < 5; i++)
            {
                // i + 1 numbers the names Star1 to Star5, while array slots run from 0 to 4.
                feedback.m_StarButtons[i] = Builder.Make<Button>("Star" + (i + 1), feedback.m_Holder);
            }
        });
        Builder.Make<EveryplayMenuHandler>("EveryplayMenuHandler", null, everyplay =>
        {
            everyplay.m_Holder = Builder.Node("Holder", everyplay.gameObject, false);
            Builder.Make<Button>("FaceCameraButton", everyplay.m_Holder, button => button.gameObject.AddComponent<Rotator>());
            // The button is looked up again by name. Transform.Find matches only a direct child
            // with exactly this name, so renaming the button alone would make Find return null and
            // GetComponent throw.
            everyplay.m_FaceCameraButton = everyplay.m_Holder.transform.Find("FaceCameraButton").GetComponent<Button>();
        });
    }
}
