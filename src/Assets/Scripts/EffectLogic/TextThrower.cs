/*
 * Spawns floating text as children of this object. ThrowText starts a coroutine that waits three
 * frames and creates the FlyingText prefab at a global or local position. It then shifts the text
 * by up to 20 units vertically and sets its text, size and colour. An optional sorting order adds
 * a Canvas with override sorting. Every Awake and OnEnable reloads the prefab from Resources.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TextThrower : MonoBehaviour
{
    protected static GameObject textPrefab;
    protected static Color _defaultColor = Color.white;

    protected float posDeltaX = 0;
    protected float posDeltaY = 20;

    protected int defaultFontSize = 30;

    /// <summary>
    /// Each spawn overwrites these, so they hold only the most recent text.
    /// </summary>
    private GameObject newText;
    private FlyingText flyText;
    
    public static TextThrower Instance { get; private set; }

    void Awake()
    {
        // An existing instance is replaced only when it is null, destroyed or disabled, so an
        // active thrower keeps the singleton.
        if(Instance == null || !Instance.isActiveAndEnabled)
        {
            Instance = this;
        }

        LoadPrefabs();
    }



    private void OnEnable()
    {
        // Running Awake again on re-enable lets this object take back the singleton if the current
        // one is disabled.
        Awake();
    }

    void LoadPrefabs()
    {
        textPrefab = Resources.Load<GameObject>("Prefabs/Effects/FlyEffects/FlyingText");
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ThrowText(Vector3 from, string text, int size = -1, bool global = false, int overrideLayer = -1)
    {
        StartCoroutine(ThrowCor(from, text, size, _defaultColor, global, overrideLayer));
    }

    public void ThrowText(Vector3 from, string text, Color itsColor, int size = -1, bool global = false, int overrideLayer = -1)
    {
        StartCoroutine(ThrowCor(from, text, size, itsColor, global, overrideLayer));
    }

    private IEnumerator ThrowCor(Vector3 from, string text, int size, Color itsColor, bool global, int overrideLayer)
    {
        yield return null;
        yield return null;
        yield return null;
        // Awake runs again before creating the text, to reload the prefab and refresh the
        // singleton.
        Awake();
        newText = Instantiate(textPrefab, transform);

        if (global)
        {
            newText.transform.position = from;
        }
        else
        {
            newText.transform.localPosition = from;
        }

        SetRandomPose(newText.transform, posDeltaX, posDeltaY);

        flyText = newText.GetComponent<FlyingText>();

        // -1 means use the default font size of 30.
        if (size == -1)
        {
            size = defaultFontSize;
        }

        flyText.Init(text, size, itsColor);

        // -1 means no override; any other value, including 0, adds a Canvas with that sorting
        // order.
        if(overrideLayer != -1)
        {
            Canvas layeringCanvas = newText.AddComponent<Canvas>();
            layeringCanvas.overrideSorting = true;
            layeringCanvas.sortingOrder = overrideLayer;
        }
    }

    private Vector3 newPosition;

    private void SetRandomPose(Transform setMe, float maxDeltaX, float maxDeltaY)
    {
        // posDeltaX is 0, so only y varies: text placed at (100, 50) keeps x at 100 and gets a y
        // within 20 of 50.
        float deltaX = Utils.RandomRange(-maxDeltaX, maxDeltaX);
        float deltaY = Utils.RandomRange(-maxDeltaY, maxDeltaY);

        newPosition = setMe.localPosition;
        newPosition.x += deltaX;
        newPosition.y += deltaY;

        setMe.localPosition = newPosition;
    }
}
