using UnityEngine;
using System.Collections.Generic;

namespace QuaraVio.UI
{
/// <summary>
/// Measures the active children and renderers under this transform, and centres itself within the
/// area saved at Awake, along one axis.
/// </summary>
public class StackPanelContainer : MonoBehaviour {

	// horizontal container is how big in x (2D space)
	// veritcal container is how big in y (2D space)
	[SerializeField]
	Vector2 CustomViewableArea;
	
	// if we have no child controls, we are a child
	[SerializeField]
	bool isChild;
	
	// horizontal or vertical
	[SerializeField]
	bool isHorizontal;
	
	// gameobject where this script is attached to
	[SerializeField]
	GameObject myGameObject;
	
	// transform where we are attached to
	[SerializeField]
	Transform myTransform;
	
	// my control list
	[SerializeField]
	List<StackPanelContainer> childs = new List<StackPanelContainer>();
	
	// my renderer list
	[SerializeField]
	Renderer[] renderers;
	
	// move this panel when it is repositioned
	[SerializeField]
	bool reposition = true;
	
	
	/// <summary>
	/// When set, ViewableArea returns CustomViewableArea and the measured bottom right edge is
	/// overridden from it.
	/// </summary>
	[SerializeField]
	bool useCustomViewableArea;
	
	// real viewable area
	// x is the width, distance between left most point and right most point
	// y is the height, distance between top and bottom
	[SerializeField]
	Vector2 viewableArea;
	
	/// <summary>
	/// Edge in this transform's local space, rebuilt by FindOuterEdges.
	/// </summary>
	public Vector3 BottomRightEdge { get; private set; }
	

	/// <summary>
	/// True only when LoadChildControls found direct child containers; such a panel keeps no
	/// renderers of its own.
	/// </summary>
	public bool HasChildContainers { get { return (childs != null && childs.Count > 0); } }
	
	// am i a child?
	public bool IsChild { get { return isChild; } set { isChild = value; } }
	
	// gameobject where this script is attached to
	public GameObject MyGameObject { get { return myGameObject; } }
	
	
	// transform we are attached to
	public Transform MyTransform 
	{
		get 
		{ 
			return myTransform; 
		}
	}
	
	/// <summary>
	/// Saved edges are in the parent's local space when there is a parent, otherwise in this
	/// transform's local space.
	/// </summary>
	public Vector3 SavedBottomRightEdge { get; private set; }
	
	// local position we are first saved in
	public Vector3 SavedLocalPosition { get; private set; }
	
	public Vector3 SavedTopLeftEdge { get; private set; }
	
	public Vector3 TopLeftEdge { get; private set; }
	
	public Vector2 ViewableArea
	{
		get
		{
			Vector2 viewableAreaToReturn = viewableArea;
			
			// if we are using a custom viewable area send that along
			if (useCustomViewableArea)
			{
				viewableAreaToReturn = CustomViewableArea;
			}
			
			// return the area
			return viewableAreaToReturn;
		}
		private set
		{
			viewableArea = value;
		}
	}
	
	// calculates viewable area
	[ContextMenu("Calculate Viewable Area")]
	public void CalculateViewableArea()
	{
		// find the outer edges before we calculate the viewable area
		FindOuterEdges();

		// Top right corner, so width and height come out as two axis-aligned distances; any z
		// difference between the edges adds into the height.
		Vector3 upRightCorner = new Vector3(BottomRightEdge.x,TopLeftEdge.y,TopLeftEdge.z);
		
		// determine how wide this control is, from side to side
		ViewableArea = new Vector2(Vector3.Distance(TopLeftEdge,upRightCorner),Vector3.Distance(upRightCorner,BottomRightEdge));
		
		// if its using a custom viewable area we need to update the inventory edges
		if (useCustomViewableArea)
		{
			// update both of the inventory edges, with the custom area
			BottomRightEdge = (TopLeftEdge + (Vector3.right * CustomViewableArea.x)) + (Vector3.down * (CustomViewableArea.y));
		}
		else
		{
			// update the custom viewable area 
			CustomViewableArea = new Vector2(ViewableArea.x,ViewableArea.y);
		}
	}
	// reposition this panel
	[ContextMenu("Reposition panel")]
	public virtual void RepositionPanel()
	{
		// recalculate and reposition my controls
		if (childs != null)
		{
			// Children are laid out first, because their final positions feed this panel's
			// measured edges.
			for (int i = 0; i < childs.Count; i++)
			{
				childs[i].CalculateViewableArea();
				childs[i].RepositionPanel();
			}
		}
		
		// reset our position to our saved position
		MyTransform.localPosition = SavedLocalPosition;
		
		// calculate my viewable area
		CalculateViewableArea();
		
		// if we are set to move...
		if (reposition == true)
		{
			// if we are horizontal
			if (isHorizontal == true)
			{
				// place the control horizontal
				PlaceHorizontal();
			}
			else // we are vertical
			{
				// place the control vertical
				PlaceVertical();
			}
		}
	}
	
