/*
 * Splits one clone-along-spline loft into a chain of child lofts, each covering a fixed distance
 * of the path, and keeps their settings in step with the parent object.
 * MultiLoftController.CreateLofts destroys the previous child lofts and control loft, can create a
 * new control loft, then has the layer components on the same GameObject build their segments;
 * each segment comes from CreateLoft, which registers it in Lofts. UpdateSubLofts then pushes
 * controller-wide settings to every registered loft. MultiLoftLayerCloneSpline.UpdateSubLayers
 * pushes layer settings to the control layer and to each segment layer, then raises
 * onMultiLoftUpdate. Segment start and Length values are fractions of the whole path length.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Per-layer data shared by multi-loft layers; the base UpdateSubLayers does nothing, so subclasses
/// decide how settings reach their segments.
/// </summary>
public class MultiLoftLayerBase : MonoBehaviour
{
	public string LayerName = "No-name";
	public Vector3[] loftverts;
	public Vector2[] loftuvs;
	public Vector3[] loftnormals;
	public Color[] loftcols;
	public int[] lofttris;
	public Material material;
	public bool LayerEnabled = true;
	public Color paramcol = Color.white;
	public MegaShape layerPath;
	public MegaShape layerSection;
	public int linked = -1;
	public bool Lock = false;
	public MegaFrameMethod frameMethod;

	public string pathName = string.Empty;
	public string sectionName = string.Empty;

	public bool optimize;
	public Vector3[] optverts;
	public Vector2[] optuvs;
	public Vector3[] optnormals;
	public Color[] optcols;
	public int[] opttris;

	public float maxdeviation = 5.0f;
	/// <summary>
	/// Path distance each segment covers; CreateSubLayers divides the used curve length by it, so
	/// it must be positive.
	/// </summary>
	public float segmentDistance = 300;

	public virtual void UpdateSubLayers()
	{
	}
}

/// <summary>
/// Serializable pair of start and end values, both set by the constructor.
/// </summary>
[Serializable]
public class MultiLoftGap
{
	public float start;
	public float end;

	public MultiLoftGap(float segStart, float segEnd)
	{
		start = segStart;
		end = segEnd;
	}
}

/// <summary>
/// Master layer whose fields are template values copied onto the control layer and onto each
/// per-segment MegaLoftLayerCloneSpline.
/// </summary>
public class MultiLoftLayerCloneSpline : MultiLoftLayerBase
{
	public GameObject startObj;		// Start Obj
	public GameObject mainObj;		// Main path repeat Obj
	public GameObject endObj;			// End Obj

	public Mesh cloneMesh;

	// Clone on spline
	public float start = 0.0f;
	public float StartGap = 0.0f;
	public float EndGap = 0.0f;
	public float Gap = 0.0f;
	/// <summary>
	/// Fraction of the path this layer covers; CreateSubLayers multiplies the full curve length by
	/// it.
	/// </summary>
	public float Length;

	public MegaAxis axis;
	public AnimationCurve ScaleCrv = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
	public bool showstartparams = true;
	public bool showmainparams = true;
	public bool showendparams = true;
	public bool StartEnabled = true;
	public bool MainEnabled = true;
	public bool EndEnabled = true;
	public Vector3 StartScale = Vector3.one;
	public Vector3 MainScale = Vector3.one;
	public Vector3 EndScale = Vector3.one;
	public float GlobalScale = 1.0f;
	public float RemoveDof = 1.0f;

	public float twist = 0.0f;
	public float damage = 0.0f;

	public int starttris = 0;
	public int maintris = 0;
	public int endtris = 0;

	public int repeat = 1;
	public float tangent = 0.1f;
	public Vector3 rot = Vector3.zero;

	public List<Material> mats = new List<Material>();
	public bool useTwist = false;
	public AnimationCurve twistCrv = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
	public int curve = 0;

	public Vector3 StartOff = Vector3.zero;
	public Vector3 MainOff = Vector3.zero;
	public Vector3 EndOff = Vector3.zero;

	public Vector3 Offset = Vector3.zero;

	public Vector3 rotPath = Vector3.zero;
	public Vector3 offPath = Vector3.zero;
	public Vector3 sclPath = Vector3.one;

	public bool snap;

	List<MegaLoftTris> startlofttris = new List<MegaLoftTris>();
	List<MegaLoftTris> mainlofttris = new List<MegaLoftTris>();
	List<MegaLoftTris> endlofttris = new List<MegaLoftTris>();

	private Vector3[] sverts;
	private Vector2[] suvs;

	private Vector3[] mverts;
	private Vector2[] muvs;

	private Vector3[] everts;
	private Vector2[] euvs;

	private Matrix4x4 meshtm;
	private Matrix4x4 pathtm;
	private Matrix4x4 tm;
	private Matrix4x4 mat;

	private Quaternion meshrot;
	private Quaternion tw;

	private Matrix4x4 wtm;

	private Material[] startMats;
	private Material[] mainMats;
	private Material[] endMats;

	private Bounds startBounds;
	private Bounds mainBounds;
	private Bounds endBounds;

	/// <summary>
	/// Path distance covered by this layer, recomputed from layerPath whenever segments are created
	/// or updated.
	/// </summary>
	[SerializeField]
	private float curveLength;
	private float percentageIncrement;
	[SerializeField]
	private int segmentCount;
	[SerializeField]
	private MultiLoftController multiLoftController;
	[SerializeField]
	private MegaLoftLayerCloneSpline controlLayer;
	[SerializeField]
	private List<MegaLoftLayerCloneSpline> subLayers;

	public delegate void MultiLoftUpdatedDelegate();
	/// <summary>
	/// Raised at the end of UpdateSubLayers, after every segment has received its settings.
	/// </summary>
	public MultiLoftUpdatedDelegate onMultiLoftUpdate;

	/// <summary>
	/// Does no work and always reports success.
	/// </summary>
	public bool PrepareLoft()
	{
		return true;
	}

	public List<MegaLoftLayerCloneSpline> SubLayers
	{
		get { return subLayers; }
		set { subLayers = value; }
	}

	/// <summary>
	/// Finds the controller on this GameObject the first time it is needed and caches it in the
	/// serialized field.
	/// </summary>
	public MultiLoftController MultiLoftControllerInstance
	{
		get
		{
			if (multiLoftController == null)
			{
				multiLoftController = GetComponent<MultiLoftController>();
			}
			return multiLoftController;
		}
	}

	/// <summary>
	/// Stays null while the controller has no control loft; otherwise reuses the clone layer
	/// already on that loft or adds one.
	/// </summary>
	public MegaLoftLayerCloneSpline ControlLayer
	{
		get
		{
			if (controlLayer == null && MultiLoftControllerInstance.ControlLoft != null)
			{
				controlLayer = MultiLoftControllerInstance.ControlLoft.gameObject.GetComponent<MegaLoftLayerCloneSpline>();

				if (controlLayer == null)
				{
					controlLayer = MultiLoftControllerInstance.ControlLoft.gameObject.AddComponent<MegaLoftLayerCloneSpline>();
				}
			}
			return controlLayer;
		}
	}

	/// <summary>
	/// Worked example: curve length 1000, Length 1, segmentDistance 300 gives 4 segments and an
	/// increment of 0.3, so starts are start+0, 0.3, 0.6, 0.9 and lengths 0.3, 0.3, 0.3 and
	/// 1-0.9=0.1. The last segment takes the remainder so the lengths sum to Length. A Length of 0
	/// gives no segments.
	/// </summary>
	public void CreateSubLayers()
	{
		curveLength = layerPath.GetCurveLength(0) * Length;
		segmentCount = Mathf.CeilToInt(curveLength / segmentDistance);
		SubLayers = new List<MegaLoftLayerCloneSpline>(segmentCount);
		// The increment is measured against the full curve, not curveLength, so it stays a
		// fraction of the whole path like start and Length.
		percentageIncrement = segmentDistance / layerPath.GetCurveLength(0);

		for (int i = 0; i < segmentCount; i++)
		{
			// The loft is parented under this transform and added to the controller's Lofts list,
			// so UpdateSubLofts configures it too.
			MegaShapeLoft newSegment = MultiLoftControllerInstance.CreateLoft(LayerName + i, transform);
			MegaLoftLayerCloneSpline newSegmentLayer = newSegment.gameObject.AddComponent<MegaLoftLayerCloneSpline>();

			newSegmentLayer.start = start + i * percentageIncrement;
			if (i == segmentCount - 1)
			{
				newSegmentLayer.Length = Length - i * percentageIncrement;
			}
			else
			{
				newSegmentLayer.Length = percentageIncrement;
			}
			SubLayers.Add(newSegmentLayer);
		}

		// Called at once so the new segments receive material, path and piece settings before
		// anything else reads them.
		UpdateSubLayers();
	}

	/// <summary>
	/// Re-splits start and Length over the existing segments with the current segmentDistance,
	/// using the same rule as CreateSubLayers; it creates or removes no segments, so the count
	/// stays as before.
	/// </summary>
	[ContextMenu("Reset segments")]
	private void ResetSegments()
	{
		curveLength = layerPath.GetCurveLength(0) * Length;
		float pInc = segmentDistance / layerPath.GetCurveLength(0);

		for (int i = 0; i < SubLayers.Count; i++)
		{
			SubLayers[i].start = start + i * pInc;
			if (i == SubLayers.Count - 1)
			{
				SubLayers[i].Length = Length - i * pInc;
			}
			else
			{
				SubLayers[i].Length = pInc;
			}
		}
	}

	/// <summary>
	/// The control layer receives the full set, including start and Length, so it spans the whole
	/// layer. Segments receive everything except start and Length, which keep the split set by
	/// CreateSubLayers or ResetSegments.
	/// </summary>
	public override void UpdateSubLayers()
	{
		base.UpdateSubLayers();
		curveLength = layerPath.GetCurveLength(0) * Length;
		float percentage = layerPath.GetCurveLength(0) / segmentDistance;

		if (ControlLayer != null)
		{
			// Mirrors this component's own enabled state onto the control layer.
			ControlLayer.enabled = enabled;
			ControlLayer.paramcol = paramcol;
			ControlLayer.Lock = Lock;

			// Expects a MeshRenderer on the control loft; CreateLoft adds one to every loft it
			// makes.
			Renderer r = ControlLayer.gameObject.GetComponent<MeshRenderer>();
			r.sharedMaterial = material;
			ControlLayer.material = material;
			ControlLayer.layerPath = layerPath;
			ControlLayer.start = start;
			ControlLayer.Length = Length;
			ControlLayer.offPath = offPath;
			ControlLayer.rotPath = rotPath;
			ControlLayer.sclPath = sclPath;
			ControlLayer.Offset = Offset;
			ControlLayer.rot = rot;
			ControlLayer.tangent = tangent;
			ControlLayer.axis = axis;
			ControlLayer.useTwist = useTwist;
			ControlLayer.twist = twist;
			ControlLayer.twistCrv = twistCrv;
			ControlLayer.RemoveDof = RemoveDof;
			ControlLayer.GlobalScale = GlobalScale;

			ControlLayer.StartEnabled = StartEnabled;
			ControlLayer.startObj = startObj;
			ControlLayer.StartOff = StartOff;
			ControlLayer.StartScale = StartScale;
			ControlLayer.StartGap = StartGap;

			ControlLayer.MainEnabled = MainEnabled;
			ControlLayer.mainObj = mainObj;
			ControlLayer.MainOff = MainOff;
			ControlLayer.MainScale = MainScale;
			ControlLayer.Gap = Gap;

			ControlLayer.EndEnabled = EndEnabled;
			ControlLayer.endObj = endObj;
			ControlLayer.EndOff = EndOff;
			ControlLayer.EndScale = EndScale;
			ControlLayer.EndGap = EndGap;
		}

		// Iterates the serialized field directly, so CreateSubLayers must have run at least once
		// before this loop is reached.
		for (int i = 0; i < subLayers.Count; i++)
		{
			// sub layer options
			subLayers[i].enabled = enabled;
			subLayers[i].paramcol = paramcol;
			subLayers[i].Lock = Lock;

			Renderer r = subLayers[i].gameObject.GetComponent<MeshRenderer>();
			r.sharedMaterial = material;
			subLayers[i].material = material;
			subLayers[i].layerPath = layerPath;
			subLayers[i].Offset = Offset;
			subLayers[i].offPath = offPath;
			subLayers[i].rotPath = rotPath;
			subLayers[i].sclPath = sclPath;
			subLayers[i].Offset = Offset;
			subLayers[i].rot = rot;
			subLayers[i].tangent = tangent;
			subLayers[i].axis = axis;
			subLayers[i].useTwist = useTwist;
			subLayers[i].twist = twist;
			subLayers[i].twistCrv = twistCrv;
			subLayers[i].RemoveDof = RemoveDof;
			subLayers[i].GlobalScale = GlobalScale;

			// Only the first segment gets the start piece and only the last gets the end piece, so
			// they appear once at the path ends. With a single segment, it gets both pieces.
			if (i == 0)
			{
				subLayers[i].StartEnabled = StartEnabled;
				subLayers[i].startObj = startObj;
				subLayers[i].StartOff = StartOff;
				subLayers[i].StartScale = StartScale;
				subLayers[i].StartGap = StartGap;
			}
			if (i == subLayers.Count - 1)
			{
				subLayers[i].EndEnabled = EndEnabled;
				subLayers[i].endObj = endObj;
				subLayers[i].EndOff = EndOff;
				subLayers[i].EndScale = EndScale;
				subLayers[i].EndGap = EndGap;
			}
			else if (i != 0)
			{
				subLayers[i].StartEnabled = false;
				subLayers[i].EndEnabled = false;
			}

			// Main-piece settings go to every segment, so the repeated main object fills each
			// segment's share of the path.
			subLayers[i].MainEnabled = MainEnabled;
			subLayers[i].mainObj = mainObj;
			subLayers[i].MainOff = MainOff;
			subLayers[i].MainScale = MainScale;
			subLayers[i].Gap = Gap;
		}


		// Checked for null because nothing has to subscribe.
		if (onMultiLoftUpdate != null)
		{
			onMultiLoftUpdate();
		}
	}

	/// <summary>
	/// Rebases a curve keyed on normalized path time onto distance measured from a segment's start:
	/// a key at 0.5 with length 1000 and offset 0.3 moves to time 200. Tangents are divided by the
	/// length so the slope per unit distance matches the original. Past the last key the value is
	/// clamped.
	/// </summary>
	private AnimationCurve GetCurveSegment(AnimationCurve masterCurve, float masterCurveLength, float segmentOffset, float segmentWidth)
	{
		Keyframe[] keyframes = new Keyframe[masterCurve.keys.Length];

		for (int i = 0; i < masterCurve.keys.Length; i++)
		{
			float time = masterCurve.keys[i].time * masterCurveLength - (segmentOffset * masterCurveLength);

			float inTangent = masterCurve.keys[i].inTangent / masterCurveLength;
			float outTangent = masterCurve.keys[i].outTangent / masterCurveLength;

			keyframes[i] = new Keyframe(time, masterCurve.keys[i].value, inTangent, outTangent);
		}

		AnimationCurve newCurve = new AnimationCurve(keyframes);
		newCurve.postWrapMode = WrapMode.Clamp;
		return newCurve;
	}
}

/// <summary>
/// Creates the child lofts for a multi-loft object and copies shared loft settings to them.
/// </summary>
public class MultiLoftController : MonoBehaviour
{
	private int loftCount;
	[SerializeField]
	private List<MegaShapeLoft> lofts;
	[SerializeField]
	private MegaShapeLoft controlLoft;

	public List<MegaShapeLoft> Lofts
	{
		get { return lofts; }
		set { lofts = value; }
	}

	public MegaShapeLoft ControlLoft
	{
		get { return controlLoft; }
		set { controlLoft = value; }
	}

	public MegaLoftLayerBase[] Layers;
	public bool Tangents = false;
	public bool Optimize = false;
	public float angleError = 0.08f;
	public float areaError = 0.15f;
	public float hardAngle = 88.0f;
	public float packMargin = 0.0039f;

	public bool DoCollider = false;

	public bool realtime = true;
	public bool rebuild = true;

	public Vector3 CrossScale = Vector3.one;

	public bool DoBounds = true;

	public Vector3 crossrot = Vector3.zero;
	public Vector3 up = Vector3.up;
	public float tangent = 0.001f;

	Matrix4x4 wtm = Matrix4x4.identity;

	public float startLow = -1.0f;
	public float startHigh = 1.0f;
	public float lenLow = 0.001f;
	public float lenHigh = 2.0f;

	public float crossLow = -1.0f;
	public float crossHigh = 1.0f;
	public float crossLenLow = 0.001f;
	public float crossLenHigh = 2.0f;

	public float distlow = 0.025f;
	public float disthigh = 1.0f;

	public float cdistlow = 0.025f;
	public float cdisthigh = 1.0f;

	public Color defaultColor = Color.white;
	public float conformAmount = 1.0f;

	public float scaleInLightMap = 1.0f;

	Vector3[] verts;
	Vector2[] uvs;

	Vector3[] crossverts;
	Vector2[] crossuvs;
	int[] crossids;

	MeshCollider meshCol;

	public int vertcount = 0;
	public int polycount = 0;

	static bool updating = false;

	public bool genLightMap = false;

	public bool useColors;
	Color[] cols;

	public bool undo = false;
	public bool createControlLoft = false;
	public bool invisible = false;
	public bool hideSubLofts = false;

	/// <summary>
	/// With realtime off, the lofts are disabled when play starts; the control loft is disabled
	/// inside the same loop.
	/// </summary>
	void Start()
	{
		if (!realtime)
		{
			for (int i = 0; i < lofts.Count; i++)
			{
				if (ControlLoft != null)
				{
					ControlLoft.enabled = false;
				}
				lofts[i].enabled = false;
			}
		}
	}

	/// <summary>
	/// Order matters: old lofts are destroyed, the control loft is rebuilt, the layers create their
	/// segments, rotation is restored, and then visibility and settings are applied.
	/// </summary>
	public void CreateLofts()
	{
		int i = 0;
		if (Lofts == null)
		{
			Lofts = new List<MegaShapeLoft>();
		}
		else
		{
			for (i = 0; i < Lofts.Count; i++)
			{
				if (Lofts[i] != null)
				{
					// In play mode Destroy is deferred until the end of the frame; outside play mode
					// DestroyImmediate is used, as for the control loft below.
					if (Application.isPlaying)
						Destroy(Lofts[i].gameObject);
					else
						DestroyImmediate(Lofts[i].gameObject);
				}
			}
		}

		// The control loft is always destroyed immediately, in play mode as well.
		if(ControlLoft != null)
		{
			DestroyImmediate(ControlLoft.gameObject);
			ControlLoft = null;
		}

		// New GameObjects start with identity world rotation and parenting keeps that world
		// rotation, so with the parent at identity each child ends up with identity local rotation
		// and turns with the parent once rotation is restored.
		Quaternion r = transform.rotation;
		transform.rotation = Quaternion.identity;

		if (createControlLoft)
		{
			// Its renderer is switched off so only the segments are drawn, and CreateLoft skips
			// the collider for it.
			ControlLoft = CreateLoft(gameObject.name + "_ControlLoft", transform, true);
			MeshRenderer mr = ControlLoft.GetComponent<MeshRenderer>();
			mr.enabled = false;
		}

		// CreateLoft has just added the control loft to Lofts, and references to destroyed lofts
		// are still there; clearing here leaves Lofts holding only segment lofts, while the
		// control loft is reached through ControlLoft.
		Lofts.Clear();

		MultiLoftLayerSimple ll = gameObject.GetComponent<MultiLoftLayerSimple>();
		if (ll != null)
		{
			ll.CreateSubLayers();
		}

		MultiLoftLayerCloneSpline cs = gameObject.GetComponent<MultiLoftLayerCloneSpline>();
		if (cs != null)
		{
			cs.CreateSubLayers();
		}

		transform.rotation = r;

		ToggleSubLofts(!hideSubLofts);

		UpdateSubLofts();
	}

	/// <summary>
	/// Builds a GameObject with an empty mesh, a MeshRenderer and a MegaShapeLoft, plus a
	/// MeshCollider when DoCollider is on and this is not the control loft. Lofts must be non-null;
	/// CreateLofts ensures this before any call.
	/// </summary>
	public MegaShapeLoft CreateLoft(string name, Transform parent, bool controLoft = false)
	{
		Vector3 p = parent.position;
		GameObject go = new GameObject(name);
		MeshFilter mf = go.AddComponent<MeshFilter>();
		mf.sharedMesh = new Mesh();

		go.AddComponent<MeshRenderer>();

		if (invisible)
		{
			MeshRenderer mr = go.GetComponent<MeshRenderer>();

			if (mr != null)
			{
				mr.enabled = false;
			}
		}

		MegaShapeLoft loft = go.AddComponent<MegaShapeLoft>();

		if (DoCollider && go.GetComponent<MeshCollider>() == null && !controLoft)
		{
			go.AddComponent<MeshCollider>();
		}

		// Whatever the order of these steps, the loft ends up at the parent's origin.
		go.transform.position = p;
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;

		Lofts.Add(loft);
		return loft;
	}

	public void Reset()
	{
	}

	/// <summary>
	/// The control loft is updated only while createControlLoft is set, and it does not receive the
	/// lightmap unwrap values angleError, areaError, hardAngle and packMargin that segment lofts
	/// get.
	/// </summary>
	public void UpdateSubLofts()
	{
		if (createControlLoft)
		{
			if (ControlLoft != null)
			{
				ControlLoft.realtime = realtime;
				ControlLoft.rebuild = rebuild;
				ControlLoft.up = up;
				ControlLoft.tangent = tangent;

				ControlLoft.Tangents = Tangents;
				ControlLoft.Optimize = Optimize;
				ControlLoft.DoBounds = DoBounds;
				ControlLoft.DoCollider = DoCollider;
				ControlLoft.useColors = useColors;
				ControlLoft.conformAmount = conformAmount;
				ControlLoft.undo = undo;

				ControlLoft.startLow = startLow;
				ControlLoft.startHigh = startHigh;
				ControlLoft.lenLow = lenLow;
				ControlLoft.lenHigh = lenHigh;

				ControlLoft.crossLow = crossLow;
				ControlLoft.crossHigh = crossHigh;
				ControlLoft.crossLenLow = crossLenLow;
				ControlLoft.crossLenHigh = crossLenHigh;

				ControlLoft.distlow = distlow;
				ControlLoft.disthigh = disthigh;

				ControlLoft.cdistlow = cdistlow;
				ControlLoft.cdisthigh = cdisthigh;

				// Keeps child lofts on the parent's physics and render layer.
				ControlLoft.gameObject.layer = gameObject.layer;

				if (invisible)
				{
					MeshRenderer mr = ControlLoft.gameObject.GetComponent<MeshRenderer>();

					if (mr != null)
					{
						mr.enabled = false;
					}
				}
			}
		}

		for (int i = 0; i < Lofts.Count; i++)
		{
			Lofts[i].realtime = realtime;
			Lofts[i].rebuild = rebuild;
			Lofts[i].up = up;
			Lofts[i].tangent = tangent;

			Lofts[i].Tangents = Tangents;
			Lofts[i].Optimize = Optimize;
			Lofts[i].DoBounds = DoBounds;
			Lofts[i].DoCollider = DoCollider;
			Lofts[i].useColors = useColors;
			Lofts[i].conformAmount = conformAmount;
			Lofts[i].undo = undo;

			Lofts[i].startLow = startLow;
			Lofts[i].startHigh = startHigh;
			Lofts[i].lenLow = lenLow;
			Lofts[i].lenHigh = lenHigh;

			Lofts[i].crossLow = crossLow;
			Lofts[i].crossHigh = crossHigh;
			Lofts[i].crossLenLow = crossLenLow;
			Lofts[i].crossLenHigh = crossLenHigh;

			Lofts[i].distlow = distlow;
			Lofts[i].disthigh = disthigh;

			Lofts[i].cdistlow = cdistlow;
			Lofts[i].cdisthigh = cdisthigh;

			Lofts[i].gameObject.layer = gameObject.layer;

			Lofts[i].angleError = angleError;
			Lofts[i].areaError = areaError;
			Lofts[i].hardAngle = hardAngle;
			Lofts[i].packMargin = packMargin;

			// Renderers are only ever switched off here; turning invisible off later does not
			// switch them back on.
			if (invisible)
			{
				MeshRenderer mr = Lofts[i].gameObject.GetComponent<MeshRenderer>();

				if (mr != null)
				{
					mr.enabled = false;
				}
			}

		}
	}

	/// <summary>
	/// Records the choice in hideSubLofts so CreateLofts applies it again to new lofts; hidden
	/// lofts leave the Hierarchy and Inspector and cannot be edited.
	/// </summary>
	public void ToggleSubLofts(bool show)
	{
		hideSubLofts = !show;

		if (ControlLoft != null)
		{
			if (show == true)
			{
				ControlLoft.gameObject.hideFlags = 0;
			}
			else
			{
				ControlLoft.gameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable;
			}
		}

		for (int i = 0; i < Lofts.Count; i++)
		{
			if (show == true)
			{
				Lofts[i].gameObject.hideFlags = 0;
			}
			else
			{
				Lofts[i].gameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable;
			}
		}
	}

	/// <summary>
	/// Same as ToggleSubLofts(false): hides and locks the child lofts.
	/// </summary>
	public void LockSubLofts()
	{
		ToggleSubLofts(false);
	}

	/// <summary>
	/// Same as ToggleSubLofts(true): shows the child lofts and makes them editable again.
	/// </summary>
	public void UnLockSubLofts()
	{
		ToggleSubLofts(true);
	}
}
