/*
 * Holds a map path's renderer, its enabled and disabled materials and animation settings, plus a
 * reference to the MapPointFx that owns it. Starting the path animation records the start time,
 * puts a fresh copy of the disabled material on the renderer and raises ShowAnimationPath. The
 * flag, start time and duration are only exposed through properties here.
 */
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
	/// <summary>
	/// MapPathFx
	/// </summary>
	[System.Serializable]
	public class MapPathFx 
	{
        MapPointFx pointFXOwner;
        public MapPointFx PointFXOwner
        {
            get
            {
                return pointFXOwner;
            }
            set
            {
                pointFXOwner = value;
            }
        }

		Material pathTempMaterial;
		public Material PathTempMaterial
		{
			get
			{
				return pathTempMaterial;
			}

			set
			{
				pathTempMaterial = value;
			}
		}

		[SerializeField] Material pathEnabledMaterial;

		public Material PathEnabledMaterial
		{
			get
			{
				return pathEnabledMaterial;
			}
			set
			{
				pathEnabledMaterial = value;
			}
		}

		[SerializeField] Material pathDisabledMaterial;

		public Material PathDisabledMaterial
		{
			get
			{
				return pathDisabledMaterial;
			}
			set
			{
				pathDisabledMaterial = value;
			}
		}

		[SerializeField] Renderer pathRenderer;

		public Renderer PathRenderer
		{
			get
			{
				return pathRenderer;
			}
			set
			{
				pathRenderer = value;
			}
		}

		bool showAnimationPath = false;

		public bool ShowAnimationPath
		{
			get
			{
				return showAnimationPath;
			}
			set
			{
				showAnimationPath = value;
			}
		}

		float timePointSuccess;

		public float TimePointSuccess
		{
			get
			{
				return timePointSuccess;
			}

			set
			{
                timePointSuccess = value;
			}
		}
		/// <summary>
		/// Defaults to 0.9 and is serialized, so the inspector can change it.
		/// </summary>
		[SerializeField]
		float timePathAnimation = 0.9f;

        public float TimePathAnimation
        {
            get
            {
                return timePathAnimation;
            }

            set
            {
                timePathAnimation = value;
            }
        }

		/// <summary>
		/// Does nothing when no renderer is set, so the flag, start time and materials stay
		/// unchanged.
		/// </summary>
		public void StartPathAnimationMapFx()
		{
			if (PathRenderer != null)
			{
				TimePointSuccess = Time.time;

                // Copying the disabled material gives this renderer its own instance, so later
                // changes to it leave the shared asset untouched.
                pathTempMaterial = new Material(pathDisabledMaterial);
				PathRenderer.material = pathTempMaterial;
				ShowAnimationPath = true;
			}
		}
    }
}
