// Turns the start's typed commands into frames and key presses on the stand-in engine.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Commands
{
    private readonly GameScene _scene;

    public Commands(GameScene scene) => _scene = scene;

    /// <summary>False once the scene is gone (GameOver loaded).</summary>
    public bool Running => _scene.Sphere;

    /// <summary>Runs one command line; `#` starts a comment.</summary>
    public void Run(string line)
    {
        // Text after the first '#' is dropped, then spaces split the rest, e.g. "hold W 0.5 #
        // jump" gives ["hold", "W", "0.5"].
        var words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank and comment-only lines do nothing.
        if (words.Length == 0)
            return;
        switch (words[0])
        {
            case "wait":
                Wait(Seconds(words[1]));
                break;
            case "press":
                // At 60 steps a second, 1/60 s rounds to exactly one frame with the key down.
                Hold(Key(words[1]), 1 / 60f);
                break;
            case "hold":
                Hold(Key(words[1]), Seconds(words[2]));
                break;
            case "click":
                Click(words[1]);
                break;
            case "look":
                Look();
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same on any machine locale.
    /// </summary>
    private static float Seconds(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// Case is ignored, so "w" and "W" both give KeyCode.W.
    /// </summary>
    private static KeyCode Key(string word) => Enum.Parse<KeyCode>(word, true);

    public void Wait(float seconds)
    {
        // Seconds become rounded frames, e.g. 0.5 s gives 30 steps and 0.01 s rounds 0.6 up to 1.
        // Stepping stops early once the scene is gone.
        for (int frames = (int)Math.Round(seconds * 60); frames > 0 && Running; frames--)
            Engine.Step();
    }

    public void Hold(KeyCode key, float seconds)
    {
        Input.Press(key);
        Wait(seconds);
        Input.Release(key);
    }

    /// <summary>Clicks the named button of the screen shown, if it takes clicks.</summary>
    public void Click(string name)
    {
        // The first button with the name counts only if its canvas and raycaster are both enabled.
        // This is how a button on a hidden view is told apart.
        var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name
            && b.GetComponentInParent<Canvas>().enabled && b.GetComponentInParent<GraphicRaycaster>().enabled);
        if (button == null)
            Console.WriteLine("no button " + name + " on the screen");
        else
            button.onClick.Invoke();
    }

    public void Look()
    {
        // fillAmount runs 0 to 1, so 0.75 prints as "life 75".
        Console.WriteLine(Describe(_scene.Player1, "life " + _scene.LifeBar1.fillAmount * 100));
        Console.WriteLine(Describe(_scene.Player2, "life " + _scene.LifeBar2.fillAmount * 100));
        foreach (var enemy in UnityEngine.Object.FindObjectsOfType<Enemy>())
            Console.WriteLine(Describe(enemy._movement, enemy.Stunned ? "stunned" : ""));
        Console.WriteLine($"  boss HP {_scene.Boss.HP:0}");
        if (_scene.DamageSpot.activeSelf)
            Console.WriteLine($"  damage spot at {_scene.SphereMaterial.GetFloat("_DamageSpotPos"):0}°");
    }

    private string Describe(SphereMovement movement, string state)
    {
        // Distance from the sphere's centre minus its radius, taken absolute, works on both sides,
        // e.g. 4.6 inside or 5.4 outside of radius 5 both give 0.40.
        var height = Math.Abs((movement.Player.position - _scene.Sphere.Position).magnitude - _scene.Sphere.Radius);
        var side = movement.Inside ? "inside" : "outside";
        return $"  {movement.name} at {movement.Position:0}° {side}, height {height:0.00} {state}";
    }
}
