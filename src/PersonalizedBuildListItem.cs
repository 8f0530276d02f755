/*
 * Serializable list entry pairing a personalized setting with an active flag.
 */
using System;
using UnityEngine;

[Serializable]
public class PersonalizedBuildListItem
{
    public PersonalizedBuildSettingSO entry;
    public bool active;
}
