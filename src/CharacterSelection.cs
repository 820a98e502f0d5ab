/*
 * Finishes character selection only when both spheres report Confirmed: it hides both spheres and
 * raises OnConfirmed. Otherwise the call does nothing, so it can be called after every single
 * confirm.
 */
using UnityEngine;
using UnityEngine.Events;

public class CharacterSelection : MonoBehaviour
{
    public CharacterSelectionSphere sphere1;
    public CharacterSelectionSphere sphere2;

    public UnityEvent OnConfirmed;
    
    public void TryConfirmBoth()
    {
        if (sphere1.Confirmed && sphere2.Confirmed)
        {
            sphere1.Hide();
            sphere2.Hide();
            
            OnConfirmed?.Invoke();
        }
    }
}
