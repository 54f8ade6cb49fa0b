/*
 * Plays a one-shot burst of mesh fragments, particles and a fading tint when the shield effect
 * ends, then hides itself. PlayEffect only activates the object and marks it emitting. The real
 * work starts in StopEffect, which runs PlayExplosion and schedules PlayShockwave 0.3 s later;
 * PlayShockwave in turn schedules StopExplosion 0.6 s after that, so a burst lasts about 0.9 s.
 * Update moves the fragments and fades the shared material, using the animating, changeColor and
 * explosionStartTime state those steps set. When StopEffect is called while not emitting, it
 * instead prepares the shared material and resets everything to hidden.
 */
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    [AddComponentMenu("NitroChimpWT/Logic/Shield explosion")]
    public class ShieldExplosion : BasePickupTrigger, IVehiclePickupEffect, IVehiclePartEffect
    {
        [SerializeField]
        private Renderer[] fragmentsRenderes;

        [SerializeField]
        private Transform[] fragmentsTransforms;

        [SerializeField]
        private Vector3[] fragmentCachePosition;

        /// <summary>
        /// Starting tint for the fragments. Only its alpha changes at runtime: PlayExplosion resets
        /// it to 0.9098039 and Update fades it to 0.
        /// </summary>
        private Color fragmentColor = new Color(0.08627451f, 0.38431373f, 0.5137255f, 0.9098039f);

        /// <summary>
        /// Per-fragment offset from this object's local position, captured by FragmentsInit; Update
        /// uses it as a velocity.
        /// </summary>
        [SerializeField]
        private Vector3[] directionExplosion;

        /// <summary>
        /// Single material instance shared by every fragment renderer, built in StopEffect's
        /// non-emitting branch. PlayExplosion and Update write its colour, and OnDestroy frees it.
        /// </summary>
        private Material fragmentMaterial;

        private float explosionStartTime;

        private bool changeColor;

        private bool animating;

        [SerializeField]
        private ParticleEmitter[] particleEmitters;

        [SerializeField]
        private ParticleSystem[] particleSystems;

        public override void PlayEffect()
        {
            MyGameObject.SetActive(true);
            Emiting = true;
        }
        public override void StopEffect(bool includeSound)
        {
            if (Emiting)
            {
                PlayExplosion();
                Invoke("PlayShockwave", 0.3f);
            }
            else
            {
                // Reading the first renderer's material gives that renderer its own material copy.
                // Assigning that copy to the other renderers makes one colour change tint every
                // fragment. This happens only once, because fragmentMaterial stays set afterwards.
                if (fragmentMaterial == null && fragmentsRenderes != null && fragmentsRenderes.Length > 0)
                {
                    fragmentMaterial = fragmentsRenderes[0].material;
                    for (int i = 1; i < fragmentsRenderes.Length; i++)
                    {
                        fragmentsRenderes[i].material = fragmentMaterial;
                    }
                }
                StopExplosion();
            }
        }

        protected override void OnDestroy()
        {
            if (fragmentMaterial != null)
            {
                DestroyImmediate(fragmentMaterial);
                fragmentMaterial = null;
            }
        }

        /// <summary>
        /// Editor helper that rebuilds the three parallel arrays from fragmentsRenderes, so index i
        /// refers to the same fragment in each array; run it again after the renderer list changes.
        /// </summary>
        [ContextMenu("Set Fragment Values")]
        private void FragmentsInit()
        {
            if (fragmentsRenderes != null)
            {
                fragmentsTransforms = new Transform[fragmentsRenderes.Length];
                fragmentCachePosition = new Vector3[fragmentsRenderes.Length];
                directionExplosion = new Vector3[fragmentsRenderes.Length];
                for (int i = 0; i < fragmentsRenderes.Length; i++)
                {
                    fragmentsTransforms[i] = fragmentsRenderes[i].transform;
                    if (fragmentsTransforms[i] != null)
                    {
                        fragmentCachePosition[i] = fragmentsTransforms[i].localPosition;
                        // Example: a fragment at local (1, 0, 0) with this object at (0, 0, 0)
                        // gets direction (1, 0, 0).
                        directionExplosion[i] = fragmentCachePosition[i] - MyTransform.localPosition;
                    }
                    else
                    {
                        fragmentCachePosition[i] = Vector3.zero;
                        directionExplosion[i] = Vector3.zero;
                    }
                }
            }
        }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor, so the child
        /// particle lists, mesh renderers and fragment arrays are filled automatically.
        /// </summary>
        private void Reset()
        {
            particleEmitters = GetComponentsInChildren<ParticleEmitter>();
            particleSystems = GetComponentsInChildren<ParticleSystem>();
            fragmentsRenderes = GetComponentsInChildren<MeshRenderer>();
            FragmentsInit();
        }

        private void Update()
        {
            if (animating)
            {
                for (int i = 0; i < fragmentsTransforms.Length; i++)
                {
                    // Speed scales with the offset length: the (1, 0, 0) example moves 4 units per
                    // second along the fragment's own axes.
                    fragmentsTransforms[i].Translate(directionExplosion[i] * Time.deltaTime * 4f);
                }
                if (changeColor)
                {
                    // Time is measured from explosionStartTime, not from when the fade begins. So
                    // alpha is already about 0.71 when the fade starts at 0.3 s, and about 0.03 at
                    // 0.9 s when StopExplosion runs.
                    fragmentColor.a = Mathf.SmoothStep(0.9098039f, 0f, (Time.time - explosionStartTime) / 1f);
                    fragmentMaterial.SetColor("_Color", fragmentColor);
                }
            }
        }

        private void PlayExplosion()
        {
            animating = true;
            if (particleEmitters != null)
            {
                for (int i = 0; i < particleEmitters.Length; i++)
                {
                    particleEmitters[i].emit = true;
                }
            }
            if (particleSystems != null)
            {
                for (int j = 0; j < particleSystems.Length; j++)
                {
                    particleSystems[j].Play();
                }
            }
            // The fade stays off until PlayShockwave. Fragments return to their cached positions
            // each time, so repeated bursts start from the same shape.
            changeColor = false;
            fragmentColor.a = 0.9098039f;
            fragmentMaterial.SetColor("_Color", fragmentColor);
            for (int k = 0; k < fragmentsRenderes.Length; k++)
            {
                fragmentsTransforms[k].localPosition = fragmentCachePosition[k];
                fragmentsRenderes[k].enabled = true;
            }
            explosionStartTime = Time.time;
        }

        /// <summary>
        /// Second stage: ends particle-emitter output, starts the alpha fade and schedules the
        /// final cleanup.
        /// </summary>
        private void PlayShockwave()
        {
            for (int i = 0; i < particleEmitters.Length; i++)
            {
                particleEmitters[i].emit = false;
            }
            changeColor = true;
            Invoke("StopExplosion", 0.6f);
        }

        private void StopExplosion()
        {
            animating = false;
            if (particleEmitters != null)
            {
                for (int i = 0; i < particleEmitters.Length; i++)
                {
                    particleEmitters[i].emit = false;
                }
            }
            if (particleSystems != null)
            {
                for (int j = 0; j < particleSystems.Length; j++)
                {
                    particleSystems[j].Stop();
                }
            }
            for (int k = 0; k < fragmentsRenderes.Length; k++)
            {
                fragmentsRenderes[k].enabled = false;
                // Positions are restored on stop as well as on play, leaving the object ready for
                // the next burst.
                fragmentsTransforms[k].localPosition = fragmentCachePosition[k];
            }
            MyGameObject.SetActive(false);
        }
    }
}
