/*
 * Credits score, alien blood and money to the game totals, then, when effects are on in the
 * performance settings, spawns flying prefabs that RollAround moves to on-screen targets. Each
 * Throw method updates its counter and refreshes GameUI first, so the totals change even when no
 * visuals appear. Awake also serves as a lazy initializer: OnEnable and the throws call it again
 * to claim the static Instance, find the targets and load prefabs from Resources. FixedUpdate
 * keeps looking up targets that are missing or inactive. Stars are split into 100/50/10/1 pieces
 * and spawned one per frame by a coroutine, while coins are split into 100/10/1 pieces and spawned
 * all at once.
 */
using System.Collections;
using UnityEngine;

public class Thrower : MonoBehaviour
{
    /// <summary>
    /// Awake assigns this only when there is no active and enabled instance, so a running Thrower
    /// is never replaced by a later one.
    /// </summary>
    public static Thrower Instance { get; private set; }
    /// <summary>
    /// Static, so every Thrower shares these star prefabs; LoadPrefabs reloads them whenever an
    /// Awake call claims Instance.
    /// </summary>
    protected static GameObject starPrefab1;
    protected static GameObject starPrefab10;
    protected static GameObject starPrefab50;
    protected static GameObject starPrefab100;

    protected GameObject bloodPrefab;

    public Transform _targetExp;
    public Transform _targetBlood;
    public Transform _targetCoin;

    protected AudioSource _myAudioSource;
    protected AudioClip _takeCoins;

    protected GameObject bronzeCoin, silverCoin, goldCoin;
    /// <summary>
    /// Picks the coin prefab by the value one coin carries: 100 and up gives gold, 10 to 99 gives
    /// silver, and anything lower, including zero or negative, gives bronze. A merged overflow coin
    /// worth 300 gets gold.
    /// </summary>
    protected GameObject GetCurrentCoinGO(int coinsCount)
    {
        if (coinsCount >= 100)
        {
            return goldCoin;
        }
        else if (coinsCount >= 10)
        {
            return silverCoin;
        }
        return bronzeCoin;
    }

    protected float _expSizeFrom = 0.5f;
    protected float _expSizeTo = 0.7f;

    /// <summary>
    /// Largest random offset, in local units, that SetRandomPose adds on each axis so that spawned
    /// pieces spread around the origin.
    /// </summary>
    protected float _maxDeltaX = 50f;
    protected float _maxDeltaY = 50f;

    /// <summary>
    /// ThrowOneCoin uses this range as well. With both ends at 1, the scale of blood and coins is
    /// always 1.
    /// </summary>
    protected float _bloodSizeFrom = 1f;
    protected float _bloodSizeTo = 1f;

    protected float _bloodStartSpeed = 500f;
    protected float _coinsStartSpeed = 500f;

