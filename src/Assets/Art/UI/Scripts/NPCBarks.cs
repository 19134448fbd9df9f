/*
 * Spawns speech barks as children of this object from BarkTemplate. Each bark is tied to the
 * GameObject that speaks it, and its text is localized when a translation exists. The
 * three-argument AddBark decides whether a new bark replaces, skips or joins existing ones. The
 * two-argument overload does the actual spawning and records the speaker in activeBarkers until
 * RemoveFromActiveBarkers takes it out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{

    public class NPCBarks : MonoBehaviour
    {
        public GameObject BarkTemplate;

        List<GameObject> activeBarkers = new List<GameObject>();

        BarkEntry lastBark;

        /// <summary>
        /// Calls with two arguments resolve to the two-parameter overload below, because C# prefers
        /// a candidate whose optional parameters need no defaults. So the inner AddBark calls here
        /// spawn a bark directly and never recurse into this method.
        /// </summary>
        public void AddBark(BarkEntry barkText, GameObject barker, bool interruptCurrentBark = true)
        {
            if (interruptCurrentBark)
            {
                foreach (Transform child in transform)
                {
                    var bark = child.GetComponent<Bark>();
                    if (bark != null)
                    {
                        if (bark.Barker == barker)
                        {
                            // The repeat check compares against the last bark spawned by any
                            // speaker, not just this one. The same line is skipped only while this
                            // speaker still has a bark on screen.
                            if (lastBark == barkText)
                            {
                                return;
                            }
                            bark.StopTween();
                            Destroy(bark.gameObject);
                            AddBark(barkText, barker);
                            return;
                        }
                    }
                }

                AddBark(barkText, barker);
            }
            else
            {
                // Without interruption, a speaker already listed in activeBarkers is ignored, so a
                // speaker has at most one bark added this way until it is removed from the list.
                foreach (var activeBarker in activeBarkers)
                {
                    if (activeBarker == barker)
                    {
                        return;
                    }
                }
                AddBark(barkText, barker);
            }

        }

        [SerializeField]
        public void AddBark(BarkEntry barkEntry, GameObject barker)
        {
            lastBark = barkEntry;
            var addedBark = Instantiate(BarkTemplate.gameObject, transform);
            var bark = addedBark.transform.GetComponentInChildren<Bark>();
            var displayBarkText = barkEntry.barkText;
            // The translation is looked up by the entry's name under the "Bark" category. The raw
            // barkText is used in English or when no translation is found.
            if (WytchLocalize.IsNotEnglish() && WytchLocalize.TryGetTranslate(barkEntry.name, "Bark", out string localizedBarkText))
            {
                displayBarkText = localizedBarkText;
            }
            bark.BarkText.text = displayBarkText;
            bark.Barker = barker;
            // The speaker needs a MeshRenderer on itself or a child, since its bounds are read
            // here without a null check.
            bark.barkerBounds = barker.GetComponentInChildren<MeshRenderer>().bounds;
            activeBarkers.Add(bark.Barker);
            addedBark.SetActive(true);

            // A sound event is posted on the speaker only when the entry names one.
            if (!string.IsNullOrWhiteSpace(barkEntry.barkAKEventName))
            {
                WytchAudio.PostEvent(barkEntry.barkAKEventName, barker);
            }

        }

        public void RemoveFromActiveBarkers(GameObject barker)
        {
            // List.Remove drops only the first matching entry, so a speaker added twice stays
            // listed once.
            activeBarkers.Remove(barker);
        }
    }

}
