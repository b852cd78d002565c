// The host's part, in place of the Unity editor and player: builds the example scene in code, as
// a Unity scene would hold it, then reads commands from standard input and runs its frames.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class ExampleScene
{
    /// <summary>
    /// The objects that wait reports on, in this order; Status reads each one's
    /// PathFromCurveController and Animation without a check, so each must carry both.
    /// </summary>
    public static readonly string[] Characters = { "Player", "Walker", "Follower" };

    public static void Main()
    {
        Build();
        Console.WriteLine("Scene ready. Commands: click X Y | key K | play NAME | set NAME VALUE | move NAME X Y Z [YAW] | pause on|off | wait S | show NAME");
        string line;
        // The loop ends when input ends, since ReadLine then gives null; lines of only spaces are
        // skipped, so Command always gets a first word.
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() != "") Console.WriteLine(Command(line));
        }
    }

    // Walkable area x -8..8, z -6..6 at height 0; the ground reaches x -12..12, z -8..8. The camera
    // looks straight down from 20 up: screen 400 300 is the origin and 26 pixels make about a unit.
    public static void Build()
    {
        // Emptying the scene first lets Build run again on a used engine; the clock is not reset.
        Engine.Reset();
        NavMesh.AddArea(-8, -6, 8, 6, 0);
        // The click controller casts only against the Ground layer, so the collider must sit on it
        // for clicks to walk.
        GameObject ground = new GameObject("Ground") { layer = LayerMask.NameToLayer("Ground") };
        ground.transform.position = new Vector3(0, -0.5f, 0);
        // A box 1 high centred at -0.5 puts its top face at height 0, level with the walkable
        // area.
        ground.AddComponent<BoxCollider>().size = new Vector3(24, 1, 16);
        // The click controller finds the camera by this tag.
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 20, 0);
        camera.transform.eulerAngles = new Vector3(90, 0, 0);

        // PosGuiLayers.FindPlayer looks the player up by this tag.
        GameObject player = Place(new GameObject("Player") { tag = "Player" }, 0, -4, 0);
        player.AddComponent<ClickCharacterNavMeshController>();
        player.AddComponent<PathFromCurveController>();
        player.AddComponent<GabrielWatcher>();
        AddCharacterParts(player, true);

        GameObject walker = Place(new GameObject("Walker"), -4, -4, 0);
        walker.AddComponent<NPCNavMeshController>();
        walker.AddComponent<PathFromCurveController>();
        AddCharacterParts(walker, true);

        GameObject follower = Place(new GameObject("Follower"), 4, -4, 0);
        NPCNavMeshController controller = follower.AddComponent<NPCNavMeshController>();
        controller.useCustomStoppingDistance = true;
        controller.customStoppingDistance = 1.5f;
        follower.AddComponent<PathFromCurveController>();
        AddCharacterParts(follower, false);
        follower.AddComponent<FollowBehavior>().targetObject = Place(new GameObject("Target"), 5, -4.5f, 0).transform;

        // Markers are bare positions with a yaw: MarkerA stands at x -1, z 0 facing 90 degrees.
        Place(new GameObject("MarkerA"), -1, 0, 90);
        Place(new GameObject("MarkerB"), -5, 2, 180);
        // Each sequence is set up to choose the destination a different way: a fixed marker name,
        // the marker variable, or the event's first argument.
        AddAutoWalk("WalkerToMarker", "Walker").destinationName = "MarkerA";
        AddAutoWalk("PlayerToMarker", "Player").useMarkerVariable = true;
        AddAutoWalk("WalkerByArgument", "Walker").destinationMarkerArgument = AutoWalkEvent.argsEnum.EventArg1;
    }

    static GameObject Place(GameObject obj, float x, float z, float yaw)
    {
        // Every placed object stands at height 0 and turns only about the vertical axis.
        obj.transform.position = new Vector3(x, 0, z);
        obj.transform.eulerAngles = new Vector3(0, yaw, 0);
        return obj;
    }

    static void AddCharacterParts(GameObject character, bool headLook)
    {
        character.AddComponent<CharacterProperties>();
        character.AddComponent<Animation>();
        if (headLook) character.AddComponent<HeadLookControllerAdvanced>();
        character.AddComponent<LegAnimator>();
    }

    // A Sequence whose one child event walks the character.
    static AutoWalkEvent AddAutoWalk(string sequence, string character)
    {
        // The child is named after its sequence, as WalkerToMarker_AutoWalk; play takes the
        // parent's name, since Sequence plays the events on its children.
        GameObject step = new GameObject(sequence + "_AutoWalk");
        step.transform.parent = new GameObject(sequence).AddComponent<Sequence>().transform;
        AutoWalkEvent walk = step.AddComponent<AutoWalkEvent>();
        walk.objName = character;
        return walk;
    }

    public static string Command(string line)
    {
        // RemoveEmptyEntries keeps doubled spaces from making empty words that would shift the
        // arguments.
        string[] word = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (word[0])
            {
                case "click":
                    // Run with 0 seconds still runs one frame, the one in which the mouse press at
                    // this screen position is seen.
                    Engine.Run(0, null, new Vector3(Number(word[1]), Number(word[2]), 0));
                    return "clicked at " + word[1] + " " + word[2];
                case "key":
                    Engine.Run(0, word[1]);
                    return "pressed " + word[1];
                case "play":
                    // Named throws ArgumentException for an unknown name, which the last catch
                    // turns into its message.
                    Sequence sequence = Named(word[1]).GetComponent<Sequence>();
                    if (sequence == null) return word[1] + " has no Sequence";
                    sequence.Play();
                    return "playing " + word[1];
                case "set":
                    // The value is stored as the string typed, so set X MarkerB holds "MarkerB".
                    PosScript.GlobalContext.Set(word[1], word[2]);
                    return word[1] + " = " + word[2];
                case "move":
                    GameObject moved = Named(word[1]);
                    moved.transform.position = new Vector3(Number(word[2]), Number(word[3]), Number(word[4]));
                    // The yaw is an optional sixth word; without it the heading is kept.
                    if (word.Length > 5) moved.transform.eulerAngles = new Vector3(0, Number(word[5]), 0);
                    return Show(moved);
                case "pause":
                    if (word[1] != "on" && word[1] != "off") return "pause takes on or off";
                    PosGuiLayers.Paused = word[1] == "on";
                    return "pause " + word[1];
                case "wait":
                    // Frames run at 0.02 s, so wait 1 runs 50 frames before each character's state
                    // is printed.
                    Engine.Run(Number(word[1]));
                    return string.Join(Environment.NewLine, Characters.Select(c => Status(GameObject.Find(c))));
                case "show":
                    return GameObject.Find(word[1]) ? Show(GameObject.Find(word[1])) : "no object " + word[1];
                default:
                    return "unknown command: " + word[0];
            }
        }
        catch (IndexOutOfRangeException)
        {
            // Too few words, as in move Player 1 2, index past the array.
            return "missing argument: " + line;
        }
        catch (FormatException)
        {
            // Number raises this for text that float.Parse cannot read.
            return "bad number: " + line;
        }
        catch (ArgumentException e)
        {
            return e.Message;
        }
    }

    static float Number(string text)
    {
        // The invariant culture reads 1.5 the same under any locale.
        return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    static GameObject Named(string name)
    {
        GameObject found = GameObject.Find(name);
        if (!found) throw new ArgumentException("no object " + name);
        return found;
    }

    static string Show(GameObject obj)
    {
        // The heading is rounded to whole degrees.
        return string.Format(CultureInfo.InvariantCulture, "{0} at {1} heading {2:F0}", obj.name, obj.transform.position, obj.transform.eulerAngles.y);
    }

    static string Status(GameObject character)
    {
        PathFromCurveController path = character.GetComponent<PathFromCurveController>();
        // An Animation that has never cross-faded has a null playing, shown as nothing.
        return Show(character) + " walking " + path.isWalking + " following " + path.isFollowing + " playing " + (character.GetComponent<Animation>().playing ?? "nothing");
    }
}
