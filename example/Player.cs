/*
 * Turns text commands into a queue of per-frame input actions for the engine in Host. Command
 * enqueues one action for each frame the command needs, and Frame runs at most one of them before
 * advancing Host by FrameTime. A caller therefore keeps calling Frame and feeds the next line only
 * when Busy is false. Find and Show read the active objects by name and by component.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Does the Unity player's part: turns each command into the input of the frames it takes.
/// key K, click NAME, type NAME TEXT, drag DX DY, scroll N, wait SECONDS, show.
/// </summary>
public class Player
{
    public const float FrameTime = 1f / 60f;
    readonly Queue<Action> frames = new Queue<Action>();
    readonly TextWriter output;

    public Player(TextWriter output) { this.output = output; }

    public bool Busy => frames.Count > 0;

    public void Command(string line)
    {
        // A limit of three keeps any spaces in the last word, so "type Name hello world" gives
        // "type", "Name" and "hello world".
        string[] words = line.Trim().Split(new[] { ' ' }, 3);
        switch (words[0])
        {
            // The lambdas capture words, so a missing argument or an unknown key name throws when
            // Frame runs the action, not here.
            case "key": frames.Enqueue(() => Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), words[1]))); break;
            case "click": frames.Enqueue(() => Find<Button>(words[1])?.onClick.Invoke()); break;
            case "type": frames.Enqueue(() => { var field = Find<InputField>(words[1]); if (field != null) field.text = words.Length > 2 ? words[2] : ""; }); break;
            case "scroll": frames.Enqueue(() => Input.mouseScrollDelta = new Vector2(0f, float.Parse(words[1]))); break;
            case "show": frames.Enqueue(Show); break;
            case "drag":
                // A drag spans three frames: press at the origin, move to (DX, DY), then release.
                // Since it starts from zero, DX and DY are both the offset and the end position.
                frames.Enqueue(() => { Input.mousePosition = Vector3.zero; Input.Press(KeyCode.Mouse0); });
                frames.Enqueue(() => Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0f));
                frames.Enqueue(() => Input.Release(KeyCode.Mouse0));
                break;
            case "wait":
                // The seconds divided by FrameTime, cast down to a whole count of empty frames;
                // anything shorter than one frame queues nothing.
                for (int i = (int)(float.Parse(words[1]) / FrameTime); i > 0; i--) frames.Enqueue(() => { });
                break;
            case "": break;
            default: output.WriteLine("Unknown command: " + line); break;
        }
    }

    /// <summary>
    /// Runs one frame with the input of the next queued command.
    /// </summary>
    public void Frame()
    {
        // The input goes in before Host.Step, so this frame's Update calls see it. The Input.Clear
        // in that Step then drops key presses and scroll.
        if (frames.Count > 0) frames.Dequeue()();
        Host.Step(FrameTime);
    }

    T Find<T>(string name) where T : Component
    {
        // An object with the name but without a T is skipped, so the first active match that has
        // the component wins.
        T found = Host.Objects.Where(o => o.name == name).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        if (found == null) output.WriteLine($"No active {name} with a {typeof(T).Name} in this scene.");
        return found;
    }

    /// <summary>
    /// Prints each active object with its position, scale and what it shows.
    /// </summary>
    void Show()
    {
        output.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        foreach (GameObject go in Host.Objects)
        {
            var shows = go.Components.Select(Describe).Where(s => s != null);
            output.WriteLine($"  {go.name} at {go.transform.position} scale {go.transform.localScale} {string.Join(", ", shows)}");
        }
    }

    static string Describe(Component c)
    {
        switch (c)
        {
            case RectTransform r: return "anchored " + r.anchoredPosition;
            case Text t: return $"text \"{t.text}\" {t.color}";
            case TMP_Text t: return $"text \"{t.text}\"";
            case Image i: return $"image {Name(i.sprite)} {i.color}";
            case SpriteRenderer s: return $"sprite {Name(s.sprite)} {s.color}";
            case InputField f: return $"input \"{f.text}\"";
            case CanvasGroup g: return "alpha " + g.alpha;
            case Camera cam: return "camera size " + cam.orthographicSize;
            case LineRenderer l: return $"line {l.GetPosition(0)} to {l.GetPosition(1)}";
            case VideoPlayer v: return $"video frame {v.frame}/{v.frameCount} alpha {v.targetCameraAlpha}";
            default: return null;
        }
    }

    /// <summary>
    /// A sprite with no name shows its texture size instead, such as "1x1".
    /// </summary>
    static string Name(Sprite sprite) => sprite == null ? "none" : sprite.name ?? $"{sprite.texture.width}x{sprite.texture.height}";
}
