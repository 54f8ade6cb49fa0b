/*
 * Drives the look of one map point and the four paths leaving it, reacting to map events from
 * Quavarel.EventAggregator. Awake caches the sibling MapGesturesTouch and the parent
 * NitroMapPoint, subscribes to five events and wires the four MapPathFx direction holders;
 * OnDestroy unsubscribes the same five. Start and later events run the RefreshPoint coroutine,
 * which picks a gray, red or blue marker from the touch point's state and, on its first run only,
 * paints enabled paths. A success event queues still-locked paths on the shared
 * MapPointFxController, while StartPathAnimationMapFx starts a timed material blend that Update
 * advances until it publishes a path-end event, which refreshes the marker again.
 */
using System.Collections;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.Core.Map;
using QuaraVio.Core.Map.Events;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.NitroChimpWTCore.Controllers;
using UnityEngine;


namespace QuaraVio.NitroChimpWT
    {
    /// <summary>
    /// Expects a MapGesturesTouch on the same GameObject and a NitroMapPoint on it or a parent.
    /// pointGray, pointRed, pointBlue and nextMapPointArrowIndicator are dereferenced in Awake
    /// without checks, so they must be assigned in the Inspector.
    /// </summary>
    public class MapPointFx : BaseBehaviour
        {
        #region Fields

        /// <summary>
        /// Optional: RefreshPoint checks it for null before switching between enabledMat and
        /// disabledMat.
        /// </summary>
        [SerializeField] private Renderer icon;
        [SerializeField] private Material enabledMat;
        [SerializeField] private Material disabledMat;
        /// <summary>
        /// Handed to all four path holders in Awake, and also the template that
        /// StartPathAnimationMapFx copies for each path animation.
        /// </summary>
        [SerializeField] private Material pathDisabledMaterial;
        /// <summary>
        /// The gray, red and blue markers stand for the None, Lock and Success states. Once
        /// RefreshPoint has run, only one of them is active at a time.
        /// </summary>
        [SerializeField] private GameObject pointGray;
        [SerializeField] private GameObject pointRed;
        /// <summary>
        /// Shown on locked points, and on succeeded points when HintedPoint is set.
        /// OnMapPointArrival hides it when the arrival is at this point.
        /// </summary>
        [SerializeField] private GameObject nextMapPointArrowIndicator;
        [SerializeField] private GameObject pointBlue;

        private MapGesturesTouch mapGesturesTouch;
        private Transform pointGrayTrans;
        private Transform pointRedTrans;
        private Transform pointBlueTrans;
        /// <summary>
        /// The marker RefreshPoint last activated, so the next refresh can hide it.
        /// currentPointTrans is its transform, which the hover handlers scale.
        /// </summary>
        private GameObject currentPointObject;
        private Transform currentPointTrans;
        /// <summary>
        /// Captured from the gray marker only, but used as the rest scale for whichever marker is
        /// current, including red and blue.
        /// </summary>
        private Vector3 originalScale;
        /// <summary>
        /// Set on the first RefreshPoint, so RefreshPath runs only once per component.
        /// </summary>
        private bool startRefreshPath;
        private bool hintedPoint;

        /// <summary>
        /// One holder per direction, matched by name to the owning point's right, left, up and down
        /// neighbour links. Each carries its renderer, materials and animation timing.
        /// </summary>
        public MapPathFx right = new MapPathFx();
        public MapPathFx left = new MapPathFx();
        public MapPathFx up = new MapPathFx();
        public MapPathFx down = new MapPathFx();

        #endregion

        #region properties

        /// <summary>
        /// The parent NitroMapPoint, compared by reference in HintedPoint and OnMapPointArrival.
        /// OwnerMapPoint comes from MapGesturesTouch instead.
        /// </summary>
        private NitroMapPoint mapPoint;
        private MapPointFxController mapPointFxController;

        private MapController mapController;

        /// <summary>
        /// The getter returns the stored flag. The setter always stores the value, but it only
        /// toggles the arrow when this point is not the map's current point.
        /// </summary>
        public bool HintedPoint
            {
            get { return hintedPoint; }
            set
                {
                // The current point is looked up in MapController.points at
                // MapLevel.CurrentPointIndex. On that point the setter leaves the arrow as it is.
                var nextPoint = MapController.points[MapController.MapLevel.CurrentPointIndex];
                if (nextPoint != mapPoint)
                    {
                    nextMapPointArrowIndicator.SetActive(value);
                    }
                hintedPoint = value;
                }
            }


        /// <summary>
        /// Resolved lazily and cached. While Quavarel cannot resolve a MapController, it returns
        /// null and tries again on the next access.
        /// </summary>
        public MapController MapController
            {
            get
                {
                if (mapController == null && Quavarel.CanResolve<MapController>())
                    {
                    mapController = Quavarel.Resolve<MapController>();
                    }
                return mapController;
                }
            }


        private IEffectController effectController;

        /// <summary>
        /// Resolved on first access without a CanResolve check, then cached.
        /// </summary>
        public IEffectController EffectController
            {
            get
                {
                if (effectController == null)
                    {
                    effectController = Quavarel.Resolve<IEffectController>();
                    }
                return effectController;
                }
            }

        public MapPointFxController MapPointFxController
            {
            get
                {
                if (mapPointFxController == null && Quavarel.CanResolve<MapPointFxController>())
                    {
                    mapPointFxController = Quavarel.Resolve<MapPointFxController>();
                    }
                return mapPointFxController;
                }
            }

        /// <summary>
        /// Null when the MapGesturesTouch component is missing or has no point yet. Otherwise it is
        /// the point that component tracks, and the event handlers compare against it.
        /// </summary>
        public MapPoint OwnerMapPoint
            {
            get
                {
                if (mapGesturesTouch == null || mapGesturesTouch.Point == null)
                    {
                    return null;
                    }
                else
                    {
                    return mapGesturesTouch.Point;
                    }
                }
            }

        #endregion

        #region functions

        #region events

        /// <summary>
        /// The event reaches every subscriber, so only the instance whose touch point matches grows
        /// its marker. With originalScale (1, 1, 1), the current marker becomes (1.05, 1.05, 1.05).
        /// If no marker has been chosen yet, nothing scales.
        /// </summary>
        public void OnFingerHoverPointEvent(MapPoint fingerPoint)
            {
            if (fingerPoint == mapGesturesTouch.Point)
                {
                var offset = 0.05f;
                if (currentPointTrans != null)
                    {
                    currentPointTrans.localScale = new Vector3(originalScale.x + offset, originalScale.y + offset, originalScale.z + offset);
                    }
                }
            }

        public void OnFingerExitPointEvent(MapPoint fingerPoint)
            {
            // Both handlers set absolute scales, so repeated hover events never stack the offset.
            // Exit always lands back on originalScale.
            if (fingerPoint == mapGesturesTouch.Point)
                {
                if (currentPointTrans != null)
                    {
                    currentPointTrans.localScale = new Vector3(originalScale.x, originalScale.y, originalScale.z);
                    }
                }
            }

        #endregion

        protected override void Awake()
            {
            base.Awake();

            mapPoint = GetComponentInParent<NitroMapPoint>();
            mapGesturesTouch = GetComponent<MapGesturesTouch>();

            // Each Subscribe here is paired with an Unsubscribe in OnDestroy. Keep the two lists
            // matched when adding or removing events.
            Quavarel.EventAggregator.GetEvent<FingerHoverPointEvent>().Subscribe(OnFingerHoverPointEvent);
            Quavarel.EventAggregator.GetEvent<FingerExitPointEvent>().Subscribe(OnFingerExitPointEvent);
            Quavarel.EventAggregator.GetEvent<MapPointSuccessEvent>().Subscribe(OnMapPointSuccess);
            Quavarel.EventAggregator.GetEvent<PathAnimationEndEvent>().Subscribe(OnPathAnimationEndEvent);
            Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Subscribe(OnMapPointArrival);
            pointGrayTrans = pointGray.transform;
            pointRedTrans = pointRed.transform;
            pointBlueTrans = pointBlue.transform;
            originalScale = pointGrayTrans.localScale;
            // All three markers start hidden. RefreshPoint hides whichever marker was
            // previously current.
            pointBlue.SetActive(false);
            pointGray.SetActive(false);
            pointRed.SetActive(false);
            nextMapPointArrowIndicator.SetActive(false);
            // Gives each path holder a back-reference to this component and the shared disabled
            // material.
            left.PointFXOwner = this;
            left.PathDisabledMaterial = pathDisabledMaterial;
            right.PointFXOwner = this;
            right.PathDisabledMaterial = pathDisabledMaterial;
            up.PointFXOwner = this;
            up.PathDisabledMaterial = pathDisabledMaterial;
            down.PointFXOwner = this;
            down.PathDisabledMaterial = pathDisabledMaterial;
            }


        protected override void OnDestroy()
            {
            base.OnDestroy();
            Quavarel.EventAggregator.GetEvent<FingerHoverPointEvent>().Unsubscribe(OnFingerHoverPointEvent);
            Quavarel.EventAggregator.GetEvent<FingerExitPointEvent>().Unsubscribe(OnFingerExitPointEvent);
            Quavarel.EventAggregator.GetEvent<MapPointSuccessEvent>().Unsubscribe(OnMapPointSuccess);
            Quavarel.EventAggregator.GetEvent<PathAnimationEndEvent>().Unsubscribe(OnPathAnimationEndEvent);
            Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Unsubscribe(OnMapPointArrival);
            // Drops the per-animation material references created in StartPathAnimationMapFx.
            right.PathTempMaterial = null;
            left.PathTempMaterial = null;
            up.PathTempMaterial = null;
            down.PathTempMaterial = null;
            }

        protected override void Start()
            {
            // RefreshPoint runs as a coroutine because it waits two frames before reading the
            // point state.
            StartCoroutine(RefreshPoint());
            }


        /// <summary>
        /// For each direction whose animation flag is set, advances that path's blend. The point
        /// handed on, and later published in PathAnimationEndEvent, is the neighbour when the owner
        /// has succeeded and the owner itself otherwise. OwnerMapPoint must be non-null here.
        /// </summary>
        private void Update()
            {
            // A direction without a neighbour is skipped even if its flag is set.
            if (OwnerMapPoint.right.point && right.ShowAnimationPath)
                {
                if (OwnerMapPoint.state == MapPointState.Success)
                    {
                    UpdateAnimation(OwnerMapPoint.right.point, right);
                    }
                else
                    {
                    UpdateAnimation(OwnerMapPoint, right);
                    }
                }

            if (OwnerMapPoint.left.point && left.ShowAnimationPath)
                {
                if (OwnerMapPoint.state == MapPointState.Success)
                    {
                    UpdateAnimation(OwnerMapPoint.left.point, left);
                    }
                else
                    {
                    UpdateAnimation(OwnerMapPoint, left);
                    }
                }


            if (OwnerMapPoint.up.point && up.ShowAnimationPath)
                {
                if (OwnerMapPoint.state == MapPointState.Success)
                    {
                    UpdateAnimation(OwnerMapPoint.up.point, up);
                    }
                else
                    {
                    UpdateAnimation(OwnerMapPoint, up);
                    }
                }

            if (OwnerMapPoint.down.point && down.ShowAnimationPath)
                {
                if (OwnerMapPoint.state == MapPointState.Success)
                    {
                    UpdateAnimation(OwnerMapPoint.down.point, down);
                    }
                else
                    {
                    UpdateAnimation(OwnerMapPoint, down);
                    }
                }

            }

        /// <summary>
        /// value starts at -1 so that a missing renderer never reaches the end check. Once the
        /// blend reports 1, the flag is cleared before publishing, so the end event fires once per
        /// animation.
        /// </summary>
        private void UpdateAnimation(MapPoint point, MapPathFx mapPathFx)
            {
            float value = -1.0f;
            if (mapPathFx.ShowAnimationPath && mapPathFx.PathRenderer)
                {
                value = PathAnimation(mapPathFx);
                }

            if (value >= 1.0f)
                {
                mapPathFx.ShowAnimationPath = false;
                Quavarel.EventAggregator.GetEvent<PathAnimationEndEvent>().Publish(point);
                }
            }

        /// <summary>
        /// Linear progress from the start time. With TimePointSuccess at 10 s and TimePathAnimation
        /// at 2 s, Time.time 11 gives a ratio of 0.5. Mathf.Lerp clamps t to 0..1, so from 12 s on
        /// it returns exactly 1, which ends the animation in UpdateAnimation.
        /// </summary>
        private float PathAnimation(MapPathFx mapPathFx)
            {
            var value = Mathf.Lerp(0.0f, 1.0f, (Time.time - mapPathFx.TimePointSuccess) / mapPathFx.TimePathAnimation);
            // Writes the progress into the path material's _TextureMix float every frame while
            // animating.
            mapPathFx.PathRenderer.material.SetFloat("_TextureMix", value);
            return value;
            }

        /// <summary>
        /// Hides the previously chosen marker, then selects the marker, icon material and arrow
        /// state from the touch point's state, and activates the new marker.
        /// </summary>
        private IEnumerator RefreshPoint()
            {
            // The two-frame wait means a refresh started from an event reads the point state as it
            // stands two frames later, not at the moment of the call.
            yield return null;
            yield return null;
            // Null on the first run, when no marker has been chosen yet.
            if (currentPointObject != null)
                {
                currentPointObject.SetActive(false);
                }

            // None gives the gray marker, disabled icon and no arrow. Lock gives the red marker,
            // enabled icon and an arrow. Success gives the blue marker and enabled icon, with the
            // arrow following HintedPoint.
            switch (mapGesturesTouch.Point.state)
                {
                case MapPointState.None:
                        {
                        if (icon != null)
                            {
                            icon.material = disabledMat;
                            }


                        currentPointObject = pointGray;
                        currentPointTrans = pointGrayTrans;
                        nextMapPointArrowIndicator.SetActive(false);
                        }
                    break;
                case MapPointState.Lock:
                        {
                        if (icon != null)
                            {
                            icon.material = enabledMat;
                            }
                        currentPointObject = pointRed;
                        currentPointTrans = pointRedTrans;
                        nextMapPointArrowIndicator.SetActive(true);
                        }
                    break;
                case MapPointState.Success:
                        {
                        if (icon != null)
                            {
                            icon.material = enabledMat;
                            }
                        currentPointObject = pointBlue;
                        currentPointTrans = pointBlueTrans;
                        // Reads only the getter, so the arrow follows the stored flag without the
                        // current-point check the setter applies.
                        nextMapPointArrowIndicator.SetActive(HintedPoint);
                        }
                    break;
                }
            // Only the newly chosen marker is active, since the previous one was hidden above.
            currentPointObject.SetActive(true);

            // Only the first refresh paints paths. Later state changes reach the paths through the
            // animation methods.
            if (!startRefreshPath)
                {
                startRefreshPath = true;
                RefreshPath();
                }
            }

        private void RefreshPath()
            {
            // Each direction is painted independently, with the owner as the source end.
            SetMaterialPath(mapGesturesTouch.Point, mapGesturesTouch.Point.right.point, right);
            SetMaterialPath(mapGesturesTouch.Point, mapGesturesTouch.Point.left.point, left);
            SetMaterialPath(mapGesturesTouch.Point, mapGesturesTouch.Point.up.point, up);
            SetMaterialPath(mapGesturesTouch.Point, mapGesturesTouch.Point.down.point, down);
            }

        /// <summary>
        /// Switches to the enabled material only when both ends exist and neither is in None. For
        /// example, an owner in Success with a neighbour in Lock is painted enabled. A None
        /// neighbour leaves whatever material the renderer already had.
        /// </summary>
        private void SetMaterialPath(MapPoint from, MapPoint to, MapPathFx pathFx)
            {
            if (to != null && from != null && from.state != MapPointState.None && to.state != MapPointState.None)
                {
                if (pathFx.PathRenderer != null)
                    {
                    pathFx.PathRenderer.material = pathFx.PathEnabledMaterial;
                    }
                }
            }

        #region animation paths

        /// <summary>
        /// Not filtered by point. Every subscribed instance refreshes its own marker and shows the
        /// effect when any path animation ends. The effect sits 0.9 units below the published
        /// point.
        /// </summary>
        private void OnPathAnimationEndEvent(MapPoint point)
            {
            StartCoroutine(RefreshPoint());
            var position = point.MyTransform.position;
            var effectPos = new Vector3(position.x, point.MyTransform.position.y - 0.9f, position.z);

            EffectController.ShowEffect("PointSucces", effectPos);
            }

        private void OnMapPointSuccess(MapPoint point)
            {
            // The event is broadcast to every point. Only the one whose touch point succeeded
            // reacts.
            if (point == OwnerMapPoint && point.state != MapPointState.None)
                {
                // The cast throws InvalidCastException unless the point is a NitroMapPoint.
                var nitroPoint = (NitroMapPoint)point;
                // When this flag is set, the unlock sequence runs even if no neighbour has
                // succeeded yet.
                bool doAnimation = nitroPoint.alwaysPlayUnlockAnimationOnSuccess;

                // Becomes true when at least one of the four neighbours is already in Success.
                bool paintConnections = false;
                if (point.left.point != null)
                    {
                    if (point.left.point.state == MapPointState.Success)
                        {
                        paintConnections = true;
                        }
                    }
                if (point.right.point != null)
                    {
                    if (point.right.point.state == MapPointState.Success)
                        {
                        paintConnections = true;
                        }
                    }
                if (point.up.point != null)
                    {
                    if (point.up.point.state == MapPointState.Success)
                        {
                        paintConnections = true;
                        }
                    }
                if (point.down.point != null)
                    {
                    if (point.down.point.state == MapPointState.Success)
                        {
                        paintConnections = true;
                        }
                    }

                // For example, if the owner succeeds while its left neighbour is in Success and
                // the flag is false, the sequence still runs. With no succeeded neighbour and the
                // flag false, nothing happens.
                if (paintConnections || doAnimation)
                    {
                    StartCoroutine(RefreshPoint());
                    // Published right after the refresh coroutine starts, before either coroutine
                    // has passed its first wait.
                    Quavarel.EventAggregator.GetEvent<PathAnimationStartEvent>().Publish();
                    // Path states are read now and passed in, so the coroutine works on the states
                    // from before its two-frame wait, even if they change in between.
                    StartCoroutine(StartPathUnlockFxValidation(OwnerMapPoint, OwnerMapPoint.right.state, OwnerMapPoint.left.state, OwnerMapPoint.up.state, OwnerMapPoint.down.state));
                    }
                }
            }

        /// <summary>
        /// After two frames, and only if the point is not in None, checks each direction. A path
        /// that was Lock when captured, and whose neighbour is still Lock, is handed to
        /// MapPointFxController to queue its unlock effects. Path materials are not touched here.
        /// </summary>
        public IEnumerator StartPathUnlockFxValidation(MapPoint point, MapPathState rightPathState, MapPathState leftPathState, MapPathState upPathState, MapPathState downPathState)
            {
            yield return null;
            yield return null;
            if (point.state != MapPointState.None)
                {
                if (rightPathState == MapPathState.Lock)
                    {
                    if (point.right.point != null)
                        {
                        if (point.right.point.state == MapPointState.Lock && point.right.point.state != MapPointState.None)
                            {
                            this.MapPointFxController.QueuePathForUnlockEffects(right);
                            }
                        }
                    }
                if (leftPathState == MapPathState.Lock)
                    {
                    if (point.left.point != null)
                        {
                        if (point.left.point.state == MapPointState.Lock && point.left.point.state != MapPointState.None)
                            {
                            this.MapPointFxController.QueuePathForUnlockEffects(left);
                            }
                        }
                    }
                if (upPathState == MapPathState.Lock)
                    {
                    if (point.up.point != null)
                        {
                        if (point.up.point.state == MapPointState.Lock && point.up.point.state != MapPointState.None)
                            {
                            this.MapPointFxController.QueuePathForUnlockEffects(up);
                            }
                        }
                    }
                if (downPathState == MapPathState.Lock)
                    {
                    if (point.down.point != null)
                        {
                        if (point.down.point.state == MapPointState.Lock && point.down.point.state != MapPointState.None)
                            {
                            this.MapPointFxController.QueuePathForUnlockEffects(down);
                            }
                        }
                    }
                }
            }


        /// <summary>
        /// Runs the same checks as StartPathUnlockFxValidation, but starts each qualifying path's
        /// animation directly through StartPathAnimationMapFx instead of queuing it.
        /// </summary>
        private IEnumerator StartPathAnimationCor(MapPoint point, MapPathState rightPathState, MapPathState leftPathState, MapPathState upPathState, MapPathState downPathState)
            {
            yield return null;
            yield return null;
            if (point.state != MapPointState.None)
                {
                if (rightPathState == MapPathState.Lock)
                    {
                    if (point.right.point != null)
                        {
                        if (point.right.point.state == MapPointState.Lock && point.right.point.state != MapPointState.None)
                            {
                            StartPathAnimationMapFx(right);
                            }
                        }
                    }
                if (leftPathState == MapPathState.Lock)
                    {
                    if (point.left.point != null)
                        {
                        if (point.left.point.state == MapPointState.Lock && point.left.point.state != MapPointState.None)
                            {
                            StartPathAnimationMapFx(left);
                            }
                        }
                    }
                if (upPathState == MapPathState.Lock)
                    {
                    if (point.up.point != null)
                        {
                        if (point.up.point.state == MapPointState.Lock && point.up.point.state != MapPointState.None)
                            {
                            StartPathAnimationMapFx(up);
                            }
                        }
                    }
                if (downPathState == MapPathState.Lock)
                    {
                    if (point.down.point != null)
                        {
                        if (point.down.point.state == MapPointState.Lock && point.down.point.state != MapPointState.None)
                            {
                            StartPathAnimationMapFx(down);
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// This variant captures the path states from OwnerMapPoint itself before the two-frame
        /// wait. After the wait it reads the neighbours through OwnerMapPoint again, and it has no
        /// check on the owner's None state.
        /// </summary>
        private IEnumerator StartPathAnimationCor()
            {
            var rightPathState = OwnerMapPoint.right.state;
            var leftPathState = OwnerMapPoint.left.state;
            var upPathState = OwnerMapPoint.up.state;
            var downPathState = OwnerMapPoint.down.state;
            yield return null;
            yield return null;
            if (rightPathState == MapPathState.Lock)
                {
                if (OwnerMapPoint.right.point != null)
                    {
                    if (OwnerMapPoint.right.point.state == MapPointState.Lock && OwnerMapPoint.right.point.state != MapPointState.None)
                        {
                        StartPathAnimationMapFx(right);
                        }
                    }
                }
            if (leftPathState == MapPathState.Lock)
                {
                if (OwnerMapPoint.left.point != null)
                    {
                    if (OwnerMapPoint.left.point.state == MapPointState.Lock && OwnerMapPoint.left.point.state != MapPointState.None)
                        {
                        StartPathAnimationMapFx(left);
                        }
                    }
                }
            if (upPathState == MapPathState.Lock)
                {
                if (OwnerMapPoint.up.point != null)
                    {
                    if (OwnerMapPoint.up.point.state == MapPointState.Lock && OwnerMapPoint.up.point.state != MapPointState.None)
                        {
                        StartPathAnimationMapFx(up);
                        }
                    }
                }
            if (downPathState == MapPathState.Lock)
                {
                if (OwnerMapPoint.down.point != null)
                    {
                    if (OwnerMapPoint.down.point.state == MapPointState.Lock && OwnerMapPoint.down.point.state != MapPointState.None)
                        {
                        StartPathAnimationMapFx(down);
                        }
                    }
                }
            }


        /// <summary>
        /// Does nothing without a renderer. Otherwise it stamps the start time used by
        /// PathAnimation and gives the path a new copy of pathDisabledMaterial, so blending one
        /// path leaves the shared asset and other paths unchanged. It then sets the flag that
        /// Update polls.
        /// </summary>
        public void StartPathAnimationMapFx(MapPathFx mapPathFx)
            {
            if (mapPathFx.PathRenderer != null)
                {
                mapPathFx.TimePointSuccess = Time.time;
                mapPathFx.PathTempMaterial = new Material(pathDisabledMaterial);
                mapPathFx.PathRenderer.material = mapPathFx.PathTempMaterial;
                mapPathFx.ShowAnimationPath = true;
                }
            }

        #endregion

        /// <summary>
        /// An arrival at this point always hides the arrow. An arrival elsewhere shows the arrow
        /// again only if this point is not in None and HintedPoint is set, and never hides it.
        /// </summary>
        private void OnMapPointArrival(MapPoint point)
            {
            if (nextMapPointArrowIndicator != null)
                {
                if (mapPoint == point)
                    {
                    nextMapPointArrowIndicator.SetActive(false);
                    }
                else
                    {
                    if (mapGesturesTouch.Point.state != MapPointState.None)
                        {
                        if (HintedPoint)
                            {
                            nextMapPointArrowIndicator.SetActive(true);
                            }
                        }
                    }
                }
            }

        #endregion
        }


    }
