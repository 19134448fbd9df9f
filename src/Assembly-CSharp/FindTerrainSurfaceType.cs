/*
 * A MonoBehaviour component with no fields or methods; attaching it adds no data or behaviour.
 */
using UnityEngine;

namespace Wytchwood
{
    public class FindTerrainSurfaceType : MonoBehaviour
    {   
    }
}
