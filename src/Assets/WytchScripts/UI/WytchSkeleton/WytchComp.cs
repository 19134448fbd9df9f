using UnityEngine;

namespace Wytchwood{
}