    /// <summary>
    /// Fraction of a star carried over between ThrowStarsRoutine runs so that partial stars add up.
    /// It is static, so every Thrower shares it.
    /// </summary>
    public static float accumulatedRemains = 0;
    private GameObject newStar;
    /// <summary>
    /// The score is added before the effects check, so it is credited even when no stars are shown.
    /// The spawning itself runs as a coroutine on this component.
    /// </summary>
    public void ThrowStars(int count, Vector3 from)
    {
        Utils.AddScore(count);

        if (GameUI.Instance != null)
        {
            GameUI.Instance.UpdateData();
        }

        if (!GameConstants.PerformanceSettings.Effects)
        {
            return;
        }
        StarsAroundHelmet.ShowStarsAuraEffect();
        StartCoroutine(ThrowStarsRoutine(count, from));
    }
    private IEnumerator ThrowStarsRoutine(int count, Vector3 from)
    {
        // Converts the raw count into a fractional star amount. For example, remains 0.4 plus
        // countFract 2.7 gives 3.1, so 3 stars spawn and about 0.1 is kept for the next call.
        float countFract = Utils.SoloveFractExpIndexes(count);
        float allFractNow = accumulatedRemains + countFract;
        int starCount = (int)allFractNow;
        accumulatedRemains = allFractNow - starCount;
        count = starCount;

        // Refreshes Instance, targets and prefabs, then waits one frame before checking the exp
        // target.
        Awake();
        yield return null;

        // With no exp target nothing spawns, but accumulatedRemains has already been updated.
        if (_targetExp == null)
        {
            yield break;
        }

        // Splits the count into denominations, one spawn per frame. For 237 this gives two
        // 100-stars, leaving 37, then no 50-star, three 10-stars and seven 1-stars.
        for (int i = 0; i < (count / 100); i++)
        {
            newStar = Instantiate(starPrefab100, GameUI.Instance.starsKeeper.transform);
            if (newStar.transform.parent != GameUI.Instance.starsKeeper.transform)
            {
                newStar.transform.SetParent(GameUI.Instance.starsKeeper.transform, false);
            }
            // Here `from` is a local position under starsKeeper; the random offset is added to it
            // afterwards.
            newStar.transform.localPosition = from;
            SetRandomPose(newStar.transform, _maxDeltaX, _maxDeltaY);
            SetRandomSize(newStar.transform, _expSizeFrom, _expSizeTo);
            RollAround star = newStar.GetComponent<RollAround>();
            // Passes the target, the "exp" kind and the value this star represents.
            star.Init(_targetExp, "exp", 100);
            yield return null;
        }
        // Removes the hundreds already spawned, which leaves 0 to 99.
        count = count - ((count / 100) * 100);

        for (int i = 0; i < (count / 50); i++)
        {
            newStar = Instantiate(starPrefab50, GameUI.Instance.starsKeeper.transform);
            if (newStar.transform.parent != GameUI.Instance.starsKeeper.transform)
            {
                newStar.transform.SetParent(GameUI.Instance.starsKeeper.transform, false);
            }

            newStar.transform.localPosition = from;
            SetRandomPose(newStar.transform, _maxDeltaX, _maxDeltaY);
            SetRandomSize(newStar.transform, _expSizeFrom, _expSizeTo);
            RollAround star = newStar.GetComponent<RollAround>();
            star.Init(_targetExp, "exp", 50);
            yield return null;
        }
        count = count - ((count / 50) * 50);

        for (int i = 0; i < (count / 10); i++)
        {
            newStar = Instantiate(starPrefab10, GameUI.Instance.starsKeeper.transform);
            if (newStar.transform.parent != GameUI.Instance.starsKeeper.transform)
            {
                newStar.transform.SetParent(GameUI.Instance.starsKeeper.transform, false);
            }

            newStar.transform.localPosition = from;
            SetRandomPose(newStar.transform, _maxDeltaX, _maxDeltaY);
            SetRandomSize(newStar.transform, _expSizeFrom, _expSizeTo);
            RollAround star = newStar.GetComponent<RollAround>();
            star.Init(_targetExp, "exp", 10);
            yield return null;
        }
        count = count - ((count / 10) * 10);

        // What remains here is 0 to 9, and each unit spawns one single-value star.
        for (int i = 0; i < (count); i++)
        {
            newStar = Instantiate(starPrefab1, GameUI.Instance.starsKeeper.transform);
            if (newStar.transform.parent != GameUI.Instance.starsKeeper.transform)
            {
                newStar.transform.SetParent(GameUI.Instance.starsKeeper.transform, false);
            }

            newStar.transform.localPosition = from;
            SetRandomPose(newStar.transform, _maxDeltaX, _maxDeltaY);
            SetRandomSize(newStar.transform, _expSizeFrom, _expSizeTo);
            RollAround star = newStar.GetComponent<RollAround>();
            star.Init(_targetExp, "exp", 1);
            yield return null;
        }

    }
    /// <summary>
    /// Adds count to the blood totals (and to the tutorial counter while the tutorial is
    /// incomplete), then spawns `count` drops under this transform in the same frame, each worth 1.
    /// When global is true, `from` is a world position; otherwise it is local to this Thrower.
    /// </summary>
    public void ThrowBloods(int count, Vector3 from, bool global = false)
    {
        if (!GameConstants.Tutorial.isComplete && Tutorial.Instance != null)
        {
            Tutorial.Instance.TutorialBlood += count;
        }
        GameConstants.AlienBlood += count;
        GameConstants.OneGameStatistics.AlienBlood += count;

        if (GameUI.Instance != null)
        {
            GameUI.Instance.UpdateData();
        }

        if (!GameConstants.PerformanceSettings.Effects)
        {
            return;
        }

        // Refreshes targets before spawning; without a blood target it returns after the totals
        // have already been credited.
        Awake();
        if (_targetBlood == null)
        {
            return;
        }


        for (int i = 0; i < count; i++)
        {
            GameObject newBlood = Instantiate(bloodPrefab, transform);
            if (global)
            {
                newBlood.transform.position = from;
            }
            else
            {
                newBlood.transform.localPosition = from;
            }
            SetRandomPose(newBlood.transform, _maxDeltaX, _maxDeltaY);
            SetRandomSize(newBlood.transform, _bloodSizeFrom, _bloodSizeTo);
            RollAround blood = newBlood.GetComponent<RollAround>();
            blood.Init(_targetBlood, "blood", _bloodStartSpeed, 1, false);
        }
    }

