/*
 * Pressing B starts a timed electric hit effect. After 0.315 s the hit particles play, the bolt
 * systems are shuffled and each starts on its own staggered delay, and 0.315 s later all sound
 * clips play. StopEffect halts every particle group and clears the follow targets. Awake caches
 * one C2FollowTransform per stunt particle, in the same order, which PlayStuntEffect and
 * StopEffect index into.
 */
using QuaraVio.Core.Audio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using QuaraVio.Core.Util;

namespace QuaraVio.NitroChimpWTCore.Controllers {
    public class BatElectricity : MonoBehaviour {

        public ParticleSystem hit;

        public AudioManager soundFX;

        public ParticleSystem[] boltParticles;

        public ParticleSystem[] stuntParticles;

        C2FollowTransform[] followTransform;

        void Awake() {
            if (stuntParticles != null && stuntParticles.Length > 0) {

                this.followTransform = new C2FollowTransform[stuntParticles.Length];
                for (int i = 0; i < stuntParticles.Length; i++) {

                    this.followTransform[i] = this.stuntParticles[i].GetComponent<C2FollowTransform>();
                }
            }
        }

        IEnumerator PlayEffect() {

            yield return new WaitForSeconds(0.315f);

            hit.Play();

            System.Random rnd = new System.Random();

            List<ParticleSystem> listBolt = new List<ParticleSystem>(this.boltParticles);
            // Orders by random keys to shuffle the bolts, and stores the result back in the field,
            // so later calls and StopEffect see the new order.
            this.boltParticles = listBolt.OrderBy(x => rnd.Next()).ToArray();
            for (int i = 0; i < this.boltParticles.Length; i++) {
                StartCoroutine("PlayBoltEffect", i);
            }

            yield return new WaitForSeconds(0.315f);

            if (this.soundFX != null) {
                this.soundFX.PlayAllClips();
            }
        }

        public void StopEffect() {
            
            this.hit.Stop();

            for (int i = 0; i < this.boltParticles.Length; i++) {
                this.boltParticles[i].Stop();
            }

            for (int i = 0; i < this.stuntParticles.Length; i++) {
                this.stuntParticles[i].Stop();
            }

            for (int i = 0; this.followTransform != null && i < this.followTransform.Length; i++) {
                this.followTransform[i].TransformFollow = null;
            }
        }

        IEnumerator PlayBoltEffect(int index) {
            
            // Delay grows with the shuffled index: index 0 waits 0.3 s and index 2 waits 0.46 s,
            // counted from when the coroutine started.
            yield return new WaitForSeconds(0.3f + (float) index * 0.08f);

            this.boltParticles[index].Play();
        }

        void PlayStuntEffect(Transform trans) {

            for (int i = 0; i < this.stuntParticles.Length; i++) {
                // Only idle systems are restarted; a playing one keeps its current follow target.
                if (!this.stuntParticles[i].isPlaying) {

                    this.stuntParticles[i].transform.localPosition = Vector3.zero;

                    this.stuntParticles[i].Play();
                    this.followTransform[i].TransformFollow = trans;
                }
            }
        }

        void Update() {
            
            if (Input.GetKeyDown(KeyCode.B)) {

                StartCoroutine(this.PlayEffect());
            }
        }
    }
}
