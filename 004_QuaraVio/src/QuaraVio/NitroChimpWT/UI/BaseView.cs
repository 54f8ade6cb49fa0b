/*
 * Base class for views whose child ViewModelPropertyBaseBinding components display view-model
 * values. Awake collects top-level StackPanelContainers, marks the serialized
 * updatableInvisibleBindings to bind while inactive, and caches every child binding in Bindings.
 * The Bind overloads push values through bindings, then reposition the stack panels so layouts
 * follow the new content. OnPropertyChanged publishes a PropertyChangedEvent tagged with TypeName,
 * but only after NotifyPropertyChanged has been called. OnDestroy clears the lists and sets
 * IsDisposed.
 */
using System.Collections.Generic;
using System.Reflection;
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.NotifyPropertyChanged;
using QuaraVio.UI;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.UI
{
    public class BaseView : MonoBehaviour
    {
        #region Fields

        private GameObject myGameObject;
        private Transform myTransform;
        private List<StackPanelContainer> stackPanels = new List<StackPanelContainer>();
        private string typeName;

        [SerializeField]
        private ViewModelPropertyBaseBinding[] updatableInvisibleBindings;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Set to true by OnDestroy; subclasses check it to skip unsubscribing a second time.
        /// </summary>
        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// Indicate if this view will notify to the view model the change of properties
        /// </summary>
        public bool IsNotifyngPropertyChange { get; private set; }

        protected ViewModelPropertyBaseBinding[] Bindings { get; set; }

        protected IEventAggregator EventAggregator
        {
            get { return Quavarel.EventAggregator; }
        }

        protected GameObject MyGameObject
        {
            get
            {
                if (myGameObject == null)
                {
                    myGameObject = gameObject;
                }

                return myGameObject;
            }
        }

        protected Transform MyTransform
        {
            get
            {
                if (myTransform == null)
                {
                    myTransform = GetComponent<Transform>();
                }

                return myTransform;
            }
        }

        /// <summary>
        /// Defaults to the runtime class name and is cached. For a RaceHudDebugView it is
        /// "RaceHudDebugView", the string listeners compare against targetTypeName.
        /// </summary>
        protected virtual string TypeName
        {
            get
            {
                if (string.IsNullOrEmpty(typeName))
                {
                    typeName = GetType().Name;
                }

                return typeName;
            }
        }

        protected ViewModelPropertyBaseBinding[] UpdatableInvisibleBindings { get { return updatableInvisibleBindings; } }

        #endregion Properties

        #region Methods

        /// <summary>
        /// A one-way switch: no code here turns publishing off again.
        /// </summary>
        public void NotifyPropertyChanged()
        {
            this.IsNotifyngPropertyChange = true;
        }

        public void RepositionPanels()
        {
            for (int i = 0; i < stackPanels.Count; i++)
            {
                stackPanels[i].RepositionPanel();
            }
        }

        protected virtual void Awake()
        {
            var panels = GetComponentsInChildren<StackPanelContainer>(true);

            stackPanels.Clear();

            if (panels != null)
            {
                for (int i = 0; i < panels.Length; i++)
                {
                    // Panels whose IsChild is true are left out, so RepositionPanels only calls
                    // top-level containers.
                    if (panels[i].IsChild == false)
                    {
                        stackPanels.Add(panels[i]);
                    }
                }
            }

            // Every element of the serialized array must be assigned, or the loop throws
            // NullReferenceException.
            if (UpdatableInvisibleBindings != null)
            {
                for (int i = 0; i < UpdatableInvisibleBindings.Length; i++)
                {
                    UpdatableInvisibleBindings[i].BindGameObjectInactive = true;
                }
            }

            // Runs last, so Bindings holds the child bindings present at Awake, inactive ones
            // included. Children added later need another UpdateChildBindings call, for example
            // from the context menu.
            UpdateChildBindings();
        }

        protected virtual void Bind()
        {
            Bind(false);
        }

        protected virtual void Bind(bool forcePathParse)
        {
            Bind(this.Bindings, forcePathParse);
        }

        /// <summary>
        /// Null elements are skipped. When forcePathParse is true each binding gets Bind(true);
        /// otherwise it gets the parameterless Bind rather than Bind(false). Panels are
        /// repositioned even when the array is null.
        /// </summary>
        protected virtual void Bind(ViewModelPropertyBaseBinding[] transformBindings, bool forcePathParse = false)
        {
            if (transformBindings != null)
            {
                for (int i = 0; i < transformBindings.Length; i++)
                {
                    if (transformBindings[i] != null)
                    {
                        if (forcePathParse)
                        {
                            transformBindings[i].Bind(forcePathParse);
                        }
                        else
                        {
                            transformBindings[i].Bind();
                        }
                    }
                }
            }

            RepositionPanels();
        }

        /// <summary>
        /// Each cached binding must be non-null. BindGameObjectInactive stays true afterwards, and
        /// every binding is bound with a forced path parse.
        /// </summary>
        protected virtual void BindInactiveObjects()
        {
            if (this.Bindings != null)
            {
                for (int i = 0; i < this.Bindings.Length; i++)
                {
                    this.Bindings[i].BindGameObjectInactive = true;
                    this.Bindings[i].Bind(true);
                }
            }

            RepositionPanels();
        }

        protected virtual void OnDestroy()
        {
            if (!IsDisposed)
            {
                stackPanels.Clear();
                this.Bindings = null;
            }

            // Set outside the check, so a repeated OnDestroy only sets the flag again.
            IsDisposed = true;
        }

        protected void OnPropertyChanged(string name)
        {
            if (this.IsNotifyngPropertyChange)
            {
                // For example, RaceHudDebugView setting IsRaceLoaded publishes
                // ("RaceHudDebugView", "IsRaceLoaded"). Before NotifyPropertyChanged has been
                // called, nothing is published.
                Quavarel.EventAggregator.GetEvent<PropertyChangedEvent>().Publish(new PropertyChangedEventArgs(this.TypeName, name));
            }
        }

        [ContextMenu("Update Child Bindings")]
        protected virtual void UpdateChildBindings()
        {
            this.Bindings = this.GetComponentsInChildren<ViewModelPropertyBaseBinding>(true);
        }

        #endregion Methods
    }
}
