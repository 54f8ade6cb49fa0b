/*
 * Shows or hides a target GameObject from a bound bool, optionally inverted, and can play an intro
 * effect each time the target ends up active in the hierarchy. Values that are not bool are
 * ignored. The target defaults to this component's own object when the component is reset in the
 * editor.
 */
namespace QuaraVio.NitroChimpWT
{
    #region Using Statements
    using QuaraVio.Core.Binding;
    using QuaraVio.Contracts.UI;
    using UnityEngine;
    using Core.Effects;
    #endregion
    /// <summary>
    /// Control the enalbe or disable state of a UI element
    /// </summary>
    [AddComponentMenu("NitroChimpWT/UI/ViewModel game object enable binding")]
    public class ViewModelGameObjectEnableBinding : ViewModelPropertyBaseBinding
    {
        #region Private Variables
        [SerializeField]
        private GameObject targetGameObject;
        /// <summary>
        /// When set, true hides the target and false shows it.
        /// </summary>
        [SerializeField]
        private bool inverse = false;
        [SerializeField]
        private ValueConverterBase valueConverter;

        /// <summary>
        /// The effect plays only when this is set and an effect is assigned.
        /// </summary>
        [SerializeField] bool useEffect;
        [SerializeField] VisualEffectBase visualEffect;
        [SerializeField] float visualEffectPlayDelay;

        private bool doOnce = false;
        #endregion
        #region Protected Properties
        protected override IValueConverter ValueConverter
        {
            get
            {
                return valueConverter;
            }
        }

        protected override bool IsUpdateable
        {
            get
            {
                return targetGameObject != null;
            }
        }

        public override bool BindGameObjectInactive
        {
            get
            {
                // Always reports true, and any value assigned to it is discarded.
                return true;
            }
            set
            {
            }
        }

        protected override bool IsVisibleUpdate
        {
            get
            {
                return true;
            }
        }
        #endregion
        #region Main Methods
        protected override void AssignValue(object result)
        {
            if (IsUpdateable && result is bool)
            {
                bool resultBool = (bool)result;

                // For example, with inverse set, a value of false activates the target and may
                // play the effect.
                if (inverse)
                {
                    this.targetGameObject.SetActive(!resultBool);

                    //So that we don't play an affect when game object is actually inactive
                    if (this.targetGameObject.activeInHierarchy)
                    {
                        this.PlayEffect();
                    }
                }
                else
                {
                    // activeInHierarchy also stays false if any parent is inactive, so the effect
                    // is skipped in that case too.
                    this.targetGameObject.SetActive(resultBool);

                    //So that we don't play an affect when game object is actually inactive
                    if (this.targetGameObject.activeInHierarchy)
                    {
                        this.PlayEffect();
                    }
                }
            }
        }
        protected override void Reset()
        {
            // Runs when the component is added or reset in the editor, pointing the binding at its
            // own object.
            targetGameObject = gameObject;
        }
        /// <summary>
        /// Plays the effect if required
        /// </summary>
        private void PlayEffect()
        {
            // Plays on every assignment that leaves the target active, including when the target
            // was already active.
            if (useEffect && visualEffect != null )
            {
                visualEffect.PlayIntro();
            }
        }

        protected override void Start()
        {
            // Only forwards to the base start-up.
            base.Start();
        }
        #endregion
    }
}
