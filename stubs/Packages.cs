// Stand-in for Cinemachine (a virtual camera's lens, an impulse source) and NaughtyAttributes'
// inspector attributes, which have no behaviour here.
using System;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens;
    }

    /// <summary>There is no camera to shake.</summary>
    public class CinemachineImpulseSource : MonoBehaviour
    {
        public void GenerateImpulseWithVelocity(Vector3 velocity) { }
    }
}

namespace NaughtyAttributes
{
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string text = null) { }
    }

    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition) { }
    }

    public class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition, object value) { }
    }

    public class MinMaxSliderAttribute : Attribute
    {
        public MinMaxSliderAttribute(float min, float max) { }
    }
}
