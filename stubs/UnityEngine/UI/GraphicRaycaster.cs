// Stand-in for Unity's UnityEngine.UI.GraphicRaycaster: the component that lets pointer input reach the
// graphics of its canvas (the input module honours its enabled flag).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public bool ignoreReversedGraphics = true;
    }
}
