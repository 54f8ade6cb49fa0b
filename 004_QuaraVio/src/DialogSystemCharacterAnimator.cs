using UnityEngine;
using QuaraVio.NitroChimpWTCore.Model;
/// <summary>
/// Handles animations for characters in dialog UI
/// </summary>
public class DialogSystemCharacterAnimator : MonoBehaviour {
  /// <summary>
  /// Name of animation trigger
  /// </summary>
  private const string IDLE_TRIGGER_NAME = "IdleTrigger";
  /// <summary>
  /// Name of animation param when's triggered
  /// </summary>
  private const string IDLE_VALUE_PARAM = "IdleValue";
  /// <summary>
  /// Name of idle animation param
  /// </summary>
  private const string IS_IDLE_PARAM = "IsIdle";
  /// <summary>
  /// Cache of idle trigiger hash code
  /// </summary>
  private int idleTriggerHash = 0;
  /// <summary>
  /// Cache of idle value hash code
  /// </summary>
  private int idleValueHash = 0;
  /// <summary>
  /// Cache of is idle value
  /// </summary>
  private int isIdleHash = 0;
  /// <summary>
  /// Cache of character this animator controls
  /// </summary>
  private Character characterComponent;

  /// <summary>
  /// Returns cache of character this animator controls
  /// </summary>
	public Character CharacterComponent
	{
		get
		{
			if (characterComponent == null)
			{
				characterComponent = this.GetComponent<Character>();
			}
			return characterComponent;
		}
	}

  /// <summary>
  /// Returns or sets the Is Idle param value
  /// </summary>
  protected bool IsIdleAnimation
  {
    get
    {
      // Zero is used as the "not yet hashed" marker; a parameter name whose hash were zero would
      // simply be rehashed on every access.
      if (isIdleHash == 0)
      {
        isIdleHash = Animator.StringToHash(IS_IDLE_PARAM);
      }
      // IsIdleTrigger and IdleValue below use the same pattern; all of them assume the Character
      // component and its AnimationController exist on this object.
      return CharacterComponent.AnimationController.GetBool(isIdleHash);
    }
    set
    {
      if (isIdleHash == 0)
      {
        isIdleHash = Animator.StringToHash(IS_IDLE_PARAM);
      }
      CharacterComponent.AnimationController.SetBool(isIdleHash, value);
    }
  }

  /// <summary>
  /// Returns Idle Animation Trigger
  /// </summary>
  protected bool IsIdleTrigger
  {
    get
    {
      if (idleTriggerHash == 0)
      {
        idleTriggerHash = Animator.StringToHash(IDLE_TRIGGER_NAME);
      }
      return CharacterComponent.AnimationController.GetBool(idleTriggerHash);
    }
    set
    {
      if (idleTriggerHash == 0)
      {
        idleTriggerHash = Animator.StringToHash(IDLE_TRIGGER_NAME);
      }
      CharacterComponent.AnimationController.SetBool(idleTriggerHash, value);
    }
  }
  protected float IdleValue
  {
    get
    {
      if (idleValueHash == 0)
      {
        idleValueHash = Animator.StringToHash(IDLE_VALUE_PARAM);
      }
      return CharacterComponent.AnimationController.GetFloat(idleValueHash);
    }
    set
    {
      if (idleValueHash == 0)
      {
        idleValueHash = Animator.StringToHash(IDLE_VALUE_PARAM);
      }
      CharacterComponent.AnimationController.SetFloat(idleValueHash, value);
    }
  }

  /// <summary>
  /// Sets Is Idle to true and fires idle trigger
  /// </summary>
  void Awake()
  {
    // The character starts in idle with the idle blend value at 0.
    IsIdleAnimation = true;
    IsIdleTrigger = true;
    IdleValue = 0;
  }

  /// <summary>
  /// Sets given animation
  /// </summary>
  /// <param name="animationState">Animation name in the animator state machine</param>
  public void SetAnimation(string animationState)
  {
    int stateHash = Animator.StringToHash(animationState);
    // Any non-zero hash is played; a name whose hash is zero is silently ignored.
    if (stateHash != 0)
    {
      CharacterComponent.AnimationController.CrossFade(stateHash, 0.1f);
    }
  }

  /// <summary>
  /// Callback from animator about idle move complete
  /// </summary>
  /// <param name="trickId">Trick index</param>
  private void NotifyIdleMoveComplete(int trickId)
  {
    // The trickId argument is ignored; the idle trigger is re-armed after every idle move.
    IsIdleTrigger = true;
  }
}
