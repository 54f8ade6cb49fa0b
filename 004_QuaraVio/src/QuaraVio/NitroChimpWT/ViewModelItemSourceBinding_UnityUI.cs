/*
 * Shows a view-model IList as items in an ItemListUI, creating one item per element from a
 * template prefab. AssignValue stops any build still running, casts the value to IList, may skip a
 * rebuild when the sizes match, disables the list collider and records the scroll position. It
 * then builds either in one call (SyncBind) or spread over frames by a coroutine (AsyncBind). Both
 * paths clear the list, step indexBinding through BindNextElement and end in FinishBind, which
 * restores scrolling, updates the selection, schedules the custom-scroll hook and re-enables the
 * collider. indexBinding, startedBinding and previousIndexBinding are shared by these methods, and
 * StopAsyncBind resets them when a build is cut short.
 */
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.Core.Effects;
using QuaraVio.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace QuaraVio.NitroChimpWT
{
    [AddComponentMenu("NitroChimpWT/UI/ViewModel collection binding")]
    public class ViewModelItemSourceBinding_UnityUI : ViewModelPropertyBaseBinding
    {
        #region Constants

        /// <summary>
        /// Has two uses: it is the scroll-position tolerance below which the list counts as not
        /// scrolled during a build, and it is extra seconds added to itemDelay when
        /// DelayedCustomScroll is scheduled.
        /// </summary>
        private const float SCROLL_DEADZONE = 0.1f;

        #endregion Constants

        #region FieldsNotSerialized

        /// <summary>
        /// When false, BindNextElement sets UpdateRate to 0 on every binding inside a newly created
        /// item before calling Bind on it.
        /// </summary>
        [SerializeField]
        private bool allowInternalRefreshBinding;

        [SerializeField]
        private bool attachInputDelegate;

        /// <summary>
        /// When set, Starting, Working and Finishing BackgroundProcessEvents are published under
        /// the name "BindingList" during a build.
        /// </summary>
        [SerializeField]
        private bool reportBackgroundProgress;

        /// <summary>
        /// Set from every value AssignValue receives, even when IsUpdateable is false; it is null
        /// when the value is not an IList.
        /// </summary>
        private IList bindableList;

        [SerializeField]
        private bool clearOnDisable;

        [SerializeField]
        private GameObject defaultItemTemplatePrefab;

        /// <summary>
        /// Seconds added to itemDelay after each intro effect is started, so the effects play one
        /// after another.
        /// </summary>
        [SerializeField]
        private float delayBetweenItems;

        /// <summary>
        /// Pending timer for DelayedCustomScroll; it is stopped before a new one is scheduled and
        /// in OnDestroy.
        /// </summary>
        private TimeEvent delayCustomScrollTimeEvent;

        /// <summary>
        /// Non-null only while AsyncBind is running; StopAsyncBind uses it to tell whether a build
        /// was interrupted.
        /// </summary>
        private Coroutine bindCoroutine;

        [SerializeField]
        private ItemListUI displayList;

        /// <summary>
        /// Disabled for the length of a build so the list takes no collider input while items are
        /// being created.
        /// </summary>
        [SerializeField]
        private Collider listCollider;

        /// <summary>
        /// Created lazily by BindNextElement; holds the GameObject of each item created since the
        /// last clear.
        /// </summary>
        private List<GameObject> displayListGameObjects;

        /// <summary>
        /// Index into bindableList of the element being bound; a finished build leaves it equal to
        /// the list's Count.
        /// </summary>
        private int indexBinding;

        /// <summary>
        /// Starting value of itemDelay for each build.
        /// </summary>
        [SerializeField]
        private float introDelay;

        /// <summary>
        /// Running intro delay. Example: introDelay 0.2 and delayBetweenItems 0.1 with three
        /// effects start them at 0.2, 0.3 and 0.4 and leave 0.5, so DelayedCustomScroll is
        /// scheduled at 0.6 seconds.
        /// </summary>
        private float itemDelay;

        /// <summary>
        /// Name of a public method on scriptWithMethodToInvoke; InvokeMethod calls it with the
        /// pressed item's Data as its only argument.
        /// </summary>
        [SerializeField]
        private string methodToInvoke;

        [SerializeField]
        private MonoBehaviour scriptWithMethodToInvoke;

        /// <summary>
        /// Passed to Type.GetProperty, so it must be a single property name on the DataContext's
        /// type, not a dotted path.
        /// </summary>
        [SerializeField]
        private string selectedPropertyPath;

        [SerializeField]
        private bool useCoroutineBinding;

        [SerializeField]
        private bool useIntroVisualEffect;

        [SerializeField]
        private bool useMethodInvoke;

        [SerializeField]
        private bool useSelectedPropertyPath;

        [SerializeField]
        private ValueConverterBase valueConverter;

        [SerializeField]
        private bool waitForFirstBinding;

        /// <summary>
        /// startedBinding and previousIndexBinding stop BindNextElement from binding the same index
        /// twice; FinishBind and StopAsyncBind reset them.
        /// </summary>
        private bool startedBinding = false;

        /// <summary>
        /// Static, so every instance shares one interpolator, created on the first intro effect.
        /// </summary>
        private static EZAnimation.Interpolator linearInterpolator;

        private int previousIndexBinding = -1;

        #endregion FieldsNotSerialized

        #region Properties

        /// <summary>
        /// True when no list has been received, or while indexBinding is below the list's Count; an
        /// empty list gives false.
        /// </summary>
        public bool IsLoading => (bindableList == null) || ((bindableList != null) && (indexBinding < bindableList.Count));

        /// <summary>
        /// Default template of item.
        /// </summary>
        protected virtual GameObject DefaultItemTemplatePrefab
        {
            get { return defaultItemTemplatePrefab; }
            set { defaultItemTemplatePrefab = value; }
        }

        protected ItemListUI DisplayList
        {
            get { return displayList; }
            private set { displayList = value; }
        }

        protected List<GameObject> DisplayListGameObjects
        {
            get { return displayListGameObjects; }
            set { displayListGameObjects = value; }
        }

        protected override bool IsUpdateable
        {
            // Checks the field directly, so an override of DefaultItemTemplatePrefab does not
            // change this result.
            get { return (DisplayList != null) && (DisplayList.enabled == true) && (defaultItemTemplatePrefab != null); }
        }

        /// <summary>
        /// Scroll position captured just before a build; FinishBind compares the current position
        /// with it.
        /// </summary>
        protected float PreBindScrollPosition { get; set; }

        protected override IValueConverter ValueConverter => valueConverter;

        /// <summary>
        /// FinishBind clamps this to the range 0.01 to 1 again before scrolling to it.
        /// </summary>
        [SerializeField()]
        [Range(0.01f, 1f)]
        private float defaultScrollPosition = 0.01f;

        /// <summary>
        /// Bind lists of the same size.
        /// </summary>
        [SerializeField]
        private bool bindSameSizeLists = true;

        /// <summary>
        /// Allows to act appropriately if scene with binding is within a single,
        /// separate scene (such as when entering a store) rather than part of a larger scene.
        /// This will control resetting behavior for this binding.
        /// </summary>
        [SerializeField]
        private bool isSeparateStoreScene = true;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Clears only the ItemListUI; DisplayListGameObjects keeps its entries.
        /// </summary>
        public virtual void ClearDisplayList()
        {
            if ((DisplayList != null))
            {
                DisplayList.ClearList(true);
            }
        }

        /// <summary>
        /// Applies SetActive to every item created since the last clear; does nothing while no item
        /// exists.
        /// </summary>
        public virtual void ToggleDisplayListGameObjects(bool val)
        {
            if ((DisplayListGameObjects != null) && (DisplayListGameObjects.Count > 0))
            {
                for (int i = 0; i < DisplayListGameObjects.Count; i++)
                {
                    DisplayListGameObjects[i].SetActive(val);
                }
            }
        }

        protected override void AssignValue(object result)
        {
            // Stopped first so a running coroutine cannot keep stepping through a list that is
            // about to be replaced.
            StopAsyncBind();

            bindableList = result as IList;

            //Check if the value is assignable, this will prevent multiple innecesary bindings.
            // Like the component enabled / disabled several times.
            if (IsUpdateable)
            {
                // Validate cast.
                if (bindableList == null)
                {
                    Quavarel.LogWarning(string.Format("The path:'{0}' do not implement IList in the object {1}.", PropertyPath, gameObject.name));
                    return;
                }

                // If lists are the same size don't rebuild them except if they are empty (because you clear them first).
                if ((DisplayList.Count == bindableList.Count) && (bindSameSizeLists == false && DisplayList.Count > 0))
                {
                    // Reached only when the counts match, bindSameSizeLists is false and the list
                    // is not empty. Example: 5 shown items and a new list of 5 skip the rebuild;
                    // with bindSameSizeLists true (the default) every value rebuilds.
                    Quavarel.Log(string.Format("List skipped because lists are the same size on object {0}", name));
                    return;
                }

                // Turned back on in FinishBind, or in StopAsyncBind if the build is interrupted.
                if (listCollider != null)
                {
                    // Turned back on in FinishBind once the build ends.
                    listCollider.enabled = false;
                }

                // Saved before any clearing so FinishBind can tell whether the build itself moved
                // the scroll.
                PreBindScrollPosition = DisplayList.ScrollPosition;
                if (useCoroutineBinding == true)
                {
                    bindCoroutine = StartCoroutine(this.AsyncBind());
                }
                else
                {
                    this.SyncBind();
                }
            }
        }

        protected virtual void Start()
        {
            // Starting is published once here; Finishing comes from FinishBind or StopAsyncBind.
            if (isSeparateStoreScene && reportBackgroundProgress)
            {
                Quavarel.EventAggregator
                .GetEvent<BackgroundProcessEvent>()
                .Publish(new BackgroundProcessArguments("BindingList", BackgroundProcessPhase.Starting));
            }
        }

        protected override void OnEnable()
        {
            // A binding not in a separate store scene empties its list before base.OnEnable runs.
            // This needs DisplayListGameObjects to exist, so it only happens after at least one
            // item was created.
            if (!isSeparateStoreScene && DisplayList != null && DisplayListGameObjects != null)
            {
                DisplayList.ClearList(true);
                DisplayListGameObjects.Clear();
            }
            base.OnEnable();
        }

        /// <summary>
        /// Each element takes two frames, with one Working progress event in between. The progress
        /// is the index before the increment: a list of 4 reports 0, 0.25, 0.5 and 0.75.
        /// </summary>
        protected IEnumerator AsyncBind()
        {
            if (reportBackgroundProgress == true)
            {
                Quavarel.EventAggregator
                    .GetEvent<BackgroundProcessEvent>()
                    .Publish(new BackgroundProcessArguments("BindingList", BackgroundProcessPhase.Starting));
            }

            DisplayList.ClearList(true);

            if (DisplayListGameObjects != null)
            {
                DisplayListGameObjects.Clear();
            }

            itemDelay = this.introDelay;
            this.indexBinding = 0;

            // Give the chance to finish the binding setup.
            yield return 0;

            // Count is read again on every pass, so the loop uses the list's current length.
            while (this.indexBinding < bindableList.Count)
            {
                this.BindNextElement();

                // The frame after each item is created, before progress is reported.
                yield return 0;

                if (reportBackgroundProgress == true)
                {
                    Quavarel.EventAggregator
                        .GetEvent<BackgroundProcessEvent>()
                        .Publish(new BackgroundProcessArguments("BindingList", BackgroundProcessPhase.Working, (float)this.indexBinding / (bindableList.Count != 0 ? bindableList.Count : 1)));
                }

                yield return 0;

                this.indexBinding++;
            }

            // Cleared before FinishBind so a later StopAsyncBind does not treat the finished build
            // as interrupted and publish Finishing a second time.
            bindCoroutine = null;
            this.FinishBind();

            yield return 0;
        }

        protected override void Awake()
        {
            base.Awake();

            if (defaultItemTemplatePrefab == null)
            {
                Quavarel.LogWarning(string.Format("No default template for the object {1}.", this.PropertyPath, gameObject.name));
            }

            // updates will be triggered from the LateUpdate.
            base.UpdateRate = 0;
        }

        /// <summary>
        /// Creates and binds the item for bindableList[indexBinding]. The first call after a reset
        /// always proceeds; a later call with the same index as the previous one returns at once.
        /// </summary>
        protected void BindNextElement()
        {
            if (!startedBinding)
            {
                startedBinding = true;
            }
            else if (previousIndexBinding == indexBinding)
            {
                return;
            }

            previousIndexBinding = indexBinding;

            ListItemUI itemUi = null;
            UIButton[] uiButtons = null;
            GameObject template = null;
            ViewModelPropertyBaseBinding[] csBindings = null;
            VisualEffectBase[] visualFxs = null;
            StackPanelContainer[] stackPanels = null;

            // If SelectTemplate returns null, no item is created, but the callers still advance
            // indexBinding.
            template = this.SelectTemplate(this.bindableList[indexBinding]);

            if (template != null)
            {
                itemUi = DisplayList.CreateItem(template);

                if (DisplayListGameObjects == null)
                {
                    this.DisplayListGameObjects = new List<GameObject>();
                }

                this.DisplayListGameObjects.Add(itemUi.gameObject);

                if (itemUi != null)
                {
                    // Data is set before the item's own bindings are bound so they resolve against
                    // this element.
                    itemUi.Data = this.bindableList[indexBinding];

                    // The true argument includes inactive children, so bindings on disabled parts
                    // of the template are bound too.
                    csBindings = itemUi.gameObject.GetComponentsInChildren<ViewModelPropertyBaseBinding>(true);

                    if (csBindings != null)
                    {
                        for (int i = 0; i < csBindings.Length; i++)
                        {
                            if (!this.allowInternalRefreshBinding)
                            {
                                csBindings[i].UpdateRate = 0;
                            }

                            csBindings[i].Bind();
                        }
                    }

                    // Makes items stacks will reposition them.
                    stackPanels = base.GetComponentsInChildren<StackPanelContainer>(true);

                    // The search runs from this binding's own object, not the new item, so every
                    // root StackPanelContainer under it is repositioned after each item is added.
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

                    // Only effects whose parent is the item's root are animated; deeper effects
                    // are left alone.
                    if (useIntroVisualEffect == true)
                    {
                        visualFxs = itemUi.gameObject.GetComponentsInChildren<VisualEffectBase>(true);

                        if (visualFxs != null)
                        {
                            for (int i = 0; i < visualFxs.Length; i++)
                            {
                                if (visualFxs[i] != null && visualFxs[i].gameObject.transform.parent == itemUi.gameObject.transform)
                                {
                                    GameObject elementGo = visualFxs[i].gameObject;
                                    int transitionPower = 1;
                                    // The target is the current local position plus
                                    // IntroPositionOffset. The offset is then zeroed, so a later
                                    // pass over the same effect adds nothing.
                                    Vector3 targetPosition = visualFxs[i].transform.localPosition + visualFxs[i].IntroPositionOffset;

                                    if (linearInterpolator == null)
                                    {
                                        linearInterpolator = new EZAnimation.Interpolator(EZAnimation.linear);
                                    }

                                    AnimatePosition.Do(elementGo, (EZAnimation.ANIM_MODE)transitionPower, targetPosition, linearInterpolator, 0f, 0f, null, null);
                                    visualFxs[i].IntroPositionOffset = Vector3.zero;
                                    // Each effect starts at the current itemDelay, which then
                                    // grows by delayBetweenItems.
                                    visualFxs[i].PlayIntro(itemDelay);
                                    this.itemDelay = this.itemDelay + this.delayBetweenItems;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only PRESS events are acted on; the target's Data is passed to InvokeMethod.
        /// </summary>
        protected virtual void ButtonPress(ref POINTER_INFO pointerInfo)
        {
            if (pointerInfo.evt == POINTER_INFO.INPUT_EVENT.PRESS)
            {
                Quavarel.Log("List button press.");
                this.InvokeMethod(pointerInfo.targetObj.Data);
            }
        }

        /// <summary>
        /// Custom scroll logic can go in here.
        /// </summary>
        /// <param name="bindableList"></param>
        protected virtual void CustomScrollPositionItem(IList bindableList)
        {
        }

        /// <summary>
        /// Resets the repeat guard, then scrolls to defaultScrollPosition if the build left the
        /// scroll within SCROLL_DEADZONE of where it was. Example: 0.5 before and 0.55 after gives
        /// a difference of 0.05, so the list scrolls to the default.
        /// </summary>
        protected void FinishBind()
        {
            startedBinding = false;
            previousIndexBinding = -1;

            if (Mathf.Abs(DisplayList.ScrollPosition - PreBindScrollPosition) < SCROLL_DEADZONE)
            {
                DisplayList.ScrollListTo(Mathf.Clamp(defaultScrollPosition, 0.01f, 1f));
            }

            // Update Selected
            UpdateSelectedItem(bindableList);

            // First we need to stop it in case we have or clear and create the list too fast on the
            // same scene.
            if (delayCustomScrollTimeEvent != null)
            {
                // The second check reads the position again after UpdateSelectedItem, which may
                // have scrolled to the selected item; the custom scroll is scheduled only if the
                // position is still within the deadzone.
                Quavarel.Timer.StopTimeEvent(delayCustomScrollTimeEvent);
            }

            if (Mathf.Abs(DisplayList.ScrollPosition - PreBindScrollPosition) < SCROLL_DEADZONE)
            {
                // This Needs to happen a little while after the list has been build.
                delayCustomScrollTimeEvent = Quavarel.Timer.ScheduleTimeEvent(DelayedCustomScroll, this.itemDelay + SCROLL_DEADZONE, false);
            }

            if (reportBackgroundProgress == true)
            {
                Quavarel.EventAggregator
                    .GetEvent<BackgroundProcessEvent>()
                    .Publish(new BackgroundProcessArguments("BindingList", BackgroundProcessPhase.Finishing));
            }

            if (listCollider != null)
            {
                listCollider.enabled = true;
            }
        }

        protected override void OnDestroy()
        {
            this.StopAllCoroutines();

            // First we need to stop it in case we have or clear and create the list too fast on the
            // same scene.
            if (delayCustomScrollTimeEvent != null)
            {
                // Stopping the coroutines and the timer keeps them from calling back into this
                // component after it is destroyed.
                Quavarel.Timer.StopTimeEvent(delayCustomScrollTimeEvent);
            }

            DisplayList = null;
            this.valueConverter = null;
            bindableList = null;

            base.OnDestroy();
        }

        protected override void Reset()
        {
            // Sets the update rate to 0 and picks up an ItemListUI from the same GameObject when
            // the component is reset.
            base.UpdateRate = 0;

            DisplayList = base.GetComponent<ItemListUI>();
        }

        /// <summary>
        /// Map you data type to a template type view.
        /// </summary>
        /// <param name="item">The execting type this can be an object,
        /// which later can be the key on a dictionary type of template types.</param>
        /// <returns>A template view if null the binding will do a clear template.</returns>
        protected virtual GameObject SelectTemplate(object item)
        {
            // The default maps every element to the same prefab; returning null for an element
            // means no item is created for it.
            return DefaultItemTemplatePrefab;
        }

        /// <summary>
        /// Same clearing, stepping and FinishBind as AsyncBind, done in one call with no yields.
        /// Only Starting and, in FinishBind, Finishing are published; no Working progress events
        /// are sent.
        /// </summary>
        protected void SyncBind()
        {
            if (reportBackgroundProgress == true)
            {
                Quavarel.EventAggregator
                    .GetEvent<BackgroundProcessEvent>()
                    .Publish(new BackgroundProcessArguments("BindingList", BackgroundProcessPhase.Starting));
            }

            DisplayList.ClearList(true);

            if (DisplayListGameObjects != null)
            {
                DisplayListGameObjects.Clear();
            }

            itemDelay = this.introDelay;
            this.indexBinding = 0;

            while (this.indexBinding < bindableList.Count)
            {
                this.BindNextElement();
                this.indexBinding++;
            }

            this.FinishBind();
        }

        /// <summary>
        /// Passes the list held at the moment the timer fires, which may differ from the one
        /// present when it was scheduled.
        /// </summary>
        private void DelayedCustomScroll()
        {
            CustomScrollPositionItem(bindableList);
        }

        /// <summary>
        /// Acts only while a coroutine is running. It restores the guard fields, the progress event
        /// and the collider that FinishBind would have handled, but not the scroll or the
        /// selection.
        /// </summary>
        private void StopAsyncBind()
        {
            if (bindCoroutine != null)
            {
                StopCoroutine(bindCoroutine);
                bindCoroutine = null;
                startedBinding = false;
                previousIndexBinding = -1;

                if (reportBackgroundProgress == true)
                {
                    Quavarel.EventAggregator
                        .GetEvent<BackgroundProcessEvent>()
                        .Publish(new BackgroundProcessArguments("BindingList", BackgroundProcessPhase.Finishing));
                }

                if (listCollider != null)
                {
                    listCollider.enabled = true;
                }
            }
        }

        /// <summary>
        /// In selected-property mode the pressed item's Data is written through the property's
        /// setter on DataContext. In method mode a public method on scriptWithMethodToInvoke is
        /// called with Data as its only argument.
        /// </summary>
        private void InvokeMethod(object argument)
        {
            MethodInfo mi = null;
            object target = scriptWithMethodToInvoke;

            // Selected-property mode is used only when method invoke is off; the property's setter
            // is later invoked on the data context.
            if (useSelectedPropertyPath && this.DataContext != null && useMethodInvoke == false)
            {
                // An empty name only logs here; mi stays null, so the warning at the end is logged
                // as well.
                if (string.IsNullOrEmpty(selectedPropertyPath))
                {
                    Quavarel.LogWarning("No property path to use");
                }
                else
                {
                    Type type = this.DataContext.GetType();

                    if (type != null)
                    {
                        // GetProperty with no binding flags finds only public properties.
                        PropertyInfo pi = type.GetProperty(selectedPropertyPath);

                        if (pi != null)
                        {
                            // GetSetMethod with no arguments returns only a public setter; without
                            // one, mi stays null and the warning below is logged.
                            mi = pi.GetSetMethod();
                            target = this.DataContext;
                        }
                        else
                        {
                            Quavarel.LogWarning(string.Format("No property {0} to call on binding in object {1}", selectedPropertyPath, this.gameObject.name));
                        }
                    }
                }
            }
            else if (useMethodInvoke && scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
            {
                Type type = scriptWithMethodToInvoke.GetType();

                if (type != null)
                {
                    // GetMethod by name alone finds only public methods and throws
                    // AmbiguousMatchException if the name is overloaded.
                    mi = type.GetMethod(methodToInvoke);
                }
            }

            if (mi != null)
            {
                // The method must take exactly one parameter compatible with the item's Data, or
                // Invoke throws.
                mi.Invoke(target, new object[] { argument });
            }
            else
            {
                Quavarel.LogWarning(string.Format("No method to call on binding in object {0}", this.gameObject.name));
            }
        }

        private void OnDisable()
        {
            // Clears only when clearOnDisable is set; otherwise the items stay while the component
            // is disabled.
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
        /// This will select the item on the list that corresponds to the current property path.
        /// </summary>
        /// <param name="bindableList"></param>
        private void UpdateSelectedItem(IList bindableList)
        {
            // Update Selected
            if (useSelectedPropertyPath && this.DataContext != null && DisplayList != null && bindableList != null)
            {
                // Reads the property through its getter and looks up the value with IList.IndexOf,
                // which matches by Equals. A value not in the list gives index -1, which is still
                // passed to SetSelectedItem and ScrollToItem.
                MethodInfo mi = null;

                if (string.IsNullOrEmpty(selectedPropertyPath) == true)
                {
                    Quavarel.LogWarning("No property path to use");
                    return;
                }

                Type type = this.DataContext.GetType();

                if (type != null)
                {
                    PropertyInfo pi = type.GetProperty(selectedPropertyPath);

                    if (pi != null)
                    {
                        mi = pi.GetGetMethod();
                        object obj = mi.Invoke(this.DataContext, null);

                        int selectedIndex = -1;
                        // A null property value leaves the current selection and scroll as they
                        // are.
                        if (obj != null)
                        {
                            selectedIndex = bindableList.IndexOf(obj);
                            DisplayList.SetSelectedItem(selectedIndex);
                            DisplayList.ScrollToItem(selectedIndex);

                            Quavarel.Log(string.Format("Selected index {0} for object {1}", selectedIndex, this.gameObject.name));
                        }
                    }
                }
            }
        }

        #endregion Methods
    }
}
