/*
 * Parses an XML dialog script into DialogLine entries. It then loads one character per actor
 * asynchronously, either through the resolved asset bundle manager or from Resources, and gives
 * each character a hidden camera that renders into its own RenderTexture. Callers run
 * LoadDialogSequence first. Once CharacterDialogLoaded is published (LoadComplete), they step
 * through lines with UpdateDialog, which shows only the speaker, plays its animation and sound,
 * frames its camera and sends the line's event. Three arrays share one index space: actors,
 * instancedCharacters and DialogLine.actorIndex. currentLine is shared with the orientation
 * handler, which rebuilds the textures and reframes the speaker. CleanUp destroys the textures and
 * the whole object one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using QuaraVio.Contracts.AssetBundle;
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

/// <summary>
/// Dialog player component. Everything it spawns lives under a "DialogResources" child, so
/// destroying this GameObject takes the characters and cameras with it.
/// </summary>
public class DialogSequence : BaseBehaviour
{
	/// <summary>
	/// Decides which left or right camera preset frames the speaker in fullscreen mode. It is
	/// parsed from the "side" attribute.
	/// </summary>
	public enum CHARACTER_SIDE
	{
		LEFT_SIDE,
		RIGHT_SIDE
	}

	/// <summary>
	/// One parsed line element. Camera fields only take effect when their matching set flag is
	/// true; otherwise UpdateDialog falls back to presets from the actor's asset.
	/// </summary>
	[Serializable]
	public class DialogLine
	{
		public int actorIndex;

		public string actorName;

		public string line;

		public string animationName;

		public string SFXName;

		public bool setCameraPosition;

		public Vector3 localCameraPosition;

		public bool setCameraRotation;

		public Vector3 localCameraRotation;

		public CHARACTER_SIDE characterSide;

		public string eventToFire;

		public string eventParams;

		/// <summary>
		/// Only the index and text are set here; ParseDialog fills the rest. characterSide keeps
		/// its default, LEFT_SIDE, when no side attribute is given.
		/// </summary>
		public DialogLine(int indexOfActor, string dialogLine)
		{
			actorIndex = indexOfActor;
			line = dialogLine;
		}
	}

	/// <summary>
	/// Runtime objects for one loaded actor. They are created in a load callback and stored at the
	/// actor's index in instancedCharacters.
	/// </summary>
	[Serializable]
	public class DialogCharacter
	{
		public Character character;

		public RuntimeAnimatorController customAnimationController;

		public Texture rendertexture;

		public Camera characterCamera;

		private Transform cameraTransform;

		/// <summary>
		/// The load callbacks assign this explicitly. The getter only falls back to the camera's
		/// own Transform when nothing was assigned.
		/// </summary>
		public Transform CameraTransform
		{
			get
			{
				if (cameraTransform == null)
				{
					cameraTransform = characterCamera.GetComponent<Transform>();
				}
				return cameraTransform;
			}
			set
			{
				cameraTransform = value;
			}
		}
	}

	private const string BASE_PATH = "CharacterDialogs/DialogFiles";

	/// <summary>
	/// XML source for ParseDialog. It is replaced by a Resources asset when loadFromLocalization is
	/// set.
	/// </summary>
	public TextAsset dialogText;

	/// <summary>
	/// When true, Language.Get(localizationKey, localizationCategory) is appended directly to
	/// "CharacterDialogs/DialogFiles" with no separator. A returned "/Intro" therefore loads
	/// "CharacterDialogs/DialogFiles/Intro".
	/// </summary>
	public bool loadFromLocalization;

	public string localizationCategory = "Story";

	public string localizationKey;

	/// <summary>
	/// Used when a line has characterID but no characterCategory. If this is empty too, the lookup
	/// is made without a category.
	/// </summary>
	public string defaultNameCategory = "Character_Names";

	/// <summary>
	/// Same fallback as defaultNameCategory, but for lineID when lineCategory is absent.
	/// </summary>
	public string defaultLineCategory = "Dialog_Lines";

	/// <summary>
	/// The order here defines actor indices. GetIndexOfActor matches these objects' names against
	/// the script's characterID or character attribute.
	/// </summary>
	public CinemaActor[] actors;

	public RuntimeAnimatorController defaultAnimationController;

	/// <summary>
	/// Rebuilt from scratch on every ParseDialog call, in document order.
	/// </summary>
	private List<DialogLine> dialogLines;

	/// <summary>
	/// Has the same length as actors. Slots are filled by async callbacks in whatever order loads
	/// finish, and a slot stays null if its load fails.
	/// </summary>
	public DialogCharacter[] instancedCharacters;

	private AudioManager audioManager;

	/// <summary>
	/// Counts successful load callbacks only. A null prefab or a prefab without Character never
	/// increments it, so LoadComplete then stays false.
	/// </summary>
	private int loadedActors;

	private Transform dialogResourcesParent;

	public bool testMode;

	public bool startOnSequenceLoaded;

	/// <summary>
	/// Read once per camera at load time. Changing it afterwards does not affect cameras that
	/// already exist.
	/// </summary>
	private float cameraFoV = 60f;

	private bool autoDestroy = true;

	/// <summary>
	/// Null until the first UpdateDialog call. UpdateCurrentOrientation relies on that to skip
	/// reframing.
	/// </summary>
	private DialogLine currentLine;

	/// <summary>
	/// Local offset of the DialogResources parent under this object (y -999, z 999).
	/// </summary>
	private Vector3 dialogResourcesPosition = new Vector3(0f, -999f, 999f);

	/// <summary>
	/// When true, render textures take the screen size at load and cameras use side, aspect and
	/// orientation presets. When false, they use dialogCameraPosition and dialogCameraRotation.
	/// </summary>
	public bool fullscreen = true;

	public int renderTextureWidth = 1024;

	public int renderTextureHeight = 1024;

	public bool lockMapOnStart = true;

	public bool unlockMapOnEnd = true;

	/// <summary>
	/// Static cache shared by every DialogSequence instance. The AssetBundleManager property
	/// refreshes it.
	/// </summary>
	private static IAssetBundleManager assetBundleManager;

	/// <summary>
	/// Updated from Screen and Input orientation in UpdateDialog and from OrientationCheck events.
	/// Only the Portrait value changes which preset is picked.
	/// </summary>
	private DeviceOrientation currentOrientation;

	public float CameraFieldOfView
	{
		get
		{
			return cameraFoV;
		}
		set
		{
			cameraFoV = value;
		}
	}

	public List<DialogLine> DialogLines
	{
		get
		{
			return dialogLines;
		}
	}

	public DialogCharacter[] InstancedCharacters
	{
		get
		{
			return instancedCharacters;
		}
	}

	/// <summary>
	/// Valid only after UpdateDialog has set currentLine and that actor's slot has loaded.
	/// </summary>
	public Texture CurrentActorTexture
	{
		get
		{
			return instancedCharacters[currentLine.actorIndex].rendertexture;
		}
	}

	public bool AutoDestroy
	{
		get
		{
			return autoDestroy;
		}
		set
		{
			autoDestroy = value;
		}
	}

	/// <summary>
	/// True for any aspect below 1.5, not only 4:3. For example, 2048x1536 gives 1.33 (true) and
	/// 1920x1080 gives 1.78 (false). Any portrait screen, such as 1080x1920 (0.56), is also true.
	/// </summary>
	private bool Is_4_3_Ratio
	{
		get
		{
			bool result = false;
			float aspectRatio = (float)Screen.width / (float)Screen.height;
			if (aspectRatio < 1.5f)
			{
				result = true;
			}
			return result;
		}
	}

	/// <summary>
	/// Re-resolves from C2gs when the cache is null or disposed. It returns null if the service
	/// cannot be resolved or the resolved instance is already disposed, and LoadActors then uses
	/// the Resources path instead.
	/// </summary>
	protected static IAssetBundleManager AssetBundleManager
	{
		get
		{
			if (assetBundleManager == null || (assetBundleManager != null && assetBundleManager.IsDisposed))
			{
				if (C2gs.CanResolve<IAssetBundleManager>())
				{
					assetBundleManager = C2gs.Resolve<IAssetBundleManager>();
					if (assetBundleManager != null && assetBundleManager.IsDisposed)
					{
						assetBundleManager = null;
					}
				}
				else
				{
					assetBundleManager = null;
				}
			}
			return assetBundleManager;
		}
	}

	/// <summary>
	/// Looked up lazily on this GameObject. It may stay null, which UpdateDialog checks before
	/// playing sound.
	/// </summary>
	public AudioManager AudioManager
	{
		get
		{
			if (audioManager == null)
			{
				audioManager = GetComponent<AudioManager>();
			}
			return audioManager;
		}
	}

	/// <summary>
	/// With an empty actors array this is immediately true, but no CharacterDialogLoaded event is
	/// published because no callback runs.
	/// </summary>
	public bool LoadComplete
	{
		get
		{
			return loadedActors == actors.Length;
		}
	}

	/// <summary>
	/// Streams the XML with XmlReader. Every element named "line", at any depth, becomes one
	/// DialogLine; all other elements are ignored.
	/// </summary>
	public void ParseDialog()
	{
		if (loadFromLocalization)
		{
			// The cast uses "as", so an asset that is missing or not a TextAsset leaves dialogText
			// null.
			dialogText = Resources.Load("CharacterDialogs/DialogFiles" + Language.Get(localizationKey, localizationCategory)) as TextAsset;
		}
		dialogLines = new List<DialogLine>();
		StringReader stringReader = new StringReader(dialogText.text);
		XmlReader xmlReader = XmlReader.Create(stringReader);
		while (xmlReader.Read())
		{
			if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "line")
			{
				// GetAttribute returns null for an absent attribute. That is why every field below
				// is tested with IsNullOrEmpty.
				string characterName = xmlReader.GetAttribute("character");
				string characterId = xmlReader.GetAttribute("characterID");
				string characterCategory = xmlReader.GetAttribute("characterCategory");
				string lineText = xmlReader.GetAttribute("line");
				string lineId = xmlReader.GetAttribute("lineID");
				string lineCategory = xmlReader.GetAttribute("lineCategory");
				string animationName = xmlReader.GetAttribute("animation");
				string sfxName = xmlReader.GetAttribute("SFX");
				string cameraPosition = xmlReader.GetAttribute("cameraPos");
				string cameraRotation = xmlReader.GetAttribute("cameraRot");
				string side = xmlReader.GetAttribute("side");
				string eventName = xmlReader.GetAttribute("event");
				string eventParams = xmlReader.GetAttribute("eventParams");
				// An ID overrides the literal attribute. Categories are tried in order: the
				// element's own category, then the default category, then a lookup with no
				// category.
				if (!string.IsNullOrEmpty(characterId))
				{
					if (!string.IsNullOrEmpty(characterCategory))
					{
						characterName = Language.Get(characterId, characterCategory);
					}
					else if (!string.IsNullOrEmpty(defaultNameCategory))
					{
						characterName = Language.Get(characterId, defaultNameCategory);
					}
					else
					{
						characterName = Language.Get(characterId);
					}
				}
				if (!string.IsNullOrEmpty(lineId))
				{
					if (!string.IsNullOrEmpty(lineCategory))
					{
						lineText = Language.Get(lineId, lineCategory);
					}
					else if (!string.IsNullOrEmpty(defaultLineCategory))
					{
						lineText = Language.Get(lineId, defaultLineCategory);
					}
					else
					{
						lineText = Language.Get(lineId);
					}
				}
				// Matching uses the characterID when one is present, not the localized name. Actor
				// object names must therefore equal the IDs for ID-based lines and the literal
				// names otherwise.
				DialogLine dialogLine;
				if (!string.IsNullOrEmpty(characterId))
				{
					dialogLine = new DialogLine(GetIndexOfActor(characterId), lineText);
				}
				else
				{
					dialogLine = new DialogLine(GetIndexOfActor(characterName), lineText);
				}
				dialogLine.actorName = characterName;
				dialogLine.animationName = animationName;
				dialogLine.SFXName = sfxName;
				dialogLine.eventToFire = eventName;
				dialogLine.eventParams = eventParams;
				// The flags are set only for non-empty attributes, so UpdateDialog's presets apply
				// to lines without cameraPos or cameraRot.
				if (!string.IsNullOrEmpty(cameraPosition))
				{
					dialogLine.setCameraPosition = true;
					dialogLine.localCameraPosition = StringToVector3(cameraPosition);
				}
				if (!string.IsNullOrEmpty(cameraRotation))
				{
					dialogLine.setCameraRotation = true;
					dialogLine.localCameraRotation = StringToVector3(cameraRotation);
				}
				if (!string.IsNullOrEmpty(side))
				{
					dialogLine.characterSide = StringToCharacterSide(side);
				}
				dialogLines.Add(dialogLine);
			}
		}
	}

	/// <summary>
	/// Linear scan with no early exit, so with duplicate names the last match wins. An unknown name
	/// logs an error and returns 0, making the first actor speak the line.
	/// </summary>
	private int GetIndexOfActor(string actorName)
	{
		int result = -1;
		for (int i = 0; i < actors.Length; i++)
		{
			if (actors[i].name == actorName)
			{
				result = i;
			}
		}
		if (result < 0)
		{
			Debug.LogError("Actor name not in definition defaulting to index 0");
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Expects "x,y,z" parsed with invariant culture, so "0.5,1.2,-3" gives (0.5, 1.2, -3). Extra
	/// parts are ignored. Fewer than three parts throws IndexOutOfRangeException, and non-numeric
	/// text throws FormatException, which ParseDialog does not catch.
	/// </summary>
	private Vector3 StringToVector3(string vectorString)
	{
		string[] parts = vectorString.Split(',');
		return new Vector3((float)Convert.ToDecimal(parts[0], CultureInfo.InvariantCulture), (float)Convert.ToDecimal(parts[1], CultureInfo.InvariantCulture), (float)Convert.ToDecimal(parts[2], CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Only the exact string "R" selects the right side. "r", "Right" or any other value falls to
	/// LEFT_SIDE.
	/// </summary>
	private CHARACTER_SIDE StringToCharacterSide(string side)
	{
		if (side == "R")
		{
			return CHARACTER_SIDE.RIGHT_SIDE;
		}
		return CHARACTER_SIDE.LEFT_SIDE;
	}

	/// <summary>
	/// Produces "name:text\n" per line; for example, two lines give "Guard:Halt\nHero:Hi\n". It
	/// requires ParseDialog to have run, because DialogLines is null before that.
	/// </summary>
	public string GetParsedDialog()
	{
		string parsedDialog = string.Empty;
		for (int i = 0; i < DialogLines.Count; i++)
		{
			parsedDialog = parsedDialog + DialogLines[i].actorName + ":" + DialogLines[i].line + "\n";
		}
		return parsedDialog;
	}

	/// <summary>
	/// ParseDialog is synchronous, but LoadActors only starts loads. Characters are therefore not
	/// ready when this returns, and UpdateDialog must wait for CharacterDialogLoaded.
	/// </summary>
	public void LoadDialogSequence(bool enableTestMode = false)
	{
		testMode = enableTestMode;
		ParseDialog();
		LoadActors();
	}

	/// <summary>
	/// Resets the counter and the slots, then creates a fresh DialogResources parent for this load.
	/// </summary>
	private void LoadActors()
	{
		loadedActors = 0;
		instancedCharacters = new DialogCharacter[actors.Length];
		GameObject dialogResources = new GameObject("DialogResources");
		dialogResourcesParent = dialogResources.GetComponent<Transform>();
		dialogResourcesParent.parent = MyTransform;
		dialogResourcesParent.localPosition = dialogResourcesPosition;
		dialogResourcesParent.localRotation = Quaternion.identity;
		// Fullscreen overwrites the serialized texture size with the screen size at this moment.
		if (fullscreen)
		{
			renderTextureWidth = Screen.width;
			renderTextureHeight = Screen.height;
		}
		for (int i = 0; i < actors.Length; i++)
		{
			CharacterBaseDefinition characterDefinition = actors[i].cinemaActorAsset.characterAsset.Definition;
			if (AssetBundleManager != null)
			{
				string path = ((!string.IsNullOrEmpty(characterDefinition.CharacterPrefabAbsolutePath) && AssetBundleManager.UseBuildResources) ? characterDefinition.CharacterPrefabAbsolutePath : characterDefinition.CharacterBundleAbsolutePath);
				if ((string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(characterDefinition.CharacterPrefabAbsolutePath)) || path.IsNullOrEqualTo("bundle://"))
				{
					path = characterDefinition.CharacterPrefabAbsolutePath;
				}
				// The index i travels as the callback's data because callbacks can finish in any
				// order. The returned object is used directly, without Instantiate or
				// repositioning, unlike the Resources branch below.
				AssetBundleManager.LoadFromResourcePathAsync(path.GetResourcesRelativePath(), dialogResourcesParent, i, delegate(UnityEngine.Object characterPrefab, object data)
				{
					if (!(characterPrefab == null))
					{
						Character character = ((GameObject)characterPrefab).GetComponent<Character>();
						if (character != null)
						{
							int actorIndex = (int)data;
							instancedCharacters[actorIndex] = new DialogCharacter();
							instancedCharacters[actorIndex].character = character;
							instancedCharacters[actorIndex].customAnimationController = actors[actorIndex].cinemaActorAsset.customAnimationController;
							Animator animator = character.GetComponent<Animator>();
							// An actor's own controller wins. The default controller is the
							// fallback, and with neither the prefab's controller is kept.
							if (instancedCharacters[actorIndex].customAnimationController != null)
							{
								animator.runtimeAnimatorController = instancedCharacters[actorIndex].customAnimationController;
							}
							else if (defaultAnimationController != null)
							{
								animator.runtimeAnimatorController = defaultAnimationController;
							}
							// Each character starts hidden, and UpdateDialog activates only the
							// current speaker.
							character.gameObject.AddComponent<DialogSystemCharacterAnimator>();
							character.MyGameObject.SetActive(false);
							// The camera shares the character's parent, so the preset positions
							// and rotations are local to that parent rather than to the character.
							GameObject cameraObject = new GameObject(actors[actorIndex].name + "_DialogCamera");
							Transform cameraTransform = cameraObject.GetComponent<Transform>();
							cameraTransform.parent = character.MyTransform.parent;
							cameraTransform.localPosition = actors[actorIndex].cinemaActorAsset.dialogCameraPosition;
							cameraTransform.localEulerAngles = actors[actorIndex].cinemaActorAsset.dialogCameraRotation;
							Camera camera = cameraObject.AddComponent<Camera>();
							// Clears to fully transparent black, so the texture carries alpha
							// around the character for compositing.
							camera.clearFlags = CameraClearFlags.SolidColor;
							camera.backgroundColor = new Color(0f, 0f, 0f, 0f);
							camera.fieldOfView = CameraFieldOfView;
							instancedCharacters[actorIndex].characterCamera = camera;
							instancedCharacters[actorIndex].CameraTransform = cameraTransform;
							// One texture per actor, with a 16-bit depth buffer and 2x
							// anti-aliasing, at the size decided above.
							RenderTexture renderTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, 16);
							renderTexture.antiAliasing = 2;
							camera.targetTexture = renderTexture;
							instancedCharacters[actorIndex].rendertexture = renderTexture;
							// The event fires once, from whichever callback completes the last
							// actor.
							loadedActors++;
							if (LoadComplete)
							{
								C2gs.EventAggregator.GetEvent<CharacterDialogLoaded>().Publish();
							}
						}
					}
				});
				// Skips the Resources branch once a bundle load has been started for this actor.
				continue;
			}
			string absolutePath = characterDefinition.CharacterPrefabAbsolutePath;
			// Resources branch. It instantiates the loaded prefab under DialogResources at local
			// zero, then sets it up the same way as the bundle branch.
			GameObjectExtensions.LoadFromResourcePathAsync(absolutePath.GetResourcesRelativePath(), i, delegate(UnityEngine.Object characterPrefab, object data)
			{
				if (!(characterPrefab == null))
				{
					GameObject characterObject = UnityEngine.Object.Instantiate((GameObject)characterPrefab);
					Transform characterTransform = characterObject.GetComponent<Transform>();
					Character character = characterObject.GetComponent<Character>();
					if (character != null)
					{
						characterTransform.parent = dialogResourcesParent;
						characterTransform.localPosition = Vector3.zero;
						characterTransform.localRotation = Quaternion.identity;
						int actorIndex = (int)data;
						instancedCharacters[actorIndex] = new DialogCharacter();
						instancedCharacters[actorIndex].character = character;
						instancedCharacters[actorIndex].customAnimationController = actors[actorIndex].cinemaActorAsset.customAnimationController;
						Animator animator = character.GetComponent<Animator>();
						if (instancedCharacters[actorIndex].customAnimationController != null)
						{
							animator.runtimeAnimatorController = instancedCharacters[actorIndex].customAnimationController;
						}
						else if (defaultAnimationController != null)
						{
							animator.runtimeAnimatorController = defaultAnimationController;
						}
						character.gameObject.AddComponent<DialogSystemCharacterAnimator>();
						character.MyGameObject.SetActive(false);
						GameObject cameraObject = new GameObject(actors[actorIndex].name + "_DialogCamera");
						Transform cameraTransform = cameraObject.GetComponent<Transform>();
						cameraTransform.parent = character.MyTransform.parent;
						cameraTransform.localPosition = actors[actorIndex].cinemaActorAsset.dialogCameraPosition;
						cameraTransform.localEulerAngles = actors[actorIndex].cinemaActorAsset.dialogCameraRotation;
						Camera camera = cameraObject.AddComponent<Camera>();
						camera.clearFlags = CameraClearFlags.SolidColor;
						camera.backgroundColor = new Color(0f, 0f, 0f, 0f);
						camera.fieldOfView = CameraFieldOfView;
						instancedCharacters[actorIndex].characterCamera = camera;
						instancedCharacters[actorIndex].CameraTransform = cameraTransform;
						RenderTexture renderTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, 16);
						renderTexture.antiAliasing = 2;
						camera.targetTexture = renderTexture;
						instancedCharacters[actorIndex].rendertexture = renderTexture;
						loadedActors++;
						if (LoadComplete)
						{
							C2gs.EventAggregator.GetEvent<CharacterDialogLoaded>().Publish();
						}
					}
				}
			});
		}
	}

	/// <summary>
	/// Screen.orientation is read first. Input.deviceOrientation then overrides it only for
	/// LandscapeLeft, LandscapeRight or Portrait; other readings, such as face up, keep the
	/// previous value. The index must be within dialogLines, and every instancedCharacters slot
	/// must be loaded, or a null dereference follows.
	/// </summary>
	public DialogLine UpdateDialog(int currentDialogLineIndex)
	{
		if (Screen.orientation == ScreenOrientation.LandscapeLeft)
		{
			currentOrientation = DeviceOrientation.LandscapeLeft;
		}
		else if (Screen.orientation == ScreenOrientation.Portrait)
		{
			currentOrientation = DeviceOrientation.Portrait;
		}
		if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
		{
			currentOrientation = DeviceOrientation.LandscapeLeft;
		}
		else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
		{
			currentOrientation = DeviceOrientation.LandscapeRight;
		}
		else if (Input.deviceOrientation == DeviceOrientation.Portrait)
		{
			currentOrientation = DeviceOrientation.Portrait;
		}
		currentLine = dialogLines[currentDialogLineIndex];
		// Hides every other actor and its camera before showing the speaker, so only one render
		// texture is updated per line.
		for (int i = 0; i < instancedCharacters.Length; i++)
		{
			if (i != currentLine.actorIndex)
			{
				instancedCharacters[i].character.MyGameObject.SetActive(false);
				instancedCharacters[i].characterCamera.gameObject.SetActive(false);
			}
		}
		instancedCharacters[currentLine.actorIndex].character.MyGameObject.SetActive(true);
		instancedCharacters[currentLine.actorIndex].characterCamera.gameObject.SetActive(true);
		if (!string.IsNullOrEmpty(currentLine.animationName))
		{
			// Uses SendMessage with the default option, so a character with no SetAnimation
			// receiver logs an error instead of silently ignoring it.
			instancedCharacters[currentLine.actorIndex].character.gameObject.SendMessage("SetAnimation", currentLine.animationName);
		}
		if (!string.IsNullOrEmpty(currentLine.SFXName) && AudioManager != null)
		{
			AudioManager.Play(currentLine.SFXName);
		}
		// Position is chosen in this order: the line's own override, then a fullscreen preset by
		// side, then aspect below 1.5, then portrait (only when
		// OrientationCheck.IsPortraitEnabled), otherwise dialogCameraPosition. For example, a
		// right-side line on a 1536x2048 portrait screen with portrait enabled gets
		// portraitFullScreenCameraPositionDialogRight_4_3.
		if (currentLine.setCameraPosition)
		{
			instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = currentLine.localCameraPosition;
		}
		else if (fullscreen)
		{
			switch (currentLine.characterSide)
			{
			case CHARACTER_SIDE.LEFT_SIDE:
				if (Is_4_3_Ratio)
				{
					if (OrientationCheck.IsPortraitEnabled && currentOrientation == DeviceOrientation.Portrait)
					{
						instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.portraitFullScreenCameraPositionDialogLeft_4_3;
					}
					else
					{
						instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.fullScreenCameraPositionDialogLeft_4_3;
					}
				}
				else if (OrientationCheck.IsPortraitEnabled && currentOrientation == DeviceOrientation.Portrait)
				{
					instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.portraitFullScreenCameraPositionDialogLeft;
				}
				else
				{
					instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.fullScreenCameraPositionDialogLeft;
				}
				break;
			case CHARACTER_SIDE.RIGHT_SIDE:
				if (Is_4_3_Ratio)
				{
					if (OrientationCheck.IsPortraitEnabled && currentOrientation == DeviceOrientation.Portrait)
					{
						instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.portraitFullScreenCameraPositionDialogRight_4_3;
					}
					else
					{
						instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.fullScreenCameraPositionDialogRight_4_3;
					}
				}
				else if (OrientationCheck.IsPortraitEnabled && currentOrientation == DeviceOrientation.Portrait)
				{
					instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.portraitFullScreenCameraPositionDialogRight;
				}
				else
				{
					instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.fullScreenCameraPositionDialogRight;
				}
				break;
			}
		}
		else
		{
			instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.dialogCameraPosition;
		}
		// Rotation is chosen independently of position. A line can override position and still
		// receive a preset rotation.
		if (currentLine.setCameraRotation)
		{
			instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = currentLine.localCameraRotation;
		}
		else if (fullscreen)
		{
			switch (currentLine.characterSide)
			{
			case CHARACTER_SIDE.LEFT_SIDE:
				if (Is_4_3_Ratio)
				{
					if (OrientationCheck.IsPortraitEnabled && currentOrientation == DeviceOrientation.Portrait)
					{
						instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.portraitFullScreenCameraRotationDialogLeft_4_3;
					}
					else
					{
						instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.fullScreenCameraRotationDialogLeft_4_3;
					}
				}
				else if (OrientationCheck.IsPortraitEnabled && currentOrientation == DeviceOrientation.Portrait)
				{
					instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.portraitFullScreenCameraRotationDialogLeft;
				}
				else
				{
					instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.fullScreenCameraRotationDialogLeft;
				}
				break;
			case CHARACTER_SIDE.RIGHT_SIDE:
				if (Is_4_3_Ratio)
				{
					if (OrientationCheck.IsPortraitEnabled && currentOrientation == DeviceOrientation.Portrait)
					{
						instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.portraitFullScreenCameraRotationDialogRight_4_3;
					}
					else
					{
						instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.fullScreenCameraRotationDialogRight_4_3;
					}
				}
				else if (OrientationCheck.IsPortraitEnabled && currentOrientation == DeviceOrientation.Portrait)
				{
					instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.portraitFullScreenCameraRotationDialogRight;
				}
				else
				{
					instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.fullScreenCameraRotationDialogRight;
				}
				break;
			}
		}
		else
		{
			instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.dialogCameraRotation;
		}
		// The message goes to this sequence's own GameObject, not the character. eventParams is
		// passed as a single string argument.
		if (!string.IsNullOrEmpty(currentLine.eventToFire))
		{
			if (!string.IsNullOrEmpty(currentLine.eventParams))
			{
				C2gs.Log("Dialog system: Sending message " + currentLine.eventToFire + " with params = " + currentLine.eventParams + " to game object " + base.gameObject.name);
				base.gameObject.SendMessage(currentLine.eventToFire, currentLine.eventParams);
			}
			else
			{
				C2gs.Log("Dialog system: Sending message " + currentLine.eventToFire + " to game object " + base.gameObject.name);
				base.gameObject.SendMessage(currentLine.eventToFire);
			}
		}
		// Returned so the caller can display actorName and the text for the active speaker.
		return currentLine;
	}

	/// <summary>
	/// Destruction is deferred to a coroutine, so it happens on a later frame rather than during
	/// the calling frame.
	/// </summary>
	public void CleanUp()
	{
		StartCoroutine(DelayedCleanUp());
	}

	/// <summary>
	/// RenderTextures are assets that are not freed with GameObjects, so they are destroyed
	/// explicitly before the object and its DialogResources child.
	/// </summary>
	private IEnumerator DelayedCleanUp()
	{
		yield return null;
		for (int i = 0; i < instancedCharacters.Length; i++)
		{
			UnityEngine.Object.Destroy(instancedCharacters[i].rendertexture);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// The subscription is paired with the removal in OnDestroy, so the event stops calling this
	/// component once it is destroyed.
	/// </summary>
	private void Start()
	{
		OrientationCheck.OnOrientationChange += UpdateCurrentOrientation;
	}

	private void OnDestroy()
	{
		OrientationCheck.OnOrientationChange -= UpdateCurrentOrientation;
	}

	/// <summary>
	/// Called from OrientationCheck when the device turns. It reframes the speaker from currentLine
	/// only once UpdateDialog has run.
	/// </summary>
	private void UpdateCurrentOrientation(DeviceOrientation orientation)
	{
		// With portrait disabled, orientation changes are ignored entirely and the textures keep
		// their load-time size.
		if (!OrientationCheck.IsPortraitEnabled)
		{
			return;
		}
		currentOrientation = orientation;
		// Every loaded actor gets a new texture at the current screen size, whether or not
		// fullscreen is set; null slots are skipped.
		for (int i = 0; i < instancedCharacters.Length; i++)
		{
			if (instancedCharacters[i] == null)
			{
				continue;
			}
			// The camera is detached before the old texture is destroyed, so it never targets a
			// destroyed texture.
			instancedCharacters[i].characterCamera.targetTexture = null;
			UnityEngine.Object.Destroy(instancedCharacters[i].rendertexture);
			RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 16);
			renderTexture.antiAliasing = 2;
			instancedCharacters[i].characterCamera.targetTexture = renderTexture;
			instancedCharacters[i].rendertexture = renderTexture;
			// Before the first UpdateDialog call, only the textures are rebuilt.
			if (currentLine == null)
			{
				continue;
			}
			// Reframing picks only from the fullscreen presets by side, aspect and orientation.
			// Per-line camera overrides and the fullscreen flag are not consulted here.
			switch (currentLine.characterSide)
			{
			case CHARACTER_SIDE.LEFT_SIDE:
				if (Is_4_3_Ratio)
				{
					if (OrientationCheck.IsPortraitEnabled && currentOrientation == DeviceOrientation.Portrait)
					{
						instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.portraitFullScreenCameraPositionDialogLeft_4_3;
					}
					else
					{
						instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.fullScreenCameraPositionDialogLeft_4_3;
					}
				}
				else if (OrientationCheck.IsPortraitEnabled && currentOrientation == DeviceOrientation.Portrait)
				{
					instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.portraitFullScreenCameraPositionDialogLeft;
				}
				else
				{
					instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.fullScreenCameraPositionDialogLeft;
				}
				break;
			case CHARACTER_SIDE.RIGHT_SIDE:
				if (Is_4_3_Ratio)
				{
					if (OrientationCheck.IsPortraitEnabled && OrientationCheck.IsPortraitEnabled && currentOrientation == DeviceOrientation.Portrait)
					{
						instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.portraitFullScreenCameraPositionDialogRight_4_3;
					}
					else
					{
						instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.fullScreenCameraPositionDialogRight_4_3;
					}
				}
				else if (OrientationCheck.IsPortraitEnabled && OrientationCheck.IsPortraitEnabled && currentOrientation == DeviceOrientation.Portrait)
				{
					instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.portraitFullScreenCameraPositionDialogRight;
				}
				else
				{
					instancedCharacters[currentLine.actorIndex].CameraTransform.localPosition = actors[currentLine.actorIndex].cinemaActorAsset.fullScreenCameraPositionDialogRight;
				}
				break;
			}
			// Rotation follows the same side, aspect and portrait choice as the position above.
			switch (currentLine.characterSide)
			{
			case CHARACTER_SIDE.LEFT_SIDE:
				if (Is_4_3_Ratio)
				{
					if (OrientationCheck.IsPortraitEnabled && currentOrientation == DeviceOrientation.Portrait)
					{
						instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.portraitFullScreenCameraRotationDialogLeft_4_3;
					}
					else
					{
						instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.fullScreenCameraRotationDialogLeft_4_3;
					}
				}
				else if (OrientationCheck.IsPortraitEnabled && currentOrientation == DeviceOrientation.Portrait)
				{
					instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.portraitFullScreenCameraRotationDialogLeft;
				}
				else
				{
					instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.fullScreenCameraRotationDialogLeft;
				}
				break;
			case CHARACTER_SIDE.RIGHT_SIDE:
				if (Is_4_3_Ratio)
				{
					if (OrientationCheck.IsPortraitEnabled && currentOrientation == DeviceOrientation.Portrait)
					{
						instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.portraitFullScreenCameraRotationDialogRight_4_3;
					}
					else
					{
						instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.fullScreenCameraRotationDialogRight_4_3;
					}
				}
				else if (OrientationCheck.IsPortraitEnabled && currentOrientation == DeviceOrientation.Portrait)
				{
					instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.portraitFullScreenCameraRotationDialogRight;
				}
				else
				{
					instancedCharacters[currentLine.actorIndex].CameraTransform.localEulerAngles = actors[currentLine.actorIndex].cinemaActorAsset.fullScreenCameraRotationDialogRight;
				}
				break;
			}
		}
	}
}
