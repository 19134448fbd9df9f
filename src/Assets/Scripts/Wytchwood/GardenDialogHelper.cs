/*
 * Holds the dialog template used for garden dialogs.
 */
using UnityEngine;

namespace Wytchwood
{
    public class GardenDialogHelper : MonoBehaviour
    {
        public WytchDialog DialogTemplate;
    }
}
