/*
 * At startup, reads a vehicles JSON file from a fixed local path and deserialises it with fastJSON
 * into a list of MotorcyleBaseDefinition. Any parse exception is rethrown.
 */
using UnityEngine;
using fastJSON;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using System.IO;
using System;

/// <summary>
/// Fast json test behavior.
/// </summary>
public class FastJsonTestBehavior : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        String path = @"C:\Proyectos\NitroWT_PSCM\Assets\GameAssets\Tests\Misc\vehicles.json";

        Debug.Log(path);
       
        // This read sits outside the try block; a missing file throws straight out of Start.
        string content = File.ReadAllText(path);

        try
        {
            var outVehicles = JSON.Instance.ToObject(content, typeof(System.Collections.Generic.List<MotorcyleBaseDefinition>), new JSONParameters()) as System.Collections.Generic.List<MotorcyleBaseDefinition>;
        }
        catch (System.Exception)
        {
            
            // A bare throw rethrows the original exception with its stack trace intact.
            throw;
        }
    }
}
