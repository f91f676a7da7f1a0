using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Окно формирования награды для ачивок класса супергерой.
/// </summary>
public class AchievementPopupWindow : MonoBehaviour
{
    /// <summary>
    /// Картинка, отображаемая в окне, соответствующая супергерою.
    /// </summary>
    public Image ach_image;

    /// <summary>
    /// Текстовое поле названия ачивки.
    /// </summary>
    public Text ach_name;

    /// <summary>
    /// Текстовое поле количества бонусных баллов.
    /// </summary>
    public Text points;

    /// <summary>
    /// Текстовое поле покупки за денежку.
    /// </summary>
    public Text money_text;

    /// <summary>
    /// Текстовое поле покупки за звёздочку.
    /// </summary>
    public Text score_text;

    /// <summary>
    /// Текстовое поле покупки дополнительного слота для катаны.
    /// </summary>
    public Text katana_slot_text;

    /// <summary>
    /// Текстовое поле покупки дополнительного слота для шлема.
    /// </summary>
    public Text helmet_slot_text;

    /// <summary>
    /// Кнопка закрытия окна.
    /// </summary>
    public Button close_button;

    /// <summary>
    /// Галочка покупки за денежку.
    /// </summary>
    public GameObject money_chb;

    /// <summary>
    /// Галочка покупки за звёздочку.
    /// </summary>
    public GameObject score_chb;

    /// <summary>
    /// Галочка покупки дополнительного слота для катаны.
    /// </summary>
    public GameObject katana_chb;

    /// <summary>
    /// Галочка покупик дополнительного слота для шлема.
    /// </summary>
    public GameObject helmet_chb;

    // Игровой объект для подключения...
    /// <summary>
    /// Ссылка на игровой объект для подключения окна.
    /// </summary>
    public GameObject popupWindow;

    /// <summary>
    /// Ссылка на позицию раскрытого окна.
    /// </summary>
    public GameObject popupWindowOpenedPosition;

    /// <summary>
    /// Ссылка на позицию скрытого окна.
    /// </summary>
    public GameObject popupWindowClosedPosition;

    /// <summary>
    /// Не может прозрачным быть...
    /// </summary>
    public Graphic doesNotTouchAnyElse;

    /// <summary>
    /// Canvas родителя
    /// </summary>
    protected Canvas itsCanvas;

    // Бонус...
    /// <summary>
    /// Значение бонусной покупки за денежку.
    /// </summary>
    private int money_skill;

    /// <summary>
    /// Значение бонусной покупки за звёздочку.
    /// </summary>
    private int score_skill;

    /// <summary>
    /// Значение бонусной покупки дополнительного слота для шлема.
    /// </summary>
    private int helmet_skill;

    /// <summary>
    /// Значение бонусной покупки дополнительного слота для катаны.
    /// </summary>
    private int katana_skill;

    // Бонусные баллы...
    /// <summary>
    /// Общее число бонусных баллов.
    /// </summary>
    private int total_ach_points = GameConstants.Shop.AchPoints;

    // Конструктор класса...
    /// <summary>
    /// Конструктор класса.
    /// </summary>
    public AchievementPopupWindow(){}

    private JsonClasses.AchievementParams itAchievement;
    public static AchievementPopupWindow Instance;
    // Действия при пробуждении...
    /// <summary>
    /// Awake вызывается при пробуждении сцены.
    /// </summary>
    public void Awake()
    {
        // Overwritten by every Awake call, including the reruns from Update and AwakeOnEnable.
        Instance = this;
        gameObject.SetActive(true);
        // Start at the closed position, because OpenWindow slides the panel in from here.
        popupWindow.transform.position = popupWindowClosedPosition.transform.position;
        if (itsCanvas == null)
        {
            itsCanvas = GetComponent<Canvas>();
        }
    }

    /// <summary>
    /// Static, so each sprite is loaded once and shared by all instances. Resources.Load returns
    /// null for a missing path, and that null is cached as well.
    /// </summary>
    private static Dictionary<string, Sprite> _achievementsSprites = new Dictionary<string, Sprite>();

