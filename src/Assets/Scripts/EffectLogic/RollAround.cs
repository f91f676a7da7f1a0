/*
 * Flies a collectible toward a target Transform while spinning it, and destroys it on arrival.
 * Init starts the coroutines: one spins the object around Z, one lerps its position toward the
 * target, and the first overload also starts one that raises _flySpeed in one-second cycles.
 * ExtentionToVector3 provides the component-wise Lerp used for the flight. A static delayed-save
 * coroutine runs on InitializeTTT, so destroying a coin does not stop it. It saves money, blood
 * and experience one second after the latest request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class ExtentionToVector3
{
    /// <summary>
    /// Each axis goes through Mathf.Lerp, so t is clamped to 0 to 1: a t of 2 returns the target
    /// rather than overshooting it.
    /// </summary>
    public static Vector3 Lerp(this Vector3 LerpMe, Vector3 target, float t)
    {
        float x = Mathf.Lerp(LerpMe.x, target.x, t);
        float y = Mathf.Lerp(LerpMe.y, target.y, t);
        float z = Mathf.Lerp(LerpMe.z, target.z, t);

        return new Vector3(x, y, z);
    }
}

public class RollAround : MonoBehaviour
{
    protected float _rollingSpeedFrom = 1.2f;
    protected float _rollingSpeedTo = 2.0f;

    protected float _flySpeed = 10.0f;
    protected float _startFlySpeedFrom = 700.0f;
    protected float _startFlySpeedTo = 800.0f;

    protected float _accelerationFrom = 600.0f;
    protected float _accelerationTo = 1000.0f;

    protected float _rollingSpeed;
    protected Transform _target;
    protected float _acceleration;
    protected int _revenuePerUnit;
    protected AudioSource _soundSource;

    protected Coroutine Move;
    protected Coroutine Rotate;
    protected Coroutine Axelerate;

    /// <summary>
    /// Arrival radius; MoveToTarget replaces it with one hundredth of the starting distance.
    /// </summary>
    protected float distanceBeforeDispose = 0.05f;
    protected string _name = string.Empty;

    public void OnContact()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Runs the action after the delay; the caller must start it with StartCoroutine.
    /// </summary>
    public IEnumerator DelayedExecute(float delay, System.Action action)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    /// <summary>
    /// Static, so all instances share one pending save, and each new request restarts the
    /// one-second wait.
    /// </summary>
    private static Coroutine delayedSave;

    private void StartDelayedSave()
    {
        if (delayedSave != null)
        {
            // The coroutine must be stopped on InitializeTTT, the object that started it;
            // StopCoroutine on any other MonoBehaviour would not stop it.
            InitializeTTT.Instance.StopCoroutine(delayedSave);
        }

        delayedSave = InitializeTTT.Instance.StartCoroutine(DelayedSaveCor());
    }

    private IEnumerator DelayedSaveCor()
    {
        // The one-second wait gathers rapid arrivals into a single save. GameUI is refreshed only
        // when an instance exists.
        yield return new WaitForSeconds(1.0f);
        SaveImortant();

        if (GameUI.Instance != null)
            GameUI.Instance.UpdateData();
    }

    private void SaveImortant()
    {
        ToTheTop.SaveLoadData.SaveMoneyBloodAndExp();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Randomizes spin, acceleration and fly speed within the class ranges, stores the target, name
    /// and value per unit, and silences sound when SFX are off. It then restarts all three
    /// coroutines, so calling Init again replaces them instead of stacking them.
    /// </summary>
    public void Init(Transform target, string name, int countInOne)
    {
        _rollingSpeed = Utils.RandomRange(_rollingSpeedFrom, _rollingSpeedTo);
        _acceleration = Utils.RandomRange(_accelerationFrom, _accelerationTo);
        _flySpeed = Utils.RandomRange(_startFlySpeedFrom, _startFlySpeedTo);

        _name = name;
        _target = target;
        _revenuePerUnit = countInOne;
        _soundSource = GetComponent<AudioSource>();

        ControlSound();

        if (Rotate != null)
            StopCoroutine(Rotate);

        if (Move != null)
            StopCoroutine(Move);

        if (Axelerate != null)
            StopCoroutine(Axelerate);

        Rotate = StartCoroutine(Rolling(_rollingSpeed));
        Move = StartCoroutine(MoveToTarget(_target));
        Axelerate = StartCoroutine(Accelerate(_acceleration));
    }

    /// <summary>
    /// Fly speed is exactly startFlySpeed because both ends of the range match. Money coins play
    /// the coin animation instead of spinning. Each coroutine starts only if it is not already
    /// running, and no acceleration coroutine is started.
    /// </summary>
    public void Init(Transform target, string name, float startFlySpeed, int oneCoinCost, bool money = false)
    {
        _rollingSpeed = Utils.RandomRange(_rollingSpeedFrom, _rollingSpeedTo);
        _acceleration = Utils.RandomRange(_accelerationFrom, _accelerationTo);
        _flySpeed = Utils.RandomRange(startFlySpeed, startFlySpeed);

        _name = name;

        _target = target;
        _revenuePerUnit = oneCoinCost;
        _soundSource = GetComponent<AudioSource>();

        ControlSound();

        if (money)
        {
            SetCoinAnimation(gameObject);
        }

        if (Rotate == null && !money)
            Rotate = StartCoroutine(Rolling(_rollingSpeed));

        if (Move == null)
            Move = StartCoroutine(MoveToTarget(_target));

    }

    public void SetCoinAnimation(GameObject coin)
    {
        Animator itsAnim = GetComponent<Animator>();
        // A random speed from 0.5 to 5 and a random start point in the first half of the clip keep
        // coins that spawn together out of step.
        itsAnim.speed = Utils.RandomRange(0.5f, 5);
        itsAnim.Play("CoinEffect", 0, Utils.RandomRange(0, .5f));
    }

    protected void ControlSound()
    {
        // A missing AudioSource is skipped; otherwise any clip already playing is stopped while
        // SFX are disabled.
        if (_soundSource != null && !GameConstants.Settings.isSfxOn)
        {
            _soundSource.Stop();
        }
    }

    private IEnumerator Rolling(float rollingSpeed, bool yRotate = false)
    {
        float startTime = Time.time;
        // Random start angle: starting at 300 with speed 2, a cycle takes 0.5 s, and after 0.25 s
        // the angle is 330.
        int startAngle = Utils.RandomRange(0, 360); ;

        while (true)
        {
            float timeToSpine = 1.0f / rollingSpeed;
            float timePassed = Time.time - startTime;
            float fractJourney = timePassed / timeToSpine;

            float newAngle = Mathf.Lerp(startAngle, 360, fractJourney);

            if (yRotate)
            {
                transform.eulerAngles = new Vector3(0,
                                                    newAngle,
                                                    newAngle);
            }
            else
            {
                transform.eulerAngles = new Vector3(0f,
                                                    0f,
                                                    newAngle);
            }

            yield return null;
            // After a full cycle the clock restarts, so every later cycle again sweeps from the
            // same random start angle to 360.
            if (transform.eulerAngles.x == 360 || fractJourney >= 1)
            {
                startTime = Time.time;
                transform.eulerAngles = new Vector3(0,
                                                    0,
                                                    0);
            }
        }
    }

    private static float maxAngle = 360.0f;

    private IEnumerator MoveToTarget(Transform target)
    {
        // The arrival radius is 1% of the starting distance: from 500 units away the coin stops
        // within 5. A coin already on the target gets a radius of 0 and is destroyed at once.
        distanceBeforeDispose = Vector3.Distance(transform.position, target.position) / 100f;

        while (Vector3.Distance(transform.position, target.position) > distanceBeforeDispose)
        {
            float startTime = Time.time;
            float deltaTime = (Time.time - startTime);

            float wayLength = Vector3.Distance(transform.position, target.position);

            var begin = transform.position;

            // Lerps from a fixed start point. Multiplying the time by 1.5 makes the trip last
            // about two thirds of a second at any distance. Once t reaches 1 the coin sits on the
            // target's current position, even if the target has moved.
            while (Vector3.Distance(transform.position, target.position) > distanceBeforeDispose)
            {
                deltaTime = (Time.time - startTime);

                deltaTime *= 1.5f;

                transform.position = begin.Lerp(target.position, deltaTime);

                yield return null;
            }
        }

        // Destroying the object also ends its coroutines, including the endless spin.
        OnContact();
    }

    private IEnumerator Accelerate(float a)
    {
        while (true)
        {
            float startTime = Time.time;
            float deltaTime = (Time.time - startTime);

            float deltaSpeed = 0;
            float flySpeedWas = _flySpeed;

            // Each one-second cycle adds up to a to the speed recorded at the start of that cycle,
            // so with a = 800, _flySpeed grows by 800 per second.
            while (deltaTime < 1.0f)
            {
                deltaTime = (Time.time - startTime);

                deltaSpeed = Mathf.Lerp(0, a, deltaTime);

                _flySpeed = flySpeedWas + deltaSpeed;

                yield return null;
            }
        }
    }
}
