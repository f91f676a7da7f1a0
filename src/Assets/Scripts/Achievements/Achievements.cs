/*
 * Drives the achievements window. On the first frame that save data reports loaded, Update
 * recalculates achievements, takes the list from CalculateAchievements if none was assigned, and
 * builds one UI row per entry under the content panel. A UniRx stream watches the parent Canvas
 * every frame. Each time the canvas is enabled or disabled, it starts or stops the scrolling text,
 * and one frame after enabling it logs the scene open and refreshes the popup. The "SuperPlayer"
 * row is cached so the reward coroutine can initialize it again after the effect. Escape or
 * CloseWindow returns to the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using System.Linq;

/// <summary>
/// Окно, содержащее список достижений.
/// </summary>
public class Achievements : MonoBehaviour {

    /// <summary>
    /// Компонент, назначенный контейнеру окна достижений - в сцене это пустой объект.
    /// </summary>
    public Transform contentPanel;

    public Graphic onCloseSceneImage;

    /// <summary>
    /// Игровой объект-отступ, добавляемый перед первым одиночным достижением.
    /// </summary>
    public GameObject space;

    /// <summary>
    /// Объект, содержащий список достижений.
    /// </summary>
    public JsonClasses.Achievements achievementsList;

    /// <summary>
    /// Assigned in Awake, so it refers to whichever instance woke last.
    /// </summary>
    public static Achievements Instance;

    /// <summary>
    /// Ensures the spacer is inserted only once, before the first single-parameter row.
    /// </summary>
    private bool justOnce = true;
    /// <summary>
    /// Keeps OnDataLoad to a single run, so rows are not instantiated again on later frames.
    /// </summary>
    private bool inited;
    /// <summary>
    /// Filled by FillAchievementsList only for a single-parameter entry with ID "SuperPlayer";
    /// RewardingProcess initializes that row again with these params.
    /// </summary>
    private JsonClasses.AchievementParams superPlayerParams;
    private Achievement superPlayer;

    private void Awake()
    {
        Instance = this;
        // The canvas watch is set up in Awake so the first enable or disable toggle is caught.
        StartCheckOnEnable();
    }

    protected Canvas itsCanvas;
    protected bool _lastCanvasPosition;

    private void StartCheckOnEnable()
    {
        if (itsCanvas == null)
        {
            itsCanvas = transform.parent.GetComponent<Canvas>();
            if (itsCanvas == null)
            {
                // With no Canvas on the parent nothing is watched, so scrolling and the popup
                // refresh never run from here.
                return;
            }
        }

        // Seeding with the current state means only a real change fires a handler, not the state
        // at startup.
        _lastCanvasPosition = itsCanvas.enabled;
        // AddTo ties the subscription to this component, so it is disposed when the component is
        // destroyed.
        Observable.EveryUpdate()
            .Where(_ => itsCanvas.enabled != _lastCanvasPosition)
            .Subscribe(x =>
            {
                _lastCanvasPosition = itsCanvas.enabled;
                if (_lastCanvasPosition)
                {
                    OnEnableCanvas();
                }
                else
                {
                    OnDisableCanvas();
                }
            })
            .AddTo(this);
    }

    private void OnEnableCanvas()
    {
        // Work is deferred one frame through AfterFrame before scrolling starts and the popup
        // refreshes.
        this.StartCoroutine(AfterFrame(() =>
        {
            UnreadableTextController.Instance.StartScroll();
            
            StartOnEnable();
        }));
    }

    private IEnumerator AfterFrame(System.Action makeMe)
    {
        yield return null;
        makeMe();
    }

    private void OnDisableCanvas()
    {
        UnreadableTextController.Instance.StopScroll();
    }

    public void StartRewardManckin(string imagePath)
    {
        StartCoroutine(RewardingProcess(imagePath));
    }

    IEnumerator RewardingProcess(string imagePath)
    {
        CalculateAchievements.ShowAchievementEffect(imagePath);
            
        // await ShowEffect
        var delayTime = 2;
        // Waits two seconds of scaled time for the effect before the popup and the SuperPlayer row
        // are refreshed.
        yield return new WaitForSeconds(delayTime);

        AchievementPopupWindow.Instance.Awake();
        superPlayer.Initialize(superPlayerParams);
    }

    /// <summary>
    /// Подключение эффекта достижения...
    /// </summary>
    public void ShowAchievementEffect(string imagePath)
    {
        // The prefab is loaded from Resources on every call and parented under this window.
        var EffectToSpawn = Instantiate(Resources.Load("Prefabs/Effects/AchievementsEffect"), transform) as GameObject;
        var effect = EffectToSpawn.GetComponent<AchievementEffect>();
        effect.SetImagePath(imagePath);
        // The jingle plays only when an InitializeTTT instance exists.
        if (InitializeTTT.Instance != null)
        {
            InitializeTTT.PlaySound("Sounds/medals_jingle");
        }
    }

    private void StartOnEnable()
    {
        Telemetry.OpenScene("Achievements");
        AchievementPopupWindow.Instance.AwakeOnEnable();
    }

    /// <summary>
    /// Метод заполнения списка на основе прототипа.
    /// </summary>
    private void FillAchievementsList()
    {
        foreach (JsonClasses.AchievementParams itParam in achievementsList.achievementsList)
        {
            GameObject newGo;
            // The prefab depends on the param count. With 1, the row is Achievement1, preceded by
            // the spacer the first time. With 3, it is Achievement3. With any other count, a bare
            // GameObject without an Achievement component is created, so nothing is initialized.
            // Example: counts 3, 1, 1 give an Achievement3 row, the spacer, then two Achievement1
            // rows.
            if (itParam.Params.Length == 1)
            {
                if (justOnce)
                {
                    justOnce = false;
                    Instantiate(space, contentPanel);
                }
                newGo = Instantiate(Resources.Load("Prefabs/UI/Achievement1"), contentPanel) as GameObject;
                if(itParam.ID == "SuperPlayer")
                {
                    superPlayer = newGo.GetComponent<Achievement>();
                    superPlayerParams = itParam;
                }
            }
            else if (itParam.Params.Length == 3)
            {
                newGo = Instantiate(Resources.Load("Prefabs/UI/Achievement3"), contentPanel) as GameObject;
            }
            else
            {
                newGo = new GameObject();
            }
            Achievement achievement = newGo.GetComponent<Achievement>();
            if (achievement != null)
            {
                achievement.Initialize(itParam);
            }
        }
    }

    private void OnDataLoad()
    {
        // Runs the calculation first. The list is replaced only when the assigned one is null or
        // empty.
        CalculateAchievements.Calculate(string.Empty, 1);
        if (achievementsList == null || achievementsList.achievementsList.Length == 0)
        {
            achievementsList = CalculateAchievements.GetAchievements();
        }
        FillAchievementsList();
    }

    /// <summary>
    /// Считывание нажатия клавиши, связанной с возвратом в главное меню без сохранения...
    /// </summary>
    private void Update()
    {
        // Polled every frame until save data reports loaded.
        if (!inited && ToTheTop.SaveLoadData.gameLoaded)
        {
            inited = true;
            OnDataLoad();
        }



        // Escape closes the window only while gameObject.AmIActive() holds.
        if ((Input.GetKeyDown(KeyCode.Escape)) && (gameObject.AmIActive()))
        {
            CloseWindow();
        }
    }

    /// <summary>
    /// Действие при возврате в главное меню без сохранения.
    /// </summary>
    public void CloseWindow()
    {
        Telemetry.OpenScene("MainMenu");
        // Without a MainMenu instance the MainMenu scene is loaded; otherwise only its
        // achievements panel is closed.
        if (MainMenu.Instance == null)
        {
            SceneManager.LoadScene("MainMenu");
        }
        else
        {
            MainMenu.Instance.achievementsAppearable.Close();
        }
    }
}
