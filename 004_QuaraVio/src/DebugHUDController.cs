/*
 * Shows or hides a debug HUD root object and tracks whether it is shown; the most recently awoken
 * controller becomes the static Instance, and any controller's destruction clears it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = System.Object;

public class DebugHUDController : MonoBehaviour
{
    private static DebugHUDController instance;
    public static DebugHUDController Instance { get { return instance; } }

    private bool active = false;
    public bool Active { get { return active; } }

    public GameObject root;

    public bool activeOnAwake = false;

    void Awake()
    {
        instance = this;

        // Debug builds always start with the HUD shown; other builds follow activeOnAwake.
        if(Debug.isDebugBuild)
        { 
            ToggleDebugHUD (true);
        }
        else
        {
            ToggleDebugHUD (activeOnAwake);
        }
        
    }
    
    void OnDestroy()
    {
        instance = null;
    }

    public void ToggleDebugHUD(bool state)
    {
        active = state;
        root.SetActive (state);
    }
}
