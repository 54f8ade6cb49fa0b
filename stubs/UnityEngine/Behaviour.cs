// Stand-in for the Unity engine's Behaviour: a component that can be enabled and disabled, which
// sends OnEnable/OnDisable while its GameObject is active.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                if (isDestroyed || gameObject == null || !gameObject.activeInHierarchy || !awoken || gameObject.detached)
                {
                    return;
                }
                if (value && !enableNotified)
                {
                    enableNotified = true;
                    EngineLoop.Send(this, "OnEnable");
                }
                else if (!value && enableNotified)
                {
                    enableNotified = false;
                    EngineLoop.Send(this, "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && gameObject != null && gameObject.activeInHierarchy; }
        }

        internal override bool IsEnabled
        {
            get { return enabledValue; }
        }
    }
}
