using System;
using System.Reflection;

namespace QuaraVio.Core.EventAggregator
{
    /// <summary>
    /// Holds a delegate either strongly or through a weak reference to its target, so a weakly
    /// held subscriber can be collected; Target is then null.
    /// </summary>
    public class DelegateReference : IDelegateReference
    {
        private readonly Delegate keptDelegate;
        private readonly WeakReference weakTarget;
        private readonly MethodInfo method;
        private readonly Type delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (keepReferenceAlive)
            {
                keptDelegate = @delegate;
            }
            else
            {
                weakTarget = new WeakReference(@delegate.Target);
                method = @delegate.GetMethodInfo();
                delegateType = @delegate.GetType();
            }
        }

        public Delegate Target
        {
            get
            {
                if (keptDelegate != null)
                {
                    return keptDelegate;
                }

                if (method.IsStatic)
                {
                    return method.CreateDelegate(delegateType, null);
                }

                object target = weakTarget.Target;
                return target == null ? null : method.CreateDelegate(delegateType, target);
            }
        }
    }
}
