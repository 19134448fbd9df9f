// Stand-in for UI Effect (Coffee.UIExtensions): the dissolve effect on a UI graphic, its settings held as values.
using UnityEngine;

namespace Coffee.UIExtensions
{
    public class UIDissolve : MonoBehaviour
    {
        public float location = 0.5f;
        public float width = 0.5f;
    }
}
