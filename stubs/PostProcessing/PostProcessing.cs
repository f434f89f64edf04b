// Stand-in for Unity's Post Processing Stack (v1, UnityEngine.PostProcessing): profiles holding the
// depth of field settings, and the camera behaviour that uses a profile. Nothing is rendered.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject
    {
        public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
    }

    [System.Serializable]
    public class DepthOfFieldModel
    {
        [System.Serializable]
        public struct Settings
        {
            public float focusDistance;
            public float aperture;
            public float focalLength;
        }

        Settings m_Settings = new Settings { focusDistance = 10f, aperture = 5.6f, focalLength = 50f };

        public Settings settings
        {
            get => m_Settings;
            set => m_Settings = value;
        }
    }

    /// <summary>Put on a camera: applies its profile's effects.</summary>
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
