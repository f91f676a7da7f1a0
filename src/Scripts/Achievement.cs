/*
 * Builds one achievement card from its parameter data and keeps its cost icons current. Initialize
 * must run first: it stores the data, fills in the title, the tier images and the description,
 * then either greys out a single-tier card or hands off to ShowImages, which hides images by
 * progress and fills the progress bar. SetActualSpendOnIcons reads the stored data to pick an
 * active or inactive sprite for four cost icons per tier. The static spentOnToggle is shared by
 * every card, and each card's FixedUpdate redraws its icons once it sees that value change.
 */
using UnityEngine;
using UnityEngine.UI;

public class Achievement : MonoBehaviour {

	/// <summary>
	/// Each value except none has its own icon slot: money, star, katana (the sword icon) and
	/// helmet.
	/// </summary>
	public enum spentType {none, money, star, katana, helmet};

	public Text text;
	public Text description;
	public Text count;
	public Image image1;
	public Image image2;
	public Image image3;
	public Image image_disabled1;
	public Image image_disabled2;
	public Image image_disabled3;
	public Image[] spentOnMoney;
	public Image[] spentOnStar;
	public Image[] spentOnSword;
	public Image[] spentOnHelmet;
	public Slider progressBar;

	JsonClasses.AchievementParams achievementParams;

	/// <summary>
	/// Shared across all cards; each card compares it with its own shownSpentOnToggle, so a single
	/// change makes every card refresh once.
	/// </summary>
	public static bool spentOnToggle = true;
	protected bool shownSpentOnToggle = true;

	/// <summary>
	/// The four icon loaders each return the active or the inactive sprite from Resources, chosen
	/// by the flag.
	/// </summary>
	public Sprite MoneyIcon(bool active)
	{
		if (active) 
			return Resources.Load<Sprite> ("Textures/UI/Achievements/achievementsMoneyBagSmall");
		else
			return Resources.Load<Sprite> ("Textures/UI/Achievements/achievementsMoneyBagSmallInactive");
	}

	public Sprite StarIcon(bool active)
	{
		if (active) 
			return Resources.Load<Sprite> ("Textures/UI/Achievements/achievementsStarSmall");
		else
			return Resources.Load<Sprite> ("Textures/UI/Achievements/achievementsStarSmallInactive");
	}

	public Sprite SwordIcon(bool active)
	{
		if (active) 
			return Resources.Load<Sprite> ("Textures/UI/Achievements/achievementsSwordSmall");
		else
			return Resources.Load<Sprite> ("Textures/UI/Achievements/achievementsSwordSmallInactive");
	}

	public Sprite HelmetIcon(bool active)
	{
		if (active) 
			return Resources.Load<Sprite> ("Textures/UI/Achievements/achievementsHelmetSmall");
		else
			return Resources.Load<Sprite> ("Textures/UI/Achievements/achievementsHelmetInactive");
	}
		
	/// <summary>
	/// Polls the shared toggle and refreshes the icons only when it differs from what this card
	/// last drew.
	/// </summary>
	void FixedUpdate()
	{
		if (shownSpentOnToggle != spentOnToggle) {
			shownSpentOnToggle = spentOnToggle;
			HaveToUpdate ();
		}
	}

	void HaveToUpdate()
	{
		SetActualSpendOnIcons ();
	}
	
	/// <summary>
	/// Titles, descriptions and tier images come from localization keys and Resources paths in the
	/// data; at most three tiers are drawn, because only image1 to image3 exist.
	/// </summary>
	public void Initialize(JsonClasses.AchievementParams achievementParams)
	{
		this.achievementParams = achievementParams;
		text.text = LocalizationManager.GetLocalizedValue (achievementParams.Name);
		for (int i = 0; i < achievementParams.Params.Length; i++) {
			switch (i) {
            		case 0: image1.sprite = Resources.Load<Sprite> (achievementParams.Params [i].Image);
				break;
			case 1:
				image2.sprite = Resources.Load<Sprite> (achievementParams.Params [i].Image);
				break;
			case 2:
				image3.sprite = Resources.Load<Sprite> (achievementParams.Params [i].Image);
				break;
			}
		}

		if (image_disabled1 != null)
			image_disabled1.sprite = Resources.Load<Sprite> (achievementParams.Image_Disabled);
		
		if (image_disabled2 != null)
			image_disabled2.sprite = Resources.Load<Sprite> (achievementParams.Image_Disabled);
		
		if (image_disabled3 != null)
			image_disabled3.sprite = Resources.Load<Sprite> (achievementParams.Image_Disabled);

		// A single-tier card shows its plain description and swaps image1 to the disabled sprite
		// if that tier is not completed; multi-tier cards show progress instead.
		if (achievementParams.Params.Length == 1) {
			description.text = LocalizationManager.GetLocalizedValue (achievementParams.Description);
			if (!achievementParams.Params [0].Completed) {
				image1.sprite = Resources.Load<Sprite> (achievementParams.Image_Disabled);
			}
				
		} else {
			ShowImages (achievementParams.Quantity);
		}

		// A card with no progress whose first tier is not done gets UnreadableText on its title
		// and description.
		if (achievementParams.Quantity == 0 && !achievementParams.Params [0].Completed) {
			text.gameObject.AddComponent<UnreadableText> ();
			description.gameObject.AddComponent<UnreadableText> ();
		}
		SetActualSpendOnIcons ();
	}

