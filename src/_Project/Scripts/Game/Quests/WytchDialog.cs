/*
 * A dialog asset, created from the Unity Assets menu, that holds an ordered list of dialog lines,
 * a response prompt with responses, a blacked-out-start flag and event lists named for before and
 * after.
 */
using UnityEngine;
using System.Collections.Generic;
using SubjectNerd.Utilities;

namespace Wytchwood
{
    [CreateAssetMenu(menuName = "Wytchwood/Dialog")]
    public class WytchDialog : ScriptableObject
    {
        public bool Localize = false;

        public List<WytchEvent> DoEventsBefore;

        public bool startBlackedOut = false;
        [Reorderable]
        public List<DialogLine> DialogLines;

        [TextArea]
        public string ResponsePrompt;

        public List<DialogResponse> Responses;
        public List<WytchEvent> DoEventsAfter;

    }
}
