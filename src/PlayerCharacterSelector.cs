/*
 * Activates the character model that matches the type stored for this player and, if a
 * SphereMovement is set, gives it that character's Animator. PlayerIndex 0 reads Character.Player1
 * and any other index reads Player2. The first matching entry in Characters is used, and the other
 * entries are left unchanged.
 */
using UnityEngine;

public class PlayerCharacterSelector : MonoBehaviour
{
    public int PlayerIndex;
    
    public Character[] Characters;

    public SphereMovement Movement;

    public Character Character { get; private set; }

    private void Awake()
    {
        var required = PlayerIndex == 0 ? Character.Player1 : Character.Player2;

        for (int i = 0; i < Characters.Length; i++)
        {
            if (Characters[i].Type != required)
            {
                continue;
            }

            Character = Characters[i];
            Character.gameObject.SetActive(true);
            if (Movement != null)
            {
                Movement.Animator = Character.Animator;
            }

            break;
        }
    }
}
