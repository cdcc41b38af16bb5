/*
 * Declares callback delegate signatures and option enums shared with the Pathfinding library. The
 * delegates receive a path, node, graph, scanner or scan progress, and one returns target points
 * from a path and position. The enums name heuristics, graph debug views, update threading, log
 * levels, and the completion and queue states of a path.
 */
using UnityEngine;
using Pathfinding;

public delegate Vector3[] GetNextTargetDelegate(Path p, Vector3 currentPosition);

public delegate void NodeDelegate(GraphNode node);

public delegate void OnGraphDelegate(NavGraph graph);

public delegate void OnPathDelegate(Path p);

public delegate void OnScanDelegate(AstarPath script);

public delegate void OnScanStatus(Progress progress);

public enum ConnectionType
{
	Connection,
	ModifyNode
}

public enum GraphDebugMode
{
	Areas,
	G,
	H,
	F,
	Penalty,
	Connections,
	Tags
}

public enum GraphUpdateThreading
{
	UnityThread,
	SeparateThread,
	SeparateAndUnityInit
}

public enum Heuristic
{
	Manhattan,
	DiagonalManhattan,
	Euclidean,
	None
}

public enum PathCompleteState
{
	NotCalculated,
	Error,
	Complete,
	Partial
}

public enum PathLog
{
	None,
	Normal,
	Heavy,
	InGame,
	OnlyErrors
}

public enum PathState
{
	Created,
	PathQueue,
	Processing,
	ReturnQueue,
	Returned
}
