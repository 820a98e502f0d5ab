/*
 * Declares the enums and plain value structs used as data: cutscene node references, boss attack
 * timing, enemy wave spawns, UI state transitions and music kinds. Unity can serialize the
 * [Serializable] structs as inspector fields, while DashEventData lacks that attribute.
 */
using System;

using UnityEngine;

public enum CharacterType { James, Jeannie, Tommy, Elen, Enemy }

[Serializable]
public struct CutsceneData
{
    public CharacterType CharacterType;
    public string NodeId;
}

[Serializable]
public struct CutsceneRiddleData
{
    public CharacterType CharacterType1;
    public CharacterType CharacterType2;
    public string NodeId;
}

public enum Difficulty { Easy, Medium, Hard }

public enum EnemyType { Simple, Armored, Giant }

public enum DashEventType { Dash }

public struct DashEventData
{
    public float Position;
    public bool Inside;
    public float Height;
}

[Serializable]
public struct BossAttackData
{
    public Difficulty Difficulty;
    public float Time;
    public float Duration;
    public float Speed;
    /// <summary>
    /// Attacks is an array, so copying this struct shares the same array instead of copying its
    /// elements.
    /// </summary>
    public SphereBossAttack[] Attacks;
}

[Serializable]
public struct WaveEnemyData
{
    public EnemyType EnemyType;
    public EnemyData Enemy;

    /// <summary>
    /// Range only limits the inspector slider to 0–1; code can still assign values outside it.
    /// </summary>
    [Range(0f, 1f)]
    public float ProgressToSpawn;
}

public enum Direction { Left, Right }

[Serializable]
public struct EnemyData
{
    [Range(0, 360)]
    public float StartPosition;
    public bool Inside;
    public Direction MoveDirection;
}

public enum UIStateType { Splash, MainMenu, Settings, Game }

public enum UITransitionType { None, TopToBottom, BottomToTop, RightToLeft, LeftToRight, FadeIn, FadeOut, CrossFade }

[Serializable]
public struct UITransition
{
    public UIStateType From;
    public UIStateType To;
    public UITransitionType Transition;
    /// <summary>
    /// AnimationCurve is a class, so copies of this struct share one curve instance.
    /// </summary>
    public AnimationCurve LerpCurve;
    public float Time;
}

public enum MusicType { Dialogue, Fight, Boss }
