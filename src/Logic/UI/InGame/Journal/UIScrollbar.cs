using UnityEngine;

namespace Wytchwood
{
    // The journal's objective-list scrollbar (a scene widget; UIJournal only holds it).
    public class UIScrollbar : MonoBehaviour
    {
    }
}
