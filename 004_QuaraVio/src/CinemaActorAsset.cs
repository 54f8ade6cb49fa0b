/*
 * Holds, as a Unity asset, a character reference, an optional animator controller and 18 camera
 * position and rotation vectors for dialog shots, split by left or right side, widescreen or 4:3
 * framing, and landscape or portrait. The inspector context menu commands Copy and Paste move all
 * 18 vectors through static fields, so one asset's camera setup can be pasted into another. The
 * character and animator references are not transferred.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Controllers;

public class CinemaActorAsset : ScriptableObject
{
	public CharacterAsset characterAsset;
	public RuntimeAnimatorController customAnimationController;
	public Vector3 dialogCameraPosition;
	public Vector3 dialogCameraRotation;
	/// <summary>
	/// Right defaults mirror Left: the position's x is negated (-0.35 becomes 0.35), and the Y
	/// rotation is negated to -205.64, which equals 154.36 after adding 360.
	/// </summary>
	public Vector3 fullScreenCameraPositionDialogLeft = new Vector3(-0.35f, 1.55f, 3.5f);
	public Vector3 fullScreenCameraRotationDialogLeft = new Vector3(0, 205.64f, 0);
	public Vector3 fullScreenCameraPositionDialogRight = new Vector3(0.35f, 1.55f, 3.5f);
	public Vector3 fullScreenCameraRotationDialogRight = new Vector3(0, -205.64f, 0);
	/// <summary>
	/// The 4:3 defaults flip the widescreen x signs, so Left sits at 0.25 and Right at -0.25, while
	/// the rotations keep the widescreen values.
	/// </summary>
	public Vector3 fullScreenCameraPositionDialogLeft_4_3 = new Vector3(0.25f, 1.55f, 3.5f);
	public Vector3 fullScreenCameraRotationDialogLeft_4_3 = new Vector3(0, 205.64f, 0);
	public Vector3 fullScreenCameraPositionDialogRight_4_3 = new Vector3(-0.25f, 1.55f, 3.5f);
	public Vector3 fullScreenCameraRotationDialogRight_4_3 = new Vector3(0, -205.64f, 0);
	/// <summary>
	/// Every portrait vector defaults to (0,0,0) until it is set in the inspector.
	/// </summary>
	public Vector3 portraitFullScreenCameraPositionDialogLeft = new Vector3(0, 0, 0);
	public Vector3 portraitFullScreenCameraRotationDialogLeft = new Vector3(0, 0, 0);
	public Vector3 portraitFullScreenCameraPositionDialogRight = new Vector3(0, 0, 0);
	public Vector3 portraitFullScreenCameraRotationDialogRight = new Vector3(0, 0, 0);
	public Vector3 portraitFullScreenCameraPositionDialogLeft_4_3 = new Vector3(0, 0, 0);
	public Vector3 portraitFullScreenCameraRotationDialogLeft_4_3 = new Vector3(0, 0, 0);
	public Vector3 portraitFullScreenCameraPositionDialogRight_4_3 = new Vector3(0, 0, 0);
	public Vector3 portraitFullScreenCameraRotationDialogRight_4_3 = new Vector3(0, 0, 0);

	/// <summary>
	/// Static, so all instances share one clipboard. Unity does not serialize static fields, so
	/// copied values live only in memory and are lost on a scripting domain reload.
	/// </summary>
	public static Vector3 dialogCameraPositionCopy;
	public static Vector3 dialogCameraRotationCopy;
	public static Vector3 fullScreenCameraPositionDialogLeftCopy;
	public static Vector3 fullScreenCameraRotationDialogLeftCopy;
	public static Vector3 fullScreenCameraPositionDialogRightCopy;
	public static Vector3 fullScreenCameraRotationDialogRightCopy;
	public static Vector3 fullScreenCameraPositionDialogLeft_4_3Copy;
	public static Vector3 fullScreenCameraRotationDialogLeft_4_3Copy;
	public static Vector3 fullScreenCameraPositionDialogRight_4_3Copy;
	public static Vector3 fullScreenCameraRotationDialogRight_4_3Copy;
	public static Vector3 portraitFullScreenCameraPositionDialogLeftCopy;
	public static Vector3 portraitFullScreenCameraRotationDialogLeftCopy;
	public static Vector3 portraitFullScreenCameraPositionDialogRightCopy;
	public static Vector3 portraitFullScreenCameraRotationDialogRightCopy;
	public static Vector3 portraitFullScreenCameraPositionDialogLeft_4_3Copy;
	public static Vector3 portraitFullScreenCameraRotationDialogLeft_4_3Copy;
	public static Vector3 portraitFullScreenCameraPositionDialogRight_4_3Copy;
	public static Vector3 portraitFullScreenCameraRotationDialogRight_4_3Copy;

	/// <summary>
	/// Snapshots the 18 camera vectors into the shared clipboard and replaces any earlier copy.
	/// Vector3 is a struct, so later edits to this asset leave the snapshot unchanged.
	/// </summary>
	[ContextMenu("Copy camera params")]
	void Copy()
	{
		// The assignments are independent, so their order does not matter. A new camera field
		// needs its own static copy field and a line here and in Paste, or it is silently skipped.
		dialogCameraPositionCopy = dialogCameraPosition;
		dialogCameraRotationCopy = dialogCameraRotation;
		portraitFullScreenCameraPositionDialogLeftCopy = portraitFullScreenCameraPositionDialogLeft;
		portraitFullScreenCameraRotationDialogLeftCopy = portraitFullScreenCameraRotationDialogLeft;
		portraitFullScreenCameraPositionDialogRightCopy = portraitFullScreenCameraPositionDialogRight;
		portraitFullScreenCameraRotationDialogRightCopy = portraitFullScreenCameraRotationDialogRight;
		portraitFullScreenCameraPositionDialogLeft_4_3Copy = portraitFullScreenCameraPositionDialogLeft_4_3;
		portraitFullScreenCameraRotationDialogLeft_4_3Copy = portraitFullScreenCameraRotationDialogLeft_4_3;
		portraitFullScreenCameraPositionDialogRight_4_3Copy = portraitFullScreenCameraPositionDialogRight_4_3;
		portraitFullScreenCameraRotationDialogRight_4_3Copy = portraitFullScreenCameraRotationDialogRight_4_3;
		fullScreenCameraPositionDialogLeftCopy = fullScreenCameraPositionDialogLeft;
		fullScreenCameraRotationDialogLeftCopy = fullScreenCameraRotationDialogLeft;
		fullScreenCameraPositionDialogRightCopy = fullScreenCameraPositionDialogRight;
		fullScreenCameraRotationDialogRightCopy = fullScreenCameraRotationDialogRight;
		fullScreenCameraPositionDialogLeft_4_3Copy = fullScreenCameraPositionDialogLeft_4_3;
		fullScreenCameraRotationDialogLeft_4_3Copy = fullScreenCameraRotationDialogLeft_4_3;
		fullScreenCameraPositionDialogRight_4_3Copy = fullScreenCameraPositionDialogRight_4_3;
		fullScreenCameraRotationDialogRight_4_3Copy = fullScreenCameraRotationDialogRight_4_3;
	}

	/// <summary>
	/// If Copy has not run since the clipboard was last reset, every static field still holds
	/// (0,0,0). Paste then zeroes all 18 vectors, including the non-zero widescreen defaults.
	/// </summary>
	[ContextMenu("Paste camera params")]
	void Paste()
	{
		// Pasting into another asset makes its camera vectors match the source, while its
		// character and animator references stay as they were.
		dialogCameraPosition = dialogCameraPositionCopy;
		dialogCameraRotation = dialogCameraRotationCopy;
		portraitFullScreenCameraPositionDialogLeft = portraitFullScreenCameraPositionDialogLeftCopy;
		portraitFullScreenCameraRotationDialogLeft = portraitFullScreenCameraRotationDialogLeftCopy;
		portraitFullScreenCameraPositionDialogRight = portraitFullScreenCameraPositionDialogRightCopy;
		portraitFullScreenCameraRotationDialogRight = portraitFullScreenCameraRotationDialogRightCopy;
		portraitFullScreenCameraPositionDialogLeft_4_3 = portraitFullScreenCameraPositionDialogLeft_4_3Copy;
		portraitFullScreenCameraRotationDialogLeft_4_3 = portraitFullScreenCameraRotationDialogLeft_4_3Copy;
		portraitFullScreenCameraPositionDialogRight_4_3 = portraitFullScreenCameraPositionDialogRight_4_3Copy;
		portraitFullScreenCameraRotationDialogRight_4_3 = portraitFullScreenCameraRotationDialogRight_4_3Copy;
		fullScreenCameraPositionDialogLeft = fullScreenCameraPositionDialogLeftCopy;
		fullScreenCameraRotationDialogLeft = fullScreenCameraRotationDialogLeftCopy;
		fullScreenCameraPositionDialogRight = fullScreenCameraPositionDialogRightCopy;
		fullScreenCameraRotationDialogRight = fullScreenCameraRotationDialogRightCopy;
		fullScreenCameraPositionDialogLeft_4_3 = fullScreenCameraPositionDialogLeft_4_3Copy;
		fullScreenCameraRotationDialogLeft_4_3 = fullScreenCameraRotationDialogLeft_4_3Copy;
		fullScreenCameraPositionDialogRight_4_3 = fullScreenCameraPositionDialogRight_4_3Copy;
		fullScreenCameraRotationDialogRight_4_3 = fullScreenCameraRotationDialogRight_4_3Copy;
	}
}
