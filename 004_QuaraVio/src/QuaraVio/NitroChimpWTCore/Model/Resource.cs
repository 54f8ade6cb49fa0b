/*
 * Store resource that publishes a PropertyChangedEvent through the event aggregator whenever
 * Quantity or MaxQuantity is set during play, tagged with the runtime class name and the property
 * name. The Quantity setter also keeps the value it replaces, which PrevQuantity exposes.
 */
using UnityEngine;
using System.Reflection;
using QuaraVio.Core;
using QuaraVio.Core.NotifyPropertyChanged;
using QuaraVio.Contracts.Store;

namespace QuaraVio.NitroChimpWTCore.Model
{
    public class Resource : global::QuaraVio.Contracts.Store.Resource
    {
        private string typeName;
        private float prevQuantity;   

        public override float Quantity
        {
            get
            {
                return base.Quantity;
            }
            set
            {
                // The old value is captured before the base is overwritten, so PrevQuantity holds
                // the quantity as it was before the last assignment.
                prevQuantity = base.Quantity;
                base.Quantity = value;

                if (Application.isPlaying)
                {
                    OnPropertyChanged("Quantity");
                }
            }
        }
        
        public override float MaxQuantity
        {
            get
            {
                return base.MaxQuantity;
            }
            set
            {
                base.MaxQuantity = value;

                if (Application.isPlaying)
                {
                    OnPropertyChanged("MaxQuantity");
                }
            }
        }

        public float PrevQuantity
        {
            get { return prevQuantity; }
        }

        protected void OnPropertyChanged(string name)
        {
            // The type name is looked up once and cached, and because GetType is used, a subclass
            // reports its own name.
            if (string.IsNullOrEmpty(typeName))
            {
                typeName = GetType().Name;
            }

            if (Application.isPlaying)
            {
                Quavarel.EventAggregator.GetEvent<PropertyChangedEvent>().Publish(new PropertyChangedEventArgs(typeName, name));
            }
        }
    }
}
