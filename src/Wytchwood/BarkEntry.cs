/*
 * Editor-creatable asset that pairs a bark's text with an event-name string.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu( menuName = "Wytchwood/Bark Entry" )]
public class BarkEntry : ScriptableObject 
{
    [SerializeField]
    public string barkText;

    [SerializeField]
    public string barkAKEventName;
}
