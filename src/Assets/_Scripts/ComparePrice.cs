/*
 * Orders PRODUCT_INFO items by ascending _price when used as a sort comparer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ComparePrice : IComparer<PRODUCT_INFO>
{
    public int Compare(PRODUCT_INFO a, PRODUCT_INFO b)
    {
        if (a._price > b._price)
        {
            return 1;
        }
        else if (a._price < b._price)
        {
            return -1;
        }
        // Equal prices tie, so the sort decides their order.
        return 0;
    }
}
