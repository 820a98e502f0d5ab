/*
 * Marks player 0 or any other player number as warped, raising OnWarpedBoth whenever both flags
 * are set.
 */
using UnityEngine;

public class WarpInstruction : MonoBehaviour
{
    private bool p1, p2;

    public void OnWarp(int player)
    {
        if(player == 0)
            p1 = true;
        else
            p2 = true;

        if (p1 && p2)
            OnWarpedBoth?.Invoke();
    }

    public UnityEngine.Events.UnityEvent OnWarpedBoth;
}
