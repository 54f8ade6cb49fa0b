/*
 * Base for a single goal. Subclasses override Evaluate to report completion and Initialize to set
 * up when StartMission runs. UpdateMission evaluates the mission and, on success, sends
 * "MissionComplete" to the components on the same GameObject. Progress is shown against amount,
 * either as a clamped fraction or as an "n/amount" string.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using UnityEngine;

public class Mission : BaseBehaviour {

    public string name;
    public string id;
    [SerializeField]
    private string androidId;
    private Texture icon;
    public string iconPath;
    public string description;
    public bool localized;
    public string localizationSheet;
    public int amount;
    public MissionReward reward;
    [SerializeField]
    private float progress;
    public bool destroyOnComplete = true;

    public float Progress
    {
        get {
            return progress;
        }
        set {
            progress = value;
        }
    }

    public virtual float ProgressPercentage {
        get {
            // Example: Progress 3 with amount 5 gives 0.6; values beyond amount clamp to 1.
            return Mathf.Clamp01( Progress / amount );
        }
    }

    public virtual string ProgressString {
        get {
            // The cast truncates, so Progress 3.7 with amount 5 shows "3/5".
            return (int) Progress + "/" + amount;
        }
    }

    public bool IsComplete {
        get {
            return Evaluate();
        }
    }

    public Texture Icon {
        get {
            if(icon == null){
            	icon = Resources.Load<Texture>(iconPath);            	
            }
            return icon;
        }
    }

    public virtual string ID
    {
        get
        {
            // Uses the serialized androidId, and falls back to id when androidId is empty or null.
            var id = androidId;
            if (string.IsNullOrEmpty(id)) {
                id = this.id;
            }
            return id;
        }
    }

    protected virtual bool Evaluate() {
        return false;
    }

    protected virtual void Initialize()
    {
    }

    protected override void Start() {
        if (localized) {
            name = Language.Get(id + "_NAME", localizationSheet);
            description = Language.Get(id + "_DESC", localizationSheet);
        }
    }

    public void StartMission() {
        SendMessage("MissionStarted", SendMessageOptions.DontRequireReceiver);
        Initialize();
    }

    public bool UpdateMission() {
        var result = Evaluate();

        // Sent on every call that evaluates true, not only the first.
        if (result) SendMessage("MissionComplete", SendMessageOptions.DontRequireReceiver);

        return result;
    }
}
