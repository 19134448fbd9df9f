/*
 * Makes a Character die and then succeeds. The target is a given GameObject, the behavior's owner,
 * or whatever a named behavior variable holds when the task starts. Setup caches the Character,
 * OnStart may replace it before calling SetToDie or logging an error, and Run reports Success.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class CharacterDieTask : ActionTask
    {
        GameObject obj;
        string varName;
        Character character;

        public CharacterDieTask(Behavior behavior, GameObject obj) : base(behavior)
        {
            this.obj = obj;
        }

        public CharacterDieTask(Behavior behavior, string varName) : base(behavior)
        {
            this.varName = varName;
        }

        public override void Setup()
        {
            base.Setup();
            // The owner is used whenever no object was given, including with the variable-name
            // constructor.
            GameObject target = obj ? obj : behavior.Owner;
            character = target.GetComponent<Character>();
        }

        public override void OnStart()
        {
            base.OnStart();

            if (!string.IsNullOrEmpty(varName))
            {
                var vn = behavior.GetVariable<UnityEngine.Object>(varName);
                // A Transform is mapped to its GameObject; any other non-GameObject value becomes
                // null.
                GameObject target = vn is Transform ? (vn as Transform).gameObject : vn as GameObject;
                // This replaces the character cached in Setup, so the variable is read again on
                // each start.
                character = target ? target.GetComponent<Character>() : null;
            }

            if (character)
            {
                character.SetToDie();
            }
            else
            {
                ShowError();
            }
        }

        void ShowError()
        {
            Debug.LogError("ERROR: Behavior " + behavior + " on " + behavior.Owner + " is trying to cause something to die that is not a character.");
        }

        public override TaskState Run()
        {
            base.Run();

            // Success is returned even when no Character was found and only an error was logged.
            state = TaskState.Success;

            return state;
        }

        public override string ToString()
        {
            return "CharacterDie";
        }
    }
}