    /// <summary>
    /// Money is added through Utils.AddMoney before the effects check, so coins are credited even
    /// when none are drawn.
    /// </summary>
    public void ThrowCoins(int count, Vector3 from, bool global = false)
    {
        if (!GameConstants.Tutorial.isComplete && Tutorial.Instance != null)
        {
            Tutorial.Instance.TutorialMoney += count;
        }
        Utils.AddMoney(count);

        if (GameUI.Instance != null)
            GameUI.Instance.UpdateData();

        if (!GameConstants.PerformanceSettings.Effects)
        {
            return;
        }

        // Gold coins are capped at 10, and any further hundreds merge into one extra coin worth
        // onBigCost, where -1 means there is no overflow. For 1234: 12 gold and 34 left over;
        // since 12 > 10, onBigCost becomes 200 and gold becomes 10; then 3 silver and 4 bronze.
        // 1000+200+30+4 adds back up to 1234.
        int costGold = 100;
        int costSilver = 10;
        int costBronze = 1;

        int silverCountLimit = 10;
        int onBigCost = -1;

        int goldCount = count / costGold;
        count -= goldCount * costGold;
        if (goldCount > silverCountLimit)
        {
            int diffGoldCount = goldCount - silverCountLimit;
            onBigCost = diffGoldCount * costGold;
            goldCount = silverCountLimit;
        }
        int silverCount = count / costSilver;
        count -= silverCount * costSilver;
        // costBronze is 1, so this is simply the leftover 0 to 9.
        int bronzeCount = count / costBronze;

        for (int i = 0; i < goldCount; i++)
        {
            ThrowOneCoin(from, costGold, global);
        }
        for (int i = 0; i < silverCount; i++)
        {
            ThrowOneCoin(from, costSilver, global);
        }
        for (int i = 0; i < bronzeCount; i++)
        {
            ThrowOneCoin(from, costBronze, global);
        }

        // The overflow coin is worth at least 100, so GetCurrentCoinGO gives it the gold prefab.
        if (onBigCost != -1)
        {
            ThrowOneCoin(from, onBigCost, global);
        }

        // Here Awake runs after the coins are spawned, so they use whatever _targetCoin and coin
        // prefabs are set at that moment.
        Awake();
        PlayTakeCoins();
    }
    /// <summary>
    /// Spawns one coin under this transform, placed in world or local space as `global` says. It
    /// uses the blood size range and tells RollAround the coin's value with the money flag set.
    /// </summary>
    void ThrowOneCoin(Vector3 from, int oneCoinCost, bool global)
    {
        GameObject newCoin = Instantiate(GetCurrentCoinGO(oneCoinCost), transform);
        if (global)
        {
            newCoin.transform.position = from;
        }
        else
        {
            newCoin.transform.localPosition = from;

        }

        SetRandomPose(newCoin.transform, _maxDeltaX, _maxDeltaY);
        SetRandomSize(newCoin.transform, _bloodSizeFrom, _bloodSizeTo);
        RollAround coin = newCoin.GetComponent<RollAround>();
        coin.Init(_targetCoin, "coin", _coinsStartSpeed, oneCoinCost, money: true);
    }

    /// <summary>
    /// Running Awake again on enable lets a re-enabled Thrower take back Instance when the stored
    /// one is no longer active.
    /// </summary>
    private void OnEnable()
    {
        Awake();
    }
    /// <summary>
    /// Returns early while any active and enabled Instance exists, this one included, so the
    /// repeated calls from the throws do nothing once set up. Otherwise it claims Instance, finds
    /// targets and loads prefabs.
    /// </summary>
    void Awake()
    {
        if (Instance != null && Instance.isActiveAndEnabled)
        {
            return;
        }
        Instance = this;
        UpdateTarget();
        LoadPrefabs();
    }
    /// <summary>
    /// Star and blood prefabs are loaded on every call, but coin prefabs load only while bronzeCoin
    /// is still null.
    /// </summary>
    void LoadPrefabs()
    {
        starPrefab1 = Resources.Load<GameObject>("Prefabs/Effects/FlyEffects/Star1");
        starPrefab10 = Resources.Load<GameObject>("Prefabs/Effects/FlyEffects/Star10");
        starPrefab50 = Resources.Load<GameObject>("Prefabs/Effects/FlyEffects/Star50");
        starPrefab100 = Resources.Load<GameObject>("Prefabs/Effects/FlyEffects/Star100");

        bloodPrefab = Resources.Load<GameObject>("Prefabs/Effects/FlyEffects/Blood");

        if (bronzeCoin == null)
        {
            bronzeCoin = Resources.Load<GameObject>("Prefabs/Effects/CoinEffects/CoinEffectBronze");
            silverCoin = Resources.Load<GameObject>("Prefabs/Effects/CoinEffects/CoinEffectSilver");
            goldCoin = Resources.Load<GameObject>("Prefabs/Effects/CoinEffects/CoinEffectGold");
        }

    }

