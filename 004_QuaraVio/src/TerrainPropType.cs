/*
 * Keeps terrain props tidy in the editor by placing each one under root/Props/<type>. In edit
 * mode, Awake uses TrackTerrainController.Instance as the root, and any missing folders are
 * created. At runtime nothing is reparented.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TerrainPropType : MonoBehaviour 
{
	public enum TERRAIN_PROP_TYPE
	{
		Tree,
		Rock,
	}

	public TERRAIN_PROP_TYPE propType;
	
	void Awake() 
	{
        // In play mode this is skipped, so props created at runtime stay where they were spawned.
        if (!Application.isPlaying)
	    {
	        if (TrackTerrainController.Instance != null)
	        {
                PlacePropInHierarchy(TrackTerrainController.Instance.transform, propType);
	        }
	    }
    }

    public void PlacePropInHierarchy(Transform root, TERRAIN_PROP_TYPE type)
    {
        if (!Application.isPlaying)
        {

            // Find matches direct children by name only, so a folder named "Props" deeper in the
            // hierarchy is not reused.
            Transform TerrainPropsFolder = root.Find("Props");

            if (TerrainPropsFolder == null)
            {
                TerrainPropsFolder = new GameObject("Props").transform;
                TerrainPropsFolder.parent = root;
            }

            //is a prop
            TerrainPropType myType = GetComponent<TerrainPropType>();

            if (myType != null)
            {
                Transform parentFolder = null;

                // The enum name becomes the folder name; for example, Rock places the prop under
                // root/Props/Rock.
                string typeStr = type.ToString();

                parentFolder = TerrainPropsFolder.Find(typeStr);

                if (parentFolder == null)
                {
                    parentFolder = new GameObject(typeStr).transform;
                    parentFolder.parent = TerrainPropsFolder.transform;
                }

                // Parent is assigned only when it differs, so running this again on an already
                // placed prop changes nothing.
                if (transform.parent != parentFolder)
                {
                    transform.parent = parentFolder;
                }
            }
            else
            {
                //this is a folder

                if (transform.parent != TerrainPropsFolder)
                {
                    transform.parent = TerrainPropsFolder;
                }
            }
        }
    }
}
