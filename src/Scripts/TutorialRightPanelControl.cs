/*
 * Shows the tutorial money and blood totals, read from Tutorial.Instance on each physics step, on
 * a canvas that stays hidden until tutorial step 2 is complete.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialRightPanelControl : MonoBehaviour {
	public Text Money;
	public Text Blood;
	protected Canvas _itsCanvas;

	int _displayedFloor;

	public static TutorialRightPanelControl Instance;

	void Awake()
	{
		// Set in Awake so other scripts can reach the panel before any Start runs; the instance
		// that wakes last wins.
		Instance = this;
	}

	void Start () {
		_itsCanvas = GetComponent<Canvas>();
		_itsCanvas.enabled = false;
	}

	void Update () {
	}

	void FixedUpdate() {
		CheckVisibleRightPanel ();
		UpdateMoneyBlood ();
	}

	void CheckVisibleRightPanel()
	{
		// Once enabled, the canvas is never disabled again here.
		if (!_itsCanvas.enabled) {
			if (GameConstants.Tutorial.isStep2Complete) {
				_itsCanvas.enabled = true;
			}
		}
	}
		
	void UpdateMoneyBlood()
	{
		Money.text = Tutorial.Instance.TutorialMoney.ToString ();
		Blood.text = Tutorial.Instance.TutorialBlood.ToString ();
	}
}
