/*
 * Mirrors the tutorial helmet and katana flags into a left panel on each physics step. Each count
 * shows 1 or 0, a row is shown once its item is owned, and the background appears when any item is
 * owned.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialLeftPanelControl : MonoBehaviour {
	public Text katana;
	public Text helmet;
	public GameObject background;

	void Start () {
	}

	void Update () {
	}

	void FixedUpdate() {
		ActualizeData ();
	}

	void ActualizeData()
	{
		bool hasItems = false;
		if (GameConstants.Tutorial.haveHelmet) {
			helmet.transform.parent.gameObject.SetActive (true);
			helmet.text = 1.ToString ();
			hasItems = true;
		} else {
			helmet.text = 0.ToString ();
		}

		if (GameConstants.Tutorial.haveKatana) {
			katana.transform.parent.gameObject.SetActive (true);
			katana.text = 1.ToString ();
			hasItems = true;
		} else {
			katana.text = 0.ToString ();
		}

		// Once active, the background is never hidden again here, and neither are the item rows.
		if (!background.activeSelf) {
			background.SetActive (hasItems);
		}
	}
}
