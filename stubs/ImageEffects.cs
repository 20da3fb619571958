// Stand-ins for the image effects, which are renderers: GlitchEffect prints when it fires, the others
// are used only as types.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class GlitchEffect : MonoBehaviour
    {
        public void Beat() => Debug.Log("Glitch");
        public void BeatDistortion() => Debug.Log("Glitch distortion");
    }

    public class ContraZoom : MonoBehaviour { }

    public class BearDither : MonoBehaviour { }

    public class BearEdgeDetection : MonoBehaviour { }

    public class QuadTreeEffect : MonoBehaviour { }
}
