/*
 * Serializable pairing of a name with a cinema actor asset.
 */
using System;
using UnityEngine;

[Serializable]
public class CinemaActor
{
    public string              name;
    public CinemaActorAsset    cinemaActorAsset;
}
