using System;
using System.Reflection;
using QuaraVio.Core.Binding;
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Contracts.UI;
using QuaraVio.Core.Effects;

namespace QuaraVio.NitroChimpWT
{
    /// <summary>
    /// Works like ViewModelUIButtonExecute, but the target is a singleton resolved by type name.
    /// The argument is the latest value from the bound view model.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/UI/ViewModel UI button execute singleton binding")]
    public class ViewModelUIButtonExecuteSingletonBinding : ViewModelPropertyBaseBinding
    {

        /// <summary>
        /// The button from which to trigger the method
        /// </summary>
        [SerializeField]
        private UIButton targetObject;

        private object parameterCache;

        /// <summary>
        /// The button event to trigger on.
        /// </summary>
        [SerializeField]
        private POINTER_INFO.INPUT_EVENT eventType = POINTER_INFO.INPUT_EVENT.PRESS;

        /// <summary>
        /// The method that should be invoked on the MonoBehaviour when the button is pressed
        /// </summary>
        [SerializeField]
        private String methodToInvoke;

        /// <summary>
        /// The type name of the singleton instance
        /// </summary>
        [SerializeField]
        private String buttonSingletoneTypeName;

        [SerializeField]
        private ValueConverterBase valueConverter;

        /// <summary>
        /// A <see cref="VisualEffectBase"/> that can be used to animate the button while execute
        /// </summary>
        [SerializeField]
        private VisualEffectBase visualEffect;

        /// <summary>
        /// A value that can be set in the editor to invoke the method values delayed
        /// </summary>
        [SerializeField]
        private float invokeMethodDelay;

        /// <summary>
        /// The method invoke delay event.
        /// </summary>
        private TimeEvent invokeMethodEvent;

        protected override IValueConverter ValueConverter
        {
            get { return valueConverter; }
        }

        protected override bool IsUpdateable
        {
            get
            {
                // Binding runs only when the button, the singleton type name and the method name
                // are all set.
                return targetObject != null && !string.IsNullOrEmpty(buttonSingletoneTypeName) && !string.IsNullOrEmpty(methodToInvoke);
            }
        }

        /// <summary>
        /// Assigns the value.
        /// </summary>
        /// <param name="result">Result.</param>
        protected override void AssignValue(object result)
        {
            // The bound value is only stored here. It is passed on the next press, not on
            // assignment.
            parameterCache = result;
        }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor, so the button on
        /// the same object is picked up by default.
        /// </summary>
        protected override void Reset()
        {
            // set the reference of the button
            targetObject = GetComponent<UIButton>();
        }

        protected override void Awake()
        {

            // Set the delegate.
            if (targetObject != null)
            {
                targetObject.SetInputDelegate(ButtonPress);
            }

            // Call base.
            base.Awake();
        }

        /// <summary>
        /// Buttons the press method. This will invoke a method
        /// </summary>
        /// <param name="pointerInfo">Pointer info.</param>
        protected virtual void ButtonPress(ref POINTER_INFO pointerInfo)
        {

            if (pointerInfo.evt == eventType)
            {
                if (visualEffect == null)
                {                    
                    InvokeMethod(parameterCache);
                }
                else
                {
                    visualEffect.PlayIntro();
                    // The method runs invokeMethodDelay seconds after the intro starts.
                    if (invokeMethodEvent != null)
                    {
                        Quavarel.Timer.StopTimeEvent(invokeMethodEvent);
                    }
                    invokeMethodEvent = Quavarel.Timer.ScheduleTimeEvent(InvokeMethodDelayed, invokeMethodDelay);
                }

            }

        }

        protected override void OnDestroy()
        {
            if (invokeMethodEvent != null)
            {
                Quavarel.Timer.StopTimeEvent(invokeMethodEvent);
            }
            invokeMethodEvent = null;

            base.OnDestroy();
        }

        private void InvokeMethodDelayed()
        {

            // The cached value is read when the delay ends, so a value bound during the delay is
            // the one passed.
            InvokeMethod(parameterCache);

        }

        /// <summary>
        /// Invokes the method.
        /// </summary>
        /// <param name="argument">Argument.</param>
        private void InvokeMethod(object argument)
        {
            MethodInfo methodInfo = null;

            // invoke method only on singletons which are registered
            if (Quavarel.CanResolve(Reflection.GetTypeFromCache(buttonSingletoneTypeName)))
            {

                // get singletone by type
                object singletone = Quavarel.Resolve(Reflection.GetTypeFromCache(buttonSingletoneTypeName));

                // if script not is not null and the methodname is not null or empty
                if (singletone != null && !string.IsNullOrEmpty(methodToInvoke))
                {

                    // get the script type
                    Type type = singletone.GetType();

                    if (type != null)
                    {
                        // get the method info from the method we want to invoke
                        methodInfo = type.GetMethod(methodToInvoke);

                        if (methodInfo != null)
                        {
                            // get the parameters of the method
                            ParameterInfo[] parameters = methodInfo.GetParameters();

                            if (parameters != null)
                            {
                                // Same argument rule as the non-singleton version: zero or one
                                // parameter is invoked, more is logged.
                                if (parameters.Length == 0)
                                {
                                    // invoke without params
                                    methodInfo.Invoke(singletone, null);
                                }
                                else if (parameters.Length == 1)
                                {
                                    // invoke with param
                                    methodInfo.Invoke(singletone, new object[] { argument });
                                }
                                else
                                {
                                    Quavarel.LogError(string.Format("Parameter mismatch for the method {1} in the gameobject {0}", gameObject.name, methodInfo.Name));
                                }
                            }
                        }

                    }
                }

            }
           
          
        }


    }
}
