/*
 * Spawns clouds at intervals from a spawner placed at the screen edge on the side the wind comes
 * from. Start reads the periodicity data, which sets the floor range, the speed range and the
 * delay bands per floor. FixedUpdate waits until enough floors exist and the game is running, and
 * CreateCloud moves the spawner when the wind turns before it adds a child cloud.
 */
using UnityEngine;

public class CloudManager : MonoBehaviour {
	JsonClasses.CloudPeriodicity cloudPeriodicity;
	GameObject[] parentsHorisontal;
	float nextTime;
	bool isLeftDirection;

	int CloudsCntr = 1;
	
	void ReadCloudPeriodicitysData()
	{
		TextAsset _text = Resources.Load<TextAsset>("JsonData/CloudPeriodicity");
		cloudPeriodicity = JsonUtility.FromJson<JsonClasses.CloudPeriodicity>(_text.text);
		if (cloudPeriodicity == null) {
			Utils.LOG_ERROR("CloudPeriodicity data is empty");
		}

		isLeftDirection = GameConstants.Weather.isLeftDirection;
		transform.localPosition = new Vector3(isLeftDirection ? -2.1f : 2.1f, transform.localPosition.y, transform.localPosition.z);
		CloudsCntr = 1;
	}
		
	void Start () {
		ReadCloudPeriodicitysData ();
	}

	/// <summary>
	/// The floor count is MaxGeneratedFloor minus FirstFloor; the first band whose inclusive range
	/// holds it gives the delay, and if none matches, the delay is 1.16 to 2.5.
	/// </summary>
	float GetNexTime()
	{
		int currentFloor = GameConstants.MaxGeneratedFloor - GameConstants.FirstFloor;
		foreach (var item in cloudPeriodicity.cloudPeriodicity) {
			if (item.Floor_Min <= currentFloor && currentFloor <= item.Floor_Max) {
				return Utils.RandomRange (item.Time_Min, item.Time_Max);
			}
		}

		return Utils.RandomRange (1.16f, 2.5f);
	}

	void FixedUpdate () {
		if (cloudPeriodicity.MinFloor > GameConstants.MaxGeneratedFloor) {
			return;
		}

		if (GameConstants.isGameOver) {
			return;
		}

		// When the wind has turned, no new cloud starts while one is still on screen, so clouds
		// never cross each other.
		if (GameConstants.Weather.isLeftDirection != isLeftDirection) {
			if (GameConstants.isCloudOnScreen) {
				return;
			}
		}
						
		if (Time.time >= nextTime) {
			nextTime = Time.time + GetNexTime();
			CreateCloud ();
		}
	}
	
	private void CreateCloud()
	{		
		if (isLeftDirection != GameConstants.Weather.isLeftDirection) {
			isLeftDirection = GameConstants.Weather.isLeftDirection;
			transform.localPosition = new Vector3(isLeftDirection ? -2.1f : 2.1f, transform.localPosition.y, transform.localPosition.z);

		}

		// The speed is positive from the left side and negative from the right, and y is random
		// within ±2.
		GameObject cloudObject = Instantiate(Resources.Load("Prefabs/Weather/Cloud"), transform) as GameObject;
		Cloud cloud = cloudObject.GetComponent<Cloud>();
						cloud.Initialize((isLeftDirection ? 1 : -1) * Utils.RandomRange (cloudPeriodicity.MinSpeed, cloudPeriodicity.MaxSpeed));
						// Each cloud sits 0.01 lower in z than the one before, so the third cloud
						// is at -0.03.
						cloudObject.transform.localPosition = new Vector3 (0,
		                                                          Utils.RandomRange(-2f, 2f),
		                                                                            -0.01f*CloudsCntr);

		CloudsCntr++;
	}
}