    private Sprite GetSprite(string name)
    {
        if (!_achievementsSprites.ContainsKey(name))
        {
            _achievementsSprites.Add(name, Resources.Load<Sprite>(name));
        }
        
        return _achievementsSprites[name];
    }

    public void AwakeOnEnable()
    {
        Awake();
        OpenWindow();
        total_ach_points = GameConstants.Shop.AchPoints;
        money_skill = 0;
        score_skill = 0;
        helmet_skill = 0;
        katana_skill = 0;
        money_chb.SetActive(false);
        score_chb.SetActive(false);
        katana_chb.SetActive(false);
        helmet_chb.SetActive(false);
        // A null result hides the window instead of showing a reward.
        itAchievement = CalculateAchievements.GetActiveAchievement();
        if (itAchievement != null)
        {
            for (int i = 0; i < itAchievement.Params.Length; i++)
            {
                // When several steps are completed but not finished, the last one in the array
                // sets the image.
                if (itAchievement.Params[i].Completed && itAchievement.Params[i].Finished == false)
                {
                    gameObject.SetActive(true);
                    ach_image.sprite = GetSprite(itAchievement.Params[i].Image);
                    ach_image.SetNativeSize();
                    ach_name.text = LocalizationManager.GetLocalizedValue(itAchievement.Name);
                }
            }
                
        }
        else
        {
            gameObject.SetActive(false);
        }
        // Shows the current value and the value after purchase, so with Money_Mult at 1 the text
        // gets 1 and 1.1. The slot lines add the base slot count, so base 2 with increment 1 gives
        // 3 and 4.
        money_text.text = string.Format(LocalizationManager.GetLocalizedValue("Achievements_Money_Score_Text"), GameConstants.AchievementSkills.Money_Mult, GameConstants.AchievementSkills.Money_Mult + 0.1f);
        score_text.text = string.Format(LocalizationManager.GetLocalizedValue("Achievements_Money_Score_Text"), GameConstants.AchievementSkills.Score_Mult, GameConstants.AchievementSkills.Score_Mult + 0.1f);
        katana_slot_text.text = string.Format(LocalizationManager.GetLocalizedValue("Achievements_Katana_Helmet_Text"), GameConstants.AchievementSkills.Katana_Slot_Inc + GameConstants.KatanaSlot, GameConstants.AchievementSkills.Katana_Slot_Inc + GameConstants.KatanaSlot + 1);
        helmet_slot_text.text = string.Format(LocalizationManager.GetLocalizedValue("Achievements_Katana_Helmet_Text"), GameConstants.AchievementSkills.Helmet_Slot_Inc + GameConstants.HelmetSlot, GameConstants.AchievementSkills.Helmet_Slot_Inc + GameConstants.HelmetSlot + 1);
        total_ach_points = GameConstants.Shop.AchPoints;
    }

    /// <summary>
    /// Действия при запуске сцены.
    /// </summary>
    private void Start(){}

    private bool inited;
    /// <summary>
    /// Здесь задаём действия при каждом тике.
    /// </summary>
    private void Update()
    {
        // Awake is rerun once, after saved data and the achievement list are loaded and more than
        // two seconds of play time have passed. The inited flag keeps it from repeating.
        if (!inited && ToTheTop.SaveLoadData.gameLoaded && CalculateAchievements.achievementsList != null && Time.time > 2)
        {
            inited = true;
            Awake();
        }
    }

    /// <summary>
    /// Действия с заданным фиксированным интервалом времени. (...)
    /// </summary>
    private void FixedUpdate()
    {
        // Re-evaluated every physics step, so the close button unlocks as soon as the last point
        // is spent.
        close_button.interactable = AreAllChoosed();
        points.text = LocalizationManager.GetLocalizedValue("Achievements_Popup_Points") + total_ach_points.ToString();
    }

