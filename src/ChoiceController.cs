/*
 * Shows two text options and, while active, lights highlights as the two players turn their sphere
 * positions toward the left or right option. Each frame it turns each player's Position into a
 * direction and dots it with the left and right axes. The first highlight of a side lights when
 * either player faces it, and the second when both do. The choice completes once the players split
 * across the two sides or both gather on one side; it then flags the WaveController and raises
 * OnComplete.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class ChoiceController : MonoBehaviour
{
    public WaveController waveController;

    public TextMeshProUGUI t1;
    public TextMeshProUGUI t2;

    public CanvasGroup o1;
    public CanvasGroup o2;
    
    public GameObject highlightL1;
    public GameObject highlightL2;
    
    public GameObject highlightR1;
    public GameObject highlightR2;

    public SphereMovement p1;
    public SphereMovement p2;

    public UnityEvent OnComplete;

    /// <summary>
    /// Set to true only by Open; Update does nothing until then and keeps running its checks until
    /// something else sets it false.
    /// </summary>
    public bool active { get; set; }

    /// <summary>
    /// Minimum dot product between a player direction and an option axis; a higher value demands
    /// closer alignment. For unit vectors, 0.9 accepts about 26 degrees to either side.
    /// </summary>
    public float dot = 0.9f;

    /// <summary>
    /// L highlights track O1V (left), and R highlights track O2V (right).
    /// </summary>
    private Vector3 O1V = Vector3.left;
    private Vector3 O2V = Vector3.right;

    /// <summary>
    /// Starts a new choice: it fills both texts, makes both option groups opaque, clears all four
    /// highlights and then lets Update run.
    /// </summary>
    public void Open(string c1, string c2)
    {
        active = true;
        t1.text = c1;
        t2.text = c2;
        o1.alpha = 1f;
        o2.alpha = 1f;
        highlightL1.SetActive(false);
        highlightL2.SetActive(false);
        highlightR1.SetActive(false);
        highlightR2.SetActive(false);
    }

    private void Update()
    {
        if (!active)
        {
            return;
        }
        
        var p1P = SphereMovement.PositionToVector(p1.Position);
        var p2P = SphereMovement.PositionToVector(p2.Position);
        
        // Either player facing left lights L1, and L2 lights only when both do. The else-if
        // repeats the test with the players swapped, so the result does not depend on which player
        // arrives first.
        if (Vector3.Dot(p1P, O1V) > dot)
        {
            highlightL1.SetActive(true);

            if (Vector3.Dot(p2P, O1V) > dot)
            {
                highlightL2.SetActive(true);
            }
        }
        else if (Vector3.Dot(p2P, O1V) > dot)
        {
            highlightL1.SetActive(true);
            if (Vector3.Dot(p1P, O1V) > dot)
            {
                highlightL2.SetActive(true);
            }
        }
        else
        {
            // L1 clears when neither player faces left; L2 is cleared only by Open.
            highlightL1.SetActive(false);
        }
        
        if (Vector3.Dot(p1P, O2V) > dot)
        {
            highlightR1.SetActive(true);

            if (Vector3.Dot(p2P, O2V) > dot)
            {
                highlightR2.SetActive(true);
            }
        }
        else if (Vector3.Dot(p2P, O2V) > dot)
        {
            highlightR1.SetActive(true);
            if (Vector3.Dot(p1P, O2V) > dot)
            {
                highlightR2.SetActive(true);
            }
        }
        else
        {
            highlightR1.SetActive(false);
        }
        

        // Completes when the players split (L1 and R1 both lit) or share a side (a second
        // highlight lit). For example, player 1 left and player 2 right lights L1 and R1 but no
        // second highlight, which still completes the choice.
        if ((highlightL1.activeSelf && highlightR1.activeSelf) || highlightL2.activeSelf || highlightR2.activeSelf)
        {
            waveController.ChoiceComplete = true;
            OnComplete?.Invoke();
        }
    }
}
