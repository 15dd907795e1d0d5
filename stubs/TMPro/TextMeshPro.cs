// Stand-in for TextMesh Pro's 3D text component. It can't be had here; it keeps what the scripts set.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : Behaviour
    {
        public string text = "";
        public float fontSize = 36;
        public bool isRightToLeftText;
    }
}
