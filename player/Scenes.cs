// The player's scene builders: the engine's part of making each level's objects, with just the
// components and values that the scripts find by name or hold in public fields.
using System;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Engine.Register("menu", Menu);
        Engine.Register("trainground", Trainground);
        Engine.Register("libraryStage", LibraryStage);
        Engine.Register("stage", Stage);
    }

    // Gives each public texture field a blank texture named after the field.
    private static T Icons<T>(T component) where T : Component
    {
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (field.FieldType == typeof(Texture2D))
                field.SetValue(component, new Texture2D(field.Name));
        return component;
    }

    private static GameObject Make(string name, Transform parent = null)
    {
        GameObject g = new GameObject(name);
        if (parent != null)
            g.transform.parent = parent;
        return g;
    }

    private static void Menu()
    {
        Icons(Make("settings").AddComponent<main_menu>());
    }

    private static camerafollow Camera()
    {
        return Make("aMain Camera").AddComponent<camerafollow>();
    }

    private static Transform Target(string name)
    {
        return Engine.Prefab(Make(name).AddComponent<targettrack>().transform);
    }

    // A limb prefab of one skin: the body (limb type 0) or a limb (type 1).
    private static Transform Limb(string name, int limbtype)
    {
        GameObject g = Make(name);
        Part(g);
        g.AddComponent<airdrag>();
        if (limbtype == 0)
            g.AddComponent<selffitness>();
        Make("sens1", g.transform).AddComponent<Renderer>();
        if (limbtype == 1)
        {
            GameObject s = Make("sens2", g.transform);
            Part(s);
            sensors sens = s.GetComponent<sensors>();
            sens.ttarget = g.transform;
            sens.head = g.GetComponent<sensors>();
        }
        return Engine.Prefab(g.transform);
    }

    private static void Part(GameObject g)
    {
        g.AddComponent<Rigidbody>();
        if (g.transform.parent == null)
            g.AddComponent<BoxCollider>();
        g.AddComponent<ConfigurableJoint>();
        g.AddComponent<sensors>();
        g.AddComponent<actuators>();
    }

    private static creaturecare Care(GameObject root)
    {
        creaturecare care = root.AddComponent<creaturecare>();
        care.skin1a = Limb("body", 0);
        care.skin1b = Limb("limb", 1);
        care.skin2a = Limb("body", 0);
        care.skin2b = Limb("limb", 1);
        care.skin3a = Limb("body", 0);
        care.skin3b = Limb("limb", 1);
        care.targetobject = Target("target");
        return care;
    }

    private static void Trainground()
    {
        GameObject root = Make("aroot");
        rootscript rs = root.AddComponent<rootscript>();
        creaturecare care = Care(root);
        rs.invtargetobject = Target("invtarget");
        MainGui gui = Icons(root.AddComponent<MainGui>());
        root.AddComponent<FrameRateMonitor>();
        GenomeStorage storage = root.AddComponent<GenomeStorage>();
        videorecorder recorder = root.AddComponent<videorecorder>();
        camerafollow follow = Camera();
        Make("cspot").AddComponent<lightfollow>();
        gui.RootScript = rs;
        gui.mycam = follow.gameObject;
        gui.CameraFollow = follow;
        gui.SaveManager = storage;
        gui.VideoRecorder = recorder;
        gui.CreatureCare = care;
    }

    private static void LibraryStage()
    {
        GameObject root = Make("aroot");
        creaturecare care = Care(root);
        libraryBrowse browse = Icons(root.AddComponent<libraryBrowse>());
        browse.CreatureCare = care;
        browse.VideoRecorder = root.AddComponent<videorecorder>();
        browse.FollowCamera = Camera();
    }

    private static void Stage()
    {
    }
}
