using System;
using System.Collections;
using UnityEngine;

namespace ParkingGame.Gameplay {
    /// <summary>
    /// The level's end animation, played when the game finishes; it can be cancelled (skipped) by the player.
    /// </summary>
    public class EndGameAnimation : MonoBehaviour {

        public float duration = 2f;

        public event Action AnimationFinished;
        public event Action AnimationCanceled;

        public bool IsPlaying { get; private set; }

        public void Play() {
            IsPlaying = true;
            StartCoroutine("PlayAnimation");
        }

        private IEnumerator PlayAnimation() {
            yield return new WaitForSeconds(duration);
            IsPlaying = false;
            if(AnimationFinished != null) {
                AnimationFinished();
            }
        }

        public void Cancel() {
            if(!IsPlaying) {
                return;
            }
            StopCoroutine("PlayAnimation");
            IsPlaying = false;
            if(AnimationCanceled != null) {
                AnimationCanceled();
            }
        }
    }
}
