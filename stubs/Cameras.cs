// A plain stand-in for the Standard Assets camera rig (UnityStandardAssets.Cameras): it keeps what
// the scripts set on it and renders nothing.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public class FreeLookCam : MonoBehaviour
    {
        public float m_LookAngle;

        public Transform Target { get; private set; }

        public void SetTarget(Transform newTransform)
        {
            Target = newTransform;
        }
    }

    public class ProtectCameraFromWallClip : MonoBehaviour
    {
        public float closestDistance;
    }
}
