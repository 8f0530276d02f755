/*
 * Draws integers from 0 to count minus one in random order without repeats, refilling once all are
 * drawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrabBag
{
    int memberCount;
    List<int> members;

    public GrabBag(int count)
    {
        memberCount = count;
        members = new List<int>();

        PopulateBag();
    }

    void PopulateBag()
    {
        for (int i = 0; i < memberCount; ++i)
        {
            members.Add(i);
        }
    }

    public int Grab()
    {
        // Random.Range with ints excludes the upper bound, so every remaining index can be picked.
        int index = Random.Range(0, members.Count);
        int member = members[index];
        members.RemoveAt(index);

        if (members.Count == 0)
            PopulateBag();

        return member;
    }
}
