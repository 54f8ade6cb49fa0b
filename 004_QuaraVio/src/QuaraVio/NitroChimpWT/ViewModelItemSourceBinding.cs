/*
 * Turns a bound value into an IList and rebuilds a scroll list, creating one UI item per element
 * from a template prefab. AssignValue decides whether a rebind is needed and then runs either
 * SyncBind, which binds every element in one call, or the AsyncBind coroutine, which spreads the
 * work over frames. Both walk indexBinding through BindNextElement and end in FinishBind.
 * BindNextElement binds the nested view-model bindings of each item, repositions stack panels,
 * sets button cameras and can stagger intro effects through the shared itemDelay. FinishBind
 * settles the scroll position, optionally selects the item read from the data context, schedules a
 * custom-scroll hook, and re-enables input. Button presses on items can pass the item's data to a
 * property setter or a named method through reflection.
 */
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.Core.Effects;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    [AddComponentMenu("NitroChimpWT/UI/ViewModel collection binding")]
    public class ViewModelItemSourceBinding : ViewModelPropertyBaseBinding
    {
        /// <summary>
        /// Tolerance for deciding whether the list was scrolled during a bind. For example, a
        /// pre-bind position of 0.5 and a current position of 0.55 differ by 0.05, so the list
        /// counts as unmoved and the default scroll is applied. The same value is also added, in
        /// seconds, to the custom-scroll delay.
        /// </summary>
        private const float SCROLL_DEADZONE = 0.1f;

        /// <summary>
        /// When false, each nested binding inside a generated item gets UpdateRate 0 before it is
        /// bound, so it is evaluated only once.
        /// </summary>
        [SerializeField]
        private bool allowInternalRefreshBinding;

        /// <summary>
        /// When true, ButtonPress is attached as the input delegate of every generated item.
        /// </summary>
        [SerializeField]
        private bool attachInputDelegate;

        /// <summary>
        /// Enables the "BindingList" BackgroundProcessEvent messages, which carry Start, Progress
        /// and End phases.
        /// </summary>
        [SerializeField]
        private bool reportBackgroundProgress;

        /// <summary>
        /// List of data items to generate template based UI items for display list
        /// </summary>
        private IList bindableList;

        /// <summary>
        /// When true, OnDisable empties both the scroll list and the tracked item objects.
        /// </summary>
        [SerializeField]
        private bool clearOnDisable;

        /// <summary>
        /// Default template prefab
        /// </summary>
        [SerializeField]
        private GameObject defaultItemTemplatePrefab;

        /// <summary>
        /// Added to itemDelay after each intro effect plays. With introDelay 0.2 and 0.1 here, the
        /// first three effects start at 0.2, 0.3 and 0.4.
        /// </summary>
        [SerializeField]
        private float delayBetweenItems;

        /// <summary>
        /// Kept so that a pending custom-scroll event can be stopped before a new one is scheduled,
        /// and again on destroy.
        /// </summary>
        private TimeEvent delayCustomScrollTimeEvent;

        /// <summary>
        /// The running AsyncBind. It is stopped when a new value arrives before the previous bind
        /// has finished.
        /// </summary>
        private Coroutine bindCoroutine;

        /// <summary>
        /// The list component that will receive the items generated
        /// </summary>
        [SerializeField]
        private UIScrollList displayList;

        /// <summary>
        /// A collider to be disabled while the bind is running
        /// </summary>
        [SerializeField]
        private Collider listCollider;

        /// <summary>
        /// Generated GameObjects for the display list
        /// </summary>
        private List<GameObject> displayListGameObjects;

        /// <summary>
        /// used to track binding process for coroutine method
        /// </summary>
        private int indexBinding;

        /// <summary>
        /// The starting value of itemDelay, reset at the start of each bind.
        /// </summary>
        [SerializeField]
        private float introDelay;

        private float itemDelay;

        /// <summary>
        /// If we want to invoke a method with a ok button click we can set the method here.
        /// </summary>
        [SerializeField]
        private string methodToInvoke;

        /// <summary>
        /// The script with the method to invoke
        /// </summary>
        [SerializeField]
        private MonoBehaviour scriptWithMethodToInvoke;

        /// <summary>
        /// The property that holds the selected item information
        /// </summary>
        [SerializeField]
        private string selectedPropertyPath;

        /// <summary>
        /// Chooses AsyncBind, which binds over several frames, instead of SyncBind, which binds
        /// everything in one call.
        /// </summary>
        [SerializeField]
        private bool useCoroutineBinding;

        [SerializeField]
        private bool useIntroVisualEffect;

        [SerializeField]
        private bool useMethodInvoke;

        [SerializeField]
        private bool useSelectedPropertyPath;

        [SerializeField]
        private bool waitForFirstBinding;

        /// <summary>
        /// When false, a new list whose count equals a non-empty display list is skipped rather
        /// than rebound.
        /// </summary>
        [SerializeField]
        private bool bindSameSizeLists = true;

        /// <summary>
        /// When true, Start can publish a Start progress event. When false, OnEnable clears the
        /// list before the base enable logic runs.
        /// </summary>
        [SerializeField]
        private bool isSeparateStoreScene = true;

        /// <summary>
        /// Allows for different scroll positions on the item selected
        /// </summary>
        [SerializeField]
        [Range(0.01f, 1f)]
        private float defaultScrollPosition = 0.01f;

        /// <summary>
        /// Together with previousIndexBinding, this stops BindNextElement from binding the same
        /// index twice. Both are reset in FinishBind.
        /// </summary>
        private bool startedBinding;

        [SerializeField]
        private ValueConverterBase valueConverter;

        private int previousIndexBinding = -1;
        /// <summary>
        /// Static, so one linear interpolator is created on first use and then shared by every
        /// instance.
        /// </summary>
        private static EZAnimation.Interpolator linearInterpolator = null;

        public bool IsLoading
        {
            // True while no list has been assigned or while elements are still unbound. After a
            // full bind, indexBinding equals Count, so this is false. An empty list is also false,
            // since 0 < 0 fails.
            get { return bindableList == null || bindableList != null && indexBinding < bindableList.Count; }
        }

        protected virtual GameObject DefaultItemTemplatePrefab
        {
            get
            {
                return defaultItemTemplatePrefab;
            }
            set
            {
                defaultItemTemplatePrefab = value;
            }
        }
        
        protected UIScrollList DisplayList
        {
            get
            {
                return displayList;
            }
            private set
            {
                displayList = value;
            }
        }
        
        protected List<GameObject> DisplayListGameObjects
        {
            get
            {
                return displayListGameObjects;
            }
            set
            {
                displayListGameObjects = value;
            }
        }
        
        /// <summary>
        /// AssignValue only stores the list, and does nothing else, unless the display list is
        /// present and enabled and a default template is set.
        /// </summary>
        protected override bool IsUpdateable
        {
            get
            {
                return DisplayList != null && DisplayList.enabled && defaultItemTemplatePrefab != null;
            }
        }
        
        /// <summary>
        /// The scroll position captured when a bind starts. It is compared against SCROLL_DEADZONE
        /// to detect scrolling that happened during the bind.
        /// </summary>
        protected float PreBindScrollPosition
        {
            get;
            set;
        }
        
        protected override IValueConverter ValueConverter
        {
            get
            {
                return valueConverter;
            }
        }

        /// <summary>
        /// Clears only the scroll list. DisplayListGameObjects keeps its entries.
        /// </summary>
        public virtual void ClearDisplayList()
        {
            if (DisplayList != null)
            {
                DisplayList.ClearList(true);
            }
        }
        
        public virtual void ToggleDisplayListGameObjects(bool val)
        {
            if (DisplayListGameObjects != null && DisplayListGameObjects.Count > 0)
            {
                for (int i = 0; i < DisplayListGameObjects.Count; i++)
                {
                    DisplayListGameObjects[i].SetActive(val);
                }
            }
        }

        /// <summary>
        /// Result of the binding result
        /// </summary>
        /// <param name="result">Result.</param>
        protected override void AssignValue(object result)
        {
            // Any result that is not an IList becomes null here, which leads to the warning below.
            bindableList = result as IList;
            if (IsUpdateable)
            {
                // A rebind happens when the counts differ, when they are equal and
                // bindSameSizeLists is set, or when the display is empty. For example, 5 items
                // against 5 shown with bindSameSizeLists false is skipped.
                if (bindableList == null)
                {
                    Quavarel.LogWarning(String.Format("The path:'{0}' do not implement IList in the object {1}.", PropertyPath, gameObject.name));
                }
                else if (DisplayList.Count != bindableList.Count || (DisplayList.Count == bindableList.Count && bindSameSizeLists) || DisplayList.Count == 0)
                {
                    //Temporarily disable the collider
                    if (listCollider != null)
                    {
                        // Blocks input on the list while items are rebuilt. FinishBind turns the
                        // collider back on.
                        listCollider.enabled = false;
                    }
                    
                    PreBindScrollPosition = DisplayList.ScrollPosition;
                    
                    if (useCoroutineBinding)
                    {
                        if (bindCoroutine != null)
                        {
                            // Resetting startedBinding lets the new run's first BindNextElement
                            // pass its guard even though the interrupted run left it set.
                            StopCoroutine(bindCoroutine);
                            startedBinding = false;
                        }
                        bindCoroutine = StartCoroutine(AsyncBind());
                    }
                    else
                    {
                        SyncBind();
                    }
                }
                else
                {
                    Quavarel.Log(String.Format("List skipped because lists are the same size on object {0}", gameObject.name));
                }
            }
        }

        protected virtual void Start()
        {
            if(isSeparateStoreScene)
            {
                if (reportBackgroundProgress)
                {
                    Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("BindingList", BackgroundProcessPhase.Start));
                }
            }
        }

        protected override void OnEnable()
        {
            if (!isSeparateStoreScene)
            {
                if (DisplayList != null && DisplayListGameObjects != null)
                {
                    DisplayList.ClearList(true);
                    DisplayListGameObjects.Clear();
                }
            }

            base.OnEnable();
        }

        /// <summary>
        /// Yields twice per element, so each item takes at least two frames. Progress is computed
        /// before the increment: for 4 items it reports 0, 0.25, 0.5 and 0.75, and completion is
        /// signalled by the End phase in FinishBind.
        /// </summary>
        protected IEnumerator AsyncBind()
        {
            if (reportBackgroundProgress)
            {
                Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("BindingList", BackgroundProcessPhase.Start));
            }

            DisplayList.ClearList(true);

            if (DisplayListGameObjects != null)
            {
                DisplayListGameObjects.Clear();
            }

            itemDelay = introDelay;
            indexBinding = 0;

            // Waits one frame after clearing before the first item is created.
            yield return 0;

            while (indexBinding < bindableList.Count)
            {
                BindNextElement();

                yield return 0;

                if (reportBackgroundProgress)
                {
                    Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(
                    new BackgroundProcessArguments("BindingList", 
                                                   BackgroundProcessPhase.Progress,
                                                   (float)indexBinding / ((bindableList.Count != 0) ? bindableList.Count : 1)));
                }

                yield return 0;

                indexBinding++;
            }

            //All data bindings done
            FinishBind();
            yield return 0;
        }

        /// <summary>
        /// UpdateRate 0 keeps the collection binding from being re-polled. Rebinding happens
        /// through AssignValue.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (defaultItemTemplatePrefab == null)
            {
                Quavarel.LogWarning(String.Format("No default template for the object {1}.", PropertyPath, gameObject.name));
            }

            UpdateRate = 0;
        }
        
        protected void BindNextElement()
        {
            // The first call after a reset always proceeds. Later calls return early if
            // indexBinding has not moved since the last call.
            if (!startedBinding)
            {
                startedBinding = true;
            } 
            else if (previousIndexBinding == indexBinding)
            {
                return;
            }

            previousIndexBinding = indexBinding;
            IUIListObject uiComponent = null;
            UIButton[] buttons = null;
            IUIContainer uiContainer = null;
            GameObject templateToUse = null;
            ViewModelPropertyBaseBinding[] viewModelDataBindings = null;
            VisualEffectBase[] visualEffect = null;
            StackPanelContainer[] stackPanels = null;

            // The template is chosen per element so subclasses can vary it. A null template means
            // no item is created and the rest of this element's setup is skipped.
            templateToUse = SelectTemplate(bindableList[indexBinding]);

            if (templateToUse != null)
            {
                uiComponent = DisplayList.CreateItem(templateToUse);

                if (DisplayListGameObjects == null)
                {
                    DisplayListGameObjects = new List<GameObject>();
                }

                DisplayListGameObjects.Add(uiComponent.gameObject);
            }

            // When the item is a container, nested collection bindings found inside it are
            // registered as its children further down.
            uiContainer = uiComponent as IUIContainer;

            if (uiComponent != null)
            {
                uiComponent.Data = bindableList[indexBinding];

                if (attachInputDelegate)
                {
                    uiComponent.SetInputDelegate(ButtonPress);
                }

                // Passing true includes inactive children, so bindings on hidden parts of the
                // template are bound too.
                viewModelDataBindings = uiComponent.gameObject.GetComponentsInChildren<ViewModelPropertyBaseBinding>(true);

                if (viewModelDataBindings != null)
                {
                    for (int i = 0; i < viewModelDataBindings.Length; i++)
                    {
                        if (!allowInternalRefreshBinding)
                        {
                            viewModelDataBindings[i].UpdateRate = 0f;
                        }

                        // This runs after the item's Data has been assigned.
                        viewModelDataBindings[i].Bind();

                        if (uiContainer != null && viewModelDataBindings[i] is ViewModelItemSourceBinding)
                        {
                            uiContainer.AddChild(viewModelDataBindings[i].gameObject);
                        }
                    }
                }

                // Searches under this component, not only under the new item, so already placed
                // top-level panels are repositioned again on every element. Panels marked IsChild
                // are skipped.
                stackPanels = GetComponentsInChildren<StackPanelContainer>(true);

                if (stackPanels != null)
                {
                    for (int i = 0; i < stackPanels.Length; i++)
                    {
                        if (!stackPanels[i].IsChild)
                        {
                            stackPanels[i].RepositionPanel();                        
                        }
                    }
                }

                buttons = uiComponent.gameObject.GetComponentsInChildren<UIButton>(true);

                if (buttons != null)
                {
                    for (int i = 0; i < buttons.Length; i++)
                    {
                        // Points every button in the item at the list's render camera.
                        buttons[i].RenderCamera = DisplayList.renderCamera;
                    }
                }

                if (useIntroVisualEffect)
                {

                    visualEffect = uiComponent.gameObject.GetComponentsInChildren<VisualEffectBase>(true);

                    if (visualEffect != null)
                    {
                        for (int i = 0; i < visualEffect.Length; i++)
                        {

                            // Only effects that are direct children of the item's root object get
                            // the intro treatment.
                            if (visualEffect[i] != null && visualEffect[i].gameObject.transform.parent == uiComponent.gameObject.transform)
                            {
                                GameObject transformToMove = visualEffect[i].gameObject;

                                Vector3 targetPosition = visualEffect[i].transform.localPosition + visualEffect[i].IntroPositionOffset;

                                if (linearInterpolator == null)
                                {
                                    linearInterpolator = new EZAnimation.Interpolator(EZAnimation.linear);
                                }

                                EZAnimation.ANIM_MODE targetMode = EZAnimation.ANIM_MODE.To;
                                // Moves the effect object to its local position plus
                                // IntroPositionOffset. The offset is then zeroed, so binding this
                                // effect again adds no further shift.
                                AnimatePosition.Do(transformToMove, targetMode, targetPosition, linearInterpolator, 0f, 0f, null, null);
                                visualEffect[i].IntroPositionOffset = Vector3.zero;
                                visualEffect[i].PlayIntro(itemDelay);
                                // Staggers the next effect's intro by delayBetweenItems.
                                itemDelay += delayBetweenItems;
                            }
                        }
                    }
                }
            }

            // On the first element, if the list has not been scrolled beyond the deadzone since
            // the bind began, it jumps to defaultScrollPosition clamped to 0.01–1.
            if (indexBinding == 0 && Mathf.Abs(DisplayList.ScrollPosition - PreBindScrollPosition) < SCROLL_DEADZONE)
            {
                DisplayList.ScrollListTo(Mathf.Clamp(defaultScrollPosition, 0.01f, 1f));
            }
        }

        /// <summary>
        /// Only PRESS events are handled. The pressed item's Data becomes the argument passed to
        /// InvokeMethod.
        /// </summary>
        protected virtual void ButtonPress(ref POINTER_INFO pointerInfo)
        {
            if (pointerInfo.evt == POINTER_INFO.INPUT_EVENT.PRESS)
            {
                Quavarel.Log("List button press.");
                InvokeMethod(pointerInfo.targetObj.Data);
            }
        }

        /// <summary>
        /// Called by DelayedCustomScroll once the intro effects should have started. The base
        /// version does nothing.
        /// </summary>
        protected virtual void CustomScrollPositionItem(IList bindableList)
        {
            //Override this method to customize what item we would like to show on the top on each list.
        }

        /// <summary>
        /// Clears the re-entry guard so the next bind starts fresh.
        /// </summary>
        protected void FinishBind()
        {
            startedBinding = false;
            previousIndexBinding = -1;

            if (Mathf.Abs(DisplayList.ScrollPosition - PreBindScrollPosition) < SCROLL_DEADZONE)
            {
                DisplayList.ScrollListTo(Mathf.Clamp(defaultScrollPosition, 0.01f, 1f));
            }

            UpdateSelectedItem(bindableList);

            if (delayCustomScrollTimeEvent != null)
            {
                // Stops a custom-scroll event still pending from an earlier bind so that two do
                // not fire.
                Quavarel.Timer.StopTimeEvent(delayCustomScrollTimeEvent);
            }

            // Checked again because UpdateSelectedItem may have scrolled to the selected item, in
            // which case the custom scroll is not scheduled. For example, introDelay 0.2 with
            // three items 0.1 apart leaves itemDelay at 0.5, so the hook fires after 0.6 seconds.
            if (Mathf.Abs(DisplayList.ScrollPosition - PreBindScrollPosition) < SCROLL_DEADZONE)
            {
                delayCustomScrollTimeEvent = Quavarel.Timer.ScheduleTimeEvent(() => DelayedCustomScroll(), itemDelay + SCROLL_DEADZONE, false);
            }

            if (reportBackgroundProgress)
            {
                Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("BindingList", BackgroundProcessPhase.End));
            }

            // The collider is re-enabled once the bind is complete.
            if (listCollider != null)
            {
                listCollider.enabled = true;
            }
        }

        /// <summary>
        /// Stops any running bind and pending timer before dropping references, so neither callback
        /// runs against a destroyed object.
        /// </summary>
        protected override void OnDestroy()
        {
            StopAllCoroutines();
            if (delayCustomScrollTimeEvent != null)
            {
                Quavarel.Timer.StopTimeEvent(delayCustomScrollTimeEvent);
            }

            DisplayList = null;
            valueConverter = null;
            bindableList = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Editor default: picks the UIScrollList on the same GameObject as the display list.
        /// </summary>
        protected override void Reset()
        {
            //Update rate needs to be zero for lists.
            UpdateRate = 0;
            DisplayList = gameObject.GetComponent<UIScrollList>();
        }
        
        protected virtual GameObject SelectTemplate(object item)
        {
            return DefaultItemTemplatePrefab;
        }

        /// <summary>
        /// Binds every element within this call, with no frame breaks. The list, counter and delay
        /// state match AsyncBind, so both paths end in the same FinishBind.
        /// </summary>
        protected void SyncBind()
        {

            if (reportBackgroundProgress)
            {
                Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("BindingList", BackgroundProcessPhase.Start));
            }

            DisplayList.ClearList(true);

            if (DisplayListGameObjects != null)
            {
                DisplayListGameObjects.Clear();
            }

            itemDelay = introDelay;

            indexBinding = 0;

            while (indexBinding < bindableList.Count)
            {
                BindNextElement();
                indexBinding++;
            }

            //All data bindings done
            FinishBind();
        }

        private void DelayedCustomScroll()
        {
            CustomScrollPositionItem(bindableList);
        }

        /// <summary>
        /// There are two modes. With useSelectedPropertyPath set and useMethodInvoke unset, the
        /// item is passed to the setter of selectedPropertyPath on the DataContext. Otherwise, with
        /// useMethodInvoke set, it goes to the public method named by methodToInvoke on the chosen
        /// script. When both flags are set, the method mode is used.
        /// </summary>
        private void InvokeMethod(object argument)
        {
            MethodInfo mi = null;
            object invokeTarget = scriptWithMethodToInvoke;
            if (useSelectedPropertyPath && DataContext != null && !useMethodInvoke)
            {
                if (string.IsNullOrEmpty(selectedPropertyPath))
                {
                    Quavarel.LogWarning("No property path to use");
                }
                else
                {
                    Type modelType = DataContext.GetType();

                    if (modelType != null)
                    {
                        PropertyInfo pi = modelType.GetProperty(selectedPropertyPath);
                        if (pi != null)
                        {
                            // GetSetMethod returns null when there is no public setter. In that
                            // case the call falls through to the warning at the end.
                            mi = pi.GetSetMethod();
                            invokeTarget = DataContext;
                        }
                        else
                        {
                            Quavarel.LogWarning(String.Format("No property {0} to call on binding in object {1}", selectedPropertyPath, gameObject.name));
                        }
                    }
                }
            }
            else if (useMethodInvoke && scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
            {
                Type t = scriptWithMethodToInvoke.GetType();
                if (t != null)
                {
                    mi = t.GetMethod(methodToInvoke);
                }
            }

            if (mi != null)
            {
                // The target method or setter must accept a single argument compatible with the
                // item data.
                mi.Invoke(invokeTarget, new object[] { argument });
            }
            else
            {
                Quavarel.LogWarning(String.Format("No method to call on binding in object {0}", gameObject.name));
            }
        }

        /// <summary>
        /// Items are not destroyed here unless clearOnDisable is set, so a re-enabled list keeps
        /// its contents unless OnEnable clears them.
        /// </summary>
        private void OnDisable()
        {
            if (clearOnDisable && DisplayList != null)
            {
                DisplayList.ClearList(true);
                if (DisplayListGameObjects != null)
                {
                    DisplayListGameObjects.Clear();
                }
            }
        }

        /// <summary>
        /// Reads the selected item through the property getter on DataContext and finds its
        /// position with IList.IndexOf, which compares using Equals. It then marks that index as
        /// selected and scrolls to it over 0.25 seconds with spring easing.
        /// </summary>
        private void UpdateSelectedItem(IList bindableList)
        {
            if (useSelectedPropertyPath && DataContext != null && DisplayList != null && bindableList != null)
            {
                MethodInfo propertyGetMethod = null;
                if (string.IsNullOrEmpty(selectedPropertyPath))
                {
                    Quavarel.LogWarning("No property path to use");
                }
                else
                {
                    Type modelType = DataContext.GetType();

                    if (modelType != null)
                    {
                        PropertyInfo pi = modelType.GetProperty(selectedPropertyPath);
                        if (pi != null)
                        {
                            propertyGetMethod = pi.GetGetMethod();

                            object selectedItem = propertyGetMethod.Invoke(DataContext, null);

                            int selectedIndex = -1;

                            if (selectedItem != null)
                            {
                                selectedIndex = bindableList.IndexOf(selectedItem);

                                DisplayList.SetSelectedItem(selectedIndex);
                                DisplayList.ScrollToItem(selectedIndex, 0.25f, EZAnimation.EASING_TYPE.Spring);
                                Quavarel.Log(String.Format("Selected index {0} for object {1}", selectedIndex, gameObject.name));
                            }
                        }
                    }
                }
            }
        }
    }
}
