/*
 * Advances stacks along their hex paths and decides what happens when the next hex is blocked.
 * DoMovement walks every stack. It promotes a planned path to the active path once its first step
 * is clear, and otherwise hands each moving stack to CheckExecuteMovement. That method classifies
 * the next step with CheckMovement_Detail, then moves, follows, splits, detours or halts the
 * stack. MoveStep turns elapsed time into fractional progress toward the next hex. Detours use
 * pathfinders over weight grids that UpdateBypassGrids rebuilds from the clear-terrain grids and
 * current stack positions, so Initialize must run before any bypass path is requested.
 */
using AStar;
using HexMap;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Chooses which bypass pathfinder GetPathFinder returns. EnemyZOC avoids hexes held by the other
/// side and all their neighbours, Enemy avoids only hexes held by the other side, and Friend avoids
/// hexes held by the stack's own side.
/// </summary>
public enum BypassType
{ EnemyZOC, Enemy, Friend }

/// <summary>
/// This class manages the movement of units over the map.
/// </summary>
public static class MovementManager
{
	/// <summary>
	/// Scales elapsed game time into hex progress in MoveStep. With a movement factor of 1 and a
	/// hex weight of 1, each time unit adds 0.008333, so one hex takes about 120 time units.
	/// </summary>
	public static float MovementConversion = 0.008333f;

	/// <summary>
	/// Weight grids with one cell per hex, indexed through GameGlobal.GridLocation. There is one
	/// copy per direction index 1 to 6 and per side: AX for Axis stacks, AL for the others. The
	/// plain grids mark hexes held by the other side and their neighbours, the Unit grids mark only
	/// hexes held by the other side, and the Friend grids mark hexes held by the same side. Every
	/// mark is Byte.MaxValue. UpdateBypassGrids refills them in place.
	/// </summary>
	private static byte[] _bypassGridAX1 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridAX2 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridAX3 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridAX4 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridAX5 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridAX6 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridAL1 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridAL2 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridAL3 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridAL4 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridAL5 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridAL6 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridUnitAX1 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridUnitAX2 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridUnitAX3 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridUnitAX4 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridUnitAX5 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridUnitAX6 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridUnitAL1 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridUnitAL2 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridUnitAL3 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridUnitAL4 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridUnitAL5 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridUnitAL6 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridFriendAX1 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridFriendAX2 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridFriendAX3 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridFriendAX4 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridFriendAX5 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridFriendAX6 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridFriendAL1 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridFriendAL2 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridFriendAL3 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridFriendAL4 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridFriendAL5 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	private static byte[] _bypassGridFriendAL6 = new byte[GameGlobal.GridCols*GameGlobal.GridRows];
	/// <summary>
	/// Pathfinders over the grids above, one per bypass type and side. They stay null until the
	/// first UpdateBypassGrids call and are updated rather than recreated after that.
	/// </summary>
	private static PathFinderFast _bypassPF_EnemyZOC_AX;
	private static PathFinderFast _bypassPF_EnemyZOC_AL;
	private static PathFinderFast _bypassPF_Enemy_AX;
	private static PathFinderFast _bypassPF_Enemy_AL;
    private static PathFinderFast _bypassPF_Friend_AX;
    private static PathFinderFast _bypassPF_Friend_AL;

	/// <summary>
	/// Must run before GetBypassPath is used, since the bypass pathfinders only exist after the
	/// first grid update.
	/// </summary>
	public static void Initialize()
	{
		UpdateBypassGrids();
	}

	/// <summary>
	/// Clears every stack's LastHexes record.
	/// </summary>
	public static void EndDay()
	{
		foreach (Stack stack in ScenarioData.Stacks)
		{
			stack.LastHexes.Clear();
		}
	}

