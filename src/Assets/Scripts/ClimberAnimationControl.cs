/*
 * Drives the climber's layered sprite rig: a body, an arm, a helmet and a sword. Awake publishes
 * the instance as a static singleton and loads per-frame placement data from a JSON resource into
 * a dictionary. It then picks sword and helmet sprites from the equipped items or from tutorial
 * defaults, and places both. Each later animation step goes through SetParts. SetParts swaps the
 * body and arm sprites supplied by InitializeTTT, then repositions the sword and helmet from the
 * same placement table: by arm sprite name for the sword, and by "helmet_" plus the frame index
 * for the helmet.
 */
using JsonClasses;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClimberAnimationControl : MonoBehaviour
{
	public SpriteRenderer bodyRenderer;

	public SpriteRenderer armRenderer;

	public SpriteRenderer helmetRenderer;

	public SpriteRenderer swordRenderer;

	public GameObject swordItself;

	/// <summary>
	/// Assigned in Awake, so it is null until an instance has awakened and refers to the most
	/// recently awakened one if several exist.
	/// </summary>
	public static ClimberAnimationControl Instance;

	/// <summary>
	/// Frame index last applied by SetParts. It starts at 0, so a first call with index 0 changes
	/// nothing until some other index has been applied.
	/// </summary>
	protected int lastIndex;

	/// <summary>
	/// Placement table loaded once from JsonData/SwordFrames. Sword entries are looked up by arm
	/// sprite name and helmet entries by "helmet_" plus the frame index.
	/// </summary>
	protected Dictionary<string, Frame> _swordFrames = new Dictionary<string, Frame>();

	private void Awake()
	{
		Instance = this;
		// Loading must come first, because both positioning calls below read _swordFrames.
		LoadData();
		SetCurrentSwordSprite();
		SetCurrentHelmetSprite();
		// At startup the sword is placed from whatever sprite the arm renderer already holds, and
		// the helmet from frame 0.
		SetSwordPosition(swordItself.transform);
		SetHelmetPosition(helmetRenderer, 0);
	}

	private void SetCurrentSwordSprite()
	{
		// During the tutorial the equipped slot is not read, and sprite 0 is used, the same one
		// Katana gets. After it, an Id matching none of the names leaves the current sprite
		// unchanged. A missing "leftarm" key throws KeyNotFoundException.
		if (!GameConstants.Tutorial.isComplete)
		{
			swordRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Swords/0");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Katana")
		{
			swordRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Swords/0");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Machete")
		{
			swordRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Swords/1");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Lawgiver")
		{
			swordRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Swords/2");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Chainsword")
		{
			swordRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Swords/3");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "LuckySword")
		{
			swordRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Swords/4");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Bloodletter")
		{
			swordRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Swords/5");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Plasmacutter")
		{
			swordRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Swords/6");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Kukri")
		{
			swordRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Swords/7");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Yorick")
		{
			swordRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Swords/8");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "PXsword")
		{
			swordRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Swords/9");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "DemonSword")
		{
			swordRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Swords/10");
		}
	}

	private void SetCurrentHelmetSprite()
	{
		// The tutorial default is sprite 1, shared with HelmetAF. An unmatched Id keeps the
		// current sprite, and a missing "head" key throws.
		if (!GameConstants.Tutorial.isComplete)
		{
			helmetRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Helmets/1");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "HelmetAF")
		{
			helmetRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Helmets/1");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "DefenderWastelands")
		{
			helmetRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Helmets/2");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "Bucket")
		{
			helmetRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Helmets/3");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "Friday")
		{
			helmetRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Helmets/4");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "UrbanKendo")
		{
			helmetRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Helmets/5");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "RedBaron")
		{
			helmetRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Helmets/6");
			return;
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "NorthernHelmet")
		{
			helmetRenderer.sprite = Resources.Load<Sprite>("Textures/OnPlayerItems/Helmets/7");
		}
	}

	private void LoadData()
	{
		LoadSwordAnimationData();
	}

	private void LoadSwordAnimationData()
	{
		Frames frames = JsonUtility.FromJson<Frames>(Resources.Load<TextAsset>("JsonData/SwordFrames").text);
		foreach (Frame frame in frames.frames)
		{
			// Add throws ArgumentException on a repeated frameName, so every frame name in the
			// JSON must be unique.
			_swordFrames.Add(frame.frameName, frame);
		}
	}

	public void SetParts(int index, bool attack)
	{
		// Calls with an unchanged index are ignored, even if attack differs, so the arm switches
		// between attack and idle sprites only together with an index change.
		if (lastIndex != index)
		{
			lastIndex = index;
			SetBodyPosition(bodyRenderer, index);
			// The arm must be set before the sword, because SetSwordPosition looks up its
			// placement by the new arm sprite's name.
			SetArmAnimation(armRenderer, index, attack);
			SetSwordPosition(swordItself.transform);
			SetHelmetPosition(helmetRenderer, index);
		}
	}

	private void SetSwordPosition(Transform changeMe)
	{
		// After the tutorial, the sword shows only while GameConstants.Katana is above zero; when
		// hidden, placement is skipped. During the tutorial it shows only if haveKatana is set,
		// but it is still positioned.
		if (GameConstants.Katana <= 0 && GameConstants.Tutorial.isComplete)
		{
			changeMe.gameObject.SetActive(false);
			return;
		}
		if (GameConstants.Tutorial.isComplete)
		{
			changeMe.gameObject.SetActive(true);
		}
		if (!GameConstants.Tutorial.isComplete && GameConstants.Tutorial.haveKatana)
		{
			changeMe.gameObject.SetActive(true);
		}
		else if (!GameConstants.Tutorial.isComplete)
		{
			changeMe.gameObject.SetActive(false);
		}
		if (armRenderer == null || armRenderer.sprite == null)
		{
			return;
		}
		// Throws KeyNotFoundException if the arm sprite's name has no entry in the table.
		float elementRotationDegrees = _swordFrames[armRenderer.sprite.name].elementRotationDegrees;
		float elementPositionX = _swordFrames[armRenderer.sprite.name].elementPositionX;
		float elementPositionY = _swordFrames[armRenderer.sprite.name].elementPositionY;
		SetMeCurrent(changeMe, elementPositionX, elementPositionY, elementRotationDegrees);
	}

	private void SetArmAnimation(SpriteRenderer renderer, int index, bool attack)
	{
		if (attack)
		{
			// Attack and idle arm sprites for the same index both come from InitializeTTT.
			renderer.sprite = InitializeTTT.Instance.GetArmSpriteAttack(index);
		}
		else
		{
			renderer.sprite = InitializeTTT.Instance.GetArmSpriteIdle(index);
		}
	}

	private void SetHelmetPosition(SpriteRenderer renderer, int index)
	{
		// Visibility follows the sword's rules, using GameConstants.Helmet and haveHelmet instead.
		if (GameConstants.Helmet <= 0 && GameConstants.Tutorial.isComplete)
		{
			renderer.gameObject.SetActive(false);
			return;
		}
		if (!renderer.gameObject.activeSelf && GameConstants.Tutorial.isComplete)
		{
			renderer.gameObject.SetActive(true);
		}
		if (!GameConstants.Tutorial.isComplete && GameConstants.Tutorial.haveHelmet)
		{
			renderer.gameObject.SetActive(true);
		}
		else if (!GameConstants.Tutorial.isComplete)
		{
			renderer.gameObject.SetActive(false);
		}
		// For example, index 3 reads the entry "helmet_3". An index with no entry throws.
		string frameName = "helmet_" + index;
		float elementRotationDegrees = _swordFrames[frameName].elementRotationDegrees;
		float elementPositionX = _swordFrames[frameName].elementPositionX;
		float elementPositionY = _swordFrames[frameName].elementPositionY;
		SetMeCurrent(renderer.transform, elementPositionX, elementPositionY, elementRotationDegrees);
	}

	private void SetBodyPosition(SpriteRenderer renderer, int index)
	{
		renderer.sprite = InitializeTTT.Instance.GetClimberBody(index);
	}

	private void SetMeCurrent(Transform setMe, float x, float y, float angle)
	{
		if (!(x == float.NaN) && !(y == float.NaN))
		{
			// Only the local X and Y and the Z rotation are replaced. The local Z position and the
			// X and Y rotation keep their current values.
			setMe.localPosition = new Vector3(x, y, setMe.localPosition.z);
			setMe.localEulerAngles = new Vector3(setMe.localEulerAngles.x, setMe.localEulerAngles.y, angle);
		}
	}

	private void Start()
	{
	}

	private void FixedUpdate()
	{
	}
}
