/*
 * Holds a character's type and Animator. The static Player1 and Player2 fields keep each player's
 * chosen type across scenes and start with default characters; PlayerCharacterSelector and
 * WaveData read them.
 */
using UnityEngine;

public class Character : MonoBehaviour
{
    [field: SerializeField] public CharacterType Type { get; private set; }

    [field: SerializeField] public Animator Animator { get; private set; }

    public static CharacterType Player1 = CharacterType.Jeannie;
    public static CharacterType Player2 = CharacterType.James;
}
