using System;
using System.Reflection;

using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.Core.Effects;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    /// <summary>
    /// View model UI button execute. This script is used to hook a button and fire a method on a specified script.
    /// It also allows for a visual fade to hide or show itself, and this fade behaviour can also be used for triggering the 
    /// invokation of the method
    /// </summary>
    [AddComponentMenu("NitroChimpWT/UI/ViewModel UI button execute")]
    public class ViewModelUIButtonExecute : BaseBehaviour
    {
        /// <summary>
        /// The button event to trigger on.
        /// </summary>
        [SerializeField]
        private POINTER_INFO.INPUT_EVENT eventType = POINTER_INFO.INPUT_EVENT.PRESS;

        /// <summary>
        /// The button from which to trigger the method
        /// </summary>
        [SerializeField]
        private UIButton targetObject;

        /// <summary>
        /// The mono behaviour (script) that should be called when the button is pressed
        /// </summary>
        [SerializeField]
        private MonoBehaviour scriptWithMethodToInvoke;

        /// <summary>
        /// The method that should be invoked on the MonoBehaviour when the button is pressed
        /// </summary>
        [SerializeField]
        private String methodToInvoke;

        /// <summary>
        /// A <see cref="VisualEffectBase"/> that can be used to animate the button while execute
        /// </summary>
        [SerializeField]
        private VisualEffectBase visualeffect;

        /// <summary>
        /// A value that can be set in the editor to invoke the method values delayed
        /// </summary>
        [SerializeField]
        private float invokeDelay;

        /// <summary>
        /// The cache for the paramter value to pass to the method. Set the value of this variable programically 
        /// to have the value passed
        /// </summary>
        private object parameterCache;


        /// <summary>
        /// The method invoke delay event.
        /// </summary>
        private TimeEvent invokeMethodEvent;

        /// <summary>
        /// Invokes the button delegate. This method can be called from a animation event (from unity) to sync
        /// the button execute method with other animations for example
        /// </summary>
        public virtual void InvokeButtonDelegate()
        {
            // create pointer info and call button press method
            POINTER_INFO pointerInfo = new POINTER_INFO()
            {
                evt = eventType
            };

            // The pointer info carries the configured event type, so the check in ButtonPress
            // always passes. This runs the same path as a real press, including the visual effect
            // and its delay.
            ButtonPress(ref pointerInfo);

        }

        /// <summary>
        /// Set the button and bind
        /// </summary>
        protected override void Awake()
        {

            // check if script is null or method to invoke is null or empty
            if (scriptWithMethodToInvoke == null)
            {

                // These checks only warn. A missing script or method keeps the button wired, but
                // InvokeMethod then does nothing.
                Quavarel.LogWarning(string.Format("No script defined for the object {0}", gameObject.name));
            }   

            if (String.IsNullOrEmpty(methodToInvoke))
            {
                Quavarel.LogWarning(string.Format("No method defined for the object {0}", gameObject.name));
            }

            // Set the delegate.
            if (targetObject != null)
            {
                targetObject.SetInputDelegate(ButtonPress);
            }
        }

        /// <summary>
        /// Buttons the press method. This will invoke a method. Call this method directly, or target the UIButton 
        /// button with the appropiate <see cref="POINTER_INFO.INPUT_EVENT"/> value to get the visualeffect play pass
        /// </summary>
        /// <param name="pointerInfo">Pointer info.</param>
        protected virtual void ButtonPress(ref POINTER_INFO pointerInfo)
        {

            // Other input events from the button, such as a move or a release when PRESS is
            // configured, are ignored.
            if (pointerInfo.evt == eventType)
            {

                if (visualeffect != null)
                {
                    visualeffect.PlayIntro();
                    // With an effect, the method runs invokeDelay seconds after the intro starts.
                    // Without one it runs at once, and invokeDelay has no effect.
                    if (invokeMethodEvent != null)
                    {
                        Quavarel.Timer.StopTimeEvent(invokeMethodEvent);
                    }
                    invokeMethodEvent = Quavarel.Timer.ScheduleTimeEvent(InvokeMethodDelayed, invokeDelay);
                }
                else
                {
                    InvokeMethod(parameterCache);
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

        }

        private void InvokeMethodDelayed()
        {

            // stop the invoke event
            Quavarel.Timer.StopTimeEvent(invokeMethodEvent);

            // parameterCache is read when the delay ends, so a value set during the delay is the
            // one passed.
            InvokeMethod(parameterCache);

        }

        /// <summary>
        /// Invokes the method.
        /// </summary>
        /// <param name="argument">Argument.</param>
        private void InvokeMethod(object argument)
        {

            // Type.GetMethod(string) finds public methods only. It throws AmbiguousMatchException
            // when several overloads share the name.
            MethodInfo methodInfo = null;
           
            // if script not is not null and the methodname is not null or empty
            if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
            {

                // get the script type
                Type type = scriptWithMethodToInvoke.GetType();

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
                            // A parameterless method gets no argument. A one-parameter method gets
                            // the argument as it is, and reflection throws if its type does not
                            // fit. Methods with more parameters are logged and not called.
                            if (parameters.Length == 0)
                            {
                                // invoke without params
                                methodInfo.Invoke(scriptWithMethodToInvoke, null);
                            }
                            else if (parameters.Length == 1)
                            {
                                // invoke with param
                                methodInfo.Invoke(scriptWithMethodToInvoke, new object[] { argument });
                            }
                            else
                            {
                                // {0} is the object name and {1} the method name, in that order.
                                Quavarel.LogError(string.Format("Parameter mismatch for the method {1} in the gameobject {0}", gameObject.name, methodInfo.Name));
                            }
                        }
                    }
                   
                }
            }
        }
           
    }
}
