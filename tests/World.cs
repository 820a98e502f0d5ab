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
