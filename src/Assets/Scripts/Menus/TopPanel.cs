/*
 * Fills a top bar with money, blood, helmet, katana and energy values and sliders. It refreshes in
 * Awake and every FixedUpdate while its parent canvas is enabled. When settings allow, Update also
 * measures the frame rate. Per-frame fps goes into a 60-slot ring, and the ring's minimum is
 * sampled each time it wraps during live play. Once more than 50 samples exist, performance is
 * rated from the lowest tenth of them. In benchmark mode, progress and score show in GameUI, and
 * EndGameOnEnoughtData reports the rating once and returns to the main menu.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TopPanelFillItself : MonoBehaviour
{
	public Text moneyTextField, bloodTextField, helmetTextField,katanaTextField,energyTextField,fpsLabel;
	[Space]
	public GameObject fpsGo;
	public Button closeButton;
	[Space]
	public Slider helmetSlider;
	public Slider katanaSlider;
	public Slider energySlider;
	/// <summary>
	/// A ring of the last 60 per-frame fps readings; carret is the next slot to write.
	/// </summary>
	int[] fpses = new int[60];
	protected Canvas parentCanvas;
	protected HorizontalLayoutGroup childrenLayout;
	/// <summary>
	/// Receives one value per full pass of fpses, which is the worst fps of those 60 frames.
	/// </summary>
	List<int> lowestFpses = new List<int>();
	int carret;
	int lowest;
	int currentFps;
	/// <summary>
	/// canEstimateFps needs strictly more than this, so at least 51 samples.
	/// </summary>
	const int minCountToCalculate = 50;

	/// <summary>
	/// A rating between 0 and 1 is shown multiplied by this, for example 0.8 becomes "(800 /
	/// 1000)".
	/// </summary>
	private float maxRange = 1000;

	int noAverage = -1;
	string dontKnow = "???";


	public static TopPanelFillItself Instance;
	/// <summary>
	/// Setting true appends a start marker to delayList; setting false does nothing.
	/// </summary>
	public static bool gameStarted { set { if (value) delayList += " \n \n \n _______________ GAME START __________________ \n \n \n "; } }
	public static bool gameOvered
	{
		set
		{
		}
	}
	static string delayList = string.Empty;

	/// <summary>
	/// path to fps data
	/// </summary>
	public static string GetPath()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			return Application.persistentDataPath + "//FPS.data";
		}
		else
		{
			return "FPS.data";
		}
	}

	void Awake()
	{
		Instance = this;
		// The search starts at the parent, and HaveToBeUpdated uses this canvas to skip work while
		// it is disabled.
		parentCanvas = transform.parent.GetComponentInParent<Canvas>();
		childrenLayout = GetComponentInChildren<HorizontalLayoutGroup>();
		UpdateTextBoxes();
	}
	void ShowFpsIfNeed()
	{
		if (!GameConstants.Settings.ShowFpsInTopPanel)
		{
			return;
		}
		if (!fpsGo.activeSelf)
		{
			fpsGo.SetActive(true);
		}
		// Measuring stops once enough samples exist, so the label keeps its last text from then
		// on.
		if (!canEstimateFps)
		{
			fpsLabel.text = GetAverageFps();
		}
		if (GameConstants.Benchmark && GameUI.Instance != null && GameUI.Instance.benchMark != null && GameUI.Instance.bencharkTime != null)
		{
			if (!GameUI.Instance.benchMark.activeSelf)
			{
				GameUI.Instance.benchMark.SetActive(true);
			}
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
			}
			// Before the rating is ready, progress shows as a percentage, for example 25 samples
			// gives 25 / 50 * 100 = 50%.
			if (canEstimateFps)
				GameUI.Instance.bencharkTime.text = GetGamePerfomanceCoeffString();
			else GameUI.Instance.bencharkTime.text = ((int)((float)lowestFpses.Count / minCountToCalculate * 100f)).ToString() + "%";
		}
	}

	bool canEstimateFps { get { return lowestFpses.Count > minCountToCalculate; } }
	string averageCoeffStr;

	string GetGamePerfomanceCoeffString()
	{
		float averageCoeff = GetGamePerfomanceCoeffNew();
		if (averageCoeff == -1f)
		{
			return "(wait)";
		}
		return $"({(int)(averageCoeff * maxRange)} / {maxRange})";
	}

	float GetGamePerfomanceCoeff()
	{
		if (!canEstimateFps)
		{
			return -1f;
		}
		int in0 = 0;
		int in100 = 20;
		int mult = 0;
		for (int percent = in0; percent < in100; percent++)
		{
			int index = (int)(lowestFpses.Count / 100f * percent);
			mult += lowestFpses.OrderBy(x => x).ToList()[index];
		}

		int value = mult / (in100 - in0);


		float inMin = 0;
		float inMax = 30;
		var result = Mathf.InverseLerp(inMin, inMax, value);
		return result;
	}
	float GetGamePerfomanceCoeffNew()
	{
		if (!canEstimateFps)
		{
			return -1f;
		}

		int from = 0;
		// Averages the smallest tenth and maps 0 to 30 fps onto 0 to 1, clamped. Example: with 51
		// samples, the 5 smallest average 24, giving 0.8.
		int to = lowestFpses.Count / 10;
		var sorted = lowestFpses.OrderBy(x => x).ToList().GetRange(from, to);
		var value = (float)sorted.Average();

		float inMin = 0;
		float inMax = 30;
		var result = Mathf.InverseLerp(inMin, inMax, value);
		return result;
	}

	string GetAverageFps()
	{
		if (canEstimateFps)
		{
			mergedString = lowest + minus + GetGamePerfomanceCoeffString();
			return mergedString;
		}
		// Unscaled time keeps slow motion or pause from skewing fps; a 0.02 s frame gives 50.
		currentFps = (int)(1 / Time.unscaledDeltaTime);

		fpses[carret] = currentFps;
		// The minimum covers the whole ring. Unwritten slots are 0, so the first 60 frames report
		// "???".
		lowest = fpses[carret];
		foreach (var fps in fpses)
		{
			if (fps < lowest)
			{
				lowest = fps;
			}
		}
		carret++;
		if (carret >= fpses.Length)
		{
			carret = 0;

		}
		if (lowest == 0)
		{
			return dontKnow;
		}

		// Samples are taken only on a wrap, during play, with a player present.
		if (carret == 0 && Player.Instance != null && !GameConstants.isGameOver)
		{
			// The first sample is accepted only above 10 fps; after that, every wrap adds one.
			if (lowestFpses.Count != 0 || lowest > 10 && !canEstimateFps)
			{
				lowestFpses.Add(lowest);
			}
		}
		// Samples gathered while no player exists are dropped, so only gameplay frames count.
		if (Player.Instance == null && lowestFpses.Count > 0)
		{
			lowestFpses.Clear();
		}
		mergedString = lowest + minus + GetGamePerfomanceCoeffString();
		return mergedString;
	}
	int GetMedian(int[] collection)
	{
		var count = collection.Count();
		var tmpCollection = collection.OrderBy(p => p);
		var result = tmpCollection.ElementAt(count / 2) + tmpCollection.ElementAt((count - 1) / 2);
		result /= 2;
		return result;
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
  
		ShowFpsIfNeed();
	}
	string mergedString = string.Empty;
	string minus = " - ";


	/// <summary>
	/// Runs only in benchmark mode and once the rating can be computed.
	/// </summary>
	public void EndGameOnEnoughtData()
	{
		if (canEstimateFps && GameConstants.Benchmark)
		{
			SendData();
			UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
		}
	}

	void FixedUpdate()
	{
		UpdateTextBoxes();
	}

	private void OnDestroy()
	{
	}
	bool dataSended;
	private void SendData()
	{
		// dataSended limits the report to once per panel instance.
		if (canEstimateFps&&!dataSended)
		{
			var floatRate = GetGamePerfomanceCoeffNew();
			Dictionary<string, object> sendDict = new Dictionary<string, object>
			{
				{"deviceModel",GameStatistics.GetDeviceName()},
				{"appVersion",GameStatistics.GetAppVersion()},
				{"qualityRateFloat",floatRate.ToString()},
				{"qualityRateString",GetGamePerfomanceCoeffString()},
				{"activeHelmetName",GameConstants.WearbaleItems.PuttedOnItems["head"].Id},
				{"activeSwordName",GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id},
				{"activePlayerName",MainMenu.Players.PlayersList[GameConstants.ActivePlayer].ID },
				{"sampleSize",lowestFpses.Count },
				{"benchmark",GameConstants.Benchmark }
			};
			AppMetrica.Instance.ReportEvent("PerformanceData", sendDict);
			dataSended = true;
			// The benchmark background darkens once the report has gone out.
			GameUI.Instance.benchMark.transform.Find("background").GetComponent<Image>().color = new Color(0, 0, 0, 0.7f);
		}
	}

	bool HaveToBeUpdated()
	{
		// A missing canvas still allows updates; only a disabled one blocks them.
		if (parentCanvas != null && !parentCanvas.enabled)
		{
			return false;
		}
		return true;
	}
	void FillSliders()
	{
		// Capacity includes achievement bonuses, and a zero capacity is treated as 1 so the fill
		// stays defined.
		float max = GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc;
		helmetSlider.value = GameConstants.Helmet / (max == 0 ? 1 : max);
		max = GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc;
		katanaSlider.value = GameConstants.Katana / (max == 0 ? 1 : max);
		max = GameConstants.EnergySlot;
		energySlider.value = GameConstants.Energy / (max == 0 ? 1 : max);

	}

	void UpdateTextBoxes()
	{
		if (!HaveToBeUpdated())
		{
			return;
		}


		// Only money goes through the number formatter; the other values show as plain integers.
		moneyTextField.text = Utils.MakeNumberBeauty(GameConstants.Money);
		bloodTextField.text = GameConstants.AlienBlood.ToString();
		helmetTextField.text = GameConstants.Helmet.ToString();
		katanaTextField.text = GameConstants.Katana.ToString();
		energyTextField.text = GameConstants.Energy.ToString();
		FillSliders();
	}
}