	/// <summary>
	/// Advances all stacks by gameTimeDelta. Walking from the last index down keeps the lower
	/// indices still to be visited valid if the current stack is removed or stacks are appended
	/// during the pass.
	/// </summary>
	public static void DoMovement(float gameTimeDelta)
	{
		for (int a = ScenarioData.Stacks.Count-1; a>=0; a--)
		{
			Stack stack = ScenarioData.Stacks[a];
			// A move path with a single entry holds only the current hex, so the move is over and
			// the stack halts.
			if (stack.MovePath.Count == 1)
			{
				stack.OrderHalt(false, true, true, false, true, false);
			}
			// executing a move
			else if (stack.MovePath.Count > 0)
			{
				// The true flag lets CheckExecuteMovement actually move, split, reroute or halt
				// the stack rather than only report.
				CheckExecuteMovement(stack, gameTimeDelta, true);
			}
			// entering a new move that has already been planned
			else if (stack.PlannedPath.Count > 0 && CheckMovement_Detail(stack, true, out _) == MovementCheck.OK)
			{
				// Reached only when the planned path's first step checks OK; a blocked plan stays
				// in place and is tested again on the next call. The stack id is queued as a
				// frequent data message before the paths change.
				GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackFrequent, stack.StackId, null, 0);
				// ToList makes new lists, so clearing the planned lists next leaves the active
				// ones intact.
				stack.MovePath = stack.PlannedPath.ToList();
				stack.MovePathHex = stack.PlannedPathHex.ToList();
				stack.PlannedPath.Clear();
				stack.PlannedPathHex.Clear();
			}
		}
	}

	/// <summary>
	/// With the default arguments the outcome is reported without calling MoveStep, OrderHalt or
	/// OrderMovePath. In both modes the outcome is stored in MovementCheckLast.
	/// </summary>
	public static MovementCheck CheckExecuteMovement(Stack stack, float gameTimeDelta = 0, bool executeMovement = false)
	{
		MovementCheck result = CheckExecuteMovement2(stack, gameTimeDelta, executeMovement);

		stack.MovementCheckLast = result;

		return result;
	}

	/// <summary>
	/// Classifies the next step, then acts on it. OK moves the stack, and a moving friend ahead is
	/// followed. A stationary or swapping friend is split around, bypassed or waited behind. An
	/// enemy ZOC is bypassed only by formation stacks, and anything else halts. Returns OK whenever
	/// the stack keeps going, even through a split or a detour.
	/// </summary>
	private static MovementCheck CheckExecuteMovement2(Stack stack, float gameTimeDelta, bool executeMovement)
	{
		StackList enemyStacks;
		// For BlockingFriend, enemyStacks holds stacks of the same side despite its name.
		MovementCheck result = CheckMovement_Detail(stack, false, out enemyStacks);

		HexCoordinates currHex = stack.HexCoord;
		HexCoordinates? nextHex = stack.MovePathHex.Count > 1 ? stack.MovePathHex[1] : (HexCoordinates?)null;

		HexCoordinates? destHex = GetDestinationHex(stack);

		// The direction from the current hex to the next picks the directional movement grid that
		// gives the weight of entering nextHex.
		int dir = Util.GetHexDirectionAdjacent(currHex, nextHex.Value);
		byte[] moveGrid = GameGlobal.GetMovementGrid(stack.IsAxis, dir, stack.Movement);
		byte moveWeight = moveGrid[GameGlobal.GridLocation(nextHex.Value.Col, nextHex.Value.Row)];

		// swap is true when this stack's next hex is the first blocker's hex and that blocker's
		// next hex is this stack's hex. The two are then trying to exchange places, so the case is
		// handled like a stationary blocker rather than followed.
		bool swap = false;
		if (stack.MovePathHex.Count > 1 && enemyStacks.Count > 0 && enemyStacks[0].MovePathHex.Count > 1)
		{
			if (stack.MovePathHex[1].Equals(enemyStacks[0].HexCoord))
			{
				if (enemyStacks[0].MovePathHex[1].Equals(stack.HexCoord))
				{
					swap = true;
				}
			}
		}

		if (result == MovementCheck.OK)
		{
            if (nextHex != null)
            {
                if (executeMovement)
                    MoveStep(stack, gameTimeDelta, moveWeight);
                return result;
            }
            // nothing to do more
            if (executeMovement)
                stack.OrderHalt(false, true, true, false, true, false);
            return result;
		}
		// A friend ahead that is moving and not swapping is followed instead of waited for.
		// Progress is capped at the lowest MoveProgress among the blockers; for example, blockers
		// at 0.4 and 0.7 cap this stack at 0.4.
		if (result == MovementCheck.BlockingFriend && enemyStacks.Count > 0 && !enemyStacks.IsStatic() && !swap && !CanPassThrough(stack, enemyStacks))
		{
			if (nextHex != null)
			{
				float maxProgress = Single.MaxValue;
				foreach (Stack enemyStack in enemyStacks)
				{
					if (enemyStack.MoveProgress < maxProgress)
						maxProgress = enemyStack.MoveProgress;
				}
				if (executeMovement)
					MoveStep(stack, gameTimeDelta, moveWeight, maxProgress);
				return MovementCheck.OK;
			}
			// nothing to do more
			if (executeMovement)
				stack.OrderHalt(true, true, true, true, true, true);
			return MovementCheck.BlockingFriend;
		}
		// Covers a friend that stays put or is swapping and whose hex is not the destination. The
		// stack tries a split, then a detour, and otherwise waits.
		if (result == MovementCheck.BlockingFriend && enemyStacks.Count > 0 && (enemyStacks.IsStatic() || swap) && destHex != null && !enemyStacks.InHex(destHex.Value) && !CanPassThrough(stack, enemyStacks))
		{
			// try to split stack to allow the stack to bypass the 2-unit blocking stack
			if ((stack.InRout && stack.UnitCount > 1 && enemyStacks.UnitCount <= 2) || (stack.IsAI && stack.UnitCount > 1 && enemyStacks.UnitCount == 1))
			{
				// Splits only a routed stack of two or more units facing at most two blocking
				// units, or an AI stack of two or more facing a single unit. The first part steps
				// forward at the current weight and the second halts. The result is OK either way.
				StackList splitStacks = stack.SplitStack();
				if (executeMovement)
				{
					MoveStep(splitStacks[0], gameTimeDelta, moveWeight);
					splitStacks[1].OrderHalt(true, true, true, true, true, true);
				}
				return MovementCheck.OK;
			}
			// AI try to bypass friendly blocking units
			if (stack.IsAI || stack.InRout || AIFormation.InFormation(stack))
			{
				// Friend-grid detour to the destination. It is accepted only when non-empty and at
				// most twice as long as the current path; a 4-hex path allows up to 8 points.
				List<Vector3> bypassPath = GetBypassPath(stack, stack.HexCoord, destHex.Value, BypassType.Friend);
				if (bypassPath.Count > 0 && stack.MovePathHex.Count > 0 && bypassPath.Count <= stack.MovePathHex.Count*2)
				{
					if (executeMovement)
					{
						// Only the first five points are ordered, and the InBypass flag marks the
						// stack as detouring.
						if (bypassPath.Count > 5)
							bypassPath.RemoveRange(5, bypassPath.Count - 5);
						stack.AddAIFlag("InBypass");
						stack.OrderMovePath(bypassPath, false, true, false);
					}
					return MovementCheck.OK;
				}
			}
			// When waiting behind the friend, a player-controlled, non-routed stack in formation
			// halts with the fourth and sixth OrderHalt flags false. Every other stack halts with
			// all flags set.
			bool forceReorg = true;
			if (!stack.IsAI && !stack.InRout && AIFormation.InFormation(stack))
			{
				forceReorg = false;
			}
			if (executeMovement)
			{
				stack.OrderHalt(true, true, true, forceReorg, true, forceReorg);
			}
			return MovementCheck.BlockingFriend;
		}
		// Enemy ZOC with a destination outside the blockers' hexes. Only stacks in a formation try
		// a detour, using the EnemyZOC grids with the same length and five-point limits. Other
		// stacks fall through to the final halt.
		if (result == MovementCheck.BlockingEnemyZOC && enemyStacks.Count > 0 && destHex != null && !enemyStacks.InHex(destHex.Value))
		{
			if (AIFormation.InFormation(stack))
			{
				// AI try to bypass enemy ZOC
				List<Vector3> bypassPath = GetBypassPath(stack, stack.HexCoord, destHex.Value, BypassType.EnemyZOC);
				if (bypassPath.Count > 0 && stack.MovePathHex.Count > 0 && bypassPath.Count <= stack.MovePathHex.Count*2)
				{
					if (executeMovement)
					{
						if (bypassPath.Count > 5)
							bypassPath.RemoveRange(5, bypassPath.Count - 5);
						stack.AddAIFlag("InBypass");
						stack.OrderMovePath(bypassPath, false, true, false);
					}
					return MovementCheck.OK;
				}
				if (executeMovement)
				{
					stack.OrderHalt(true, true, true, true, true, true);
				}
				return MovementCheck.BlockingEnemyZOC;
			}
		}
		// Everything else ends here and halts with every flag set, returning the detailed result.
		// Examples are BlockingEnemy, a friend holding the destination hex, or a ZOC block for a
		// stack outside any formation.
		if (executeMovement)
			stack.OrderHalt(true, true, true, true, true, true);
		return result;
	}

	/// <summary>
	/// Adds time-based progress toward the next hex. Once progress reaches 1, the stack moves one
	/// hex along both path lists. maximumProgress keeps a follower's progress at or below its
	/// leader's.
	/// </summary>
	private static void MoveStep(Stack stack, float gameTimeDelta, byte moveWeight, float maximumProgress = Single.MaxValue)
	{
		// A weight of 0 halts the stack and also keeps the division below from using zero.
		if (moveWeight == 0)
		{
			stack.OrderHalt(true, true, true, true, true, false);
			return;
		}
		// Stacks without fuel move at a factor of 0.5. Example: delta 60, factor 1 and weight 2
		// give 60*0.008333/2 ≈ 0.25 per call. A sandstorm halves that to about 0.125, and
		// disorganization halves it again.
		float stackMovementFactor = stack.HasFuel ? stack.MovementFactor : 0.5f;
		float moveWeightVal = (gameTimeDelta*MovementConversion*stackMovementFactor)/moveWeight;
		if (ScenarioData.ScenarioWeatherToday == WeatherType.Sandstorm)
			moveWeightVal *= 0.5f;
		else if(ScenarioData.ScenarioWeatherToday == WeatherType.Rainstorm)
			moveWeightVal *= 0.75f;
		if (stack.InRout)
			moveWeightVal *= 1.25f;
		if (stack.HasDisorganized())
			moveWeightVal *= 0.5f;
		// Stores the rate with elapsed time removed, scaled by 30. Factor 1, weight 2 and a
		// sandstorm give 1*0.5*30/2 = 7.5.
		stack.MovementFactorCurrent = moveWeightVal*30f/(gameTimeDelta*MovementConversion);
		stack.MoveProgress += moveWeightVal;
		// The cap is applied after adding, so a slow leader holds this stack's progress below 1.
		stack.MoveProgress = Mathf.Min(stack.MoveProgress, maximumProgress);
		if (stack.MoveProgress >= 1.0f)
		{
			// Both lists drop their head only when each has a next entry, and the position is set
			// to that second entry first.
			if (stack.MovePathHex.Count >= 2 && stack.MovePath.Count >= 2)
			{
				stack.MoveStep_UpdatePosition(stack.MovePathHex[1], stack.MovePath[1]);
				stack.MovePathHex.RemoveAt(0);
				stack.MovePath.RemoveAt(0);
			}
			stack.MoveProgress = 0f;
			// Entering a new hex clears this stack's target and every other stack's target that
			// pointed at it.
			stack.Target = null;
			foreach (Stack s in ScenarioData.Stacks)
			{
				if (s.Target == stack)
					s.Target = null;
			}
			// Reaching the last entry of either list ends the move.
			if (stack.MovePath.Count <= 1 || stack.MovePathHex.Count <= 1)
			{
				stack.OrderHalt(false, true, true, false, true, false);
			}
		}
	}

	/// <summary>
	/// A formation's assigned hex for the stack takes priority. Otherwise the last hex of the move
	/// path is used, or null when the path has fewer than two hexes.
	/// </summary>
	private static HexCoordinates? GetDestinationHex(Stack stack)
	{
		HexCoordinates? destHex = null;
		if (stack.Grp != null)
		{
			AIFormation formation = AIFormation.GetFormation(stack.Grp);
			if (formation != null)
			{
				destHex = formation.GetStackDestinationHex(stack);
			}
		}
		if (destHex == null && stack.MovePathHex.Count > 1)
		{
			destHex = stack.MovePathHex[stack.MovePathHex.Count-1];
		}
		return destHex;
	}

	/// <summary>
	/// Checks only the step from the current hex to the second path entry, in a fixed order. First
	/// comes an enemy in the next hex, then an enemy ZOC, then a friend that cannot be passed
	/// through. A path under two hexes or a clear step returns OK with an empty list. plannedPath
	/// selects the planned hexes instead of the active ones.
	/// </summary>
	public static MovementCheck CheckMovement_Detail(Stack stack, bool plannedPath, out StackList blockingStacks)
	{
		List<HexCoordinates> movePath = plannedPath ? stack.PlannedPathHex : stack.MovePathHex;
		if (movePath.Count >= 2)
		{
			HexCoordinates currHex = stack.HexCoord;
			HexCoordinates nextHex = movePath[1];
			// Holds any stacks in the next hex regardless of side; the side is judged by the first
			// stack only.
			StackList enemyStacksNext = GameGlobal.GetStacksInHex(nextHex, null, false);
			// first check for an enemy stack in the next hex
			if (enemyStacksNext != null && enemyStacksNext.Count > 0 && enemyStacksNext[0].IsAxis != stack.IsAxis)
			{
				blockingStacks = enemyStacksNext;
				return MovementCheck.BlockingEnemy;
			}
			// then check for an enemy ZOC move
			if (!stack.InRout && GameGlobal.IsInsideZOCActive(!stack.IsAxis, currHex.Col, currHex.Row) && GameGlobal.IsInsideZOCActive(!stack.IsAxis, nextHex.Col, nextHex.Row))
			{
				// Applies only to non-routed stacks moving from one active enemy-ZOC hex to
				// another. If no ZOC stacks are found, the check falls through and blockingStacks
				// is reassigned below.
				blockingStacks = Util.GetZOCStacks(currHex, !stack.IsAxis, true, true);
				if (blockingStacks.Count > 0)
				{
					return MovementCheck.BlockingEnemyZOC;
				}
			}
			// then check for friendly stack in the next hex
			if (enemyStacksNext != null && enemyStacksNext.Count > 0 && enemyStacksNext[0].IsAxis == stack.IsAxis && !CanPassThrough(stack, enemyStacksNext))
			{
				// Reached only when the friends in the next hex plus this stack exceed the
				// pass-through limit.
				blockingStacks = enemyStacksNext;
				return MovementCheck.BlockingFriend;
			}
			blockingStacks = new StackList();
			return MovementCheck.OK;
		}
		blockingStacks = new StackList();
		return MovementCheck.OK;
	}

	/// <summary>
	/// Uses the stack's side and current hex.
	/// </summary>
	public static List<Vector3> GetMovePath(Stack stack, HexCoordinates toHex, bool roadMove, bool avoidMinefield = false)
	{
		return GetMovePath(stack.IsAxis, stack.HexCoord, toHex, roadMove, avoidMinefield);
	}

	/// <summary>
	/// Road moves use the road pathfinder with a clear-terrain fallback. Other moves use the direct
	/// path, or the clear pathfinder when that returns null or nothing.
	/// </summary>
	public static List<Vector3> GetMovePath(bool isAxis, HexCoordinates fromHex, HexCoordinates toHex, bool roadMove, bool avoidMinefield)
	{
		List<PathFinderFast.PathFinderNode> nodePath;
		List<Vector3> path;
		if (roadMove)
		{
			nodePath = GameGlobal.GetPathFinderRoad(isAxis).FindPath(fromHex, toHex, avoidMinefield);
			// A road route with more than twice the hex distance in nodes is compared with the
			// clear route. At distance 5, a 12-node road path is replaced by any clear path with
			// fewer than 12 nodes.
			if (nodePath.Count > Util.HexOffsetDistance(fromHex, toHex) * 2f)
			{
				List<PathFinderFast.PathFinderNode> betterNodePath = GameGlobal.GetPathFinderClear(isAxis).FindPath(fromHex, toHex, avoidMinefield);
				if (betterNodePath.Count < nodePath.Count)
					nodePath = betterNodePath;
			}
			path = Util.FinderPathToPositionList(nodePath, GameGlobal.LandMap);
		}
		else
		{
			path = GameGlobal.GetDirectPath(isAxis).FindDirectPath(fromHex, toHex, avoidMinefield);
			if (path == null || path.Count == 0)
			{
				nodePath = GameGlobal.GetPathFinderClear(isAxis).FindPath(fromHex, toHex, avoidMinefield);
				path = Util.FinderPathToPositionList(nodePath, GameGlobal.LandMap);
			}
		}
		return path;
	}

	/// <summary>
	/// Rebuilds all bypass grids, then creates or updates the six bypass pathfinders. Each grid is
	/// first overwritten with a copy of the clear grid, so marks from earlier positions are
	/// dropped.
	/// </summary>
	public static void UpdateBypassGrids()
	{
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 1), 0, _bypassGridAX1, 0, _bypassGridAX1.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 2), 0, _bypassGridAX2, 0, _bypassGridAX2.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 3), 0, _bypassGridAX3, 0, _bypassGridAX3.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 4), 0, _bypassGridAX4, 0, _bypassGridAX4.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 5), 0, _bypassGridAX5, 0, _bypassGridAX5.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 6), 0, _bypassGridAX6, 0, _bypassGridAX6.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 1), 0, _bypassGridAL1, 0, _bypassGridAL1.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 2), 0, _bypassGridAL2, 0, _bypassGridAL2.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 3), 0, _bypassGridAL3, 0, _bypassGridAL3.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 4), 0, _bypassGridAL4, 0, _bypassGridAL4.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 5), 0, _bypassGridAL5, 0, _bypassGridAL5.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 6), 0, _bypassGridAL6, 0, _bypassGridAL6.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 1), 0, _bypassGridUnitAX1, 0, _bypassGridUnitAX1.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 2), 0, _bypassGridUnitAX2, 0, _bypassGridUnitAX2.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 3), 0, _bypassGridUnitAX3, 0, _bypassGridUnitAX3.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 4), 0, _bypassGridUnitAX4, 0, _bypassGridUnitAX4.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 5), 0, _bypassGridUnitAX5, 0, _bypassGridUnitAX5.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 6), 0, _bypassGridUnitAX6, 0, _bypassGridUnitAX6.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 1), 0, _bypassGridUnitAL1, 0, _bypassGridUnitAL1.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 2), 0, _bypassGridUnitAL2, 0, _bypassGridUnitAL2.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 3), 0, _bypassGridUnitAL3, 0, _bypassGridUnitAL3.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 4), 0, _bypassGridUnitAL4, 0, _bypassGridUnitAL4.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 5), 0, _bypassGridUnitAL5, 0, _bypassGridUnitAL5.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 6), 0, _bypassGridUnitAL6, 0, _bypassGridUnitAL6.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 1), 0, _bypassGridFriendAX1, 0, _bypassGridFriendAX1.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 2), 0, _bypassGridFriendAX2, 0, _bypassGridFriendAX2.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 3), 0, _bypassGridFriendAX3, 0, _bypassGridFriendAX3.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 4), 0, _bypassGridFriendAX4, 0, _bypassGridFriendAX4.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 5), 0, _bypassGridFriendAX5, 0, _bypassGridFriendAX5.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(true, 6), 0, _bypassGridFriendAX6, 0, _bypassGridFriendAX6.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 1), 0, _bypassGridFriendAL1, 0, _bypassGridFriendAL1.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 2), 0, _bypassGridFriendAL2, 0, _bypassGridFriendAL2.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 3), 0, _bypassGridFriendAL3, 0, _bypassGridFriendAL3.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 4), 0, _bypassGridFriendAL4, 0, _bypassGridFriendAL4.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 5), 0, _bypassGridFriendAL5, 0, _bypassGridFriendAL5.Length);
		Buffer.BlockCopy(GameGlobal.GetClearGrid(false, 6), 0, _bypassGridFriendAL6, 0, _bypassGridFriendAL6.Length);

        foreach (Stack stack in ScenarioData.Stacks)
		{
			// An Axis stack is marked on the non-Axis plain and Unit grids and on the Axis Friend
			// grids; a non-Axis stack is marked the other way round.
			int idx = GameGlobal.GridLocation(stack.HexCoord.Col, stack.HexCoord.Row);
			if (stack.IsAxis)
			{
				_bypassGridAL1[idx] = Byte.MaxValue;
				_bypassGridAL2[idx] = Byte.MaxValue;
				_bypassGridAL3[idx] = Byte.MaxValue;
				_bypassGridAL4[idx] = Byte.MaxValue;
				_bypassGridAL5[idx] = Byte.MaxValue;
				_bypassGridAL6[idx] = Byte.MaxValue;
				_bypassGridUnitAL1[idx] = Byte.MaxValue;
				_bypassGridUnitAL2[idx] = Byte.MaxValue;
				_bypassGridUnitAL3[idx] = Byte.MaxValue;
				_bypassGridUnitAL4[idx] = Byte.MaxValue;
				_bypassGridUnitAL5[idx] = Byte.MaxValue;
				_bypassGridUnitAL6[idx] = Byte.MaxValue;
				_bypassGridFriendAX1[idx] = Byte.MaxValue;
				_bypassGridFriendAX2[idx] = Byte.MaxValue;
				_bypassGridFriendAX3[idx] = Byte.MaxValue;
				_bypassGridFriendAX4[idx] = Byte.MaxValue;
				_bypassGridFriendAX5[idx] = Byte.MaxValue;
				_bypassGridFriendAX6[idx] = Byte.MaxValue;
			}
			else
			{
				_bypassGridAX1[idx] = Byte.MaxValue;
				_bypassGridAX2[idx] = Byte.MaxValue;
				_bypassGridAX3[idx] = Byte.MaxValue;
				_bypassGridAX4[idx] = Byte.MaxValue;
				_bypassGridAX5[idx] = Byte.MaxValue;
				_bypassGridAX6[idx] = Byte.MaxValue;
				_bypassGridUnitAX1[idx] = Byte.MaxValue;
				_bypassGridUnitAX2[idx] = Byte.MaxValue;
				_bypassGridUnitAX3[idx] = Byte.MaxValue;
				_bypassGridUnitAX4[idx] = Byte.MaxValue;
				_bypassGridUnitAX5[idx] = Byte.MaxValue;
				_bypassGridUnitAX6[idx] = Byte.MaxValue;
				_bypassGridFriendAL1[idx] = Byte.MaxValue;
				_bypassGridFriendAL2[idx] = Byte.MaxValue;
				_bypassGridFriendAL3[idx] = Byte.MaxValue;
				_bypassGridFriendAL4[idx] = Byte.MaxValue;
				_bypassGridFriendAL5[idx] = Byte.MaxValue;
				_bypassGridFriendAL6[idx] = Byte.MaxValue;
			}

			// don't bypass next to a force
			for (int i = 1; i <= 6; i++)
			{
				HexCoordinates adjHex = Util.GetAdjacentHex(stack.HexCoord, i);
				// Neighbours outside the grid are skipped. Only the plain grids get neighbour
				// marks, so the Unit and Friend grids leave hexes next to a stack unmarked.
				if (adjHex.Col >= 0 && adjHex.Col < GameGlobal.GridCols && adjHex.Row >= 0 && adjHex.Row < GameGlobal.GridRows)
				{
					int idx2 = GameGlobal.GridLocation(adjHex.Col, adjHex.Row);
					if (stack.IsAxis)
					{
						_bypassGridAL1[idx2] = Byte.MaxValue;
						_bypassGridAL2[idx2] = Byte.MaxValue;
						_bypassGridAL3[idx2] = Byte.MaxValue;
						_bypassGridAL4[idx2] = Byte.MaxValue;
						_bypassGridAL5[idx2] = Byte.MaxValue;
						_bypassGridAL6[idx2] = Byte.MaxValue;
					}
					else
					{
						_bypassGridAX1[idx2] = Byte.MaxValue;
						_bypassGridAX2[idx2] = Byte.MaxValue;
						_bypassGridAX3[idx2] = Byte.MaxValue;
						_bypassGridAX4[idx2] = Byte.MaxValue;
						_bypassGridAX5[idx2] = Byte.MaxValue;
						_bypassGridAX6[idx2] = Byte.MaxValue;
					}
				}
			}
		}
		// Pathfinders are built on the first call and updated with the refilled arrays on later
		// calls.
		if (_bypassPF_EnemyZOC_AX == null || _bypassPF_EnemyZOC_AL == null)
		{
			_bypassPF_EnemyZOC_AX = new PathFinderFast(_bypassGridAX1, _bypassGridAX2, _bypassGridAX3, _bypassGridAX4, _bypassGridAX5, _bypassGridAX6);
			_bypassPF_EnemyZOC_AL = new PathFinderFast(_bypassGridAL1, _bypassGridAL2, _bypassGridAL3, _bypassGridAL4, _bypassGridAL5, _bypassGridAL6);
		}
		else
		{
			_bypassPF_EnemyZOC_AX.Update(_bypassGridAX1, _bypassGridAX2, _bypassGridAX3, _bypassGridAX4, _bypassGridAX5, _bypassGridAX6);
			_bypassPF_EnemyZOC_AL.Update(_bypassGridAL1, _bypassGridAL2, _bypassGridAL3, _bypassGridAL4, _bypassGridAL5, _bypassGridAL6);
		}
		if (_bypassPF_Enemy_AX == null || _bypassPF_Enemy_AL == null)
		{
			_bypassPF_Enemy_AX = new PathFinderFast(_bypassGridUnitAX1, _bypassGridUnitAX2, _bypassGridUnitAX3, _bypassGridUnitAX4, _bypassGridUnitAX5, _bypassGridUnitAX6);
			_bypassPF_Enemy_AL = new PathFinderFast(_bypassGridUnitAL1, _bypassGridUnitAL2, _bypassGridUnitAL3, _bypassGridUnitAL4, _bypassGridUnitAL5, _bypassGridUnitAL6);
		}
		else
		{
			_bypassPF_Enemy_AX.Update(_bypassGridUnitAX1, _bypassGridUnitAX2, _bypassGridUnitAX3, _bypassGridUnitAX4, _bypassGridUnitAX5, _bypassGridUnitAX6);
			_bypassPF_Enemy_AL.Update(_bypassGridUnitAL1, _bypassGridUnitAL2, _bypassGridUnitAL3, _bypassGridUnitAL4, _bypassGridUnitAL5, _bypassGridUnitAL6);
		}
		if (_bypassPF_Friend_AX == null || _bypassPF_Friend_AL == null)
		{
			_bypassPF_Friend_AX = new PathFinderFast(_bypassGridFriendAX1, _bypassGridFriendAX2, _bypassGridFriendAX3, _bypassGridFriendAX4, _bypassGridFriendAX5, _bypassGridFriendAX6);
			_bypassPF_Friend_AL = new PathFinderFast(_bypassGridFriendAL1, _bypassGridFriendAL2, _bypassGridFriendAL3, _bypassGridFriendAL4, _bypassGridFriendAL5, _bypassGridFriendAL6);
		}
		else
		{
			_bypassPF_Friend_AX.Update(_bypassGridFriendAX1, _bypassGridFriendAX2, _bypassGridFriendAX3, _bypassGridFriendAX4, _bypassGridFriendAX5, _bypassGridFriendAX6);
			_bypassPF_Friend_AL.Update(_bypassGridFriendAL1, _bypassGridFriendAL2, _bypassGridFriendAL3, _bypassGridFriendAL4, _bypassGridFriendAL5, _bypassGridFriendAL6);
		}
	}

	/// <summary>
	/// Searches the grid chosen by the stack's side and bypassType, with FindPath's third argument
	/// false, and converts the nodes to world positions.
	/// </summary>
	public static List<Vector3> GetBypassPath(Stack stack, HexCoordinates fromHex, HexCoordinates targetHex, BypassType bypassType)
	{
		PathFinderFast pathFinder = GetPathFinder(stack.IsAxis, bypassType);
		return Util.FinderPathToPositionList(pathFinder.FindPath(fromHex, targetHex, false), GameGlobal.LandMap);
	}

	/// <summary>
	/// The final return covers the one remaining combination, a non-Axis side with Friend.
	/// </summary>
	public static PathFinderFast GetPathFinder(bool isAxis, BypassType bypassType)
	{
		if (isAxis && bypassType == BypassType.EnemyZOC)
		{
			return _bypassPF_EnemyZOC_AX;
		}
		if (!isAxis && bypassType == BypassType.EnemyZOC)
		{
			return _bypassPF_EnemyZOC_AL;
		}
		if (isAxis && bypassType == BypassType.Enemy)
		{
			return _bypassPF_Enemy_AX;
		}
		if (!isAxis && bypassType == BypassType.Enemy)
		{
			return _bypassPF_Enemy_AL;
		}
		if (isAxis && bypassType == BypassType.Friend)
		{
			return _bypassPF_Friend_AX;
		}
		return _bypassPF_Friend_AL;
	}

	/// <summary>
	/// Passing is allowed when the units in all blocking stacks plus this stack's units stay within
	/// the limit. With limit 2, one unit meeting one passes. Two meeting one (3 &gt; 2) are blocked
	/// unless a rout raises the limit to 3.
	/// </summary>
	public static bool CanPassThrough(Stack stack, StackList stackList)
	{
		int totalBlockingUnits = 0;
		for (int i = 0; i < stackList.Count; i++)
		{
			totalBlockingUnits += stackList[i].UnitCount;
		}
		if (totalBlockingUnits + stack.UnitCount > GetPassthroughLimit(stack, stackList))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Base limit 2, raised to 3 when this stack or either of the first two blocking stacks is
	/// routed. Blocking stacks after the second are not checked.
	/// </summary>
	private static int GetPassthroughLimit(Stack stack, StackList stackList)
	{
		int passLimit = 2;
		if (stack.InRout || (stackList.Count >= 1 && stackList[0].InRout) || (stackList.Count >= 2 && stackList[1].InRout))
		{
			passLimit++;
		}
		return passLimit;
	}
}
