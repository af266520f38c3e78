/*
 * Scrolls a row of sprite children sideways without end, moving each child that leaves one end of
 * the row to the other end. BeginRun measures every child, and it must run before Update whenever
 * speed is nonzero, because it creates the lists that Update reads. childArray and widthHalfArray
 * are kept in the same order, so their first entries describe the leftmost child and their last
 * entries the rightmost.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudParent : MonoBehaviour
{
    private List<Transform> childArray;
    private List<float> widthHalfArray;
    public float speed = 2;

    private float screenWidth;
    private float totalWidth = 0;

    /// <summary>
    /// Multiplies the inspector speed by seed in place; a result of zero stops both setup and
    /// scrolling.
    /// </summary>
    public void BeginRun(float seed)
    {
        speed *= seed;

        if (speed == 0)
        {
            return;
        }

        screenWidth = Screen.width;

        var objs = transform.GetComponentsInChildren<SpriteRenderer>();

        childArray = new List<Transform>();
        widthHalfArray = new List<float>();

        for (int i = 0; i < objs.Length; i++)
        {
            childArray.Add(objs[i].transform);
            // The bounds are already in world space, so the width already takes in the local scale.
            // Children are expected to sit side by side in list order, starting at x = 0.
            float width = objs[i].bounds.size.x;

            widthHalfArray.Add(width / 2);
            totalWidth += width;
        }
    }

    private void Update()
    {
        if (speed == 0)
        {
            return;
        }

        for (int i = 0; i < childArray.Count; i++)
        {
            childArray[i].Translate(Time.deltaTime * speed, 0, 0);
        }

        // Moving left: once the first child's centre passes minus its half width, it jumps to
        // totalWidth minus its half width and becomes last. Example: three sprites 4 wide give a
        // totalWidth of 12, so a child reaching x = -2 jumps to x = 10.
        if (speed < 0)
        {
            if (childArray[0].transform.localPosition.x <= -widthHalfArray[0])
            {
                Transform trans = childArray[0];
                float width = widthHalfArray[0];

                var pos = childArray[0].localPosition;
                pos.Set(totalWidth - widthHalfArray[0], pos.y, 0);
                childArray[0].localPosition = pos;

                childArray.Remove(trans);
                childArray.Add(trans);
                widthHalfArray.Remove(width);
                widthHalfArray.Add(width);
            }
        }
        else
        {
            // Moving right: the last child wraps back to minus its half width and becomes first,
            // mirroring the leftward case.
            int indexNow = childArray.Count - 1;
            if (childArray[indexNow].transform.localPosition.x >= totalWidth - widthHalfArray[indexNow])
            {
                Transform trans = childArray[indexNow];
                float width = widthHalfArray[indexNow];


                var pos = childArray[indexNow].localPosition;
                pos.Set(-width, pos.y, 0);
                childArray[indexNow].localPosition = pos;

                childArray.Remove(trans);
                childArray.Insert(0, trans);
                widthHalfArray.RemoveAt(indexNow);
                widthHalfArray.Insert(0, width);
            }
        }
    }
}
