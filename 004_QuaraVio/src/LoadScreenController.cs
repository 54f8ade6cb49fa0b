/*
 * Drives the loading screen through a PlayMaker state machine and a swappable sequence prefab.
 * OpenLoadscreen picks a sequence by key, falling back to a default path, and instantiates it
 * under a pivot. It then enables the machine and sends it "OpenLoadscreen". The other public steps
 * forward start, dismiss and destroy to the loaded sequence, which reports completion back to the
 * same machine by event name. CloseLoadscreen sends "LoadComplete". Sequences reach the controller
 * through the static Instance set in Awake.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LoadScreenInfo
{
    public string name;
    public string imageURL;
    public string titleKey;
    public string captionKey;
    public string localizationSheet;
}

[System.Serializable]
public class InfoLoadScreenUI
{
    public GameObject root;
    public RawImage infoLoadscreen;
    public TextMeshProUGUI infoTitle;
    public TextMeshProUGUI infoCaption;
}

[System.Serializable]
public class LoadScreenSequenceInfo
{
    public string path;
    public string key = "SequenceKey";
}

public class LoadScreenController : MonoBehaviour
{
    /// <summary>
    /// Set by whichever controller ran Awake most recently, and cleared in OnDestroy.
    /// </summary>
    private static LoadScreenController instance;

    public string defaultSequencePath;
    public LoadScreenSequenceInfo[] loadscreenSequences;

    public LoadScreenInfo[] howToPlayLoadScreens;

    public InfoLoadScreenUI infoLoadscreenUI;
    public GameObject defaultLoadscreeen;

    public Transform loadScreenSequencePivot;

    public delegate void LoadscreenFadeInComplete();
    public static LoadscreenFadeInComplete onLoadscreenFadeInComplete;
    public delegate void LoadscreenFadeOutComplete();
    public static LoadscreenFadeOutComplete onLoadscreenFadeOutComplete;

    private LoadScreenSequence currentSequence;

    private Dictionary<string, LoadScreenSequenceInfo> sequenceListDictionary;

    public GameObject root;
    public PlayMakerFSM mainFSM;

    private bool isLoading = false;

    public static LoadScreenController Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;

        // Keys must be unique and non-null. Dictionary.Add throws on a duplicate or null key,
        // which aborts the rest of Awake and leaves root active and the machine enabled.
        sequenceListDictionary = new Dictionary<string, LoadScreenSequenceInfo>(loadscreenSequences.Length);

        for (int i = 0; i < loadscreenSequences.Length; i++)
        {
            sequenceListDictionary.Add(loadscreenSequences[i].key, loadscreenSequences[i]);
        }

        // The screen starts hidden with the machine disabled; OpenLoadscreen enables the machine.
        root.SetActive(false);
        mainFSM.enabled = false;
    }

    void OnDestroy()
    {
        instance = null;
    }

    public bool IsLoading
    {
        get
        {
            return isLoading;
        }
    }

    public void OpenLoadscreen(string sequenceKey = null)
    {
        // Requests are ignored while a load is running. InitLoadscreenSequence sets isLoading, and
        // only CloseLoadscreen clears it.
        if (!isLoading)
        {
            InitLoadscreenSequence(sequenceKey);
            mainFSM.enabled = true;
            mainFSM.SendEvent("OpenLoadscreen");
        }
    }

    public void CloseLoadscreen()
    {
        // The flag is cleared before the event, so a new OpenLoadscreen is accepted straight away.
        isLoading = false;
        mainFSM.SendEvent("LoadComplete");
    }

    public void SendLoadScreenFadeInCompleteEvent()
    {
        if (onLoadscreenFadeInComplete != null)
        {
            onLoadscreenFadeInComplete();
        }
    }

    public void SendLoadScreenFadeOutCompleteEvent()
    {
        if (onLoadscreenFadeOutComplete != null)
        {
            onLoadscreenFadeOutComplete();
        }
    }

    public void InitLoadscreenSequence(string sequenceKey = null)
    {
        isLoading = true;
        // A null or unlisted key falls back to defaultSequencePath. For example, a key missing
        // from loadscreenSequences loads the default sequence.
        if (sequenceKey == null || !sequenceListDictionary.ContainsKey(sequenceKey))
        {
            currentSequence = LoadSequence(defaultSequencePath);
        }
        else
        {
            currentSequence = LoadSequence(sequenceListDictionary[sequenceKey].path);
        }
    }

    private LoadScreenSequence LoadSequence(string path)
    {
        // Resources.Load returns null for a missing path. This method then returns null, and the
        // Start and Dismiss methods below send the completion events themselves so the machine can
        // carry on.
        LoadScreenSequence prefab = Resources.Load<LoadScreenSequence>(path);
        LoadScreenSequence returnSequence = null;
        if (prefab != null)
        {
            GameObject sequenceGO = GameObject.Instantiate(prefab.gameObject) as GameObject;
            returnSequence = sequenceGO.GetComponent<LoadScreenSequence>();
            if (returnSequence != null)
            {
                // Passing false keeps the prefab's local transform values, so its layout is placed
                // relative to the pivot.
                returnSequence.transform.SetParent(loadScreenSequencePivot, false);
            }
            else
            {
                Debug.LogError("Loaded loadscreen sequence missing LoadScreenSequence component");
            }
        }

        return returnSequence;
    }

    public void StartLoadscreenSequence()
    {
        // With no loaded sequence, an error is logged and completion is reported at once.
        if (currentSequence != null)
        {
            currentSequence.StartLoadScreenSequence();
        }
        else
        {
            Debug.LogError("Current loadscreen sequence is null");
            mainFSM.SendEvent("LoadScreenSequenceComplete");
        }
    }

    public void DismissLoadscreenSequence()
    {
        if (currentSequence != null)
        {
            currentSequence.DismissLoadScreenSequence();
        }
        else
        {
            Debug.LogError("Current loadscreen sequence is null");
            mainFSM.SendEvent("LoadScreenSequenceDismissComplete");
        }
    }

    public void DestroyLoadedSequence()
    {
        if (currentSequence != null)
        {
            Destroy(currentSequence.gameObject);
        }
    }
}
