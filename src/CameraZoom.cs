/*
 * Switches the Cinemachine camera between following either player and following the shared center
 * target. Each focus method hands the new target to Follow and asks Zoom to ease toward a preset
 * value, which is smaller (4) for a single player than for the center (6.86).
 */
using Cinemachine;
using NaughtyAttributes;
using UnityEngine;

public class CameraZoom : MonoBehaviour
{
    public CinemachineVirtualCamera VirtualCamera;
    
    public Transform Player1;
    public Transform Player2;
    public Transform CenterTarget;

    public UniversalObjectFollow Follow;
    public UniversalValueChanger Zoom;
    

    public void SetZoom(float value)
    {
        // Writes the lens size directly; with an orthographic lens, a smaller size shows less of
        // the scene, so the view is closer.
        VirtualCamera.m_Lens.OrthographicSize = value;
    }

    [Button]
    public void FocusPlayer1()
    {
        Follow.SetFollowedObject(Player1);
        Zoom.Lerp1S(4f);
    }
    
    [Button]
    public void FocusPlayer2()
    {
        Follow.SetFollowedObject(Player2);
        Zoom.Lerp1S(4f);
    }

    [Button]
    public void FocusCenter()
    {
        Follow.SetFollowedObject(CenterTarget);
        Zoom.Lerp1S(6.86f);
    }
}
