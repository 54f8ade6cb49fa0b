/*
 * Rebinds every ViewModelPropertyBaseBinding under this object when a PropertyChangedEvent arrives
 * for targetTypeName. Awake subscribes and caches the bindings, inactive ones included, only when
 * both visibilityRenderer and targetTypeName are set. Each matching event calls BindChilds while
 * the renderer is visible. BindChilds binds each cached binding, then repositions the top-level
 * StackPanelContainers; these are gathered in Awake or, with waitForFirstBinding, on the first
 * rebind. The context-menu SetLateBinding copies forcePathParse onto every child binding's
 * WaitFirstBindingUpdateRate.
 */
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.Core.NotifyPropertyChanged;
using QuaraVio.UI;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    [AddComponentMenu("NitroChimpWT/UI/Binding updater on property change")]
    public class BindingUpdater : BaseBehaviour
    {
        #region Fields

        private ViewModelPropertyBaseBinding[] bindingsCache;

        [SerializeField]
        private bool forcePathParse = false;

        [SerializeField]
        private string targetTypeName;

        [SerializeField]
        private Renderer visibilityRenderer;

        [SerializeField]
        private bool waitForFirstBinding;

        private bool alreadyEvaluatedStackPanels = false;
        private List<StackPanelContainer> stackPanels = new List<StackPanelContainer>();

        #endregion Fields

        #region Methods

        protected override void Awake()
        {
            base.Awake();

            // Without both a renderer and a type name, nothing subscribes and the component never
            // rebinds.
            if (this.visibilityRenderer != null && !string.IsNullOrEmpty(targetTypeName))
            {
                Quavarel.EventAggregator.GetEvent<PropertyChangedEvent>().Subscribe(TargetPropertyChanged);
                // Cached once, so bindings added under this object later are not rebound.
                bindingsCache = MyGameObject.GetComponentsInChildren<ViewModelPropertyBaseBinding>(true);
                if (waitForFirstBinding == false)
                {
                    AddStackPanels();
                }
            }
        }

        protected override void OnDestroy()
        {
            if (!IsDisposed)
            {
                Quavarel.EventAggregator.GetEvent<PropertyChangedEvent>().Unsubscribe(TargetPropertyChanged);
                bindingsCache = null;
            }

            base.OnDestroy();
        }

        protected virtual void AddStackPanels()
        {
            var panels = GetComponentsInChildren<StackPanelContainer>(true);

            stackPanels.Clear();

            if (panels != null)
            {
                for (int i = 0; i < panels.Length; i++)
                {
                    // Panels whose IsChild is true are skipped; only those with IsChild false are
                    // repositioned here.
                    if (panels[i].IsChild == false)
                    {
                        stackPanels.Add(panels[i]);
                    }
                }
            }
        }

        protected virtual void TargetPropertyChanged(PropertyChangedEventArgs e)
        {
            // The type-name comparison is exact and case-sensitive; the property name is ignored,
            // so any property change on the matching type triggers a full rebind.
            if (!IsDisposed && e != null && !string.IsNullOrEmpty(e.TypeName) && string.Compare(e.TypeName, targetTypeName) == 0)
            {
                // An event that arrives while the renderer is off-screen is dropped. Nothing
                // records it, so the bindings stay stale until the next matching event while
                // visible.
                if (this.visibilityRenderer == null || this.visibilityRenderer.isVisible)
                {
                    BindChilds();
                }
            }
        }

        [ContextMenu("Update childs")]
        private void BindChilds()
        {
            if (this.bindingsCache != null)
            {
                for (int i = 0; i < this.bindingsCache.Length; i++)
                {
                    this.bindingsCache[i].Bind(forcePathParse);
                }
            }


            // With waitForFirstBinding, stack panels are gathered once, after the first round of
            // binding. Before that the list is empty, so no panels are repositioned.
            if (!alreadyEvaluatedStackPanels && waitForFirstBinding)
            {
                alreadyEvaluatedStackPanels = true;
                AddStackPanels();
            }

            for (int i = 0; i < stackPanels.Count; i++)
            {
                stackPanels[i].RepositionPanel();
            }
        }

        [ContextMenu("Set Late Binding childs")]
        private void SetLateBinding()
        {
            var bCaches = MyGameObject.GetComponentsInChildren<ViewModelPropertyBaseBinding>(true);

            if (bCaches != null)
            {
                for (int i = 0; i < bCaches.Length; i++)
                {
                    // The flag written is forcePathParse itself; inactive children are included.
                    bCaches[i].WaitFirstBindingUpdateRate = forcePathParse;
                }
            }
        }

        #endregion Methods
    }
}
