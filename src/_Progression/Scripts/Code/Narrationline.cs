/*
 * Holds one narration line as its text plus an audio string.
 */
using UnityEngine;

namespace Wytchwood
{
    public class Narrationline
    {
        public string Text;
        public string Audio;
    };
}
