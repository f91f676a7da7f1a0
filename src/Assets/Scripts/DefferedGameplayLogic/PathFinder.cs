/*
 * Finds a grid path in two asynchronous stages. First, a breadth-first flood writes each reachable
 * cell's step count from start into d. Then a backward walk from the target follows falling counts
 * and passes the start-to-target list to a callback. FindPath resets the grid, starts each stage
 * on the supplied MonoBehaviour and polls a flag that the stage sets on the main thread. State
 * sits in static dictionaries keyed by the moving object's instance ID, allowing one search per
 * object at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class PathFinder : MonoBehaviour
{

	/// <summary>
	/// Keyed by instance ID; MarkPath's subscription sets it true and FindPath polls it.
	/// </summary>
	private static Dictionary<int, bool> pathMarked = new Dictionary<int, bool>();
	private static Dictionary<int, bool> pathRestored = new Dictionary<int, bool>();
	private static Dictionary<int, List<Coroutine>> myRoutines = new Dictionary<int, List<Coroutine>>();


	void Start()
	{

	}

	void Update()
	{

	}

	public static IEnumerator FindPath(NavPos start, NavPos target, List<List<PositionAndPassibility>> points, MonoBehaviour startCoroutineFromMyName, GameObject moveAble, MoveAbleAndPath onFind)
	{
		// A repeat request while this object's search is running skips everything, yields once and
		// never calls back.
		if (!myRoutines.ContainsKey(moveAble.GetInstanceID()) && !pathMarked.ContainsKey(moveAble.GetInstanceID()))
		{
			pathMarked.Add(moveAble.GetInstanceID(), false);
			pathRestored.Add(moveAble.GetInstanceID(), false);

			// Marks every cell unreached; the flood only writes cells still at int.MaxValue, so
			// leftover distances would block it.
			ClearPoints(ref points);

			myRoutines.Add(moveAble.GetInstanceID(), new List<Coroutine>());

			#region marking
			myRoutines[moveAble.GetInstanceID()].Add(startCoroutineFromMyName.StartCoroutine(MarkPath(start, target, points, moveAble)));
			while (!pathMarked[moveAble.GetInstanceID()])
			{
				yield return null;
			}
			#endregion
			#region creating path
			myRoutines[moveAble.GetInstanceID()].Add(startCoroutineFromMyName.StartCoroutine(RestorePath(points, start, target, moveAble, onFind)));

			#endregion
			myRoutines[moveAble.GetInstanceID()].Clear();

			while (!pathRestored[moveAble.GetInstanceID()])
			{
				yield return null;
			}

			// Dropping all three entries lets this object request a new path.
			myRoutines.Remove(moveAble.GetInstanceID());
			pathMarked.Remove(moveAble.GetInstanceID());
			pathRestored.Remove(moveAble.GetInstanceID());
		}

		yield return null;
	}

	static void ClearPoints(ref List<List<PositionAndPassibility>> positAndPosib)
	{
		positAndPosib.ForEach((x) =>
		{
			x.ForEach((y) => { y.d = int.MaxValue; });
		});
	}


	/// <summary>
	/// Prints one grid row per line: (*) for notWalkable, * for unreached, otherwise the step
	/// count.
	/// </summary>
	static void TestPointsDebug(List<List<PositionAndPassibility>> points)
	{
		Debug.Log("_______________________");
		for (int i = 0; i < points.Count; i++)
		{
			string row = string.Empty;
			for (int j = 0; j < points[i].Count; j++)
			{
				if (points[i][j].passibility == PassibilityPower.notWalkable)
					row += "(*)";
				else
				{
					if (points[i][j].d == int.MaxValue)
						row += "*  ";
					else
						row += points[i][j].d + "  ";
				}
			}
			Debug.Log("| " + row + " |");
		}
		Debug.Log("_______________________");
	}


	static IEnumerator MarkPath(NavPos start, NavPos target, List<List<PositionAndPassibility>> points, GameObject moveAble)
	{
		// Observable.Start runs the flood asynchronously; ObserveOnMainThread below hands
		// completion back to Unity's main thread.
		var markingPath = Observable.Start(() => 
		{
			points[start.iIndex][start.jIndex].d = 0;
			List<NavPos> now_checking = new List<NavPos>();

			int prev_now_checking = 0;

			now_checking.Add(start);

			int counter = 0;
			// Each pass expands every listed cell, but only unreached cells get marked, so each
			// pass adds one ring. From start (2,2) at 0, pass one gives its walkable neighbours 1
			// and pass two gives the next ring 2. The loop stops once the target has a value or a
			// pass adds nothing, which means the target is unreachable.
			while (points[target.iIndex][target.jIndex].d == int.MaxValue && prev_now_checking != now_checking.Count)
			{
				counter++;
				int tempCount = now_checking.Count;
				prev_now_checking = now_checking.Count;
				for (int i = 0; i < tempCount; i++)
				{
					now_checking.AddRange(MarkNearest(points, now_checking[i].iIndex, now_checking[i].jIndex));
				}
			}
		});

		Observable
			.WhenAll(markingPath)
			.ObserveOnMainThread()
			.Subscribe((res) =>
			{
				pathMarked[moveAble.GetInstanceID()] = true;
			});

		yield return null;
	}

	static IEnumerator RestorePath(List<List<PositionAndPassibility>> points, NavPos start, NavPos finish, GameObject moveAble, MoveAbleAndPath onRestore)
	{
		var restoringPath = Observable.Start(() =>
		{
			List<NavPos> final = new List<NavPos>();
			NavPos now_checking = finish;
			final.Add(now_checking);

			int minDIFF = points[finish.iIndex][finish.jIndex].d;

			bool haveChanges = true;

			int counter = 0;
			// Each step gathers cells within one row and column of the last path cell whose d is
			// one lower, or equal with a one-in-four chance from two coin flips, and picks one at
			// random. The walk ends at start or when nothing qualifies.
			while (!now_checking.Equals(start) && haveChanges)
			{
				haveChanges = false;
				List<NavPos> allMarked = new List<NavPos>();
				for (int i = 0; i < points.Count; i++)
				{
					for (int j = 0; j < points[i].Count; j++)
					{
						if (points[i][j].d == minDIFF - 1 || 
							(points[i][j].d == minDIFF && DotNetRandomBool() && DotNetRandomBool()))
						{
							if (Mathf.Abs(final[final.Count - 1].iIndex - i) <= 1
							  && Mathf.Abs(final[final.Count - 1].jIndex - j) <= 1)
							{
								allMarked.Add(new NavPos(i, j));
								haveChanges = true;
							}
						}
					}
				}
				try
				{
					NavPos nextPoint = allMarked.ElementAtOrDefault(
					   new System.Random().Next(0, allMarked.Count));
					if (nextPoint != null)
					{
						counter++;
						now_checking = nextPoint;
						final.Add(now_checking);
						minDIFF = points[final[final.Count - 1].iIndex][final[final.Count - 1].jIndex].d;
					}
				}
				catch
				{

				}
			}

			// The list is built finish-first; reversing turns d 3,2,1,0 into start-to-finish order
			// 0,1,2,3.
			final.Reverse();
			return final;
		});

		Observable
			.WhenAll(restoringPath)
			.ObserveOnMainThread()
			.Subscribe((result) =>
			{
				// WhenAll wraps the single result in an array; the callback runs before the flag
				// releases FindPath.
				onRestore(moveAble, result[0]);
				pathRestored[moveAble.GetInstanceID()] = true;
			});

		yield return null;
	}

	static bool DotNetRandomBool()
	{
		System.Random rnd = new System.Random();
		return rnd.Next(0, 2) == 1;
	}

	/// <summary>
	/// The cell itself is also tried but already has a value, so only newly marked neighbours, each
	/// at d plus one, are returned.
	/// </summary>
	static List<NavPos> MarkNearest(List<List<PositionAndPassibility>> points, int i, int j)
	{
		List<NavPos> marked = new List<NavPos>();

		if (points[i][j] != null)
		{
			int prevD = points[i][j].d;
			MarkPoint(points, i - 1, j - 1, prevD + 1, marked);
			MarkPoint(points, i - 1, j, prevD + 1, marked);
			MarkPoint(points, i - 1, j + 1, prevD + 1, marked);
			MarkPoint(points, i, j - 1, prevD + 1, marked);
			MarkPoint(points, i, j, prevD + 1, marked);
			MarkPoint(points, i, j + 1, prevD + 1, marked);
			MarkPoint(points, i + 1, j - 1, prevD + 1, marked);
			MarkPoint(points, i + 1, j, prevD + 1, marked);
			MarkPoint(points, i + 1, j + 1, prevD + 1, marked);
		}
		return marked;
	}

	static void MarkPoint(List<List<PositionAndPassibility>> points, int i, int j, int d, List<NavPos> marked)
	{
		// ElementAtOrDefault gives null outside the lists, including index -1, so edge cells need
		// no bounds check. Only unvisited allCanWalk cells are marked, so the first ring to reach
		// a cell fixes its count.
		if (points.ElementAtOrDefault(i) != null &&
			points[i].ElementAtOrDefault(j) != null &&
			points[i][j].passibility == PassibilityPower.allCanWalk &&
			points[i][j].d == int.MaxValue)
		{
			points[i][j].d = d;
			marked.Add(new NavPos(i, j));
		}
	}
}
