using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс, взаимодействующий с окошком, в котором демонстрируется списко бонусов.
/// </summary>
public class BonusEffectDisplaying : MonoBehaviour
{
    /// <summary>
    /// Игровой объект, отображающий иконку бонуса - бонус погрева.
    /// </summary>
    public GameObject WarmIconGO;

    /// <summary>
    /// Игровой объект, отображающий иконку бонуса - бонус энерджайзера.
    /// </summary>
    public GameObject EnergyIconGO;

    /// <summary>
    /// Игровой объект, отображающий иконку бонуса - бонус бессмертия кровожадного тигра.
    /// </summary>
    public GameObject MeatGrinderIconGO;

    /// <summary>
    /// Игровой объект, отображающий иконку бонуса - бонус денежного дождя.
    /// </summary>
    public GameObject MoneyFlowIconGO;

    /// <summary>
    /// Игровой объект, отображающий иконку бонуса - бонус мега-щита.
    /// </summary>
    public GameObject ShieldIconGO;

    // Слайдеры для отображения состояния бонусов на интерфейсе... 
    /// <summary>
    /// Слайдер бонуса - погрев.
    /// </summary>
    protected Slider warmSlider;

    /// <summary>
    /// Слайдер бонуса - энерджайзер.
    /// </summary>
    protected Slider energySlider;

    /// <summary>
    /// Слайдер бонуса - бессмертие кровожадного тигра.
    /// </summary>
    protected Slider meatGrinderSlider;

    /// <summary>
    /// Слайдер бонуса - денежный дождь.
    /// </summary>
    protected Slider moneyFlowSlider;

    /// <summary>
    /// Слайдер бонуса - мега-щит.
    /// </summary>
    protected Slider shieldSlider;

    // Метод для поиска игровых объектов - слайдеров...
    /// <summary>
    /// Метод для поиска игровых объектов - слайдеров бонусов.
    /// </summary>
    protected void FillSliders()
    {
        warmSlider = WarmIconGO.GetComponentInChildren<Slider>();
        energySlider = EnergyIconGO.GetComponentInChildren<Slider>();
        meatGrinderSlider = MeatGrinderIconGO.GetComponentInChildren<Slider>();
        moneyFlowSlider = MoneyFlowIconGO.GetComponentInChildren<Slider>();
        shieldSlider = ShieldIconGO.GetComponentInChildren<Slider>();
    }

    /// <summary>
    /// Awake, что здесь происходит при каждом пробуждении.
    /// </summary>
    private void Awake()
    {
        FillSliders();
    }

    private void Start()
    {}

    /// <summary>
    /// Update, что здесь происходит в каждом кадре.
    /// </summary>
    private void Update()
    {
        CheckSliders();
    }

    // Проверка состояний слайдеров и их связь с состоянием бонусов...
    /// <summary>
    /// Метод для проверки состояний слайдеров и передачи их состояний на состояние бонусов.
    /// </summary>
    private void CheckSliders()
    {
        // Для консисентности...
        if (WarmIconGO.activeSelf)
        {
            warmSlider.value = GameConstants.heatFloorLeft;
            WarmIconGO.SetActive(!Mathf.Approximately(warmSlider.value, 0));
        }
        else if(GameConstants.isHeat)
        {
            warmSlider.maxValue = GameConstants.heatFloorLeft;
            WarmIconGO.SetActive(true);
        }
        if (EnergyIconGO.activeSelf)
        {
            energySlider.value = GameConstants.EnergyTime;
            EnergyIconGO.SetActive(!Mathf.Approximately(energySlider.value, 0));
        }
        else if (GameConstants.EnergyTime > 0)
        {
            energySlider.maxValue = GameConstants.EnergyTime;
            EnergyIconGO.SetActive(true);
        }
        if (MeatGrinderIconGO.activeSelf)
        {
            meatGrinderSlider.value = GameConstants.GuardModeCount;
            if (GameConstants.GuardModeCount > meatGrinderSlider.maxValue)
            {
                meatGrinderSlider.maxValue = GameConstants.GuardModeCount;
            }
            MeatGrinderIconGO.SetActive(!Mathf.Approximately(meatGrinderSlider.value, 0));
        }
        else if (GameConstants.GuardModeCount > 0)
        {
            meatGrinderSlider.maxValue = GameConstants.GuardModeCount;
            MeatGrinderIconGO.SetActive(true);
        }
        if (MoneyFlowIconGO.activeSelf)
        {
            moneyFlowSlider.value = GameConstants.CrazyMoneyTime;
            MoneyFlowIconGO.SetActive(!Mathf.Approximately(moneyFlowSlider.value, 0));
        }
        else if (GameConstants.CrazyMoneyTime > 0)
        {
            moneyFlowSlider.maxValue = GameConstants.CrazyMoneyTime;
            MoneyFlowIconGO.SetActive(true);
        }
        if (ShieldIconGO.activeSelf)
        {
            shieldSlider.value = GameConstants.GodModeReviveTime + GameConstants.GodModeShieldTime;
            ShieldIconGO.SetActive(!Mathf.Approximately(shieldSlider.value, 0));
        }
        else if (GameConstants.GodModeReviveTime > 0 || GameConstants.GodModeShieldTime > 0)
        {
            shieldSlider.maxValue = GameConstants.GodModeReviveTime + GameConstants.GodModeShieldTime;
            ShieldIconGO.SetActive(true);
        }
    }
}
