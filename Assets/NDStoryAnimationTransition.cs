/*
 * Forwards NextAnimation to the assigned intro, and does nothing when none is set.
 */
using UnityEngine;

public class NDStoryAnimationTransition : MonoBehaviour {
    public NDStoryIntro Intro;

    public void NextAnimation() {
        if (Intro != null) {
            Intro.NextAnimation();
        }
    }
}
