using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A slider over a row of items (levels or slots), one knot each. The items up to the start value are
/// already bought; the handle picks up to which item to buy, and only opened items can be bought.
/// </summary>
public class HandleSlider : Slider
{
    public bool Inited = false;

    protected List<SliderItemDescription> _items = new List<SliderItemDescription>();
    protected List<Image> _knots = new List<Image>();
    protected ShopElement.GetValue _startValue;

    public bool BuyButtonHaveToBeActive
    {
        get
        {
            if (!Inited)
            {
                return false;
            }
            int min = newMinValue();
            return value > min && _items.Skip(min + 1).Take((int)value - min).All(x => x.allowed);
        }
    }

    public void Init(List<SliderItemDescription> items, ShopElement.GetValue startValue, JsonClasses.ShopItem shopItem = null)
    {
        _items = items;
        _startValue = startValue;
        wholeNumbers = true;
        minValue = 0f;
        maxValue = items.Count - 1;
        value = newMinValue();
        while (_knots.Count < items.Count)
        {
            GameObject knot = new GameObject("Knot" + _knots.Count, typeof(Image));
            knot.transform.SetParent(transform, false);
            _knots.Add(knot.GetComponent<Image>());
        }
        Inited = true;
        UpdateHandleSliderItems();
    }

    /// <summary>The index of the last item already bought: the handle's lowest place.</summary>
    public int newMinValue()
    {
        return _startValue();
    }

    public void UpdateHandleSliderItems()
    {
        int min = newMinValue();
        if (value < min)
        {
            value = min;
        }
        for (int i = 0; i < _knots.Count; i++)
        {
            _knots[i].gameObject.SetActive(i < _items.Count);
            if (i < _items.Count)
            {
                _knots[i].sprite = i <= min ? _items[i].buyedSprite : (_items[i].allowed ? _items[i].activeSprite : _items[i].inactiveSprite);
            }
        }
    }
}
