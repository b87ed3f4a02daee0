/*
 * Marks when the crown explosion runs: StartAnim activates the object and sets IsRunning, and
 * AnimationEnded clears it for callers polling the flag.
 */
using UnityEngine;

namespace MivaNia.MetaGame
{
    public class WorldMapCrownExplodeAnim : MonoBehaviour
    {
        public bool IsRunning = false;

        public void StartAnim()
        {
            gameObject.SetActive(true);
            IsRunning = true;
        }

        public void AnimationEnded()
        {
            IsRunning = false;
        }
    }
}
