/*
 * Calls OnCall on each listed item generator that uses on-call regeneration. Any generator set to
 * another style logs an error instead.
 */
using System.Collections.Generic;
using UnityEngine;
using Wytchwood;

public class GeneratorActivator : MonoBehaviour
{
    public List<ItemGeneratorArea> generatorsToCall;

    public void ActivateGenerator()
    {
        foreach (var generator in generatorsToCall)
        {
            if (generator.RegenStyle == RegenerationStyle.ON_CALL)
            {
                // A disabled on-call generator is skipped with no log.
                if (generator.isActiveAndEnabled)
                {
                    generator.OnCall();
                }
            }
            else
            {
                // Logs and moves on, so the rest of the list is still processed.
                Debug.LogError("Generator " + generator.gameObject.name + " is not set to On Call");
            }
        }
    }


}
