/*
 * Lets the Escape key, which Unity also reports for the Android back button, trigger an action on
 * this object. When a ViewModelUIButtonExecute binding is set, that binding is used. Otherwise a
 * named public method on a chosen script is found by reflection and called. Awake only logs
 * warnings about missing setup.
 */
using QuaraVio.Core;
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Controllers;
using System.Reflection;
using System;

namespace QuaraVio.NitroChimpWT
{

    public class BackKeyBinding : BaseBehaviour
    {
        [SerializeField] private MonoBehaviour scriptWithMethodToInvoke;
        [SerializeField] private string methodToInvoke;
        [SerializeField] private ViewModelUIButtonExecute buttonExecuteBinding;

        void Awake()
        {
            if (buttonExecuteBinding == null)
            {
                Quavarel.LogWarning(string.Format("BackKeyBinding: No binding control defined for the object {0}", gameObject.name));
            }
            else
            {
                if (scriptWithMethodToInvoke == null)
                {
                    Quavarel.LogWarning(string.Format("No script defined for the object {0}", gameObject.name));
                }

                if (string.IsNullOrEmpty(methodToInvoke))
                {
                    Quavarel.LogWarning(string.Format("No method defined for the object {0}", gameObject.name));
                }
            }
        }

        void Update()
        {

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                InvokeMethod();
            }
        }

        void InvokeMethod()
        {
            // The button binding takes precedence over the script and method, which are used only
            // when no binding is set.
            if (buttonExecuteBinding != null)
            {
                buttonExecuteBinding.InvokeButtonDelegate();
            }
            else if ((scriptWithMethodToInvoke != null) && (!string.IsNullOrEmpty(methodToInvoke)))
            {
                Type scriptType = scriptWithMethodToInvoke.GetType();
                if (scriptType != null)
                {
                    // GetMethod(string) finds only public methods and throws if the name is
                    // overloaded. Invoke with null arguments needs a method that takes no
                    // parameters.
                    MethodInfo method = scriptType.GetMethod(methodToInvoke);
                    if (method != null)
                    {
                        method.Invoke(scriptWithMethodToInvoke, null);
                    }
                }
            }
        }
    }

}
