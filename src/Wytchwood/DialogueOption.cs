using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    [RequireComponent(typeof(Button))]
    public class DialogueOption : MonoBehaviour
    {
        public int initialIndex = -1; //to be used if an option is selected from the option set
    }
}
