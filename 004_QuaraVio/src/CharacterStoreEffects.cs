/*
 * Runs the purchase celebration in the character store. A PlayMaker FSM calls the public methods
 * to move and scale the character render, fade a dark backdrop, and play particles, sounds and a
 * cheer animation. iTween completion callbacks send events back to the FSM so it can move to its
 * next state. Purchases in the Currency category start nothing, and the position captured at
 * purchase time is where the render returns afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.Store.StoreEntities;
using QuaraVio.NitroChimpWT.Adapters.Store;

public class CharacterStoreEffects : MonoBehaviour
{
    public PlayMakerFSM effectsFSM;
    public RawImage characterRenderImage;
    public RawImage darkBGImage;
    public Camera UICamera;
    public ParticleSystem equipedParticleEffect;
    public AudioManager audioManager;

    private Transform characterRenderImageTransform;
    private Vector3 characterImageStartPosition;

    private StoreViewModel storeViewModel;
    private QuaraVio.NitroChimpWT.MapAvatarController mapAvatarControllerInstance;

    /// <summary>
    /// Resolved from C2gs on first use and cached once found; it stays null while C2gs cannot
    /// resolve it, so EquipPurchasedItem needs it registered.
    /// </summary>
    public StoreViewModel StoreViewModel
    {
        get
        {
            if (storeViewModel == null && C2gs.CanResolve<StoreViewModel>())
            {
                storeViewModel = C2gs.Resolve<StoreViewModel>();
            }

            return storeViewModel;
        }
    }

    /// <summary>
    /// Uses the same lazy C2gs lookup as StoreViewModel and serves only the cheer animation.
    /// </summary>
    public QuaraVio.NitroChimpWT.MapAvatarController MapAvatarControllerInstance
    {
        get
        {
            if (mapAvatarControllerInstance == null && C2gs.CanResolve<QuaraVio.NitroChimpWT.MapAvatarController>())
            {
                mapAvatarControllerInstance = C2gs.Resolve<QuaraVio.NitroChimpWT.MapAvatarController>();
            }

            return mapAvatarControllerInstance;
        }
    }

    void Start()
    {
        // Prepares iTween on the render object and records its world position as the first return
        // point for StartCharacterImageTransitionToOriginal.
        iTween.Init(characterRenderImage.gameObject);
        characterRenderImageTransform = characterRenderImage.GetComponent<Transform>();
        characterImageStartPosition = characterRenderImageTransform.position;
        C2gs.Log("-->> Image position " + characterRenderImageTransform.position);
    }

    void ItemPurchased(StoreItem item)
    {
        if (item.ItemCategory != (int)StoreCategory.Currency)
        {
            // Recaptures the position at purchase time so the render later returns to where it
            // was, then hands control to the FSM.
            characterImageStartPosition = characterRenderImageTransform.position;
            effectsFSM.SendEvent("ItemPurchased");

        }

    }

    public void DismissEffects()
    {
        effectsFSM.SendEvent("ScreenTaped");
    }

    public void StartCharacterImageTransitionToCenter()
    {

        Vector3 destination = characterRenderImageTransform.position;

        // The viewport centre (0.5, 0.5) is converted to world space, with the image's current
        // world z passed to the camera as the depth.
        destination = UICamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, characterRenderImageTransform.position.z));

        // Moving to the centre takes two seconds, and the return trip takes one.
        TweenCharacterRender(destination, 2.0f, false);

    }

    public void StartCharacterImageTransitionToOriginal()
    {
        TweenCharacterRender(characterImageStartPosition, 1.0f, false);
    }

    public void TweenCharacterRender(Vector3 destination, float time, bool local)
    {
        // Because the time scale is ignored, the move runs while the game is paused. Both
        // directions report completion as CharacterTweenToCenterComplete, so the FSM gets that
        // event after the return trip too.
        iTween.MoveTo(characterRenderImage.gameObject, iTween.Hash(
            "position", destination,
            "time", time,
            "islocal", local,
            "ignoretimescale", true,
            "oncomplete", "CharacterTweenToCenterComplete",
            "oncompletetarget", gameObject));
    }

    public void ScaleCharacterRender(Vector3 targetScale, float time)
    {
        // Spring easing overshoots the target scale before settling, and completion reaches the
        // FSM as CharacterScaleComplete.
        iTween.ScaleTo(characterRenderImage.gameObject,
                            iTween.Hash("scale", targetScale,
                            "easetype", "spring",
                            "time", time,
                            "ignoretimescale", true,
                            "oncomplete", "CharacterScaleComplete",
                            "oncompletetarget", gameObject));
    }

    void CharacterTweenToCenterComplete()
    {
        effectsFSM.SendEvent("CharacterTweenToCenterComplete");
    }

    void CharacterScaleComplete()
    {
        effectsFSM.SendEvent("CharacterScaleComplete");
    }

    public void StartBackgourndFadeIn()
    {
        // iTween interpolates the colour from transparent black to opaque black over one second
        // and passes each step to BackgroundTintUpdate. No ignoretimescale key is given here,
        // unlike the render tweens.
        iTween.ValueTo(this.gameObject,
                       iTween.Hash("from", new Color(0, 0, 0, 0),
                                   "to", new Color(0, 0, 0, 1),
                                   "time", 1,
                                   "onupdate", "BackgroundTintUpdate",
                                   "onupdatetarget", gameObject)
                      );
    }

    public void StartBackgourndFadeOut()
    {
        // Mirrors the fade-in, going from opaque back to transparent black.
        iTween.ValueTo(this.gameObject,
                               iTween.Hash("from", new Color(0, 0, 0, 1),
                                           "to", new Color(0, 0, 0, 0),
                                           "time", 1,
                                           "onupdate", "BackgroundTintUpdate",
                                           "onupdatetarget", gameObject)
                              );
    }

    void BackgroundTintUpdate(Color color)
    {
        darkBGImage.color = color;
    }

    public void StartEquipedParticleEffect()
    {
        // Stopping first makes the effect restart from the beginning even while it is still
        // playing.
        equipedParticleEffect.Stop();
        equipedParticleEffect.Play();
    }

    public void EquipPurchasedItem()
    {
        // Requires the view model to be resolvable through C2gs.
        StoreViewModel.EquipLastPurchasedItem();
    }

    public void PlaySound(string clipName)
    {
        audioManager.Play(clipName);
    }

    public void StopSound(string clipName)
    {
        audioManager.Stop(clipName);
    }

    public void PlayPurchaseCompletedCharacterAmation()
    {
        // Requires the map avatar controller to be resolvable through C2gs.
        MapAvatarControllerInstance.PlayCheerAnimation();
    }


}
