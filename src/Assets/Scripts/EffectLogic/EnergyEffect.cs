/*
 * Pops an energy icon in and out at double speed: it grows over half a second, then shrinks over
 * another half second while flying at 1500 units per second toward the object tagged
 * MoneyFinishEffect. It destroys itself on reaching that target or when the shrink ends.
 * SetImagePath shows the assigned energy sprite at four times its native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyEffect : MonoBehaviour
{
    private GameObject finish;

    private float scaleUpTime = 1.0f;
    private float scaleDownTime = 1.0f;

    public Image itsImage;
    public Sprite energySprite;


    // Use this for initialization
    void Start()
    {
        finish = GameObject.FindGameObjectWithTag("MoneyFinishEffect");
        transform.localScale = new Vector3(0, 0, 1);
    }

    private void MoveToFinish()
    {
        float step = 1500 * Time.deltaTime;

        if (finish != null)
        {
            transform.position = Vector3.MoveTowards(transform.position, finish.transform.position, step);

            if (transform.position == finish.transform.position)
            {
                Destroy(gameObject);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The timers run at double rate, so 1.0 lasts 0.5 s: after 0.1 s, scaleUpTime is 0.8 and
        // the scale is 0.2.
        scaleUpTime -= Time.deltaTime * 2.0f;

        if (scaleUpTime > 0)
        {
            transform.localScale = new Vector3((1 - scaleUpTime),
                                               (1 - scaleUpTime),
                                               1);
        }
        else
        {
            scaleDownTime -= Time.deltaTime * 2.0f;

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

            // Flight starts only once the grow phase is over.
            MoveToFinish();
        }
    }
    public void SetImagePath()
    {
        itsImage.sprite = energySprite;
        itsImage.SetNativeSize();
        // Multiplying sizeDelta by 4 turns a 32x32 native sprite into a 128x128 image.
        itsImage.rectTransform.sizeDelta *= 4;
    }
}
