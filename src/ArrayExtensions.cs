/*
 * Random-pick and array helpers used as extension methods; RandomArray builds on RandomItem and
 * the null-skipping Contains to draw several items.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class ArrayExtensions {
  /// <summary>
  /// The int overload of Random.Range excludes its upper bound, so indices run from 0 to Length-1.
  /// </summary>
  public static T RandomItem<T>(this T[] array) {
    return array[UnityEngine.Random.Range(0, array.Length)];
  }

  public static T RandomItem<T>(this List<T> list) {
    // An empty list gives the default value, which callers test for null.
    if (list.Count == 0) {
      return default(T);
    }
    return list[UnityEngine.Random.Range(0, list.Count)];
  }

  /// <summary>
  /// With five distinct values and count 3, each pick is redrawn until it is new; with count 5 or
  /// more, picks may repeat.
  /// </summary>
  public static T[] RandomArray<T>(this T[] array, int count) {
    T[] result = new T[count];
    for (int i = 0; i < count; i++) {
      // Distinct picks are made only when count is below the number of distinct values; otherwise
      // repeats are allowed so the loop cannot run forever.
      if (count < new HashSet<T>(array).Count) {
        T random = array.RandomItem();
        while (result.Contains(random)) {
          random = array.RandomItem();
        }
        result[i] = random;
      } else {
        result[i] = array.RandomItem();
      }
    }

    return result;
  }

  /// <summary>
  /// canRepeat true skips the redraw; at or above the distinct count, picks may repeat either way.
  /// </summary>
  public static T[] RandomArray<T>(this T[] array, int count, bool canRepeat) {
    T[] result = new T[count];
    for (int i = 0; i < count; i++) {
      if (count < new HashSet<T>(array).Count) {
        T random = array.RandomItem();
        if (!canRepeat) {
          while (result.Contains(random)) {
            random = array.RandomItem();
          }
        }
        result[i] = random;
      } else {
        result[i] = array.RandomItem();
      }
    }

    return result;
  }

  /// <summary>
  /// Null slots are skipped, so unfilled entries of a reference-type result never match.
  /// </summary>
  public static bool Contains<T> (this T[] array, T obj) {
    for (int i = 0; i < array.Length; i++) {
      if (array[i] != null && array[i].Equals(obj)) {
        return true;
      }
    }

    return false;
  }

  public static Transform[] Childs(this Transform transform) {
    Transform[] result = new Transform[transform.childCount];

    for (int i = 0; i < transform.childCount; i++) {
      result[i] = transform.GetChild(i);
    }

    return result;
  }
}
