// The player's scene builders: the engine's part of making each level's objects, with just the
// components and values that the scripts find by name or hold in public fields.
using System;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Only these four level names can be loaded. LoadLevelNow and a pending Application.LoadLevel
    /// look the name up among the registered builders, and any other name throws
    /// KeyNotFoundException.
    /// </summary>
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
        // The fields read are those of the type argument T, and only public instance fields typed
        // exactly Texture2D are filled, so a field declared as Texture stays null.
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (field.FieldType == typeof(Texture2D))
                field.SetValue(component, new Texture2D(field.Name));
        return component;
    }

    /// <summary>
    /// The parent is set before the caller adds any component, which is what lets Part tell a child
    /// from a root.
    /// </summary>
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
        // The camerafollow target stays null, so the camera does not move until a script assigns
        // one.
        return Make("aMain Camera").AddComponent<camerafollow>();
    }

    private static Transform Target(string name)
    {
        // Once marked as a prefab, the target never becomes live and Objects() never lists it, so
        // it is only a template held in a field.
        return Engine.Prefab(Make(name).AddComponent<targettrack>().transform);
    }

    // A limb prefab of one skin: the body (limb type 0) or a limb (type 1).
    private static Transform Limb(string name, int limbtype)
    {
        GameObject g = Make(name);
        Part(g);
        g.AddComponent<airdrag>();
        // Only body prefabs (type 0) get selffitness and only limbs (type 1) get sens2. Any other
        // limbtype gives neither.
        if (limbtype == 0)
            g.AddComponent<selffitness>();
        // sens1 is a bare child with just a Renderer, and the final Prefab call marks it along
        // with its parent.
        Make("sens1", g.transform).AddComponent<Renderer>();
        if (limbtype == 1)
        {
            GameObject s = Make("sens2", g.transform);
            Part(s);
            sensors sens = s.GetComponent<sensors>();
            // The limb's sens2 sensors point back at the limb: ttarget is the limb's transform and
            // head is the limb's own sensors.
            sens.ttarget = g.transform;
            sens.head = g.GetComponent<sensors>();
        }
        return Engine.Prefab(g.transform);
    }

    private static void Part(GameObject g)
    {
        g.AddComponent<Rigidbody>();
        // Only root objects get a collider. sens2, made under its limb, has a Rigidbody, joint,
        // sensors and actuators but no BoxCollider.
        if (g.transform.parent == null)
            g.AddComponent<BoxCollider>();
        g.AddComponent<ConfigurableJoint>();
        g.AddComponent<sensors>();
        g.AddComponent<actuators>();
    }

    private static creaturecare Care(GameObject root)
    {
        creaturecare care = root.AddComponent<creaturecare>();
        // Each skin is a fresh body and limb pair, so there are six separate prefabs named only
        // body or limb, and the names don't tell the skins apart.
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

    // The stage that no level names: playstage shows library creatures at its actors; a leaf falls
    // from dropleaves; rotate turns; invertScale and invertScaleRot undo a scaled, turned parent.
    private static void Stage()
    {
        GameObject root = Make("aroot");
        root.AddComponent<playstage>().CreatureCare = Care(root);
        root.AddComponent<GenomeUploader>();
        root.AddComponent<defaultlibrary>();
        // With i = 0 the actor stands at (-20, 0, 0) facing 0 degrees with atarget at (-20, 0,
        // 30). With i = 1 it stands at (20, 0, 0), turned 90 degrees about y, with atarget at (20,
        // 0, 30).
        for (int i = 0; i < 2; i++)
        {
            actorprops actor = Make("actor" + i).AddComponent<actorprops>();
            actor.Index = i;
            actor.transform.position = new Vector3(40 * i - 20, 0, 0);
            actor.transform.eulerAngles = new Vector3(0, 90 * i, 0);
            actor.atarget = Make("atarget" + i).transform;
            actor.atarget.position = new Vector3(40 * i - 20, 0, 30);
        }
        GameObject leaf = Make("leaf");
        leaf.AddComponent<Rigidbody>();
        leaf.AddComponent<BoxCollider>();
        leaf.AddComponent<AudioSource>();
        leaf.AddComponent<sound>();
        GameObject drop = Make("dropleaves");
        drop.transform.position = new Vector3(0, 30, 0);
        // The leaf becomes a prefab only here, after its components were added. dropleaves keeps
        // it as a template and the leaf itself is never woken.
        drop.AddComponent<dropleaves>().leaf = Engine.Prefab(leaf.transform);
        Make("rotate").AddComponent<rotate>();
        Transform scaled = Make("scaled").transform;
        Make("invertScale", scaled).AddComponent<invertScale>();
        Make("invertScaleRot", scaled).AddComponent<invertScaleRot>();
        // Both children were attached first with identity local transforms, so the parent's scale
        // (2, 4, 0.5) and turn (10, 20, 30) are what they inherit.
        scaled.localScale = new Vector3(2, 4, 0.5f);
        scaled.eulerAngles = new Vector3(10, 20, 30);
    }
}