	/// <summary>
	/// Returns false for a null array, otherwise whether any element equals obj by obj.Equals, so
	/// obj must not be null.
	/// </summary>
	bool Containt<T>(T[] array, T obj)
	{
		if (array == null)
			return false;

		var list = new System.Collections.Generic.List<T>(array);
		if (list.Exists(x => obj.Equals(x)))
		{
			array = list.ToArray();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Tier i reads spentOnF, spentOnS or spentOnT for i = 0, 1, 2, and indexes the four icon
	/// arrays by i, so each needs at least as many entries as there are tiers.
	/// </summary>
	void SetActualSpendOnIcons()
	{
		for (int i = 0; i < achievementParams.Params.Length; i++) {		
			spentType[] arrayOfSpend = achievementParams.spentOnF;
			if (i == 0) {
				arrayOfSpend = achievementParams.spentOnF;
			} else if (i == 1) {
				arrayOfSpend = achievementParams.spentOnS;
			} else if (i == 2) {
				arrayOfSpend = achievementParams.spentOnT;
			}

			// Each icon is active when its type appears in the tier's list, and it is resized to
			// its sprite's native size.
			spentOnMoney [i].sprite = MoneyIcon(Containt(arrayOfSpend, spentType.money));
			spentOnMoney [i].SetNativeSize ();

			spentOnStar[i].sprite = StarIcon(Containt(arrayOfSpend, spentType.star));
			spentOnStar[i].SetNativeSize ();

			spentOnSword[i].sprite = SwordIcon(Containt(arrayOfSpend, spentType.katana));
			spentOnSword[i].SetNativeSize ();

			spentOnHelmet[i].sprite = HelmetIcon(Containt(arrayOfSpend, spentType.helmet));
			spentOnHelmet[i].SetNativeSize ();

		}
	}

	/// <summary>
	/// Tiers whose threshold Count reaches lose their disabled overlay; the others lose their
	/// active image, and the first of these sets the target. For example, with thresholds 10, 50
	/// and 100 and Count 30, the target is tier 1 and the bar reads 30/50.
	/// </summary>
	void ShowImages(int Count)
	{
		int tier = -1;

		for (int i = 0; i < achievementParams.Params.Length; i++) {
			if (Count >= achievementParams.Params [i].Count) {
				switch (i) {
				case 0:
					image_disabled1.gameObject.SetActive (false);					
					break;
				case 1:
					image_disabled2.gameObject.SetActive (false);					
					break;
				case 2:
					image_disabled3.gameObject.SetActive (false);					
					break;
				}
			} else {
				if (tier == -1) {
					tier = i;	
				}

				switch (i) {
				case 0:
					image1.gameObject.SetActive (false);
					break;

				case 1:
					image2.gameObject.SetActive (false);
					break;
				case 2:
					image3.gameObject.SetActive (false);
					break;
				}
			}
		}

		// When every tier is reached, the last tier is the target, so Count 120 with those
		// thresholds shows 100/100.
		if (tier == -1) {
			tier = achievementParams.Params.Length - 1;
		}

		int amount = achievementParams.Params[tier].Count;
		// The localized text is formatted with the target amount only when it holds a brace
		// placeholder.
		if (LocalizationManager.GetLocalizedValue (achievementParams.Description).Contains ("{")) {
			description.text = string.Format(LocalizationManager.GetLocalizedValue (achievementParams.Description), amount);
		} else {
			description.text = LocalizationManager.GetLocalizedValue (achievementParams.Description);
		}


		// Clamping keeps the bar and the "n/m" label from going past the target.
		if (Count > amount) {
			Count =  amount;
		}
		progressBar.minValue = 0;
		progressBar.maxValue = amount;
		progressBar.value = Count;		
		count.text = Count.ToString () + "/" + amount.ToString ();
	}
}
