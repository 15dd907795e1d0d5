// Stand-in for the post-processing stack (UnityEngine.PostProcessing). It can't be had here; the
// behaviour keeps its profile and enabled flag, and nothing is drawn.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : Object { }

    public class PostProcessingBehaviour : Behaviour
    {
        public PostProcessingProfile profile;
    }
}
