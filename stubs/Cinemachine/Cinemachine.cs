// Stand-in for Cinemachine (Unity's virtual camera package): virtual cameras with a priority, their
// pipeline stages, the tracked dolly body and a path made of waypoints.
using UnityEngine;

namespace Cinemachine
{
    public static class CinemachineCore
    {
        /// <summary>The pipeline stages, applied in this order.</summary>
        public enum Stage { Body, Aim, Noise, Finalize }
    }

    /// <summary>A camera pose the live camera may take; the highest priority wins.</summary>
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int Priority = 10;

        /// <summary>The component of that stage on this camera's GameObject, or null.</summary>
        public CinemachineComponentBase GetCinemachineComponent(CinemachineCore.Stage stage)
        {
            foreach (CinemachineComponentBase c in GetComponents<CinemachineComponentBase>())
                if (c.Stage == stage) return c;
            return null;
        }

        /// <summary>Places this camera now: each stage (Body, Aim, Noise, Finalize) acts in turn.</summary>
        public void UpdateCameraState(Vector3 worldUp, float deltaTime)
        {
            for (var s = CinemachineCore.Stage.Body; s <= CinemachineCore.Stage.Finalize; s++)
            {
                CinemachineComponentBase c = GetCinemachineComponent(s);
                if (c != null && c.enabled) c.MutateCameraState(this, worldUp, deltaTime);
            }
        }
    }

    /// <summary>One stage of a virtual camera's pipeline.</summary>
    public abstract class CinemachineComponentBase : MonoBehaviour
    {
        public abstract CinemachineCore.Stage Stage { get; }
        public abstract void MutateCameraState(CinemachineVirtualCamera vcam, Vector3 worldUp, float deltaTime);
    }

    /// <summary>Body stage: keeps the camera on a path, at path position m_PathPosition.</summary>
    public class CinemachineTrackedDolly : CinemachineComponentBase
    {
        public CinemachinePathBase m_Path;
        public float m_PathPosition;

        public override CinemachineCore.Stage Stage => CinemachineCore.Stage.Body;

        public override void MutateCameraState(CinemachineVirtualCamera vcam, Vector3 worldUp, float deltaTime)
        {
            if (m_Path != null) vcam.transform.position = m_Path.EvaluatePosition(m_PathPosition);
        }
    }

    /// <summary>A path in world space, measured in path units from MinPos to MaxPos.</summary>
    public abstract class CinemachinePathBase : MonoBehaviour
    {
        public abstract float MinPos { get; }
        public abstract float MaxPos { get; }
        public abstract Vector3 EvaluatePosition(float pos);
        /// <summary>Direction of travel at pos, world space (not normalized).</summary>
        public abstract Vector3 EvaluateTangent(float pos);
    }

    /// <summary>A path through waypoints (local to this transform); pos 1.5 is halfway from waypoint 1 to 2.</summary>
    public class CinemachinePath : CinemachinePathBase
    {
        [System.Serializable]
        public struct Waypoint { public Vector3 position; }

        public bool m_Looped;
        public Waypoint[] m_Waypoints = new Waypoint[0];

        public override float MinPos => 0f;
        public override float MaxPos
        {
            get { int n = m_Waypoints.Length; return n < 2 ? 0f : m_Looped ? n : n - 1; }
        }

        public override Vector3 EvaluatePosition(float pos)
        {
            if (m_Waypoints.Length == 0) return transform.position;
            if (m_Waypoints.Length == 1) return transform.TransformPoint(m_Waypoints[0].position);
            Segment(pos, out Vector3 a, out Vector3 b, out float t);
            return Vector3.Lerp(transform.TransformPoint(a), transform.TransformPoint(b), t);
        }

        public override Vector3 EvaluateTangent(float pos)
        {
            if (m_Waypoints.Length < 2) return transform.forward;
            Segment(pos, out Vector3 a, out Vector3 b, out _);
            return transform.TransformPoint(b) - transform.TransformPoint(a);
        }

        /// <summary>The segment holding pos (wrapped when looped, else clamped) and the fraction along it.</summary>
        void Segment(float pos, out Vector3 a, out Vector3 b, out float t)
        {
            int n = m_Waypoints.Length, segments = m_Looped ? n : n - 1;
            pos = m_Looped ? pos - Mathf.Floor(pos / segments) * segments : Mathf.Clamp(pos, 0f, segments);
            int i = Mathf.Min((int)Mathf.Floor(pos), segments - 1);
            t = pos - i;
            a = m_Waypoints[i].position;
            b = m_Waypoints[(i + 1) % n].position;
        }
    }
}
