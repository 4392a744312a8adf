/*
 * Holds the ad gating divisor; the remote setting replaces its default.
 */
using UnityEngine;

public static class DataManager
{
    public static int AdsPriority = 10;
}
