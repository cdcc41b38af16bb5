/*
 * An AdmanSource subclass that only passes its MonoBehaviour parent to the base constructor.
 */
using UnityEngine;

using Pathfinding.Serialization.JsonFx;

namespace Adman {
/// <summary>
/// Request data source.
/// </summary>
public class DalrarelJsonSource : AdmanSource {
    private static readonly string Tag = "DalrarelJsonSource";

    public DalrarelJsonSource(MonoBehaviour parent) : base(parent) {}
}
}
