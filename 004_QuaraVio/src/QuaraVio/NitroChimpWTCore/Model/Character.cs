using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Controllers;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// The rider on a character prefab: its animator, ragdoll and reference points, its bump
    /// strength and defence, and its own action processor, which runs the crash, trick and idle
    /// actions added to it every frame.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Logic/Character")]
    public class Character : BaseBehaviour, IAnimationWithRagdollEntity, IActionObjectWithProcessor
    {
        /// <summary>
        /// Local position of the rider under the vehicle's character point.
        /// </summary>
        public Vector3 bikePivotOffset;

        /// <summary>
        /// Height of the rider's head above its pivot; the weakness label floats just above it.
        /// </summary>
        public float characterHeight = 1.5f;

        /// <summary>
        /// Renderers whose materials the super chilli tints.
        /// </summary>
        public Renderer[] tintableRenderers = new Renderer[0];

        /// <summary>
        /// The rider's own voice clips (for example "ChilliScream").
        /// </summary>
        public AudioManager audioManager;

        [SerializeField]
        private CharacterType characterType;
        [SerializeField]
        private Animator animationController;
        [SerializeField]
        private RagdollManager ragdoll;
        [SerializeField]
        private ActionObjectReferencePoint[] referencePoints = new ActionObjectReferencePoint[0];
        [SerializeField]
        private float characterStrength = 1f;
        [SerializeField]
        private float characterDefence = 1f;

        private float characterStrengthMod = 1f;
        private ActionProcessingEntityBase actionProcessor;

        #region Properties

        public CharacterType CharacterType
        {
            get { return characterType; }
            set { characterType = value; }
        }

        /// <summary>
        /// The assigned animator, else the first one found on this object or its children.
        /// </summary>
        public Animator AnimationController
        {
            get
            {
                if (animationController == null)
                {
                    animationController = GetComponentInChildren<Animator>();
                }
                return animationController;
            }
        }

        /// <summary>
        /// The assigned ragdoll, else the first one found on this object or its children.
        /// </summary>
        public RagdollManager Ragdoll
        {
            get
            {
                if (ragdoll == null)
                {
                    ragdoll = GetComponentInChildren<RagdollManager>();
                }
                return ragdoll;
            }
        }

        public ActionObjectReferencePoint[] ReferencePoints
        {
            get { return referencePoints; }
            set { referencePoints = value; }
        }

        /// <summary>
        /// Created on first use (Awake at the latest) and dropped when the character is destroyed.
        /// </summary>
        public ActionProcessingEntityBase ActionProcessor
        {
            get
            {
                if (actionProcessor == null && !IsDisposed)
                {
                    actionProcessor = new ActionProcessingEntityBase(this);
                }
                return actionProcessor;
            }
            set { actionProcessor = value; }
        }

        /// <summary>
        /// The handlebar handles the hands hold; the vehicle refreshes them every frame.
        /// </summary>
        public MotorcycleIKTargets IkTargets { get; set; }

        /// <summary>
        /// Multiplies the strength; 1 leaves it as set on the prefab.
        /// </summary>
        public float CharacterStrengthMod
        {
            get { return characterStrengthMod; }
            set { characterStrengthMod = value; }
        }

        /// <summary>
        /// How hard this rider bumps others: the prefab's strength times CharacterStrengthMod.
        /// </summary>
        public float CharacterStrength
        {
            get { return characterStrength * characterStrengthMod; }
        }

        /// <summary>
        /// How much of a bump this rider resists.
        /// </summary>
        public float CharacterDefence
        {
            get { return characterDefence; }
        }

        /// <summary>
        /// True while any of the ragdoll's renderers is seen; a character with no renderers counts
        /// as visible while it is active.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                var ragdollManager = Ragdoll;
                if (ragdollManager != null)
                {
                    var renderers = ragdollManager.RagdollRenderes;
                    if (renderers != null && renderers.Length > 0)
                    {
                        for (int i = 0; i < renderers.Length; i++)
                        {
                            if (renderers[i] != null && renderers[i].isVisible)
                            {
                                return true;
                            }
                        }
                        return false;
                    }

                    if (ragdollManager.SkinnedMeshRenderer != null)
                    {
                        return ragdollManager.SkinnedMeshRenderer.isVisible;
                    }
                }

                return MyGameObject.activeInHierarchy;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the action once now and keeps it in the frame or fixed-step lists while it stays
        /// active.
        /// </summary>
        public void AddAction(IEntityAction entityAction)
        {
            if (ActionProcessor != null)
            {
                ActionProcessor.AddAction(entityAction);
            }
        }

        /// <summary>
        /// The transform of the reference point with that id, or null.
        /// </summary>
        public Transform GetReferencePointTransform(string id)
        {
            return ReferencePoints != null ? ReferencePoints.GetTransform(id) : null;
        }

        protected override void Awake()
        {
            base.Awake();

            if (actionProcessor == null)
            {
                actionProcessor = new ActionProcessingEntityBase(this);
            }
        }

        protected void Update()
        {
            if (!IsDisposed && actionProcessor != null)
            {
                actionProcessor.Update();
            }
        }

        protected void FixedUpdate()
        {
            if (!IsDisposed && actionProcessor != null)
            {
                actionProcessor.FixedUpdate();
            }
        }

        /// <summary>
        /// Disposes the actions once; the processor is not recreated afterwards.
        /// </summary>
        protected override void OnDestroy()
        {
            if (!IsDisposed)
            {
                if (actionProcessor != null)
                {
                    actionProcessor.Dispose();
                    actionProcessor = null;
                }
                IkTargets = null;
            }

            base.OnDestroy();
        }

        #endregion
    }
}