	// awake saves our starting position and edges
	void Awake()
	{
		// first grab the outer edges
		FindOuterEdges();
		
		// save our local position
		SavedLocalPosition = MyTransform.localPosition;
		
		// save our outer edges
		SavedBottomRightEdge = new Vector3(BottomRightEdge.x,BottomRightEdge.y,BottomRightEdge.z);
		// Saved before any repositioning, so later centring always measures against the Awake
		// layout.
		SavedTopLeftEdge = new Vector3(TopLeftEdge.x,TopLeftEdge.y,TopLeftEdge.z);
		
		// if there is a parent, adjust the saved edges based off the parent
		if (MyTransform.parent != null)
		{
			// Converted to parent space so the saved edges stay put when this transform moves
			// later.
			SavedBottomRightEdge = MyTransform.parent.InverseTransformPoint(MyTransform.TransformPoint(SavedBottomRightEdge));
			SavedTopLeftEdge = MyTransform.parent.InverseTransformPoint(MyTransform.TransformPoint(SavedTopLeftEdge));
		}
	}
	
	// Finds our outermost edge positions
	void FindOuterEdges()
	{
		// setup outer edge position
		Vector3 topLeftPos = new Vector3(MyTransform.position.x,MyTransform.position.y,MyTransform.position.z); // top left
		// Both edges start at the pivot, so the pivot always lies inside the measured area, even
		// with no children or renderers.
		Vector3 bottomRightPos = new Vector3(MyTransform.position.x,MyTransform.position.y,MyTransform.position.z); // bottom right
		Vector3 ts, bs;

		// first check children
		if (childs != null)
		{
			// loop each child
			for (int i = 0; i < childs.Count; i++)
			{
				// make sure the child is active before checking positions
				if (childs[i].MyGameObject.activeInHierarchy == true)
				{
					// Refreshes the child's edges first, which recurses down the whole container
					// tree.
					childs[i].CalculateViewableArea();
					ts = childs[i].MyTransform.TransformPoint(childs[i].TopLeftEdge);
					bs = childs[i].MyTransform.TransformPoint(childs[i].BottomRightEdge);
					
					// get the outermost edges from all children
					topLeftPos.x = Mathf.Min(topLeftPos.x,ts.x);
					// Up is +y, so the top edge takes the larger y and the bottom edge the
					// smaller.
					topLeftPos.y = Mathf.Max(topLeftPos.y,ts.y);
						
					bottomRightPos.x = Mathf.Max(bottomRightPos.x,bs.x);
					bottomRightPos.y = Mathf.Min(bottomRightPos.y,bs.y);
				}
			}
		}
		
		// check renderer
		if (renderers != null)
		{
			// Renderer bounds are world-space boxes, so rotation of the renderer is not taken into
			// account.
			for (int i = 0; i < renderers.Length; i++)
			{
				// only check renderers that exist, are active and enabled
				if (renderers[i] != null && renderers[i].gameObject.activeInHierarchy == true && renderers[i].enabled == true)
				{
					// find the outermost edges
					ts = renderers[i].bounds.center + (Vector3.left * (renderers[i].bounds.size.x * 0.5f)) + (Vector3.up * (renderers[i].bounds.size.y * 0.5f)); 
					bs = renderers[i].bounds.center + (Vector3.right * (renderers[i].bounds.size.x * 0.5f)) + (Vector3.down * (renderers[i].bounds.size.y * 0.5f)); 
					
					// find outermost positions
					topLeftPos.x = Mathf.Min(topLeftPos.x,ts.x);
					topLeftPos.y = Mathf.Max(topLeftPos.y,ts.y);
					
					bottomRightPos.x = Mathf.Max(bottomRightPos.x,bs.x);
					bottomRightPos.y = Mathf.Min(bottomRightPos.y,bs.y);
				}
			}
		}
		
		
		// set the outer edges to our extreme positions
		TopLeftEdge = MyTransform.InverseTransformPoint(topLeftPos);
		// Stored in local space so the edges follow the transform when it moves.
		BottomRightEdge = MyTransform.InverseTransformPoint(bottomRightPos);
	}
	
