/*
 * Sorts arena reward rows by ascending a_btGrade. The object overload casts both arguments and
 * defers to the typed overload, so non-reward objects throw InvalidCastException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TYPE;
using SimpleJSON;
using UnityEngine;

public class RewardSort : IComparer, IComparer<TM_1vs1ArenaRewardData>
{
        public RewardSort() { }
        public int Compare(TM_1vs1ArenaRewardData x, TM_1vs1ArenaRewardData y)
        {
            return x.a_btGrade.CompareTo(y.a_btGrade);
        }
        public int Compare(object x, object y)
        {
            return Compare((TM_1vs1ArenaRewardData)x, (TM_1vs1ArenaRewardData)y);
        }
}
