using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    // One spoken line of a WytchDialog.
    [Serializable]
    public class DialogLine
    {
        public string Title;
        public Sprite Portrait;
        [TextArea] public string Line;
        public string AudioEvent;
        public bool blackOut;
        public bool nonDialog;
    }

    public enum ResponseItemType
    {
        RequireItemConsume,
        GiveItem,
        GiveRecipe
    }

    // A choice offered at the end of a WytchDialog (shown when its objective conditions hold, as WytchEvent's); it may take or give an item or recipe, then runs its events.
    [Serializable]
    public class DialogResponse
    {
        public string Name;
        public string NotShownMessage;
        public bool ExitOption;
        public List<WytchQuestObjective> OnlyIfComplete = new List<WytchQuestObjective>();
        public List<WytchQuestObjective> OnlyIfNotCompleted = new List<WytchQuestObjective>();
        public InventoryItem ResponseItem;
        public int ResponseItemQuantity = 1;
        public string ResponseItemVerb;
        public ResponseItemType ResponseItemType;
        public List<WytchEvent> DoEvents = new List<WytchEvent>();

        public bool CanShowResponse()
        {
            foreach (var o in OnlyIfComplete)
            {
                if (o != null && !o.GameSet_Completed) return false;
            }
            return OnlyIfNotCompleted.Count == 0 || OnlyIfNotCompleted.Exists(o => o != null && !o.GameSet_Completed);
        }
    }

    // Typing speed of dialog text: seconds per character, longer after punctuation.
    public class DialogueSettings : ScriptableObject
    {
        public float CharacterTime = 0.03f;
        public float PunctuationTime = 0.2f;
        public string PunctuationCharacters = ".,!?;:";

        public float GetTimeForCharacter(char c)
        {
            return PunctuationCharacters.IndexOf(c) >= 0 ? PunctuationTime : CharacterTime;
        }
    }
}