	// Loads the controls child controls
	void LoadChildControls()
	{
		// set my transform
		myGameObject = gameObject;
		// Cached here because MyGameObject and MyTransform read these fields and are used before
		// this runs otherwise.
		myTransform = transform;
		
		// find my childs that are included in my inventory
		StackPanelContainer[] childControls = GetComponentsInChildren<StackPanelContainer>(true);
		
		// Only direct children join the list; deeper containers are handled by their own parent
		// container.
		if (childControls != null)
		{
			// check each control
			for (int i = 0; i < childControls.Length; i++)
			{
				// if it is not this control, and has the same parent...
				if (childControls[i] != this && childControls[i].MyTransform.parent == MyTransform)
				{
					// add it to the stacked control list
					childControls[i].IsChild = true;
					// Adds to any existing list, so running Reset again can list the same child
					// twice.
					childs.Add(childControls[i]);
				}
			}
		}
		
		// for my render list
		if (HasChildContainers == true) 
		{
			// this control has child controls, null out my renderes to keep them as layout controls
			renderers = null;
		}
		else
		{
			// this control has no child controls, collect the renderers
			renderers = GetComponentsInChildren<Renderer>(true);
		}
		
		// set me as a child control if I dont have child controls
		IsChild = !HasChildContainers;
	}
	
	// places the contol horizontal
	void PlaceHorizontal()
	{
		// get my local edge position
		Vector3 topLeftOffset = MyTransform.TransformPoint(TopLeftEdge + (Vector3.right * (ViewableArea.x * 0.5f)));
						
		// Saved right edge at the saved top height, so the distance below is the saved width only.
		Vector3 bottomRight = new Vector3(SavedBottomRightEdge.x,SavedTopLeftEdge.y,SavedTopLeftEdge.z);
		Vector3 topLeft = SavedTopLeftEdge;
		
		// make sure there is a parent
		if (MyTransform.parent == null)
		{
			// if there is no parent we need to transform the points
			bottomRight = MyTransform.TransformPoint(bottomRight);
			// Without a parent the saved edges are in this transform's space, so they move with
			// it.
			topLeft = MyTransform.TransformPoint(topLeft);
		}
		else // theres a parent, we need to transform the points
		{
			// if there is a parent, they wont get transformed, we need to manually do that.
			bottomRight = MyTransform.parent.TransformPoint(bottomRight);
			// Parent space keeps the target fixed while this panel moves.
			topLeft = MyTransform.parent.TransformPoint(topLeft);
		}
		
		// get my true local edges
		Vector3 targetPos = topLeft + (Vector3.right * (Vector3.Distance(topLeft,bottomRight) * 0.5f));
		
		// get how far off this center is
		float targetDistance = targetPos.x - topLeftOffset.x;
		
		// move this control some distance so its perfecly centered
		MyTransform.localPosition = SavedLocalPosition + (MyTransform.parent != null ? MyTransform.parent.InverseTransformVector(Vector3.right * targetDistance) : (Vector3.right * targetDistance));
	}
	
	// places the contol vertical
	void PlaceVertical()
	{
		// get my local edge position
		Vector3 topLeftOffset = MyTransform.TransformPoint(TopLeftEdge + (Vector3.down * (ViewableArea.y * 0.5f)));
						
		// Saved top left x at the saved bottom height, so the distance below is the saved height
		// only.
		Vector3 bottomRight = new Vector3(SavedTopLeftEdge.x,SavedBottomRightEdge.y,SavedTopLeftEdge.z);
		Vector3 topLeft = SavedTopLeftEdge;
		
		// make sure there is a parent
		if (MyTransform.parent == null)
		{
			// if there is no parent we need to transform the points
			bottomRight = MyTransform.TransformPoint(bottomRight);
			topLeft = MyTransform.TransformPoint(topLeft);
		}
		else // theres a parent, we need to transform the points
		{
			// if there is a parent, they wont get transformed, we need to manually do that.
			bottomRight = MyTransform.parent.TransformPoint(bottomRight);
			topLeft = MyTransform.parent.TransformPoint(topLeft);
		}
		
		// get my true local edges
		Vector3 targetPos = topLeft + (Vector3.down * (Vector3.Distance(topLeft,bottomRight) * 0.5f));
		
		// get how far off this center is
		float targetDistance = targetPos.y - topLeftOffset.y;
		
		// move this control some distance so its perfecly centered
		MyTransform.localPosition = SavedLocalPosition + (MyTransform.parent != null ? MyTransform.parent.InverseTransformVector(Vector3.up * targetDistance) : (Vector3.up * targetDistance));
	}
	
	// reset sets the control up
	void Reset()
	{
		// load child controls
		LoadChildControls();
		
		// finally calculate the viewable area
		CalculateViewableArea();
	}
}
}
