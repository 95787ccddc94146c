/*
 * Lazily loads flag sprites per cluster from Resources and caches them, keeping bordered and plain
 * versions in separate dictionaries so each path is loaded at most once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FlagCache
{
  private static Dictionary<ClusterType, Sprite> flagsWithBorder = new Dictionary<ClusterType, Sprite>();
  private static Dictionary<ClusterType, Sprite> flags = new Dictionary<ClusterType, Sprite>();

  public static Sprite GetFlagWithBorder(ClusterType cluster)
  {
    if (!flagsWithBorder.ContainsKey(cluster))
    {
      // A failed load stores null, so later calls return null without retrying.
      flagsWithBorder.Add(cluster, Resources.Load("Sprites/Flags/" + cluster.ToString() + "_border", typeof(Sprite)) as Sprite);
    }

    return flagsWithBorder[cluster];
  }

  public static Sprite GetFlagWithoutBorder(ClusterType cluster)
  {
    if (!flags.ContainsKey(cluster))
    {
      flags.Add(cluster, Resources.Load("Sprites/Flags/" + cluster.ToString(), typeof(Sprite)) as Sprite);
    }

    return flags[cluster];
  }
}
