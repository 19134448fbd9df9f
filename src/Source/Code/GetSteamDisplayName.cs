/*
 * Component that holds a reference to a TextMeshPro text field.
 */
using TMPro;
using UnityEngine;

public class GetSteamDisplayName : MonoBehaviour 
{
    public TextMeshProUGUI text;
    private void Start()
    {
    }
}
