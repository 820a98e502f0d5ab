using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world: the engine's state is static, so tests run one at a time.
/// </summary>
public abstract class World
{
    protected World()
    {
        Engine.Reset();
        Character.Player1 = CharacterType.Jeannie;
        Character.Player2 = CharacterType.James;
        Random.InitState(1);
    }

    /// <summary>From the main menu through both pickers (defaults: Jeannie and James) and the intro to the first wave.</summary>
    protected static readonly string[] ToFirstWave =
    {
        "wait 0.1", "click Play", "wait 1", "press W", "press I", "wait 0.5", "press E", "press E", "wait 2.5", "press E", "wait 0.2", "press O",
    };

    /// <summary>Loads the example's scene and returns the start's command runner for it.</summary>
    protected static (GameScene, Commands) Play(params string[] lines)
    {
        var scene = GameScene.Load();
        var commands = new Commands(scene);
        foreach (var line in lines)
            commands.Run(line);
        return (scene, commands);
    }
}
