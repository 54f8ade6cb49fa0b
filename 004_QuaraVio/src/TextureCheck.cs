/*
 * Pressing L copies the computer character pictures into textureList, which makes them visible in
 * the inspector. The pictures come from a level loader cache that is resolved lazily through C2gs
 * and then cached.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Interfaces;

public class TextureCheck : MonoBehaviour {

  public Texture[] textureList = new Texture[3];
  ILevelLoaderCache levelLoaderCache;

  ISocial social;

  public int Index
  {
    private get;
    set;
  }

  public ILevelLoaderCache LevelLoaderCache
  {
    get
    {
      // The cache is looked up only while it is unset, and only if C2gs can resolve it.
      if (levelLoaderCache == null)
      if (C2gs.CanResolve<ILevelLoaderCache>())
        levelLoaderCache = C2gs.Resolve<ILevelLoaderCache>();
      return levelLoaderCache;
    }
  }

	// Use this for initialization
	void Start () 
  {
	}

	// Update is called once per frame
	void Update () 
  {
    if (Input.GetKeyDown(KeyCode.L))
    {
      // The loop runs to the cache's array length, so that array must hold no more than the three
      // slots allocated in textureList.
      for (int i = 0; i < LevelLoaderCache.ComputerCharacterPicture.Length; i++)
      {
        textureList[i] = LevelLoaderCache.ComputerCharacterPicture[i];
      }
    }
  }
}
