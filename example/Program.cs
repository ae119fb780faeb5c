/*
 * Each input line is split on spaces and handed to Run, which turns it into simulated input,
 * advanced frames or a direct call on a script found in the current scene. Mouse, key and touch
 * state set by a command takes effect only when frames run, because the engine copies input at
 * each frame's start. A bad number, a missing argument or a UnityException is printed and reading
 * goes on; any other exception is not caught here.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host: registers the two scenes, sets a 480 × 800 screen, loads scene 0 and runs the commands that it
/// reads from standard input, one a line.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        EngineHost.Start(0);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                Run(words);
            }
            catch (FormatException e)
            {
                Console.WriteLine(e.Message);
            }
            catch (IndexOutOfRangeException)
            {
                // Raised when a command has fewer words than it reads, as "tap 10", where Point
                // reads words[2].
                Console.WriteLine("missing number after " + words[0]);
            }
            catch (UnityException e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }

    static float Number(string word)
    {
        // Invariant culture makes "1.5" parse the same under every locale; failure becomes a
        // FormatException that Main prints.
        if (!float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float n)) throw new FormatException("bad number: " + word);
        return n;
    }

    static Vector2 Point(string[] words, int at) { return new Vector2(Number(words[at]), Number(words[at + 1])); }

    static void Frames(int count) { for (int i = 0; i < count; i++) EngineHost.Frame(); }

    static void Run(string[] words)
    {
        // Only press and key take their second word into the key, so "press play" and "key space"
        // each match one case; a lone "press" gives "press " and falls to the default.
        switch (words[0] + (words[0] == "press" || words[0] == "key" ? " " + words.ElementAtOrDefault(1) : ""))
        {
            // The count is truncated, so "frames 2.7" runs 2 frames.
            case "frames": Frames((int)Number(words[1])); break;
            // The press is held through one frame and released through the next, so
            // GetMouseButtonDown is true on the first and GetMouseButtonUp on the second.
            case "tap":
                Input.SetMouse(true, Point(words, 1));
                Frames(1);
                Input.SetMouse(false);
                Frames(1);
                break;
            case "mouse": Input.SetMouse(true, Point(words, 1)); break;
            case "release": Input.SetMouse(false); break;
            // The finger id comes first, then x and y.
            case "touch": Input.SetTouch((int)Number(words[1]), Point(words, 2)); break;
            case "lift": Input.LiftTouch((int)Number(words[1])); break;
            // Space is held for exactly one frame, so GetKeyDown fires once; no frame runs after
            // the release.
            case "key space":
                Input.SetKey(KeyCode.Space, true);
                Frames(1);
                Input.SetKey(KeyCode.Space, false);
                break;
            case "press play": Find<MenuManager>()?.LoadLevel(); break;
            case "press buy": Find<SkateListMenuController>()?.BuyApprove(); break;
            case "press close": Find<BuySkatePopup>()?.HidePressed(); break;
            // These only act in a scene that has a SkateScript; Find prints a note otherwise.
            case "effect": if (Find<SkateScript>() != null) EffectsController.ApplyEffect(words[1]); break;
            case "finish": if (Find<SkateScript>() != null) EffectsController.FinishEffect(words[1]); break;
            case "coin":
                var skate = Find<SkateScript>();
                if (skate != null) skate.PlaySkateCoinAnimation(skate.transform.position);
                break;
            case "show": Show(); break;
            default: Console.WriteLine("unknown command: " + string.Join(" ", words)); break;
        }
    }

    /// <summary>
    /// Callers must check the result, since a missing object gives null after the printed note.
    /// </summary>
    static T Find<T>() where T : UnityEngine.Object
    {
        var found = UnityEngine.Object.FindObjectOfType<T>();
        if (found == null) Console.WriteLine("no " + typeof(T).Name + " in this scene");
        return found;
    }

    /// <summary>The screen as text: each active UI object with what it shows, the open panels, and the ride's state.</summary>
    static void Show()
    {
        // Walks from the root objects; ShowUi drops any object without a RectTransform, together
        // with its children.
        foreach (var go in All().Where(go => go.transform.parent == null)) ShowUi(go, 0);
        Console.WriteLine("open panels: " + string.Join(", ", Scenes.Panels.Where(p => p && p.activeInHierarchy).Select(p => p.name).DefaultIfEmpty("none")));
        var skate = UnityEngine.Object.FindObjectOfType<SkateScript>();
        // In the menu no board exists, so Show stops after the UI and the panels.
        if (skate == null || skate.Stats == null) return;
        var stats = skate.Stats.stats;
        Console.WriteLine("board " + skate.name + " at " + skate.transform.position + " facing " + skate.transform.rotation.eulerAngles.y.ToString("F0")
            + " speed " + stats.speed.ToString("F1") + " state " + skate.skatePhysics.GetType().Name
            + " grounded " + skate.skatePhysics.isGrounded + " alive " + skate.isAlive);
        Console.WriteLine("money " + stats.money + " energy " + stats.energy + " effects: " + string.Join(", ", skate.Stats.EffectList.Select(e => e.name).DefaultIfEmpty("none")));
        Console.WriteLine("shoes " + (skate.shoes1.activeSelf ? "shown" : "hidden") + ", foot markers " + All().Count(go => go.GetComponent<TouchObj>() != null)
            + ", coin particles " + All().Count(go => go.name.StartsWith("CoinUpParticle")) + ", lit " + string.Join(", ", All().Where(go => go.GetComponent<Light>() is Light l && l.enabled).Select(go => go.name)));
        Console.WriteLine("playing: " + string.Join(", ", All().Select(Playing).Where(s => s != null).DefaultIfEmpty("nothing")));
        Console.WriteLine("camera at " + Camera.main.transform.position);
    }

    static GameObject[] All() { return EngineHost.SceneObjects.ToArray(); }

    /// <summary>
    /// Joins the Animation's current clip with the keys of the Animator's parameters that are true;
    /// gives null when there are none, so Show can filter the object out.
    /// </summary>
    static string Playing(GameObject go)
    {
        var clips = new[] { go.GetComponent<Animation>()?.playing }
            .Concat(go.GetComponent<Animator>()?.parameters.Where(p => p.Value).Select(p => p.Key) ?? new string[0]).Where(c => c != null);
        return clips.Any() ? go.name + " " + string.Join("+", clips) : null;
    }

    static void ShowUi(GameObject go, int depth)
    {
        // Returning here also hides every child of an inactive object.
        if (!go.activeSelf || !(go.transform is RectTransform rect)) return;
        string shows = "";
        if (go.GetComponent<Text>() is Text text) shows += " \"" + text.text.Replace("\n", "\\n") + "\"";
        if (go.GetComponent<Image>() is Image image)
        {
            shows += image.enabled ? " image " + (image.sprite == null ? "blank" : image.sprite.name) : " image hidden";
            var renderer = go.GetComponent<CanvasRenderer>();
            if (renderer != null) shows += " tint " + renderer.color;
        }
        if (go.GetComponent<Button>() != null) shows += " [button]";
        if (go.GetComponent<Animation>()?.playing is string clip) shows += " playing " + clip;
        Console.WriteLine(new string(' ', depth * 2) + go.name + " " + rect.rect + shows);
        // Each level of depth indents the line by two more spaces.
        foreach (var child in go.transform.Cast<Transform>()) ShowUi(child.gameObject, depth + 1);
    }
}
