/*
 * Plain class with only an empty constructor.
 */
using UnityEngine;

namespace Wytchwood
{
    namespace Tools
    {
        [ExecuteInEditMode]
        public class QuadGenerator
		{
			public QuadGenerator()
            {

            }
        }
    }
}