    /// <summary>
    /// Метод, отвечающий за раскрытие окна.
    /// </summary>
    private void OpenWindow()
    {
        popupWindow.transform.SmoothMove(popupWindowOpenedPosition.transform, GameConstants.MovePanelTime, true, 0, false);
        doesNotTouchAnyElse.SmoothChangeTransparency(popupWindow.transform, popupWindowOpenedPosition.transform, GameConstants.DefaultMaxTransparency, null);
    }

    /// <summary>
    /// Метод, отвечающий за скрытие окна.
    /// </summary>
    private void CloseWindow()
    {
        popupWindow.transform.SmoothMove(popupWindowClosedPosition.transform, GameConstants.MovePanelTime, true, 0, false);
        doesNotTouchAnyElse.SmoothChangeTransparency(popupWindow.transform, popupWindowClosedPosition.transform, GameConstants.DefaultMinTransparency,
            OnCloseButtonClickFinished);
    }

    /// <summary>
    /// Метод, проверяющий, что все доступные очки потрачены.
    /// </summary>
    /// <returns>Возвращает результат проверки.</returns>
    private bool AreAllChoosed()
    {
        int SpentPoints = money_skill + score_skill + helmet_skill + katana_skill;
        // True only when every point is spent, that is when total_ach_points is zero. This gates
        // the close button.
        return (SpentPoints == GameConstants.Shop.AchPoints);
    }

