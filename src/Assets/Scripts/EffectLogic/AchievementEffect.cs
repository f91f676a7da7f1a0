/*
 * Animates a popup that grows from zero to full size over scaleUpTime seconds, then shrinks over
 * scaleDownTime while flying toward the object tagged MoneyFinishEffect. It destroys itself when
 * the shrink time runs out or when it reaches that target. Start looks up the target that Update
 * later uses, and SetImagePath can swap the sprite first.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementEffect : MonoBehaviour
{
    private GameObject finish;

    public float scaleUpTime = 1.0f;
    public float scaleDownTime = 1.0f;

    // Use this for initialization
    void Start()
    {
        finish = GameObject.FindGameObjectWithTag("MoneyFinishEffect");

        // A zero x/y scale hides the popup until Update starts growing it.
        transform.localScale = new Vector3(0, 0, 1);

        Image itsImage = GetComponentInChildren<Image>();
        if (itsImage.sprite.name == "best")
            itsImage.SetNativeSize();
    }

    private void MoveToFinish()
    {
        // Moves at a fixed 1000 units per second, whatever the distance.
        float step = 1000 * Time.deltaTime;

        if (finish != null)
        {
            transform.position = Vector3.MoveTowards(transform.position, finish.transform.position, step);

            // Exact equality works here because MoveTowards lands exactly on the target once the
            // remaining distance is within one step.
            if (transform.position == finish.transform.position)
            {
                Destroy(gameObject);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        scaleUpTime -= Time.deltaTime;

        if (scaleUpTime > 0)
        {
            // scaleUpTime counts down, so the scale is the elapsed part of the time: with the
            // default 1.0, after 0.25 s the scale is 0.75.
            transform.localScale = new Vector3((1 - scaleUpTime),
                                               (1 - scaleUpTime),
                                               1);
        }
        else
        {
            scaleDownTime -= Time.deltaTime;

            if (scaleDownTime > 0)
            {
                transform.localScale = new Vector3(scaleDownTime,
                                                   scaleDownTime,
                                                   1);
            }
            else
            {
                Destroy(gameObject);
            }

            // Movement starts only after the grow phase and runs on every frame of the shrink
            // phase.
            MoveToFinish();
        }
    }

    public void SetImagePath(string Path)
    {
        GetComponent<Image>().sprite = Resources.Load<Sprite>(Path);
    }
}
