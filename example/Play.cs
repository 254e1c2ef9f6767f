// The engine's part, as Unity plays it for the game's scripts: loading a level builds its scene in
// code and wires the scripts' public fields as the scene would (missing art is a plain GameObject);
// the player holds the touch axes; the physics engine delivers contacts.
using System.Linq;
using ControlFreak2;
using UnityEngine;
using UnityStandardAssets.Cameras;

public static class Play
{
    // The wired GameObjects that the scene starts with shown; the others start hidden.
    static readonly string[] shownAtStart = { "extraExcvators", "excvatorFreak", "animatObject", "mCranFreak", "mCranControlls", "mobileCrane", "pillerClimber", "climberToDeactive", "animatedObj" };

    public static bool Won => Object.FindObjectOfType<GameManager>().winScreen.activeSelf;

    public static ExcavatorControl1 Excavator(int level)
    {
        Load(level);
        var excavator = new GameObject("Excavator");
        excavator.AddComponent<RCC_CarControllerV3>();
        var script = Wire(excavator.AddComponent<ExcavatorControl1>());
        script.minBody = -90;
        script.maxBody = 90;
        script.minLBow = -30;
        script.maxLBow = 30;
        script.minArm = -40;
        script.maxArm = 40;
        script.minHand = -60;
        script.maxHand = 10;
        script.loader.AddComponent<RCC_CarControllerV3>().canControl = false;
        return script;
    }

    public static Hook Crane(int level)
    {
        Load(level);
        new GameObject("Crane").AddComponent<CranController>();
        var hook = CraneHook();
        hook.loaderRCC.canControl = false;
        return hook;
    }

    /// <summary>A crane's hook in the scene: its own first child is the hook itself, loads hang after it.</summary>
    public static Hook CraneHook()
    {
        var hook = new GameObject("Hook");
        hook.AddComponent<BoxCollider>();
        new GameObject("Hook Block").transform.parent = hook.transform;
        return Wire(hook.AddComponent<Hook>());
    }

    /// <summary>A scene object with a collider, a rigidbody and a renderer, and children spaced along x.</summary>
    public static GameObject Thing(string name, string tag = "Untagged", int children = 0)
    {
        var thing = new GameObject(name) { tag = tag };
        thing.AddComponent<BoxCollider>();
        thing.AddComponent<Rigidbody>();
        thing.AddComponent<MeshRenderer>();
        for (var i = 0; i < children; i++)
        {
            new GameObject(name + " " + i).transform.parent = thing.transform;
            thing.transform.GetChild(i).localPosition = new Vector3(i, 0, 0);
        }
        return thing;
    }

    /// <summary>Holds a touch axis for that many seconds of game time, then lets it go.</summary>
    public static void Hold(string axis, float value, float seconds)
    {
        CF2Input.Axes[axis] = value;
        Engine.Run(seconds);
        CF2Input.Axes[axis] = 0;
    }

    /// <summary>Delivers a contact: a Collision to OnCollisionEnter, the other's collider to a trigger.</summary>
    public static void Touch(Component script, string message, GameObject other)
    {
        script.gameObject.SendMessage(message, message == "OnCollisionEnter" ? new Collision(other) : other.GetComponent<Collider>());
    }

    /// <summary>Curls the bucket fully, touches the pile and the box where given, then tips it fully.</summary>
    public static void DigAndTip(ExcavatorControl1 excavator, GameObject pile, GameObject box)
    {
        Hold("StateHand", 1, 1.6f);
        foreach (var other in new[] { pile, box }.Where(o => o != null))
        {
            Touch(excavator, "OnTriggerStay", other);
        }
        Hold("StateHand", -1, 2);
    }

    static void Load(int level)
    {
        Engine.NewScene();
        CF2Input.Axes.Clear();
        Preferences.Instance.Level = level;
        var winScreen = new GameObject("Win Level Screen");
        winScreen.SetActive(false);
        new GameObject("GameManager").AddComponent<GameManager>().winScreen = winScreen;
        new GameObject("FreeLookCameraRig").AddComponent<FreeLookCam>().gameObject.AddComponent<ProtectCameraFromWallClip>();
    }

    static T Wire<T>(T script)
    {
        foreach (var field in typeof(T).GetFields().Where(f => f.GetValue(script) == null && !f.FieldType.IsArray))
        {
            var type = field.FieldType;
            var value = type == typeof(GameObject) ? new GameObject(field.Name)
                : type == typeof(Transform) ? new GameObject(field.Name).transform
                : typeof(Component).IsAssignableFrom(type) ? new GameObject(field.Name).AddComponent(type)
                : System.Activator.CreateInstance(type);
            if (value is Object named)
            {
                named.name = field.Name;
            }
            (value as GameObject)?.SetActive(shownAtStart.Contains(field.Name));
            field.SetValue(script, value);
        }
        return script;
    }
}
