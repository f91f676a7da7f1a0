/*
 * Handles pickups of in-level items by their ID: money, energy, surprise box, katana, helmet and
 * alien blood. Initialize must run first; it stores the parameters, finds the Player and GameUI
 * objects and, for katana and helmet, swaps the sprite to match the equipped gear. Touching the
 * object named Player starts a coroutine that either sets tutorial flags or updates the shared
 * GameConstants counters, UI and challenges, then hides the sprite and collider. A box pickup
 * reloads the bonus table, draws a weighted random entry and applies its effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using JsonClasses;	//for {} like Json classes

public partial class Item : MonoBehaviour
{
	/// <summary>
	/// Set by Initialize; its ID chooses every behaviour below, and OnDisable reads it, so
	/// Initialize must run before the component is disabled.
	/// </summary>
	private JsonClasses.ItemParams itemParam;
	/// <summary>
	/// Static and shared by every item; loaded from Resources JsonData/BonusesBox and reloaded on
	/// each box pickup.
	/// </summary>
	private static JsonClasses.BonusBox bonusBoxItems;

	private GameObject player;
	private GameObject gameUI;
	protected SpriteRenderer _itsSpriteRenderer;

	/// <summary>
	/// Captured in Initialize from isCrazyMoney or isHeat, so a mode that starts after this item
	/// spawns does not raise its money.
	/// </summary>
	private bool isCrazyMoney;

	/// <summary>
	/// When true, the pickup waits 0.15 s and throws a light effect first.
	/// </summary>
	private bool expanded = false;

	/// <summary>
	/// Set once alien blood has been thrown; OnTriggerEnter then ignores further contacts.
	/// </summary>
	private bool blankItem = false;



	public static void ReadBonusBoxData()
	{
		TextAsset textAsset = Resources.Load<TextAsset>("JsonData/BonusesBox");
		bonusBoxItems = JsonUtility.FromJson<JsonClasses.BonusBox>(textAsset.text);

		if (bonusBoxItems == null)
			Utils.LOG_ERROR("BonusesBox data is empty");
	}


	public void Initialize(JsonClasses.ItemParams itemParam)
	{
		isCrazyMoney = GameConstants.isCrazyMoney || GameConstants.isHeat;

		this.itemParam = itemParam;
		player = GameObject.FindGameObjectWithTag("Player");
		gameUI = GameObject.FindGameObjectWithTag("GameUI");

		ExpandColliderIfNeed();

		if (itemParam.ID.Equals("Katana"))
		{
			_itsSpriteRenderer = GetComponent<SpriteRenderer>();
			_itsSpriteRenderer.sprite = GetActualSwordSprite();
			transform.localPosition = new Vector3(0, -0.29f, 0);
		}
		if (itemParam.ID.Equals("Helmet"))
		{
			_itsSpriteRenderer = GetComponent<SpriteRenderer>();
			_itsSpriteRenderer.sprite = GetActualHelmetSprite();
		}
		if (itemParam.ID.Equals("Box"))
		{
			HorseshoeController.ShowBeenLucky(3f);
		}
	}


	private Sprite GetActualSwordSprite()
	{
		// During the tutorial the first sword sprite is used whatever is equipped. Afterwards the
		// left-arm item ID selects Swords/0s to 10s, and an unknown ID returns null, leaving the
		// renderer without a sprite.
		if (!GameConstants.Tutorial.isComplete)
		{
			return Resources.Load<Sprite>("Textures/Items/Swords/0s");
		}

		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Katana")
		{
			return Resources.Load<Sprite>("Textures/Items/Swords/0s");
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Machete")
		{
			return Resources.Load<Sprite>("Textures/Items/Swords/1s");
		}

		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Lawgiver")
		{
			return Resources.Load<Sprite>("Textures/Items/Swords/2s");
		}

		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Chainsword")
		{
			return Resources.Load<Sprite>("Textures/Items/Swords/3s");
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "LuckySword")
		{
			return Resources.Load<Sprite>("Textures/Items/Swords/4s");
		}

		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Bloodletter")
		{
			return Resources.Load<Sprite>("Textures/Items/Swords/5s");
		}

		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Plasmacutter")
		{
			return Resources.Load<Sprite>("Textures/Items/Swords/6s");
		}

		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Kukri")
		{
			return Resources.Load<Sprite>("Textures/Items/Swords/7s");
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "Yorick")
		{
			return Resources.Load<Sprite>("Textures/Items/Swords/8s");
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "PXsword")
		{
			return Resources.Load<Sprite>("Textures/Items/Swords/9s");
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id == "DemonSword")
		{
			return Resources.Load<Sprite>("Textures/Items/Swords/10s");
		}

		return null;
	}


	private Sprite GetActualHelmetSprite()
	{
		// Same scheme for the head slot: the tutorial or HelmetAF gives 0h, six other IDs give 1h
		// to 6h, and anything else gives null.
		if (!GameConstants.Tutorial.isComplete)
		{
			return Resources.Load<Sprite>("Textures/Items/Helmets/0h");
		}

		if (GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "HelmetAF")
		{
			return Resources.Load<Sprite>("Textures/Items/Helmets/0h");
		}

		if (GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "DefenderWastelands")
		{
			return Resources.Load<Sprite>("Textures/Items/Helmets/1h");
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "Bucket")
		{
			return Resources.Load<Sprite>("Textures/Items/Helmets/2h");
		}
		if (GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "Friday")
		{
			return Resources.Load<Sprite>("Textures/Items/Helmets/3h");
		}

		if (GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "UrbanKendo")
		{
			return Resources.Load<Sprite>("Textures/Items/Helmets/4h");
		}

		if (GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "RedBaron")
		{
			return Resources.Load<Sprite>("Textures/Items/Helmets/5h");
		}

		if (GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "NorthernHelmet")
		{
			return Resources.Load<Sprite>("Textures/Items/Helmets/6h");
		}

		return null;
	}

	void OnTriggerEnter(Collider collider)
	{
		if(blankItem)
		{
			return;
		}

		// Expanded items are collected 0.15 s after contact; others get no added delay.
		StartCoroutine(DelayedOnTriggerEnter(collider, expanded ? 0.15f : 0f));
	}

	IEnumerator DelayedOnTriggerEnter(Collider collider, float delay)
	{
		// Matches the collider's object name, not the tag that Initialize uses to find the player.
		if (collider.gameObject.name.Equals("Player"))
		{

			// The tutorial branch never yields, so it runs at once; it records helmet and katana
			// for the tutorial and always hides the item.
			if (!GameConstants.Tutorial.isComplete)
			{
				if (!itemParam.ID.Equals("Money"))
				{
					Utils.FlashNow(transform);
				}

				if (itemParam.ID.Equals("Helmet"))
				{
					GameConstants.Tutorial.haveHelmet = true;
					HideRendererAndCollider();
				}
				if (itemParam.ID.Equals("Katana"))
				{
					GameConstants.Tutorial.haveKatana = true;
					HideRendererAndCollider();
				}
				if (itemParam.ID == "Money")
				{
					Enemy.ShowMoneyAnim(itemParam.Money, default);
				}
				if (itemParam.ID == "AlienBlood")
				{
					Thrower.Instance.ThrowBloods(1, Utils.FromWorldToUI(transform.position));
				}
				HideRendererAndCollider();

				if (InitializeTTT.Instance != null)
				{
					InitializeTTT.PlaySound(itemParam.Sound);
				}

			}
			else
			{
				if (expanded)
				{
					ThrowLight.ThrowLightNow(transform);	
				}

				yield return new WaitForSeconds(delay);

				if (!itemParam.ID.Equals("Money"))
				{
					Utils.FlashNow(transform);
				}

				if (itemParam.ID.Equals("Money"))
				{
					// The int cast keeps Money_Mult to one decimal and the division truncates. For
					// example, Money 5, Money_Mult 1.5 and MoneyMultiplier 2 give 5*15*2/10 = 15.
					int money = (itemParam.Money * (int)(GameConstants.AchievementSkills.Money_Mult * 10)) * GameConstants.Shop.MoneyMultiplier / 10;
					if (isCrazyMoney)
					{
						// Applied after the division, so 15 with a MoneyMultiplier2 of 3 becomes
						// 45.
						money *= GameConstants.Shop.MoneyMultiplier2;
					}
					TextThrower.Instance.ThrowText(Utils.FromWorldToUI(transform.position), "+ " + money.ToString());
					Enemy.ShowMoneyAnim(money, transform.position);
					HideRendererAndCollider();
				}
				if (itemParam.ID.Equals("Energy"))
				{
					GameConstants.OneGameStatistics.EnergyCntr++;
					GameConstants.Statistics.EnergyCntr++;

					// Below capacity, the energy count rises by one. At capacity, the pickup
					// starts energy mode instead, with the item's time plus the shop bonus and the
					// item's speed.
					if (GameConstants.Energy < GameConstants.EnergySlot)
					{
						GameConstants.Energy++;
						GameUI.Instance.Energy.transform.parent.Pulsate(GameConstants.defaultGameItemPulsationTimeUp, GameConstants.defaultGameItemPulsationSizeUp, GameConstants.defaultGameItemPulsationTimeDown, 0.0f);
					}
					else
					{
						GameConstants.isEnergy = true;
						GameConstants.EnergyTime = itemParam.Time + GameConstants.Shop.EnergyTime;
						GameConstants.Speed.ENERGY_SPEED = itemParam.Speed;
					}
					// The defaults are recorded on every energy pickup, in either case.
					GameConstants.DefaultEnergyTime = itemParam.Time;
					GameConstants.Speed.DEFAULT_ENERGY_SPEED = itemParam.Speed;

					HideRendererAndCollider();

					ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Collect, itemParam.ID);
				}
				if (itemParam.ID.Equals("Box"))
				{
					GameConstants.OneGameStatistics.SurpriseBoxCntr++;

					GameConstants.Statistics.BoxCntr++;

					GameConstants.isBonusesBox = true;
					HideRendererAndCollider();
					GenerateBonusBox();


					ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Collect, itemParam.ID);
				}
				if (itemParam.ID.Equals("Katana"))
				{
					// Collected only if a slot is free. For example, KatanaSlot 2 plus
					// Katana_Slot_Inc 1 gives 3, so with 3 katanas held, 3 >= 4 fails and the item
					// stays visible and touchable.
					if (GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc >= GameConstants.Katana + 1)
					{
						GameConstants.Statistics.KatanasCntr++;
						GameConstants.OneGameStatistics.KatanasCntr++;

						GameConstants.Katana++;
						GameUI.Instance.Katana.transform.parent.Pulsate(GameConstants.defaultGameItemPulsationTimeUp, GameConstants.defaultGameItemPulsationSizeUp, GameConstants.defaultGameItemPulsationTimeDown, 0.0f);
						HideRendererAndCollider();

						ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Collect, itemParam.ID);

					}
				}

				if (itemParam.ID.Equals("Helmet"))
				{
					// Same free-slot rule as the katana, using the helmet counts.
					if (GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc >= GameConstants.Helmet + 1)
					{
						GameConstants.Statistics.HelmetCntr++;
						GameConstants.OneGameStatistics.HelmetCntr++;

						GameConstants.Helmet++;
						GameUI.Instance.Helmet.transform.parent.Pulsate(GameConstants.defaultGameItemPulsationTimeUp, GameConstants.defaultGameItemPulsationSizeUp, GameConstants.defaultGameItemPulsationTimeDown, 0.0f);
						HideRendererAndCollider();

						ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Collect, itemParam.ID);

					}
				}
				if (itemParam.ID.Equals("AlienBlood"))
				{
					int bloodCount = GameConstants.Shop.AlienBloodMultiplier;

					if (Thrower.Instance != null)
					{
						Thrower.Instance.ThrowBloods(bloodCount, Utils.FromWorldToUI(transform.position));
						// Only set when the blood was thrown; without a Thrower the item is still
						// hidden but not blanked.
						blankItem = true;
					}

					HideRendererAndCollider();
				}
				// Stars, the UI refresh and the sound follow every pickup in this branch,
				// including a katana or helmet left uncollected for lack of room.
				int expCount = 2;
				if (Thrower.Instance != null)
				{
					Thrower.Instance.ThrowStars(expCount, Utils.FromWorldToUI(transform.position));
				}
				if (GameUI.Instance != null)
				{
					GameUI.Instance.UpdateData();
				}

				if (InitializeTTT.Instance != null)
				{
					InitializeTTT.PlaySound(itemParam.Sound);
				}
			}
		}
	}

	private void HideRendererAndCollider()
	{
		// Needs both a SpriteRenderer and a BoxCollider on this object; the GameObject stays
		// active, so OnDisable does not run from this.
		GetComponent<SpriteRenderer>().enabled = false;
		GetComponent<BoxCollider>().enabled = false;
	}

	void OnDisable()
	{
		// Runs when the component or object is disabled or destroyed, and decrements the generated
		// count for this item type.
		if (itemParam.ID.Equals("Katana"))
		{
			GameConstants.KatanaGenerated--;
		}
		if (itemParam.ID.Equals("Helmet"))
		{
			GameConstants.HelmetGenerated--;
		}
	}

	private bool IsInventoryPossible()
	{
		// True if any enabled type has a free slot; GetItemIndex gives the Inventory entry weight
		// only in that case.
		if (GameConstants.isKatanaEnabled && GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc > GameConstants.Katana)
		{
			return true;
		}
		if (GameConstants.isHelmetEnabled && GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc > GameConstants.Helmet)
		{
			return true;
		}
		if (GameConstants.isEnergyEnabled && GameConstants.EnergySlot > GameConstants.Energy)
		{
			return true;
		}
		return false;
	}

	private int GetItemIndex()
	{
		// Inventory's weight is zeroed when nothing could be refilled, so it drops out of both the
		// total and the draw.
		float[] possibilities = new float[bonusBoxItems.bonusBoxList.Length];
		float allPossibility = 0.0f;
		for (int i = 0; i < bonusBoxItems.bonusBoxList.Length; i++)
		{
			if (bonusBoxItems.bonusBoxList[i].ID.Equals("Inventory"))
			{
				if (IsInventoryPossible())
				{
					possibilities[i] = bonusBoxItems.bonusBoxList[i].Possibility;
					allPossibility += bonusBoxItems.bonusBoxList[i].Possibility;
				}
				else
				{
					possibilities[i] = 0;
				}
			}
			else
			{
				possibilities[i] = bonusBoxItems.bonusBoxList[i].Possibility;
				allPossibility += bonusBoxItems.bonusBoxList[i].Possibility;
			}
		}

		float rnd = Utils.RandomRange(0.0f, allPossibility);
		if (rnd > allPossibility)
		{
			return -1;
		}
		allPossibility = 0.0f;
		for (int i = 0; i < possibilities.Length; i++)
		{
			// Cumulative ranges include both ends and the first match wins. With weights 2, 0, 3
			// and rnd 2.5, the draw skips [0,2] and [2,2] and lands in [2,5], giving index 2; rnd
			// exactly 2 gives index 0.
			if (allPossibility <= rnd && rnd <= allPossibility + possibilities[i])
			{
				// An entry whose MinFloor plus FirstFloor is at or above MaxGeneratedFloor is
				// rejected by redrawing from scratch; its weight stays in the total.
				if (bonusBoxItems.bonusBoxList[i].MinFloor + GameConstants.FirstFloor >= GameConstants.MaxGeneratedFloor)
				{
					return GetItemIndex();
				}
				return i;
			}
			allPossibility += possibilities[i];
		}

		return -1;
	}

	private void GenerateBonusBox()
	{
		// Reloads the table from resources before every draw.
		ReadBonusBoxData();
		int index = GetItemIndex();
		// A result of -1 means the box has no effect and shows no message.
		if (index == -1)
		{
			return;
		}
		int money = 0;
		if (bonusBoxItems.bonusBoxList[index].ID.Equals("Money"))
		{
			// Unlike a money pickup, MoneyMultiplier2 always applies here. For example, Money 100,
			// Money_Mult 1.5, MoneyMultiplier 1 and MoneyMultiplier2 2 give 100*15*1*2/10 = 300.
			money = (bonusBoxItems.bonusBoxList[index].Money * (int)(10 * GameConstants.AchievementSkills.Money_Mult) * GameConstants.Shop.MoneyMultiplier * GameConstants.Shop.MoneyMultiplier2) / 10;
#pragma warning disable UNT0019 // Invoking anonymous function may lead to memory leak (and more) temporarily
			Enemy.ShowMoneyAnim(money, transform.position);
#pragma warning restore UNT0019 // Invoking anonymous function may lead to memory leak (and more) temporarily
#pragma warning disable UNT0019 // Invoking anonymous function may lead to memory leak (and more) temporarily
			TextThrower.Instance.ThrowText(Utils.FromWorldToUI(transform.position), "+ " + money.ToString());
#pragma warning restore UNT0019 // Invoking anonymous function may lead to memory leak (and more) temporarily
		}
		if (bonusBoxItems.bonusBoxList[index].ID.Equals("Enemy"))
		{
			GameConstants.Statistics.EnemyBoxCntr++;
			GameConstants.BonusesEnemyCount++;
		}

		if (bonusBoxItems.bonusBoxList[index].ID.Equals("KVVG"))
		{
			// The entry's Time is truncated to a whole count of floors, as for Heat below.
			GameConstants.kvvgFloorLeft += (int)(bonusBoxItems.bonusBoxList[index].Time);
		}

		if (bonusBoxItems.bonusBoxList[index].ID.Equals("GodMode"))
		{
			GameConstants.Statistics.GodModeCntr++;
			GameConstants.isGodModeShield = true;
			// Adds to any remaining shield time rather than replacing it.
			GameConstants.GodModeShieldTime += bonusBoxItems.bonusBoxList[index].Time + GameConstants.Shop.ShieldTime;
		}

		if (bonusBoxItems.bonusBoxList[index].ID.Equals("Guard"))
		{
			GameConstants.Statistics.GuardModeCntr++;
			GameConstants.isGodModeFalling = true;
			// The count comes from the shop value; the entry's Time is not used.
			GameConstants.GuardModeCount += GameConstants.Shop.MeatGrinderCount;
		}

		if (bonusBoxItems.bonusBoxList[index].ID.Equals("Inventory"))
		{
			GameConstants.Statistics.InventoryCntr++;
			// Fills each enabled type with positive capacity to its maximum.
			if (GameConstants.isKatanaEnabled && GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc > 0)
			{
				GameConstants.Katana = GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc;
			}
			if (GameConstants.isHelmetEnabled && GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc > 0)
			{
				GameConstants.Helmet = GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc;
			}
			if (GameConstants.isEnergyEnabled && GameConstants.EnergySlot > 0)
			{
				GameConstants.Energy = GameConstants.EnergySlot;
			}
		}

		if (bonusBoxItems.bonusBoxList[index].ID.Equals("CrazyMoney"))
		{

			GameConstants.Statistics.CrazyMoneyCntr++;

			GameConstants.isCrazyMoney = true;
			GameConstants.CrazyMoneyTime += bonusBoxItems.bonusBoxList[index].Time;
		}

		if (bonusBoxItems.bonusBoxList[index].ID.Equals("Heat"))
		{
			GameConstants.heatFloorLeft += (int)(bonusBoxItems.bonusBoxList[index].Time);
		}

		if (GameUI.Instance != null && !string.IsNullOrEmpty(bonusBoxItems.bonusBoxList[index].Name))
		{

			// A placeholder in the localized text is filled with money, which stays 0 for every
			// entry except Money.
			if (LocalizationManager.GetLocalizedValue(bonusBoxItems.bonusBoxList[index].Name).Contains("{"))
			{

				GameUI.Instance.ShowBoxItem(String.Format(LocalizationManager.GetLocalizedValue(bonusBoxItems.bonusBoxList[index].Name), money));

			}
			else
			{
				GameUI.Instance.ShowBoxItem(LocalizationManager.GetLocalizedValue(bonusBoxItems.bonusBoxList[index].Name));

			}
		}
	}
}
