/*
 * Samples a centred grid of points at a fixed height and marks each point not walkable when an
 * upward ray hits any collider, filling a caller-supplied list of rows over several frames. The
 * static instance set in Awake is the only route into the sampling coroutine, so calls made before
 * Awake, or with no NavGrid in the scene, leave the list untouched. NavPos compares two grid
 * indices by value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NavGrid : MonoBehaviour
{
    private static Vector3 myUp = Vector3.up;
    public static NavGrid Instance;
    public float spacingHor = 0.1f;
    public float spacingVer = 0.1f;
    public int width = 10;
    public int height = 10;
    protected float y = 0.2f;
    void Awake()
    {
        Instance = this;
    }
    void Start()
    {

    }
    #region entery point
    public static void GetPassibilityList(List<List<PositionAndPassibility>> passabilityList)
    {
        if (Instance != null)
        {
            // The list is cleared and refilled across frames, so the caller sees partial rows
            // until the coroutine finishes.
            Instance.StartCoroutine(Instance.DrawPassibilityMap(passabilityList));
        }
    }

    IEnumerator DrawPassibilityMap(List<List<PositionAndPassibility>> passabilityList)
    {
        // Offsets centre the grid on the origin: with width 10 and spacing 0.1, centrizeW is 0.5,
        // so x runs from -0.5 to 0.4.
        float centrizeH = height * spacingVer / 2f;
        float centrizeW = width * spacingHor / 2f;
        passabilityList.Clear();
        for (int i = 0; i < height; i++)
        {
            // Outer index i is a row along z; inner index j is a column along x.
            passabilityList.Add(new List<PositionAndPassibility>());
            for (int j = 0; j < width; j++)
            {
                Vector3 pos = new Vector3(j * spacingHor - centrizeW, y, i * spacingVer - centrizeH);
                PassibilityPower tempPassibility = GetPassibilityPower(pos);
                PositionAndPassibility tempData = new PositionAndPassibility(tempPassibility, pos);
                passabilityList[passabilityList.Count - 1].Add(tempData);
            }
            // Yields after rows 0, 5, 10 and so on, spreading the raycasts over frames.
            if (i % 5 == 0)
            {
                yield return null;
            }
        }
    }
    #endregion entery point
    public static PassibilityPower GetPassibilityPower(Vector3 position)
    {
        RaycastHit hit;
        Ray ray = new Ray(position, myUp);
        // No distance is given, so a collider at any height above the point blocks it.
        if (Physics.Raycast(ray, out hit))
        {
            return PassibilityPower.notWalkable;
        }
        return PassibilityPower.walkable;
    }
    // Update is called once per frame
    void Update()
    {

    }
}
public class PositionAndPassibility
{
    public PassibilityPower passibility;
    public Vector3 position;
    public int d = Int32.MaxValue;

    public PositionAndPassibility(PassibilityPower passibility_, Vector3 position_)
    {
        this.passibility = passibility_;
        this.position = position_;
    }
}

public class NavPos
{
    public int iIndex;
    public int jIndex;

    public NavPos(int i, int j)
    {
        this.iIndex = i;
        this.jIndex = j;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        // A non-null object that is not a NavPos makes this cast throw.
        NavPos pos = (NavPos)obj;
        if (pos.iIndex == this.iIndex && pos.jIndex == this.jIndex)
        {
            return true;
        }
        return false;
    }
}
