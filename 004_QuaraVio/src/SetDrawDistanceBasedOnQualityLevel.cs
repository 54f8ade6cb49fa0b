/*
 * Sets a camera's far clip plane from a per-quality-level distance. Awake applies the current
 * level, SetDrawDistance can be called again later, and Reset fills in the camera from the same
 * object.
 */
using UnityEngine;

public class SetDrawDistanceBasedOnQualityLevel: MonoBehaviour
{
	private static SetDrawDistanceBasedOnQualityLevel instance;
	public static SetDrawDistanceBasedOnQualityLevel Instance
	{
		get
		{
			return instance;
		}
	}

	public Camera camera;
	public float distanceFastest = 300;
	public float distanceFast = 300;
	public float distanceSimple = 350;
	public float distanceGood = 400;
	public float distanceBeautifull = 800;
	public float distanceFantastic = 1000;

	void Awake()
	{
		instance = this;
		// The quality index is cast straight to QualityLevels, so the enum's numeric values must
		// follow the project's quality level order.
		this.SetDrawDistance((QualityLevels)QualitySettings.GetQualityLevel());
	}

	void OnDestroy()
	{
		instance = null;
	}


	void Reset()
	{
		if (camera == null)
		{
			camera = this.GetComponent<Camera>();
		}
	}

	public void SetDrawDistance(QualityLevels qualityLevel)
	{
		if (camera != null)
		{
			// A level with no case leaves the clip plane unchanged, and a null camera makes the
			// call a no-op.
			switch(qualityLevel)
			{
			case QualityLevels.FASTEST:
				camera.farClipPlane = this.distanceFastest;
				break;
			case QualityLevels.FAST:
				camera.farClipPlane = this.distanceFast;
				break;
			case QualityLevels.SIMPLE:
				camera.farClipPlane = this.distanceSimple;
				break;
			case QualityLevels.GOOD:
				camera.farClipPlane = this.distanceGood;
				break;
			case QualityLevels.BEAUTIFULL:
				camera.farClipPlane = this.distanceBeautifull;
				break;
			case QualityLevels.FANTASTIC:
				camera.farClipPlane = this.distanceFantastic;
				break;
			}
		}
	}
}
