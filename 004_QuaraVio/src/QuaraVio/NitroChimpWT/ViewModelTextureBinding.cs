/*
 * Binds a string path from a view model to a renderer's main texture, loading it asynchronously
 * through an asset bundle manager resolved via Quavarel. SetValue is the entry point: it sets
 * IsLoading, optionally runs sprite fades, and calls LoadResource either at once or from a fade
 * callback. The completion handler in LoadResource assigns the texture to a per-renderer material
 * copy, then runs the closing fades and clears IsLoading when they end. OnDestroy destroys that
 * material copy.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Contracts.UI;
using QuaraVio.Contracts.AssetBundle;

namespace QuaraVio.NitroChimpWT
{
    public class ViewModelTextureBinding : Core.Binding.ViewModelPropertyBaseBinding
    {
        #region Fields
        IAssetBundleManager assetBundleManager;
        [SerializeField]
        string cachePath;
        /// <summary>
        /// Filled lazily by MaterialCache from Renderer.material, which in Unity gives this
        /// renderer its own material copy.
        /// </summary>
        Material materialCache;
        [SerializeField]
        Renderer objectRenderer;
        [SerializeField]
        [Range(0, 2)]
        float transitionEffectTime = 0.3f;
        [SerializeField]
        SpriteRoot spriteProgressTransition;
        [SerializeField]
        SpriteRoot spriteTransition;
        [SerializeField]
        bool useFadeTransition;
        [SerializeField]
        Core.Binding.ValueConverterBase valueConverter;
        #endregion
        #region Properties
        /// <summary>
        /// True while a bundle load and its fades are in progress. SetValue sets it, and the fade
        /// or load callbacks clear it.
        /// </summary>
        public virtual bool IsLoading { get; protected set; }
        public Material MaterialCache
        {
            get
            {
                if (objectRenderer != null && materialCache == null)
                {
                    materialCache = objectRenderer.material;
                }
                return materialCache;
            }
        }
        protected IAssetBundleManager AssetBundleManager
        {
            get
            {
                // The manager is resolved again whenever the cached one is missing or disposed, so
                // a replacement is picked up. The property returns null when nothing can be
                // resolved or the resolved manager is already disposed.
                if (assetBundleManager == null || (assetBundleManager != null && assetBundleManager.IsDisposed))
                {
                    if (Quavarel.CanResolve<IAssetBundleManager>())
                    {
                        assetBundleManager = Quavarel.Resolve<IAssetBundleManager>();
                        if (assetBundleManager != null && assetBundleManager.IsDisposed)
                        {
                            assetBundleManager = null;
                        }
                    }
                    else
                    {
                        assetBundleManager = null;
                    }
                }
                return assetBundleManager;
            }
        }
        protected override bool IsUpdateable
        {
            get
            {
                return objectRenderer != null;
            }
        }
        protected SpriteRoot SpriteProgressTransition
        {
            get
            {
                return spriteProgressTransition;
            }
            set
            {
                spriteProgressTransition = value;
            }
        }
        protected SpriteRoot SpriteTransition
        {
            get
            {
                return spriteTransition;
            }
            private set
            {
                spriteTransition = value;
            }
        }
        protected override IValueConverter ValueConverter
        {
            get
            {
                return valueConverter;
            }
        }
        #endregion
        #region Methods
        protected void LoadResource(string value)
        {

            // An empty path or a missing manager skips the load, leaving the texture and IsLoading
            // unchanged.
            if (AssetBundleManager != null && !string.IsNullOrEmpty(value))
            {

                AssetBundleManager
                    .LoadFromResourcePathAsync(
                    value.GetResourcesRelativePath(),
                    null,
                    null,
                     (instance, data) =>
                     {
                         // When the result is not a Texture or there is no material, the current
                         // texture stays in place, but the fades and the IsLoading reset below
                         // still run.
                         var texture = instance as Texture;
                         if (texture != null && MaterialCache != null)
                         {
                             MaterialCache.mainTexture = texture;
                         }

                         // These fades run in the opposite direction to the ones SetValue starts.
                         // IsLoading clears when the progress sprite's fade completes, or at once
                         // when there is no progress sprite.
                         if (objectRenderer && useFadeTransition && SpriteTransition)
                         {
                             FadeSpriteAlpha.Do(SpriteTransition, EZAnimation.ANIM_MODE.TO, Color.clear, Color.black, new EZAnimation.Interpolator(EZAnimation.linear), transitionEffectTime, 0.1f);

                             if (SpriteProgressTransition)
                             {
                                 FadeSpriteAlpha.Do(SpriteProgressTransition
                                                , EZAnimation.ANIM_MODE.TO
                                                , Color.black
                                                , Color.clear
                                                , new EZAnimation.Interpolator(EZAnimation.linear)
                                                , 0.1f
                                                , 0.1f
                                                , null
                                                , (o) =>
                                                {
                                                    IsLoading = false;
                                                });
                             }
                             else
                             {
                                 IsLoading = false;
                             }

                         }
                         else
                         {
                             IsLoading = false;
                         }
                     });
            }
        }
        protected override void OnDestroy()
        {
            // Materials created through Renderer.material are not freed along with the component,
            // so the copy is destroyed here.
            DestroyImmediate(materialCache);
            valueConverter = null;
            base.OnDestroy();
        }
        protected override void Reset()
        {
            // Fills objectRenderer from the same GameObject when the component is reset.
            objectRenderer = GetComponent<Renderer>();
        }

        protected override void SetValue(string value)
        {
            // IsLoading starts true only for bundle-absolute paths. The branches below, or the
            // load callbacks, set it back to false.
            IsLoading = AssetBundleIndexEntry.PathIsBundleAbsolutePath(value);


            if (!string.IsNullOrEmpty(value))
            {
                if (AssetBundleManager != null)
                {
                    // With fades enabled, the transition sprite changes at once (0 s duration and
                    // delay), and LoadResource runs from that fade's delegate rather than
                    // directly.
                    if (objectRenderer && useFadeTransition && SpriteTransition)
                    {
                        FadeSpriteAlpha.Do(SpriteTransition
                            , EZAnimation.ANIM_MODE.TO
                            , Color.black
                            , Color.clear
                            , new EZAnimation.Interpolator(EZAnimation.linear)
                            , 0.0f
                            , 0.0f
                            , (o) => LoadResource(value));

                        // Fades the progress sprite toward opaque black over 0.1 s while the load
                        // runs.
                        if (SpriteProgressTransition)
                        {
                            FadeSpriteAlpha.Do(SpriteProgressTransition
                                             , EZAnimation.ANIM_MODE.TO
                                             , Color.clear
                                             , Color.black
                                             , new EZAnimation.Interpolator(EZAnimation.linear)
                                             , 0.1f
                                             , 0.0f);
                        }

                    }
                    else
                    {
                        // Without fades the load starts immediately, and only the load's
                        // completion handler clears IsLoading.
                        LoadResource(value);
                    }
                }

            }
            else if (objectRenderer && useFadeTransition && SpriteTransition)
            {
                // An empty path leaves the material untouched but still plays the same closing
                // fades that LoadResource runs after a load.
                FadeSpriteAlpha.Do(SpriteTransition
                    , EZAnimation.ANIM_MODE.TO
                    , Color.clear
                    , Color.black
                    , new EZAnimation.Interpolator(EZAnimation.linear)
                    , transitionEffectTime
                    , 0.1f);

                if (SpriteProgressTransition)
                {
                    FadeSpriteAlpha.Do(SpriteProgressTransition
                                        , EZAnimation.ANIM_MODE.TO
                                        , Color.black
                                        , Color.clear
                                        , new EZAnimation.Interpolator(EZAnimation.linear)
                                        , 0.1f
                                        , 0.1f
                                        , null
                                        , (o) =>
                                        {
                                            IsLoading = false;
                                        });
                }
                else
                {
                    IsLoading = false;
                }
            }
            else
            {
                // An empty path with no fades configured leaves nothing to wait for.
                IsLoading = false;
            }
        }
        #endregion
    }
}
