/*
 * Base component that caches lookups of the GameObject, Rigidbody and Transform, and offers opt-in
 * property change notification. Once NotifyPropertyChanged has been called, OnPropertyChanged
 * publishes a PropertyChangedEvent through Quavarel's global event aggregator, tagged with the
 * runtime type name. OnDestroy sets IsDisposed, so any subclass that overrides OnDestroy must call
 * the base version or IsDisposed stays false.
 */
#region Using Directives

using System.Reflection;
using UnityEngine;
using QuaraVio.Core.NotifyPropertyChanged;
using QuaraVio.Core.EventAggregator;
using QuaraVio.ActionProcessing;

#endregion

namespace QuaraVio.Core
{
    public class BaseBehaviour : MonoBehaviour, INotifyPropertyChanged
    {
        #region Notification Members

        string typeName;

        /// <summary>
        /// This starts false and is set only by NotifyPropertyChanged; nothing shown here clears it
        /// again.
        /// </summary>
        public bool IsNotifyngPropertyChange
        {
            get;
            private set;
        }

        private GameObject myGameObject;

        public GameObject MyGameObject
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

        private Rigidbody myRigidbody;

        public Rigidbody MyRigidbody 
        {
            get 
            {
                // GetComponent returns null when there is no Rigidbody, so on such objects every
                // access repeats the lookup.
                if(myRigidbody == null)
                {
                    myRigidbody = GetComponent<Rigidbody>();
                }
        
                return myRigidbody; 
            }
        }

        private Transform myTransform;

        public Transform MyTransform 
        {
            get 
            {
                if(myTransform == null)
                {
                    myTransform = GetComponent<Transform>();
                }
        
                return myTransform; 
            }
        }

        public bool IsDisposed { get; set; }
        #endregion

        /// <summary>
        /// Uses the runtime type, so a subclass named Foo publishes "Foo" rather than
        /// "BaseBehaviour". The name is computed once and then cached.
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

        public void NotifyPropertyChanged()
        {
            IsNotifyngPropertyChange = true;
        }

        protected void OnPropertyChanged(string name)
        {
            // Any change reported before NotifyPropertyChanged has been called is dropped without
            // being published.
            if (IsNotifyngPropertyChange)
            {
                Quavarel.EventAggregator.GetEvent<PropertyChangedEvent>().Publish(new PropertyChangedEventArgs(TypeName, name));
            }
        }

        protected virtual void Awake()
        {

        }

        protected virtual void Start()
        {

        }

        protected virtual void OnApplicationQuit()
        {

        }

        protected virtual void OnDestroy()
        {
            IsDisposed = true;
        }

    }
}
