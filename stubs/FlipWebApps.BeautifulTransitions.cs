// Stand-in for the Beautiful Transitions package (FlipWebApps.BeautifulTransitions): a transition
// changes nothing on screen and calls its onComplete after a nominal time, counted in frames.
using System;
using UnityEngine;

namespace FlipWebApps.BeautifulTransitions.Scripts.Transitions
{
    public static class TransitionHelper
    {
        const int frames = 25;

        public static void TransitionOut(GameObject target, Action onComplete = null)
        {
            target.AddComponent<Transition>().Begin(onComplete);
        }

        class Transition : MonoBehaviour
        {
            public void Begin(Action onComplete)
            {
                StartCoroutine(Run(onComplete));
            }

            System.Collections.IEnumerator Run(Action onComplete)
            {
                for (int i = 0; i < frames; i++)
                {
                    yield return null;
                }
                onComplete?.Invoke();
            }
        }
    }
}