    void Start()
    {
        AddAudioSourceIfHavent();
    }

    /// <summary>
    /// Creates a single non-looping AudioSource that does not play on awake, and loads the coin
    /// clip for it.
    /// </summary>
    void AddAudioSourceIfHavent()
    {
        if (_myAudioSource == null)
        {
            _myAudioSource = gameObject.AddComponent<AudioSource>();
            _myAudioSource.loop = false;
            _myAudioSource.playOnAwake = false;
            LoadAudioClips();
        }
    }
    void LoadAudioClips()
    {
        if (_takeCoins == null)
        {
            _takeCoins = Resources.Load<AudioClip>("Sounds/take_coins");
        }
    }

    /// <summary>
    /// Does nothing while SFX is off or a clip is already playing, so overlapping coin throws do
    /// not restart the sound. If the source is missing, it creates one and retries once with
    /// recursively set; if that still fails, it only logs.
    /// </summary>
    void PlayTakeCoins(bool recursively = false)
    {
        if (_myAudioSource != null)
        {
            if (GameConstants.Settings.isSfxOn && !_myAudioSource.isPlaying)
            {
                _myAudioSource.clip = _takeCoins;
                _myAudioSource.Play();
            }
        }
        else if (!recursively)
        {
            AddAudioSourceIfHavent();
            PlayTakeCoins(true);
        }
        else
        {
            Debug.Log("Error #15412!");
        }

    }

    /// <summary>
    /// Looks up targets on every physics step. While the tutorial is incomplete and a Player
    /// exists, this runs a tag search every step.
    /// </summary>
    void FixedUpdate()
    {
        UpdateTarget();
    }
    void UpdateTarget()
    {
        // The exp target is the "Image" child of the Score's parent. Any exception leaves it null,
        // and it is looked up only while null, not when it is inactive.
        if (_targetExp == null && GameUI.Instance != null)
        {
            try
            {
                _targetExp = GameUI.Instance.Score.transform.parent.Find("Image").transform;
            }
            catch { }
        }

        // For blood, the GameUI path is tried first and the "topPanelBlood" tag second; a missing
        // or inactive target is looked up again.
        if (_targetBlood == null || !_targetBlood.gameObject.activeInHierarchy)
        {
            if (GameUI.Instance != null)
            {
                try
                {
                    _targetBlood = GameUI.Instance.AlienBlood.transform.parent.Find("Image").transform;
                }
                catch { }
            }
            if (_targetBlood == null)
            {
                try
                {
                    // Index 0 throws when nothing has the tag; the catch leaves the target
                    // unchanged.
                    _targetBlood = GameObject.FindGameObjectsWithTag("topPanelBlood")[0].transform;
                }
                catch { }
            }
        }

        // The coin target comes from the "MoneyFinishEffect" tag when GameUI exists, and from
        // "topPanelMoney" otherwise.
        if (_targetCoin == null || !_targetCoin.gameObject.activeInHierarchy)
        {
            if (GameUI.Instance != null)
            {
                try
                {
                    _targetCoin = GameObject.FindGameObjectsWithTag("MoneyFinishEffect")[0].transform;
                }
                catch { }
            }
            else
            {
                try
                {
                    _targetCoin = GameObject.FindGameObjectsWithTag("topPanelMoney")[0].transform;
                }
                catch { }
            }

        }
        // While the tutorial is incomplete and a Player exists, the coin target is forced to
        // "topPanelMoney" on every call, overriding the choice above.
        if (!GameConstants.Tutorial.isComplete && Player.Instance != null)
        {
            try
            {
                _targetCoin = GameObject.FindGameObjectsWithTag("topPanelMoney")[0].transform;
            }
            catch { }
        }

    }


    /// <summary>
    /// Applies one random factor to all three axes so the scale stays uniform.
    /// </summary>
    void SetRandomSize(Transform setMe, float sizeFrom, float sizeTo)
    {
        float size = Utils.RandomRange(sizeFrom, sizeTo);
        setMe.localScale = new Vector3(size, size, size);
    }
    /// <summary>
    /// Adds a random x and y offset to the current local position and leaves z unchanged.
    /// </summary>
    void SetRandomPose(Transform setMe, float maxDeltaX, float maxDeltaY)
    {
        float randomDeltaX = Utils.RandomRange(-maxDeltaX, maxDeltaX);
        float randomDeltaY = Utils.RandomRange(-maxDeltaY, maxDeltaY);
        Vector3 pose = setMe.localPosition;
        pose.x += randomDeltaX;
        pose.y += randomDeltaY;
        setMe.localPosition = pose;
    }
}