    /// <summary>
    /// Метод, отвечающий за покупку за денежку.
    /// </summary>
    public void MoneyClick()
    {

        // Each skill works as a toggle holding 0 or 1, and total_ach_points plus the four skills
        // always adds up to GameConstants.Shop.AchPoints. A second click while points remain
        // pushes the skill to 2, which is then refunded in full. With 2 points, the first click
        // gives total 1 and skill 1; the second gives total 0 and skill 2, then total 2 and skill
        // 0. With no points left, a click still deselects a chosen skill, and only an unchosen
        // skill shows the alert.
        if (total_ach_points > 0)
        {
            total_ach_points--;
            ++money_skill;
            if (money_skill > 1)
            {
                total_ach_points += money_skill;
                money_skill = 0;
            }
        }
        else if (money_skill >= 1)
        {
            total_ach_points += money_skill;
            money_skill = 0;
        }
        else
        {
            Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue("Achievements_Button_Alert"));
        }
        // This checkbox is what OnCloseButtonClickFinished reads when granting the bonus.
        money_chb.SetActive(money_skill > 0);
    }

    /// <summary>
    /// Метод, отвечающий за покупку за звёздочку.
    /// </summary>
    public void ScoreClick()
    {

        // Same toggle rule as MoneyClick.
        if (total_ach_points > 0)
        {
            total_ach_points--;
            ++score_skill;
            if (score_skill > 1)
            {
                total_ach_points += score_skill;
                score_skill = 0;
            }
        }
        else if (score_skill >= 1)
        {
            total_ach_points += score_skill;
            score_skill = 0;
        }
        else
        {
            Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue("Achievements_Button_Alert"));
        }
        score_chb.SetActive(score_skill > 0);
    }

    /// <summary>
    /// Метод, отвечающий за покупку дополнительного слота для катаны.
    /// </summary>
    public void KatanaClick()
    {

        // Same toggle rule as MoneyClick.
        if (total_ach_points > 0)
        {
            total_ach_points--;
            ++katana_skill;
            if (katana_skill > 1)
            {
                total_ach_points += katana_skill;
                katana_skill = 0;
            }
        }
        else if (katana_skill >= 1)
        {
            total_ach_points += katana_skill;
            katana_skill = 0;
        }
        else
        {
            Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue("Achievements_Button_Alert"));
        }
        katana_chb.SetActive(katana_skill > 0);
    }

    /// <summary>
    /// Метод, отвечающий за покупку дополнительного слота для шлема.
    /// </summary>
    public void HelmetClick()
    {

        // Same toggle rule as MoneyClick.
        if (total_ach_points > 0)
        {
            total_ach_points--;
            ++helmet_skill;
            if (helmet_skill > 1)
            {
                total_ach_points += helmet_skill;
                helmet_skill = 0;
            }
        }
        else if (helmet_skill >= 1)
        {
            total_ach_points += helmet_skill;
            helmet_skill = 0;
        }
        else
        {
            Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue("Achievements_Button_Alert"));
        }
        helmet_chb.SetActive(helmet_skill > 0);
    }

    /// <summary>
    /// Действие при нажатии на кнопку закрытия окна.
    /// </summary>
    public void CloseButtonClick()
    {
        CloseWindow();
    }

    /// <summary>
    /// Runs as the completion callback of the closing fade, so bonuses are granted only after the
    /// window has finished hiding. The checkboxes, not the skill counters, decide what is paid for.
    /// </summary>
    private void OnCloseButtonClickFinished()
    {
        var listForTelemetry = new List<Achievement.spentType>();
        //Проверяем, хотел ли игрок за пройденную ачивку купить определенную покупку и его покупку оплачиваем
        if (money_chb.activeSelf == true)
        {
            // Must match the Money_Mult + 0.1f promised by the text built in AwakeOnEnable.
            GameConstants.AchievementSkills.Money_Mult = GameConstants.AchievementSkills.Money_Mult + 0.1f;
            listForTelemetry.Add(Achievement.spentType.money);
        }
        if (score_chb.activeSelf == true)
        {
            GameConstants.AchievementSkills.Score_Mult = GameConstants.AchievementSkills.Score_Mult + 0.1f;
            listForTelemetry.Add(Achievement.spentType.star);
        }
        if (katana_chb.activeSelf == true)
        {
            // Must match the +1 shown in the katana slot text.
            GameConstants.AchievementSkills.Katana_Slot_Inc = GameConstants.AchievementSkills.Katana_Slot_Inc + 1;
            listForTelemetry.Add(Achievement.spentType.katana);
        }
        if (helmet_chb.activeSelf == true)
        {
            GameConstants.AchievementSkills.Helmet_Slot_Inc = GameConstants.AchievementSkills.Helmet_Slot_Inc + 1;
            listForTelemetry.Add(Achievement.spentType.helmet);
        }

        // Only steps 0, 1 and 2 have a slot, and any other step leaves the spentOn arrays
        // untouched. This must happen before CompleteActiveAchievement and AwakeOnEnable, which
        // move on to another active achievement.
        var ach_step = CalculateAchievements.GetCurrentAchievementStep();
        if (ach_step == 0)
        {
            itAchievement.spentOnF = listForTelemetry.ToArray();
        }
        else if (ach_step == 1)
        {
            itAchievement.spentOnS = listForTelemetry.ToArray();
        }
        else if (ach_step == 2)
        {
            itAchievement.spentOnT = listForTelemetry.ToArray();
        }

        Telemetry.AchievementSlots(itAchievement.Name, money_chb.activeSelf ? 1 : 0, score_chb.activeSelf ? 1 : 0, helmet_chb.activeSelf ? 1 : 0, katana_chb.activeSelf ? 1 : 0);
        // Completion comes before both saves so that they persist the new state along with the
        // spentOn arrays.
        CalculateAchievements.CompleteActiveAchievement();
        CalculateAchievements.Save();
        ToTheTop.SaveLoadData.SaveData();
        // Reloads the window for the next active achievement, resetting points and checkboxes. It
        // hides the window when none remains.
        AwakeOnEnable();
        Start();
        Achievement.spentOnToggle = !Achievement.spentOnToggle;
        if (CalculateAchievements.GetActiveAchievementCount() == 0)
        {
            if (CalculateAchievements.CheckManckin())
            {
                // The final reward uses the image of the last step of the last achievement in the
                // list.
                var lastOne = CalculateAchievements.achievementsList.achievementsList.Length - 1;
                var img = CalculateAchievements.achievementsList.achievementsList[lastOne].Params[CalculateAchievements.achievementsList.achievementsList[lastOne].Params.Length - 1].Image;
                Achievements.Instance.StartRewardManckin(img);
            }
        }
    }
}
