/*
 * Each call decides, for one list of AI groups, which positions to hold and which enemy stacks to
 * attack, and which friendly stacks respond to each. CalculateEngagements first splits or joins
 * stacks. It then sorts the group's stacks into a free pool and an artillery pool and fills
 * candidate engagements in an order set by the mission type. After each fill it assigns
 * responders, first last cycle's responder if it is still free and then the nearest free stack.
 * Optimize and swap passes then rearrange those assignments, and the result is merged into each
 * group's stored AIEngagements. Last come the minefield, bridge and artillery-strike actions. The
 * freeStacks pool is shared, mutable state: each assignment takes a stack out of it, so the order
 * of the fill steps decides which engagement gets first pick.
 */
using System.Collections.Generic;
using System.Linq;
using HexMap;
using UnityEngine;

public static class AITacEngagements
{
	/// <summary>
	/// Offsets added to a base direction, tried in this order: straight on, one step to either
	/// side, then two steps to either side. With base direction 3, GetAdjacentHex receives 3, 4, 2,
	/// 5 and 1 in turn, so the hex facing the enemy is always tried before the flanks.
	/// </summary>
	private static List<int> _responseDirections = new List<int> {0, 1, -1, 2, -2};

	/// <summary>
	/// groupList must hold at least one group, because groupList[0] supplies the side, the mission
	/// and the group order for the whole list. The method returns nothing and works by side
	/// effects: it updates stored engagements, moves stacks and starts minefield, bridge and
	/// artillery actions.
	/// </summary>
	public static void CalculateEngagements(GroupList groupList)
	{
		bool isAxis = groupList[0].IsAxis;
		// Split and join run before the stacks are read for planning, and GetStacks is called
		// again afterwards instead of reusing the first result.
		CheckSplitJoinStacks(groupList.GetStacks());
		StackList groupStacks = groupList.GetStacks();
		HexPosition groupCentroid = Util.GetCentroid(groupStacks);	
		// The enemy centroid is a weighted centroid of the opposite side around the group's
		// centroid hex. Together with groupCentroid it gives the direction used to place support
		// and attack hexes.
		Vector3 enemyCentroid = Util.GetWeightedCentroid(groupCentroid.Hex, !groupList[0].IsAxis);
		// Routed stacks go into neither pool, so they never receive a response this cycle. Stacks
		// clearing a minefield are kept out of the free pool so that their work is not
		// interrupted, but if they carry artillery they still reach the artillery pool.
		StackList freeStacks = new StackList(groupStacks.Where(x => !x.InRout && !x.HasArtillery() && !x.IsRemovingMinefield()).ToList());
		StackList artillery = new StackList(groupStacks.Where(x => !x.InRout && x.HasArtillery()).ToList());
		List<AIEngagement> engagementList = new List<AIEngagement>();

		// While the group's current areas hold no enemy stacks, recon stacks are left out of the
		// free pool. The first time enemies appear there, the attribute is removed from the list
		// GetAttributesList returns, and the recon filter is skipped.
		if (AIStratManager.Script.GetAttributesList(groupList[0].IsAxis).Contains("ReconExcludeFromEngagements"))
		{
			if (AIOpsManager.GetStacksInAreaList(groupList.CurrentAreas, !groupList[0].IsAxis).Count > 0)
			{
				AIStratManager.Script.GetAttributesList(groupList[0].IsAxis).Remove("ReconExcludeFromEngagements");
			}
			else
			{
				freeStacks = new StackList(freeStacks.Where(x => x.Symbol != UnitSymbol.Recon).ToList());
			}
		}
	
		AddEngagements_Disengage(groupList, isAxis, freeStacks, engagementList);	// avoid excessive damage or rout
		AddEngagements_Disengage(groupList, isAxis, artillery, engagementList);		// avoid excessive damage or rout

		// Each block below runs a Fill step that adds engagements of one type, then an
		// UpdateResponse call that staffs only engagements of that type. Blocks that come earlier
		// therefore take stacks from freeStacks before later ones: engineering tasks first, then
		// defence, enemies, besiege positions, siege enemies, post-attack defence, support, the
		// centre, reserve moves and artillery moves.
		AIMission mission = groupList[0].Mission;
		AIMissionType missionType = mission.TypeOfMission;
		if (missionType == AIMissionType.ClearMinefield)
		{
			FillEngagements_ClearMinefield(groupList, isAxis, engagementList, mission);
			UpdateResponse(groupList, freeStacks, engagementList, AIEngagementType.ClearMinefield);
		}
		if (missionType == AIMissionType.BuildBridge)
		{
			FillEngagements_BuildBridge(groupList, isAxis, engagementList, mission);
			UpdateResponse(groupList, freeStacks, engagementList, AIEngagementType.BuildBridge);
		}
		if (missionType == AIMissionType.RemoveBridge)
		{
			FillEngagements_RemoveBridge(groupList, isAxis, engagementList, mission);
			UpdateResponse(groupList, freeStacks, engagementList, AIEngagementType.RemoveBridge);
		}
		if (missionType == AIMissionType.None || missionType == AIMissionType.Defend || missionType == AIMissionType.DefendAttack || missionType == AIMissionType.Attack || missionType == AIMissionType.SiegeAttack || missionType == AIMissionType.Hold)
		{
			FillEngagements_Defence(groupList, isAxis, engagementList, mission, AIEngagementType.DefenceBefore);
			UpdateResponse(groupList, freeStacks, engagementList, AIEngagementType.DefenceBefore);
		}
		// Enemy engagements cover most mission types but not None or SiegeAttack. SiegeAttack
		// takes its enemies from the siege-specific block below instead.
		if (missionType == AIMissionType.Defend || missionType == AIMissionType.DefendAttack || missionType == AIMissionType.Attack || missionType == AIMissionType.Besiege || missionType == AIMissionType.ClearMinefield || missionType == AIMissionType.BuildBridge || missionType == AIMissionType.RemoveBridge || missionType == AIMissionType.Follow || missionType == AIMissionType.Hold)
		{
			FillEngagements_Enemy(groupList, isAxis, groupStacks, engagementList);
			UpdateResponseEnemy(groupList, groupStacks, groupCentroid, enemyCentroid, freeStacks, engagementList, AIEngagementType.Enemy);
		}
		if (missionType == AIMissionType.Besiege)
		{
			FillEngagements_Besiege(groupList, isAxis, engagementList, mission, freeStacks.Count);
			UpdateResponse(groupList, freeStacks, engagementList, AIEngagementType.DefenceBesiege);
		}
		if (mission.TypeOfMission == AIMissionType.SiegeAttack)
		{
			FillEngagements_SiegeEnemy(groupList, isAxis, groupStacks, engagementList, mission);
			UpdateResponseEnemy(groupList, groupStacks, groupCentroid, enemyCentroid, freeStacks, engagementList, AIEngagementType.EnemySiege);
		}
		if (missionType == AIMissionType.DefendAttack || missionType == AIMissionType.Attack || missionType == AIMissionType.SiegeAttack)
		{
			FillEngagements_Defence(groupList, isAxis, engagementList, mission, AIEngagementType.DefenceAfter);
			UpdateResponse(groupList, freeStacks, engagementList, AIEngagementType.DefenceAfter);
		}
		// Support positions are skipped only when this side plays the AI against a human at Easy
		// level. Otherwise the mission-type test inside decides.
		if (!ScenarioData.IsAIvsHuman(isAxis) || ScenarioData.AILevel != AILevelType.Easy)
		{
			if (missionType == AIMissionType.None || missionType == AIMissionType.Defend || missionType == AIMissionType.DefendAttack || missionType == AIMissionType.Attack || missionType == AIMissionType.Besiege || missionType == AIMissionType.SiegeAttack)
			{
				FillEngagements_Support(groupList, isAxis, groupCentroid, enemyCentroid, engagementList);
				UpdateResponse(groupList, freeStacks, engagementList, AIEngagementType.Support);
			}
		}
		// Attack and DefendAttack groups get a guaranteed engagement at their target centre when
		// no engagement so far lies in a centre area.
		if (missionType == AIMissionType.Attack || missionType == AIMissionType.DefendAttack)
		{
			AddEngagement_OneInCenter(groupList, isAxis, freeStacks, engagementList);
		}
		// Hold is missing from this list, so Hold groups do not reposition reserves. The artillery
		// list below does include Hold.
		if (missionType == AIMissionType.None || missionType == AIMissionType.Defend || missionType == AIMissionType.DefendAttack || missionType == AIMissionType.Attack || missionType == AIMissionType.Besiege || missionType == AIMissionType.SiegeAttack || missionType == AIMissionType.ClearMinefield || missionType == AIMissionType.BuildBridge || missionType == AIMissionType.RemoveBridge || missionType == AIMissionType.Retreat || missionType == AIMissionType.Follow)
		{
			AddEngagements_RepositionReserve(groupList, isAxis, freeStacks, engagementList);
		}
		if (missionType == AIMissionType.None || missionType == AIMissionType.Defend || missionType == AIMissionType.DefendAttack || missionType == AIMissionType.Attack || missionType == AIMissionType.Besiege || missionType == AIMissionType.SiegeAttack || missionType == AIMissionType.ClearMinefield || missionType == AIMissionType.BuildBridge || missionType == AIMissionType.RemoveBridge || missionType == AIMissionType.Retreat || missionType == AIMissionType.Follow || missionType == AIMissionType.Hold)
		{
			AddEngagements_RepositionArtillery(groupList, isAxis, artillery, engagementList);
		}

		// No new engagements are added from here on. These passes only move stacks between slots
		// or between a slot and the free pool, and UpdateEngagementList then stores the result in
		// the groups.
		OptimizeEngagements(freeStacks, isAxis, engagementList);
		SwapResponses1(freeStacks, engagementList);
		SwapResponses2(groupStacks, freeStacks, engagementList);
		SwapResponses3(groupList, freeStacks, engagementList);
		SwapResponses4(groupList, freeStacks, engagementList);
		SwapResponses5(groupList, freeStacks, engagementList);
		SwapResponses6(groupList, freeStacks, engagementList);
		SwapResponses7(groupList, freeStacks, engagementList);
		SwapResponses8(groupList, freeStacks, engagementList);
		UpdateEngagementList(groupList, engagementList);

		// These checks read group.AIEngagements, so they run after UpdateEngagementList has stored
		// this cycle's assignments.
		CheckClearMinefield(groupList, isAxis);
		CheckBuildBridge(groupList, isAxis);
		CheckRemoveBridge(groupList, isAxis);
		CheckArtilleryStrike(groupList, isAxis, engagementList);
	}

	/// <summary>
	/// For each group, looks for any engagement whose Hex1 lies in the central area of one of the
	/// group's target areas. If there is none, a DefenceBefore "Center" engagement is added at the
	/// central hex of the first target area, so TargetAreas must not be empty.
	/// </summary>
	private static void AddEngagement_OneInCenter(GroupList groupList, bool isAxis, StackList freeStacks, List<AIEngagement> engagementList)
	{
		foreach (Group group in groupList)
		{
			bool found = false;
			foreach (var item in group.Mission.TargetAreas)
			{
				foreach (AIEngagement engagement in engagementList)
				{
					if (AIOpsManager.InCenterArea(item, engagement.Hex1))
					{
						found = true;
						break;
					}
				}
				if (found)
				{
					break;
				}
			}

			if (!found)
			{
				AddEngagement(engagementList, isAxis, null, group.Mission.TargetAreas[0].CentralHex, AIEngagementType.DefenceBefore, "Center", false, null);
				GroupList list = new GroupList();
				list.Add(group);
				// Only this group's own free stacks may staff the new engagement. UpdateResponse
				// also fills any other unstaffed DefenceBefore engagements from this same copy.
				// The RemoveAll below then deletes from the shared pool those stacks of the group
				// that the copy has lost, which are the ones just assigned.
				StackList groupFreeStacks = new StackList(freeStacks.Where(x => x.Grp != null && x.Grp == group).ToList());
				UpdateResponse(list, groupFreeStacks, engagementList, AIEngagementType.DefenceBefore);
				freeStacks.RemoveAll(x => x.Grp != null && x.Grp == group && !groupFreeStacks.Contains(x));
			}
		}
	}

	/// <summary>
	/// Has two passes. The first splits stacks of two or more units that are stationary. It does
	/// this either when both lead units are infantry or tanks with morale of at least 50, outside
	/// enemy ZOC and on a box hex, or when either lead unit is artillery. The second pass joins
	/// stationary, non-routed, single-unit stacks that share a hex inside enemy ZOC.
	/// </summary>
	private static void CheckSplitJoinStacks(StackList groupStacks)
	{
		for (int i = 0; i < groupStacks.Count; i++)
		{
			Stack stack1 = groupStacks[i];
			if (stack1.Units.Count >= 2)
			{
				bool split = false;
				if (stack1.Units[0].TypeOfUnit == UnitType.Infantry || stack1.Units[0].TypeOfUnit == UnitType.Tank)
				{
					if (stack1.Units[1].TypeOfUnit == UnitType.Infantry || stack1.Units[1].TypeOfUnit == UnitType.Tank)
					{
						if (stack1.Units[0].Morale >= 50.0f && stack1.Units[1].Morale >= 50.0f && stack1.MovePath.Count == 0 && !GameGlobal.IsInsideZOC(!stack1.IsAxis, stack1.HexCoord.Col, stack1.HexCoord.Row) && MapManager.IsBox(stack1.HexCoord))
						{
							split = true;
						}
					}
				}
				// Units[1] can be read here because the enclosing check guarantees at least two
				// units. Artillery is split off whenever the stack is not moving, whatever its
				// morale or position.
				if (stack1.Units[0].TypeOfUnit == UnitType.Artillery || stack1.Units[1].TypeOfUnit == UnitType.Artillery)
				{
					if (stack1.MovePath.Count == 0)
					{
						split = true;
					}
				}

				if (split)
				{
					// The first stack that SplitStack returns is moved to an adjacent hex, and the
					// other stays in place.
					stack1.SplitStack()[0].MoveToAdjacentHex();
				}
			}
		}
		for (int i = 0; i < groupStacks.Count; i++)
		{
			Stack stack1 = groupStacks[i];
			for (int j = i + 1; j < groupStacks.Count; j++)
			{
				Stack stack2 = groupStacks[j];
				if (stack1.Units.Count == 1 &&
					stack2.Units.Count == 1 &&
					stack1.Units[0].TypeOfUnit != UnitType.Artillery &&
					stack2.Units[0].TypeOfUnit != UnitType.Artillery &&
					!stack1.Units[0].InRout &&
					!stack2.Units[0].InRout &&
					stack1.MovePath.Count == 0 &&
					stack2.MovePath.Count == 0)
				{
					if (stack1.HexCoord.Equals(stack2.HexCoord))
					{
						// Joining happens only inside enemy ZOC, while the split test above
						// requires being outside it. The same stack therefore cannot be split and
						// rejoined in one call.
						if (GameGlobal.IsInsideZOC(!stack1.IsAxis, stack1.HexCoord.Col,  stack1.HexCoord.Row) && Stack.CanJoinStacks(stack1, stack2))
						{
							Stack.JoinStacks(stack1.HexCoord);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Walks backwards because AddEngagement removes the stack it assigns from freeStacks. Indices
	/// below i stay valid after the removal.
	/// </summary>
	private static void AddEngagements_Disengage(GroupList groupList, bool isAxis, StackList freeStacks, List<AIEngagement> engagementList)
	{
		for (int i = freeStacks.Count - 1; i >= 0; i--)
		{
			Stack stack = freeStacks[i];
			if (!stack.InRout)
			{
				// A Disengage order from an earlier cycle is kept until its EndTime, outside WeGo
				// turns. An artillery stack that already stands on its disengage hex and is still
				// in active enemy ZOC is instead evaluated again, so it can be sent further.
				AIEngagement previousEngagement = groupList.AIEngagements.FindEngagementByResponse(stack, out HexCoordinates oldEndHex);
				if (previousEngagement != null && previousEngagement.TypeOfEngagement == AIEngagementType.Disengage)
				{
					if (GameGlobal.GameTimeElapsed < previousEngagement.EndTime && !ScenarioData.WeGoTurnActive && (!stack.HasArtillery() || !GameGlobal.IsInsideZOCActive(!stack.IsAxis, stack.HexCoord.Col, stack.HexCoord.Row) || !previousEngagement.Hex1.Equals(stack.HexCoord)))
					{
						// The kept order is added with forceAdd false, so if another engagement
						// already claims that hex, AddEngagement may move it to a neighbouring
						// hex.
						AddEngagement(engagementList, isAxis, previousEngagement.Hex1, freeStacks, stack, AIEngagementType.Disengage, previousEngagement.EndTime, false, null);
						continue;
					}
				}
				
				bool needsToDisengage = false;
				// too much damage
				if (!needsToDisengage && stack.InCombat)
				{
					// Loss rates are multiplied by 3600 before being compared with the 75 and 25
					// thresholds. For example, own losses of 0.03 against 0.01 inflicted give a
					// net of (0.03 - 0.01) * 3600 = 72, which is below the heavy-loss threshold of
					// 75.
					float ownLosses = stack.OwnMoraleLosses * 3600.0f;
					float targetLosses = stack.TargetLosses.Sum(x => x.MoraleLoss) * 3600.0f;
					float netLosses = ownLosses - targetLosses;
					// On these hexes a non-artillery stack does not disengage just for heavy
					// losses. The group order, a retreat mission, no ammunition or being scattered
					// still apply.
					bool isProtectedHex = MapManager.IsFort(stack.HexCoord) || MapManager.IsBox(stack.HexCoord) || MapManager.IsObjective(stack.HexCoord) || MapManager.IsSupplySource(stack.HexCoord) || MapManager.IsTown(stack.HexCoord) || MapManager.IsVillage(stack.HexCoord);

					// The first reason that matches sets the flag. Every branch sets the same
					// flag, so the order only decides which conditions are evaluated.
					if (groupList[0].AIGroupOrder == AIGroupOrderType.Disengage)
					{
						needsToDisengage = true;
					}
					else if (stack.Grp != null && stack.Grp.Mission != null && stack.Grp.Mission.TypeOfMission == AIMissionType.Retreat)
					{
						needsToDisengage = true;
					}
					else if (!stack.HasAmmo)
					{
						needsToDisengage = true;
					}
					else if (!stack.HasArtillery() && !isProtectedHex && netLosses >= 75.0f && stack.Target != null && stack.Target.GetMaxMorale() >= 25.0f)
					{
						needsToDisengage = true;
					}
					else if (stack.HasArtillery() && netLosses >= 75.0f && stack.Target != null && stack.Target.GetMaxMorale() >= 25.0f)
					{
						needsToDisengage = true;
					}
					else if (stack.Grp != null)
					{
						// Moderate net losses (25 or more) or a minimum morale of 50 or less cause
						// disengagement only when the stack is also scattered from its group.
						if (netLosses >= 25.0f || stack.GetMinMorale() <= 50.0f)
						{
							if (IsScattered(stack.Grp, stack))
							{
								needsToDisengage = true;
							}
						}
					}
				}
				
				// supply output
				if (!needsToDisengage && stack.HasArtillery() && !MapManager.IsFortBox(stack.HexCoord))
				{
					// Checks radius 1, so artillery not in a fort box disengages as soon as active
					// enemy ZOC is within one hex, before the enemy is adjacent.
					if (GameGlobal.IsInsideZOCActive_Radius(!stack.IsAxis, stack.HexCoord, 1))
					{
						needsToDisengage = true;
					}
				}
				
				// artillery capture
				if (!needsToDisengage && stack.HasArtillery() && GameGlobal.IsInsideZOCActive(!stack.IsAxis, stack.HexCoord.Col, stack.HexCoord.Row))
				{
					needsToDisengage = true;
				}
				
				if (needsToDisengage)
				{
					// The destination is the group's active centroid for a scattered stack,
					// otherwise the rout hex from AITacManager. NullHex marks "not chosen yet".
					HexCoordinates endHex = GameGlobal.NullHex;
					if (stack.Grp != null && IsScattered(stack.Grp, stack))
					{
						endHex = stack.Grp.CentroidHexActive;
					}
					if (endHex.Equals(GameGlobal.NullHex))
					{
						endHex = AITacManager.GetRoutHex(stack);
					}
					
					// The bypass path avoids enemy ZOC. The stack takes the path point at index 2
					// when there is one, otherwise index 1. This gives a short step along the path
					// rather than the full retreat.
					List<Vector3> path = MovementManager.GetBypassPath(stack, stack.HexCoord, endHex, BypassType.EnemyZOC);
					HexCoordinates? disengageHex = null;
					if (path.Count >= 3)
					{
						disengageHex = Util.Hex(path[2]);
					}
					else if (path.Count >= 2)
					{
						disengageHex = Util.Hex(path[1]);
					}
					else
					{
						// Random.Range with integers excludes its upper bound, so startDirection
						// is 1 to 6. The loop passes seven consecutive values, from startDirection
						// to startDirection + 6, to GetAdjacentHex and keeps the first empty hex.
						int startDirection = UnityEngine.Random.Range(1, 7);
						for (int j = startDirection; j <= startDirection + 6; j++)
						{
							HexCoordinates? hex = Util.GetAdjacentHex(stack.HexCoord, j, stack.IsAxis);
							if (hex.HasValue && GameGlobal.IsHexEmpty(hex.Value))
							{
								disengageHex = hex.Value;
								break;
							}
						}
					}

					if (disengageHex.HasValue)
					{
						// The end time adds between 4500 and 5400 to the elapsed game time. Until
						// then, the check at the top of the loop keeps this order rather than
						// evaluating it again.
						float endTime = GameGlobal.GameTimeElapsed + UnityEngine.Random.Range(4500.0f, 5400.0f);
						AddEngagement(engagementList, isAxis, disengageHex.Value, freeStacks, stack, AIEngagementType.Disengage, endTime, false, null);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// True when the stack's current area is reached from any of the group's active current areas
	/// through a link of type River. FillEngagements_Enemy uses it to ignore enemies on the far
	/// side of a river.
	/// </summary>
	private static bool IsAcrossRiver(Group group, Stack stack)
	{
		for (int j = 0; j < group.CurrentAreasActive.Count; j++)
		{
			AIArea area = group.CurrentAreasActive[j];
			for (int k = 0; k < area.Links.Count; k++)
			{
				AILink item = area.Links[k];
				if (item.AdjacentArea == stack.CurrentArea && item.LinkType == AILinkType.River)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// A stack counts as scattered only when all four tests fail: its group has a mission, it is
	/// outside every target area, it is more than 10 hexes from the active centroid, and it is no
	/// closer to the first target's centre than the centroid is. Example: a stack 12 hexes from the
	/// centroid, 8 hexes from the target, with the centroid 6 hexes from the target, is scattered.
	/// </summary>
	private static bool IsScattered(Group group, Stack stack)
	{
		if (group.Mission == null || group.Mission.TargetAreas.Contains(stack.CurrentArea))
		{
			return false;
		}

		if (Util.HexOffsetDistance(stack.HexCoord, group.CentroidHexActive) <= 10.0f)
		{
			return false;
		}

		HexCoordinates targetHex = group.Mission.TargetAreas[0].CentralHex;
		if (Util.HexOffsetDistance(stack.HexCoord, targetHex) < Util.HexOffsetDistance(group.CentroidHexActive, targetHex))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Iterates backwards for the same reason as the disengage pass. An earlier RepositionReserve
	/// order is kept until its EndTime, outside WeGo turns. Otherwise a new move is worked out.
	/// </summary>
	private static void AddEngagements_RepositionReserve(GroupList groupList, bool isAxis, StackList freeStacks, List<AIEngagement> engagementList)
	{
		for (int i = freeStacks.Count - 1; i >= 0; i--)
		{
			Stack stack = freeStacks[i];
			AIEngagement previousEngagement = groupList.AIEngagements.FindEngagementByResponse(stack, out HexCoordinates oldEndHex);
			if (previousEngagement != null && previousEngagement.TypeOfEngagement == AIEngagementType.RepositionReserve && GameGlobal.GameTimeElapsed < previousEngagement.EndTime && !ScenarioData.WeGoTurnActive)
			{
				AddEngagement(engagementList, isAxis, previousEngagement.Hex1, freeStacks, stack, AIEngagementType.RepositionReserve, previousEngagement.EndTime);
			}
			else
			{
				AddEngagements_RepositionReserve2(groupList, isAxis, freeStacks, engagementList, AIEngagementType.RepositionReserve, stack);
			}
		}
	}
	
	/// <summary>
	/// Returns true only when an engagement was added. It tries these in turn: return to the
	/// mission area when outside it, close up to the HQ when not near it, step toward nearby
	/// responders, or, failing that, head for the nearest target area centre. Routed or moving
	/// stacks, and stacks on a box hex inside the target area, are left alone.
	/// </summary>
	private static bool AddEngagements_RepositionReserve2(GroupList groupList, bool isAxis, StackList freeStacks, List<AIEngagement> engagementList, AIEngagementType engagementType, Stack stack)
	{
		if (stack.InRout || stack.IsMoving || (MapManager.IsBox(stack.HexCoord) && AIOpsManager.InTargetArea(groupList, stack.HexCoord)))
		{
			return false;
		}

		// null unless the mission is restricted to its target areas. AddEngagement treats null as
		// "any hex".
		List<AIArea> areaOnlyList = GetAreaOnly(groupList[0]);
		// A reserve move lasts 1800 to 3600 of game time before RepositionReserve works it out
		// again.
		float endTime = GameGlobal.GameTimeElapsed + UnityEngine.Random.Range(1800.0f, 3600.0f);
		if (!AIOpsManager.InTargetArea(groupList, stack.HexCoord) && stack.Grp != null && stack.Grp.Mission != null && stack.Grp.Mission.TargetAreas.Count > 0)
		{
			HexCoordinates hex = stack.Grp.Mission.TargetAreas[0].CentralHex;
			// When the mission defines AreaBounds, its central hex replaces the first target
			// area's centre as the destination.
			if (stack.Grp.Mission.AreaBounds != null)
			{
				hex = stack.Grp.Mission.AreaBounds.CentralHex;
			}
			// With forceAdd true, the duplicate checks are skipped, but AddEngagement still moves
			// the engagement to a free neighbour if another engagement claims the hex.
			AddEngagement(engagementList, isAxis, hex, freeStacks, stack, engagementType, endTime, true, areaOnlyList);
			return true;
		}
		else if (!HQManager.IsNearHQ(stack) && stack.Grp != null && stack.Grp.HQUnit != null)
		{
			AddEngagement(engagementList, isAxis, stack.Grp.HQUnit.Hex, freeStacks, stack, engagementType, endTime, true, areaOnlyList);
			return true;
		}
		else
		{
			// When responders already stand within 4 hexes, targetList is not empty. Neither
			// branch below runs, and the method returns false, so the stack stays in the free pool
			// near them.
			StackList targetList = GetReserveTargets(engagementList, groupList, stack, 4);
			if (targetList.Count == 0)
			{
				// With no range limit, the stack steps toward the closest responder anywhere.
				// GetClosest_Stack2Hex reports the distance, which is compared against 10 hex
				// widths to set the pathOutside flag for GetMovePath.
				targetList = GetReserveTargets(engagementList, groupList, stack, int.MaxValue);
				AIData.GetClosest_Stack2Hex(stack.HexCoord, targetList, null, stack.IsAxis, true, out Stack target, out float distance);
				if (target != null)
				{
					bool pathOutside = distance > 10.0f * AIFormation.HexWidth;
					List<Vector3> path = MovementManager.GetMovePath(stack, target.HexCoord, pathOutside);
					// The path needs more than four points. The stack is sent only to the point at
					// index 3, part of the way toward the other responders.
					if (path != null && path.Count > 4)
					{
						HexCoordinates hex = Util.Hex(path[3]);
						AddEngagement(engagementList, isAxis, hex, freeStacks, stack, engagementType, endTime, false, areaOnlyList);
						return true;
					}
				}
			}

			// Reached only when no responders exist at all. Follow missions are excluded from the
			// final fallback.
			if (targetList.Count == 0 && groupList[0].Mission.TypeOfMission != AIMissionType.Follow)
			{
				if (stack.Grp != null && stack.Grp.Mission != null && stack.Grp.Mission.TargetAreas.Count > 0)
				{
					// If any target centre lies within 3 hexes the stack is already close enough,
					// and nothing is added. Otherwise a closer centre replaces the current best
					// only while HQManager.IsNearHQ holds for the stack at the current best hex.
					bool allowed = true;
					float minDistance = float.MaxValue;
					HexCoordinates minDistanceHex = stack.Grp.Mission.TargetAreas[0].CentralHex;
					foreach (var item in stack.Grp.Mission.TargetAreas)
					{
						HexCoordinates currentHex = item.CentralHex;
						if (stack.Grp.Mission.AreaBounds != null)
						{
							currentHex = stack.Grp.Mission.AreaBounds.CentralHex;
						}
						float distance = Util.HexOffsetDistance(stack.HexCoord, currentHex);
						if (distance <= 3.0f)
						{
							allowed = false;
							break;
						}
						else if (distance < minDistance && HQManager.IsNearHQ(stack, minDistanceHex))
						{
							minDistance = distance;
							minDistanceHex = currentHex;
						}
					}
					if (allowed)
					{
						AddEngagement(engagementList, isAxis, minDistanceHex, freeStacks, stack, engagementType, endTime, true, areaOnlyList);
						return true;
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Collects the distinct Response1 stacks of holding, enemy and engineering engagements within
	/// range hexes of the stack, and only those where HQManager.IsNearHQ holds for the stack at the
	/// responder's hex. A range of int.MaxValue removes the distance limit.
	/// </summary>
	private static StackList GetReserveTargets(List<AIEngagement> engagementList, GroupList groupList, Stack stack, int range)
	{
		List<AIEngagement> engagements = engagementList.Where(x => 
		{
			if (x.TypeOfEngagement == AIEngagementType.Enemy || x.TypeOfEngagement == AIEngagementType.EnemySiege || x.TypeOfEngagement == AIEngagementType.DefenceBefore ||
				x.TypeOfEngagement == AIEngagementType.DefenceAfter || x.TypeOfEngagement == AIEngagementType.DefenceBesiege ||
				x.TypeOfEngagement == AIEngagementType.ClearMinefield || x.TypeOfEngagement == AIEngagementType.BuildBridge || x.TypeOfEngagement == AIEngagementType.RemoveBridge)
			{
				if (x.Response1 != null && Util.HexOffsetDistance(stack.HexCoord, x.Response1.HexCoord) <= range)
				{	
					return HQManager.IsNearHQ(stack, x.Response1.HexCoord);
				}
			}
			return false;
		}).ToList();

		StackList list = new StackList();
		foreach (AIEngagement engagement in engagements)
		{
			if (engagement.Response1 != null && !list.Contains(engagement.Response1))
			{
				list.Add(engagement.Response1);
			}
		}
		return list;		
	}
	
	/// <summary>
	/// Returns the mission's own TargetAreas list, not a copy, when the mission is limited to its
	/// areas. Otherwise it returns null.
	/// </summary>
	private static List<AIArea> GetAreaOnly(Group group)
	{
		if (group.Mission != null && group.Mission.AreaOnly && group.Mission.TargetAreas.Count > 0)
		{
			return group.Mission.TargetAreas;
		}
		return null;
	}
	
	/// <summary>
	/// Iterates the list directly, so callers must check for null first, as AddEngagement and
	/// HexAvailable do.
	/// </summary>
	private static bool IsInArea(HexCoordinates hex, List<AIArea> areaOnlyList)
	{
		foreach (AIArea area in areaOnlyList)
		{
			if (AIData.GetAreaForHex(hex) == area)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Artillery that is not moving, has a stored engagement at its hex, and has the stack returned
	/// through the out parameter adjacent to it, moves to a random hex within radius 2. That hex
	/// must not be used by any responder this cycle. Otherwise an earlier RepositionArtillery order
	/// is kept until its EndTime. Failing both, the artillery-specific move and then the reserve
	/// logic are tried.
	/// </summary>
	private static void AddEngagements_RepositionArtillery(GroupList groupList, bool isAxis, StackList freeStacks, List<AIEngagement> engagementList)
	{
		for (int i = freeStacks.Count - 1; i >= 0; i--)
		{
			Stack stack = freeStacks[i];
			AIEngagement previousEngagement = groupList.AIEngagements.FindEngagementByHexType(stack.HexCoord, null, null, stack, out Stack enemy);
			if (!stack.IsMoving && previousEngagement != null && enemy != null && Util.IsHexAdjacent(stack.HexCoord, enemy.HexCoord))
			{
				List<HexCoordinates> hexList = Util.GetHexCircle(stack.HexCoord, 2);
				// Hex1 of engagements with a Response1 and Hex2 of those with a Response2 together
				// make up the hexes already being moved to. Removing them from the circle keeps
				// the artillery from aiming for the same hex as another responder.
				List<HexCoordinates> responseHexes = engagementList.Where(x => x.Response1 != null).Select(x => x.Hex1).ToList();
				responseHexes = responseHexes.Union(engagementList.Where(x => x.Response2 != null).Select(x => x.Hex2)).ToList();
				hexList = hexList.Except(responseHexes).ToList();
				if (hexList.Count > 0)
				{
					// Random.Range with integers excludes hexList.Count, so every index drawn is
					// valid.
					HexCoordinates hex = hexList[UnityEngine.Random.Range(0, hexList.Count)];
					float endTime = GameGlobal.GameTimeElapsed + UnityEngine.Random.Range(1800.0f, 3600.0f);
					AddEngagement(engagementList, isAxis, hex, freeStacks, stack, AIEngagementType.RepositionArtillery, endTime, false, null);
					continue;
				}
			}

			AIEngagement otherEngagement = groupList.AIEngagements.FindEngagementByResponse(stack, out HexCoordinates oldEndHex);
			if (otherEngagement != null && otherEngagement.TypeOfEngagement == AIEngagementType.RepositionArtillery && GameGlobal.GameTimeElapsed < otherEngagement.EndTime && !ScenarioData.WeGoTurnActive)
			{
				AddEngagement(engagementList, isAxis, otherEngagement.Hex1, freeStacks, stack, AIEngagementType.RepositionArtillery, otherEngagement.EndTime, false, null);
			}
			else if (!AddEngagements_RepositionArtillery2(groupList, isAxis, freeStacks, engagementList, AIEngagementType.RepositionArtillery, stack))
			{
				// Falls back to the reserve logic but records the engagement type as
				// RepositionArtillery, so the keep-until-EndTime check above finds it next cycle.
				AddEngagements_RepositionReserve2(groupList, isAxis, freeStacks, engagementList, AIEngagementType.RepositionArtillery, stack);
			}
		}
	}
	
	/// <summary>
	/// Runs only for stationary, non-routed artillery off box hexes that still has strikes
	/// available, and only when no strike targets are in range. The target lists it reads are
	/// refreshed by CheckArtilleryStrike.
	/// </summary>
	private static bool AddEngagements_RepositionArtillery2(GroupList groupList, bool isAxis, StackList freeStacks, List<AIEngagement> engagementList, AIEngagementType engagementType, Stack stack)
	{
		if (stack.InRout || stack.IsMoving || MapManager.IsBox(stack.HexCoord) || stack.Units[0].ArtilleryStrikeAvailable == 0)
		{
			return false;
		}
		
		if (stack.Units[0].AIArtilleryTargetsInRange.Count == 0)
		{
			float distance = 0.0f;
			float minDistance = float.MaxValue;
			Stack targetStack = null;
			// Picks the nearest out-of-range target that stands inside the group's target areas.
			foreach (Stack item in stack.Units[0].AIArtilleryTargetsOutOfRange)
			{
                if (AIOpsManager.InTargetArea(groupList, item.HexCoord))
				{
					distance = Util.HexOffsetDistance(stack.HexCoord, item.HexCoord);
					if (distance < minDistance)
					{
						minDistance = distance;
						targetStack = item;
					}
				}
			}
			if (targetStack != null && stack.Grp != null)
			{
				// Moves 3 hex widths along the straight line toward the target. For example, a
				// target 10 hex widths due east gives a move hex 3 hex widths east. The move is
				// dropped if that hex falls outside the group's current areas.
				Vector3 offset = targetStack.transform.position - stack.transform.position;
				HexCoordinates moveHex = Util.Hex(stack.transform.position + offset.normalized * 3.0f * AIFormation.HexWidth);
				if (AIOpsManager.InCurrentArea(stack.Grp, moveHex))
				{
					float endTime = GameGlobal.GameTimeElapsed + UnityEngine.Random.Range(1800.0f, 3600.0f);
					AddEngagement(engagementList, isAxis, moveHex, freeStacks, stack, engagementType, endTime, false, null);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// MissionAttributes is read as pairs of hexes: where the responder should stand, then the
	/// minefield hex. The engagement is placed at the first and added only while a minefield still
	/// exists at the second. The info text records the minefield hex so CheckClearMinefield can
	/// read it back.
	/// </summary>
	private static void FillEngagements_ClearMinefield(GroupList groupList, bool isAxis, List<AIEngagement> engagementList, AIMission mission)
	{
		string atts = mission.MissionAttributes;
		// PopElement shortens the local copy through ref on each call, which ends the loop.
		// mission.MissionAttributes itself is not changed.
		while (atts.Length > 0)
		{
			HexCoordinates location = AIOpsManager.HexFromString(AIOpsManager.PopElement(ref atts));
			HexCoordinates minefieldHex = AIOpsManager.HexFromString(AIOpsManager.PopElement(ref atts));
			Minefield minefield = ScenarioData.Minefields.Where(x => x.Hex.Equals(minefieldHex)).FirstOrDefault();
			if (minefield != null)
			{
				string info = $"Minefield {minefieldHex.Col},{minefieldHex.Row}";
				AddEngagement(engagementList, isAxis, null, location, AIEngagementType.ClearMinefield, info, false, null);
			}
		}
	}
	
	/// <summary>
	/// Has the same pair format as the minefield list, but adds an engagement only while no bridge
	/// exists yet at the bridge hex.
	/// </summary>
	private static void FillEngagements_BuildBridge(GroupList groupList, bool isAxis, List<AIEngagement> engagementList, AIMission mission)
	{
		string atts = mission.MissionAttributes;
		while (atts.Length > 0)
		{
			HexCoordinates location = AIOpsManager.HexFromString(AIOpsManager.PopElement(ref atts));
			HexCoordinates bridgeHex = AIOpsManager.HexFromString(AIOpsManager.PopElement(ref atts));
			Bridge bridge = ScenarioData.Bridges.Where(x => x.Hex.Equals(bridgeHex)).FirstOrDefault();
			if (bridge == null)
			{
				string info = $"Bridge {bridgeHex.Col},{bridgeHex.Row}";
				AddEngagement(engagementList, isAxis, null, location, AIEngagementType.BuildBridge, info, false, null);
			}
		}
	}
	
	/// <summary>
	/// The reverse of BuildBridge: an engagement is added only while a bridge still stands at the
	/// bridge hex.
	/// </summary>
	private static void FillEngagements_RemoveBridge(GroupList groupList, bool isAxis, List<AIEngagement> engagementList, AIMission mission)
	{
		string atts = mission.MissionAttributes;
		while (atts.Length > 0)
		{
			HexCoordinates location = AIOpsManager.HexFromString(AIOpsManager.PopElement(ref atts));
			HexCoordinates bridgeHex = AIOpsManager.HexFromString(AIOpsManager.PopElement(ref atts));
			Bridge bridge = ScenarioData.Bridges.Where(x => x.Hex.Equals(bridgeHex)).FirstOrDefault();
			if (bridge != null)
			{
				string info = $"Bridge {bridgeHex.Col},{bridgeHex.Row}";
				AddEngagement(engagementList, isAxis, null, location, AIEngagementType.RemoveBridge, info, false, null);
			}
		}
	}

	/// <summary>
	/// Does nothing until the group is inside its target areas. It then adds positions to hold,
	/// labelled "Entrance", "Objective", "SupplySource", "Airfield" and "Hardpoint". Support,
	/// SwapResponses5 and SwapResponses6 match on these labels, so they must not be renamed on one
	/// side only.
	/// </summary>
	private static void FillEngagements_Defence(GroupList groupList, bool isAxis, List<AIEngagement> engagementList, AIMission mission, AIEngagementType engagementType)
	{
		if (!AIOpsManager.InCurrentArea(groupList, mission.TargetAreas))
		{
			return;
		}
		
		AIMissionType missionType = mission.TypeOfMission;
		List<AIArea> areaOnlyList = GetAreaOnly(groupList[0]);
		if (missionType == AIMissionType.SiegeAttack && engagementType == AIEngagementType.DefenceBefore)
		{
			AISiegeEntrance entrance = AIData.SiegeEntrances.FindEntranceByName(mission.MissionAttributes);
			for (int i = 0; i < entrance.FortHexes.Count; i++)
			{
				HexCoordinates hex = entrance.FortHexes[i];
				// After a breach only the first and last fort hexes of the entrance are held. Each
				// one must still be friendly to receive an engagement.
				if (!entrance.IsBreached(groupList[0].IsAxis) || i == 0 || i == entrance.FortHexes.Count - 1)
				{
					if (Util.IsHexFriendly(hex, groupList[0].IsAxis))
					{
						AddEngagement(engagementList, isAxis, null, hex, engagementType, "Entrance", false, areaOnlyList);
					}
				}
			}
		}
		if (missionType == AIMissionType.None || missionType == AIMissionType.Defend ||							// all immediate missions
			(missionType == AIMissionType.DefendAttack && engagementType == AIEngagementType.DefenceBefore) ||	// DefendAttack initial position
			missionType == AIMissionType.Attack ||																// Attack both positions
			(missionType == AIMissionType.SiegeAttack && engagementType == AIEngagementType.DefenceBefore) ||	// Attack initial position
			(missionType == AIMissionType.Hold))																// final position
		{
			foreach (Group targetGroup in groupList)
			{
				foreach (AIArea area in targetGroup.Mission.TargetAreas)
				{
					foreach (AIAreaHex hexObjective in area.HexesObjective)
					{
						if (AIOpsManager.InTargetArea(groupList, hexObjective.Hex))
						{
							// A None mission holds only objectives whose IsAxis matches the group.
							// In the DefenceBefore phase, Attack takes only objectives whose
							// IsAxis differs from the group's.
							if (missionType != AIMissionType.None || hexObjective.HexObjective.IsAxis == targetGroup.IsAxis)
							{
								if (missionType != AIMissionType.Attack || engagementType != AIEngagementType.DefenceBefore || hexObjective.HexObjective.IsAxis != targetGroup.IsAxis)
								{
									AddEngagement(engagementList, isAxis, null, hexObjective.Hex, engagementType, "Objective", false, areaOnlyList);
								}
							}
						}
					}
				}
			}
		}
		if (missionType == AIMissionType.None || missionType == AIMissionType.Defend ||							// all immediate missions
			(missionType == AIMissionType.DefendAttack && engagementType == AIEngagementType.DefenceBefore) ||	// DefendAttack initial position
			missionType == AIMissionType.Attack ||																// Attack both positions
			(missionType == AIMissionType.SiegeAttack && engagementType == AIEngagementType.DefenceBefore) ||	// Attack initial position
			(missionType == AIMissionType.Hold))																// final position
		{
			foreach (Group targetGroup in groupList)
			{
				foreach (AIArea area in targetGroup.Mission.TargetAreas)
				{
					foreach (AIAreaHex hexSupplySource in area.HexesSupplySource)
					{
						if (AIOpsManager.InTargetArea(groupList, hexSupplySource.Hex))
						{
							if (missionType != AIMissionType.None || hexSupplySource.HexSupplySource.IsAxis == targetGroup.IsAxis)
							{
								if (missionType != AIMissionType.Attack || engagementType != AIEngagementType.DefenceBefore || hexSupplySource.HexSupplySource.IsAxis != targetGroup.IsAxis)
								{
									AddEngagement(engagementList, isAxis, null, hexSupplySource.Hex, engagementType, "SupplySource", false, areaOnlyList);
								}
							}
						}
					}
				}
			}
		}
		if (missionType == AIMissionType.None || missionType == AIMissionType.Defend ||							// all immediate missions
			missionType == AIMissionType.DefendAttack ||														// DefendAttack both position
			missionType == AIMissionType.Attack ||																// Attack both positions
			(missionType == AIMissionType.SiegeAttack && engagementType == AIEngagementType.DefenceAfter) ||	// Attack final position
			(missionType == AIMissionType.Hold))																// final position
		{
			foreach (Group targetGroup in groupList)
			{
				foreach (AIArea area in targetGroup.Mission.TargetAreas)
				{
					foreach (AIAreaHex hexAirfield in area.HexesAirfield)
					{
						if (AIOpsManager.InTargetArea(groupList, hexAirfield.Hex))
						{
							if (missionType != AIMissionType.None || hexAirfield.HexAirfield.IsAxis == targetGroup.IsAxis)
							{
								// Airfields have one more filter than objectives: DefendAttack in
								// its DefenceBefore phase also skips airfields whose IsAxis
								// matches the group.
								if (missionType != AIMissionType.DefendAttack || engagementType != AIEngagementType.DefenceBefore || hexAirfield.HexAirfield.IsAxis != targetGroup.IsAxis)
								{
									if (missionType != AIMissionType.Attack || engagementType != AIEngagementType.DefenceBefore || hexAirfield.HexAirfield.IsAxis != targetGroup.IsAxis)
									{
										AddEngagement(engagementList, isAxis, null, hexAirfield.Hex, engagementType, "Airfield", false, areaOnlyList);
									}
								}
							}
						}
					}
				}
			}
		}
		if (missionType == AIMissionType.None || missionType == AIMissionType.Defend ||							// all immediate missions
			(missionType == AIMissionType.DefendAttack && engagementType == AIEngagementType.DefenceAfter) ||	// DefendAttack final position
			(missionType == AIMissionType.Hold))																// final position
		{
			foreach (Group targetGroup in groupList)
			{
				foreach (AIArea area in targetGroup.Mission.TargetAreas)
				{
					// Forts, towns, villages and boxes are merged into one candidate list, and
					// Union drops repeated entries. Each must be friendly to the group's side.
					foreach (AIAreaHex hardpoint in area.HexesFort.Union(area.HexesTown).Union(area.HexesVillage).Union(area.HexesBox).ToList())
					{
						if (AIOpsManager.InTargetArea(groupList, hardpoint.Hex) && Util.IsHexFriendly(hardpoint.Hex, targetGroup.IsAxis))
						{
							// Villages count only within 5 hexes of the area's central hex. Forts,
							// towns and boxes count anywhere in the target area.
							if (!MapManager.IsVillage(hardpoint.Hex) || Util.HexOffsetDistance(hardpoint.Hex, area.CentralHex) <= 5.0f)
							{
								AddEngagement(engagementList, isAxis, null, hardpoint.Hex, engagementType, "Hardpoint", false, areaOnlyList);
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Fills besiege positions in priority order 1, then 2, then 3, across all target areas, and
	/// stops once the attempt count reaches totalPositions (the free stack count). Example: 3 free
	/// stacks, 2 friendly priority-1 positions and 4 priority-2 positions give both priority-1
	/// positions and the first priority-2 one. The count is checked after each add, so a count of 0
	/// still yields one position.
	/// </summary>
	private static void FillEngagements_Besiege(GroupList groupList, bool isAxis, List<AIEngagement> engagementList, AIMission mission, int totalPositions)
	{
		List<AIArea> areaOnlyList = GetAreaOnly(groupList[0]);
		int aiEngagementCount = 0;
		foreach (AIArea area in mission.TargetAreas)
		{
			foreach (AIBesiegePosition besiegePosition in AIData.BesiegePositions.Where(x=> x.AreaName == area.Name && x.Priority == 1))
			{
				if (Util.IsHexFriendly(besiegePosition.Hex, groupList[0].IsAxis))
				{
					AddEngagement(engagementList, isAxis, null, besiegePosition.Hex, AIEngagementType.DefenceBesiege, "Besiege", false, areaOnlyList);
					// The counter grows on every attempt, including ones AddEngagement turns down
					// as duplicates.
					if (++aiEngagementCount >= totalPositions)
					{
						return;
					}
				}
			}
		}
		foreach (AIArea area in mission.TargetAreas)
		{
			foreach (AIBesiegePosition besiegePosition in AIData.BesiegePositions.Where(x=> x.AreaName == area.Name && x.Priority == 2))
			{
				if (Util.IsHexFriendly(besiegePosition.Hex, groupList[0].IsAxis))
				{
					AddEngagement(engagementList, isAxis, null, besiegePosition.Hex, AIEngagementType.DefenceBesiege, "Besiege", false, areaOnlyList);
					if (++aiEngagementCount >= totalPositions)
					{
						return;
					}
				}
			}
		}
		foreach (AIArea area in mission.TargetAreas)
		{
			foreach (AIBesiegePosition besiegePosition in AIData.BesiegePositions.Where(x=> x.AreaName == area.Name && x.Priority == 3))
			{
				if (Util.IsHexFriendly(besiegePosition.Hex, groupList[0].IsAxis))
				{
					AddEngagement(engagementList, isAxis, null, besiegePosition.Hex, AIEngagementType.DefenceBesiege, "Besiege", false, areaOnlyList);
					if (++aiEngagementCount >= totalPositions)
					{
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Every enemy stack standing on one of the entrance's fort hexes is a target. After a breach,
	/// visible, non-routed enemies inside the target area or within 1 hex of any group stack are
	/// targets too, unless they are next to a fort.
	/// </summary>
	public static void FillEngagements_SiegeEnemy(GroupList groupList, bool isAxis, StackList groupStacks, List<AIEngagement> engagementList, AIMission mission)
	{
		AISiegeEntrance entrance = AIData.SiegeEntrances.FindEntranceByName(mission.MissionAttributes);
		bool isBreached = entrance.IsBreached(groupList[0].IsAxis);
		List<AIArea> areaOnlyList = GetAreaOnly(groupList[0]);
		foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis != groupList[0].IsAxis).ToList())
		{
			if (entrance.FortHexes.Contains(stack.HexCoord))
			{
				AddEngagement(engagementList, isAxis, stack, stack.HexCoord, AIEngagementType.EnemySiege, stack.UnitName, false, areaOnlyList);
			}
		}

		if (isBreached)
		{
			foreach (Stack stack in ScenarioData.Stacks.Where(x => x.IsAxis != groupList[0].IsAxis && x.VisibleToEnemy && !x.InRout).ToList())
			{
				// The same enemy can match several friendly stacks. Repeat adds are turned down by
				// AddEngagement's enemy check, so each enemy gets one engagement.
				foreach (Stack friendlyStack in groupStacks)
				{
					float distance = Util.HexOffsetDistance(stack.HexCoord, friendlyStack.HexCoord);
					if ((AIOpsManager.InTargetArea(groupList, stack.HexCoord) && 	!Util.AdjacentToFort(stack.HexCoord, true)) ||
						(distance <= 1.0f &&			!Util.AdjacentToFort(stack.HexCoord, true)))
					{
						AddEngagement(engagementList, isAxis, stack, stack.HexCoord, AIEngagementType.EnemySiege, stack.UnitName, false, areaOnlyList);
					}
				}
			}
		}
	}

	/// <summary>
	/// Considers visible enemy stacks of the other side that are not scattered relative to the
	/// first group and not across a river from it. Defend, DefendAttack and Attack take any such
	/// enemy inside the target areas. Other missions, and enemies outside those areas, count only
	/// when within 1 hex of one of the group's stacks.
	/// </summary>
	public static void FillEngagements_Enemy(GroupList groupList, bool isAxis, StackList groupStacks, List<AIEngagement> engagementList)
	{
		List<AIArea> areaOnlyList = GetAreaOnly(groupList[0]);
		bool allowAllEnemies = 	groupList[0].Mission.TypeOfMission == AIMissionType.Defend || 
								groupList[0].Mission.TypeOfMission == AIMissionType.DefendAttack || 
								groupList[0].Mission.TypeOfMission == AIMissionType.Attack;
		for (int i = 0; i < ScenarioData.Stacks.Count; i++)
		{
			Stack stack = ScenarioData.Stacks[i];
			if (stack.IsAxis != groupList[0].IsAxis && stack.VisibleToEnemy && !IsScattered(groupList[0], stack) && !IsAcrossRiver(groupList[0], stack))
			{
				if (allowAllEnemies && AIOpsManager.InTargetArea(groupList, stack.HexCoord))
				{
					AddEngagement(engagementList, isAxis, stack, stack.HexCoord, AIEngagementType.Enemy, stack.UnitName, false, areaOnlyList);
				}
				else
				{
					for (int j = 0; j < groupStacks.Count; j++)
					{
						if (Util.HexOffsetDistance(stack.HexCoord, groupStacks[j].HexCoord) <= 1.0f)
						{
							AddEngagement(engagementList, isAxis, stack, stack.HexCoord, AIEngagementType.Enemy, stack.UnitName, false, areaOnlyList);
							break;
						}
					}
		
				}
			}
		}
	}

	/// <summary>
	/// True on objective, supply-source and airfield hexes.
	/// </summary>
	private static bool InKeyHex(Stack stack)
	{
		return MapManager.IsObjective(stack.HexCoord) || MapManager.IsSupplySource(stack.HexCoord) || MapManager.IsAirfield(stack.HexCoord);
	}
	
	/// <summary>
	/// For each "Objective" engagement, looks at the hexes next to it toward the enemy, tried in
	/// _responseDirections order. The first hex that is available and inside the target area is
	/// taken, but a defensive hex replaces it and ends the search. The chosen hex becomes an
	/// "Objective+" Support engagement.
	/// </summary>
	private static void FillEngagements_Support(GroupList groupList, bool isAxis, HexPosition groupCentroid, Vector3 enemyCentroid, List<AIEngagement> engagementList)
	{
		int groupToEnemyDirection = Util.GetDirectionFromVector2(enemyCentroid, groupCentroid.Position);
		List<AIArea> areaOnlyList = GetAreaOnly(groupList[0]);
		// Iterates a snapshot because AddEngagement appends to engagementList inside the loop.
		foreach (AIEngagement engagement in engagementList.Where(x => x.Info == "Objective").ToList())
		{
			HexCoordinates? supportHex = null;
			bool defensiveHex = false;
			for (int i = 0; i < _responseDirections.Count; i++)
			{
				HexCoordinates? directionHex = Util.GetAdjacentHex(engagement.Hex1, groupToEnemyDirection + _responseDirections[i], groupList[0].IsAxis);
				bool currentDefensiveHex = directionHex.HasValue ? IsDefensiveHex(directionHex.Value) : false;
				if (directionHex.HasValue && AIOpsManager.InTargetArea(groupList, directionHex.Value))
				{
					// Once a candidate is held, only a defensive hex can replace it. A second
					// plain hex is ignored, so the earliest direction wins among equals.
					if (!supportHex.HasValue || (!defensiveHex && currentDefensiveHex))
					{
						if (HexAvailable(groupList[0].IsAxis, groupList[0], engagementList, directionHex, true, false, areaOnlyList))
						{
							supportHex = directionHex;
							defensiveHex = currentDefensiveHex;
							if (defensiveHex)
							{
								break;
							}
						}
					}
				}
			}
			
			if (supportHex.HasValue)
			{
				AddEngagement(engagementList, isAxis, null, supportHex.Value, AIEngagementType.Support, "Objective+", false, areaOnlyList);
			}
		}
	}
	
	/// <summary>
	/// Slopes, escarpments, villages, towns, forts, small forts and boxes count as defensive.
	/// </summary>
	private static bool IsDefensiveHex(HexCoordinates hex)
	{
		if (MapManager.IsSlope(hex))
			return true;
		if (MapManager.IsEscarpment(hex))
			return true;
		if (MapManager.IsVillage(hex))
			return true;
		if (MapManager.IsTown(hex))
			return true;
		if (MapManager.IsFort(hex))
			return true;
		if (MapManager.IsSmallFort(hex))
			return true;
		if (MapManager.IsBox(hex))
			return true;
		return false;
	}

	/// <summary>
	/// Does nothing when the side has no mine removals left. For each staffed ClearMinefield
	/// engagement it works out the minefield hex again from the info text. An idle responder next
	/// to the minefield starts removal. Otherwise, once the state has run for more than 7200 of
	/// game time, the group ignores that state and goes back to its old one.
	/// </summary>
	private static void CheckClearMinefield(GroupList groupList, bool isAxis)
	{
		if (ScenarioData.CurrentMineRemovals(isAxis) == 0)
		{
			return;
		}
		
		List<Group> groupListCopy = groupList.Where(x => x.Mission.TypeOfMission == AIMissionType.ClearMinefield).ToList();
		foreach (Group group in groupListCopy)
		{
			List<AIEngagement> engagementsCopy = group.AIEngagements.Where(x => x.TypeOfEngagement == AIEngagementType.ClearMinefield && x.Response1 != null).ToList();
			foreach (AIEngagement engagement in engagementsCopy)
			{
				// The info text has the format "Minefield col,row" from
				// FillEngagements_ClearMinefield. Removing the word leaves the coordinates, which
				// CleanSpaces, PopElement and HexFromString turn back into a hex.
				string info = AIOpsManager.CleanSpaces(engagement.Info.Replace("Minefield", ""));
				HexCoordinates minefieldHex = AIOpsManager.HexFromString(AIOpsManager.PopElement(ref info));
				Minefield minefield = ScenarioData.Minefields.Where(x => x.Hex.Equals(minefieldHex)).FirstOrDefault();
				if (minefield != null && !engagement.Response1.IsRemovingMinefield() && !engagement.Response1.IsMoving && Util.IsHexAdjacent(engagement.Response1.HexCoord, minefield.Hex))
				{
					MinefieldManager.StartRemoval(engagement.Response1, minefield.Hex);
				}
				else if (minefield != null && !engagement.Response1.IsRemovingMinefield() && !engagement.Response1.IsMoving && group.AIStateStarted + 7200.0f < GameGlobal.GameTimeElapsed)
				{
					group.AIStateIgnore.Add(group.AICurrentState);
					group.SetAICurrentState(group.AIOldState);
				}
			}
		}
	}

	/// <summary>
	/// Works like CheckClearMinefield for building bridges, except that the responder must stand
	/// exactly on the engagement's Hex1 before BridgeManager.StartAction runs.
	/// </summary>
	private static void CheckBuildBridge(GroupList groupList, bool isAxis)
	{
		if (ScenarioData.CurrentBridgeActions(isAxis) == 0)
		{
			return;
		}
		
		List<Group> groupListCopy = groupList.Where(x => x.Mission.TypeOfMission == AIMissionType.BuildBridge).ToList();
		foreach (Group group in groupListCopy)
		{
			List<AIEngagement> engagementsCopy = group.AIEngagements.Where(x => x.TypeOfEngagement == AIEngagementType.BuildBridge && x.Response1 != null).ToList();
			foreach (AIEngagement engagement in engagementsCopy)
			{
				string info = AIOpsManager.CleanSpaces(engagement.Info.Replace("Bridge", ""));
				HexCoordinates bridgeHex = AIOpsManager.HexFromString(AIOpsManager.PopElement(ref info));
				Bridge bridge = ScenarioData.Bridges.Where(x => x.Hex.Equals(bridgeHex)).FirstOrDefault();
				if (bridge == null && !engagement.Response1.IsRemovingBuildingBridge() && !engagement.Response1.IsMoving)
				{
					// A responder that is not on Hex1 yet falls through to the timeout check
					// below, so a task that stalls for over 7200 is dropped.
					if (engagement.Response1.HexCoord.Equals(engagement.Hex1))
					{
						BridgeManager.StartAction(engagement.Response1, bridgeHex);
						continue;
					}
				}
				if (bridge == null && !engagement.Response1.IsRemovingBuildingBridge() && !engagement.Response1.IsMoving && group.AIStateStarted + 7200.0f < GameGlobal.GameTimeElapsed)
				{
					group.AIStateIgnore.Add(group.AICurrentState);
					group.SetAICurrentState(group.AIOldState);
				}
			}
		}
	}
	
	/// <summary>
	/// The same as CheckBuildBridge, but the action starts only while the bridge still exists.
	/// </summary>
	private static void CheckRemoveBridge(GroupList groupList, bool isAxis)
	{
		if (ScenarioData.CurrentBridgeActions(isAxis) == 0)
		{
			return;
		}
		
		List<Group> groupListCopy = groupList.Where(x => x.Mission.TypeOfMission == AIMissionType.RemoveBridge).ToList();
		foreach (Group group in groupListCopy)
		{
			List<AIEngagement> engagementsCopy = group.AIEngagements.Where(x => x.TypeOfEngagement == AIEngagementType.RemoveBridge && x.Response1 != null).ToList();
			foreach (AIEngagement engagement in engagementsCopy)
			{
				string info = AIOpsManager.CleanSpaces(engagement.Info.Replace("Bridge", ""));
				HexCoordinates bridgeHex = AIOpsManager.HexFromString(AIOpsManager.PopElement(ref info));
				Bridge bridge = ScenarioData.Bridges.Where(x => x.Hex.Equals(bridgeHex)).FirstOrDefault();
				if (bridge != null && !engagement.Response1.IsRemovingBuildingBridge() && !engagement.Response1.IsMoving)
				{
					if (engagement.Response1.HexCoord.Equals(engagement.Hex1))
					{
						BridgeManager.StartAction(engagement.Response1, bridgeHex);
						continue;
					}
				}
				if (bridge != null && !engagement.Response1.IsRemovingBuildingBridge() && !engagement.Response1.IsMoving && group.AIStateStarted + 7200.0f < GameGlobal.GameTimeElapsed)
				{
					group.AIStateIgnore.Add(group.AICurrentState);
					group.SetAICurrentState(group.AIOldState);
				}
			}
		}
	}

	/// <summary>
	/// Gathers strike targets from every artillery trigger and removes duplicates. It then scores
	/// each ready artillery unit against each target in range and fires only the single best strike
	/// across all artillery. Along the way it rebuilds every checked unit's in-range and
	/// out-of-range target lists, which RepositionArtillery2 reads on later calls.
	/// </summary>
	private static void CheckArtilleryStrike(GroupList groupList, bool isAxis, List<AIEngagement> engagementList)
	{
		List<AIStrikeTarget> strikeTargets = new List<AIStrikeTarget>();
		List<AIStrikeTrigger> artilleryTriggerList = AIStratManager.Script.GetArtillery(isAxis);
		for (int i = 0; i < artilleryTriggerList.Count; i++)
		{
			strikeTargets.AddRange(AIOpsManager.GetStrikeTargets(isAxis, artilleryTriggerList[i], true));
		}
		if (strikeTargets.Count == 0)
		{
			return;
		}

		List<Stack> artilleryStacks = new List<Stack>();
		for (int i = 0; i < groupList.Count; i++)
		{
			for (int j = 0; j < groupList[i].Stacks.Count; j++)
			{
				Stack stack = groupList[i].Stacks[j];
				// Artillery that is disengaging to some other hex is left out of strikes, so its
				// retreat is not cut short by a halt.
				if (stack.HasArtillery() && !engagementList.Where(x => x.Response1 == stack && x.TypeOfEngagement == AIEngagementType.Disengage && !stack.HexCoord.Equals(x.Hex1)).Any())
				{
					artilleryStacks.Add(stack);
				}
			}
		}

		AIStrikeTarget actualStrikeTarget = null;
		Unit actualArtilleryUnit = null;
		CombatData artyCombatData = null;
		float maxMoraleLossTotal = 0.0f;
		strikeTargets = AIStrikeTarget.RemoveDuplicates(strikeTargets);
		for (int i = 0; i < artilleryStacks.Count; i++)
		{
			Stack artilleryStack = artilleryStacks[i];
			for (int j = 0; j < artilleryStack.Units.Count; j++)
			{
				Unit artilleryUnit = artilleryStack.Units[j];
				if (artilleryUnit.TypeOfUnit == UnitType.Artillery && artilleryUnit.ArtilleryStrikeAvailable != 0 && artilleryUnit.ArtilleryStrikeAvailableInSeconds <= 0.0f)
				{
					// Each unit is checked again only after its AIArtyStrikeCheck time, except in
					// WeGo turns, when it is checked every time.
					if ((GameGlobal.GameTimeElapsed >= artilleryUnit.AIArtyStrikeCheck) || ScenarioData.WeGoTurnActive)
					{
						artilleryUnit.AIArtilleryTargetsInRange.Clear();
						artilleryUnit.AIArtilleryTargetsOutOfRange.Clear();
						for (int k = 0; k < strikeTargets.Count; k++)
						{
							AIStrikeTarget strikeTarget = strikeTargets[k];
							if (strikeTarget.ArtilleryUnit == null || strikeTarget.ArtilleryUnit == artilleryUnit)
							{
								// The range is the stack's first unit's Range, not the Range of
								// the unit being checked.
								if (Util.HexOffsetDistance(artilleryStack.HexCoord, strikeTarget.TargetStack.HexCoord) > artilleryStack.Units[0].Range)
								{
									artilleryUnit.AIArtilleryTargetsOutOfRange.Add(strikeTarget.TargetStack);
								}
								else
								{
									artilleryUnit.AIArtilleryTargetsInRange.Add(strikeTarget.TargetStack);
									// Counts the artillery stacks whose first unit already aims at
									// this target's first or second unit. Targets that two or more
									// stacks already aim at are skipped.
									int count = artilleryStacks.Where(x => strikeTarget.TargetStack.Units[0].UnitName == x.Units[0].ArtilleryTargetName || (strikeTarget.TargetStack.Units.Count >= 2 && strikeTarget.TargetStack.Units[1].UnitName == x.Units[0].ArtilleryTargetName)).Count();
									if (count < 2)
									{
										// The score is the morale loss the target is already
										// taking, plus the loss this unit is predicted to add to
										// each of its units. For example, existing losses of 0.4
										// and 0.1 plus predicted losses of 0.3 and 0.2 score 1.0.
										// A target must beat the best so far strictly, starting
										// from 0, so a score of zero is never chosen.
										float moraleLossTotal = 0.0f;
										for (int l = 0; l < strikeTarget.TargetStack.TargetLosses.Count; l++)
										{
											CombatData enemyLosses = strikeTarget.TargetStack.TargetLosses[l];
											moraleLossTotal += enemyLosses.MoraleLoss;
										}
										for (int l = 0; l < strikeTarget.TargetStack.Units.Count; l++)
										{
											Unit targetUnit = strikeTarget.TargetStack.Units[l];
											artyCombatData = ArtilleryManager.GetArtyCombatData(artilleryUnit, targetUnit, artilleryUnit.ParentStack, strikeTarget.TargetStack, 2);
											moraleLossTotal += artyCombatData.MoraleLoss;
										}
										if (moraleLossTotal > maxMoraleLossTotal)
										{
											// A moving unit qualifies only if
											// GameGlobal.IsHexEmpty holds for its hex, with its
											// own stack passed in.
											if (!artilleryUnit.ParentStack.IsMoving || GameGlobal.IsHexEmpty(artilleryUnit.Hex, artilleryUnit.ParentStack))
											{
												maxMoraleLossTotal = moraleLossTotal;
												actualStrikeTarget = strikeTarget;
												actualArtilleryUnit = artilleryUnit;
											}
										}
									}
								}
							}
						}
						// Random.Range with integers gives 15 to 29, so the next check comes 900
						// to 1740 later.
						artilleryUnit.AIArtyStrikeCheck = GameGlobal.GameTimeElapsed + UnityEngine.Random.Range(15, 30) * 60;
					}
				}
			}
		}

		if (actualStrikeTarget != null)
		{
			// The stack is halted before the strike is ordered.
			if (actualArtilleryUnit.ParentStack.IsMoving)
			{
				actualArtilleryUnit.ParentStack.OrderHalt();
			}
			ArtilleryManager.ExecuteStrike(actualArtilleryUnit, actualStrikeTarget.TargetStack);
			// After a strike the unit waits 7200 to 14340 (120 to 239 times 60) before it is
			// considered again.
			actualArtilleryUnit.AIArtyStrikeCheck = GameGlobal.GameTimeElapsed + UnityEngine.Random.Range(120, 240) * 60;
		}
	}
	
	/// <summary>
	/// Averages the central hexes of all target areas with integer truncation. For example, centres
	/// (10,4) and (13,5) give (11,4). The sums carry over from group to group, and a group that has
	/// a TargetGroup instead of areas overwrites the result. With no targets, NullHex is converted
	/// to a position.
	/// </summary>
	private static Vector3 GetTargetPosition(GroupList groupList)
	{
		HexCoordinates targetHex = GameGlobal.NullHex;
		int col = 0;
		int row = 0;
		int count = 0;
		foreach (Group group in groupList)
		{
			if (group.Mission != null)
			{
				if (group.Mission.TargetAreas.Count > 0)
				{
					foreach (AIArea area in group.Mission.TargetAreas)
					{
						col += area.CentralHex.Col;
						row += area.CentralHex.Row;
						count++;
					}
					
					if (count > 0)
					{
						targetHex = HexCoordinates.FromOffsetCoordinates((int)((float)col / (float)count), (int)((float)row / (float)count));
					}
				}
				else if (group.Mission.TargetGroup != null)
				{
					targetHex = group.Mission.TargetGroup.CentroidHex;
				}
			}
		}
		return Util.Position(targetHex);
	}
	
	/// <summary>
	/// Returns the new engagement, or null when it is turned down. Unless forced, it turns down a
	/// second engagement of the same type on the same hex, or a second Enemy or EnemySiege
	/// engagement against the same enemy. If the hex is already claimed, it tries the six
	/// neighbours, then the twelve radius-2 hexes, for one that is passable, has no minefield, is
	/// unclaimed and lies inside areaOnlyList. Example: a Hardpoint on a hex already claimed by an
	/// Objective moves to the first neighbour that passes these tests.
	/// </summary>
	private static AIEngagement AddEngagement(List<AIEngagement> engagementList, bool isAxis, Stack enemy, HexCoordinates hex, AIEngagementType typeOfEngagement, string info, bool forceAdd, List<AIArea> areaOnlyList)
	{
		if (!forceAdd && engagementList.ContainsHexType(hex, typeOfEngagement))
		{
			return null;
		}
		if (!forceAdd)
		{
			if (typeOfEngagement == AIEngagementType.Enemy || typeOfEngagement == AIEngagementType.EnemySiege)
			{
				if (engagementList.ContainsEnemy(enemy))
				{
					return null;
				}
			}
		}
		
		// An unclaimed requested hex is used as it is, without the passability, minefield or area
		// tests applied to the neighbours.
		bool areaFound = !engagementList.ContainsHex(hex);
		if (!areaFound)
		{
			for (int j = 1; j <= 6; j++)
			{
				HexCoordinates findHex = Util.GetAdjacentHex(hex, j);
				if (Util.IsPassable(isAxis, findHex) && !MapManager.IsMinefield(findHex) && !engagementList.ContainsHex(findHex))
				{
					if (areaOnlyList == null || IsInArea(findHex, areaOnlyList))
					{
						hex = findHex;
						areaFound = true;
						break;
					}
				}
			}
		}
		if (!areaFound)
		{
			for (int j = 1; j <= 12; j++)
			{
				HexCoordinates findHex = Util.GetAdjacentHex_Radius2(hex, j);
				if (Util.IsPassable(isAxis, findHex) && !MapManager.IsMinefield(findHex) && !engagementList.ContainsHex(findHex))
				{
					if (areaOnlyList == null || IsInArea(findHex, areaOnlyList))
					{
						hex = findHex;
						areaFound = true;
						break;
					}
				}
			}
		}
		
		if (!areaFound)
		{
			return null;
		}

		AIEngagement newEngagement = new AIEngagement(enemy, hex, typeOfEngagement, info);
		engagementList.Add(newEngagement);
		return newEngagement;
	}
	
	/// <summary>
	/// Used for moves: it creates an engagement with no enemy and empty info, puts response in slot
	/// 1, takes it out of freeStacks and records endTime. If the hex is turned down the stack stays
	/// in the pool, so later passes can still use it.
	/// </summary>
	private static AIEngagement AddEngagement(List<AIEngagement> engagementList, bool isAxis, HexCoordinates hex, StackList freeStacks, Stack response, AIEngagementType engagementType, float endTime, bool forceAdd = false, List<AIArea> areaOnlyListList = null)
	{
		AIEngagement engagement = AddEngagement(engagementList, isAxis, null, hex, engagementType, "", forceAdd, areaOnlyListList);
		if (engagement == null)
		{
			return null;
		}
		engagement.UpdateResponse(response, 1);
		freeStacks.Remove(response);
		engagement.EndTime = endTime;
		return engagement;
	}
	
	/// <summary>
	/// Has two passes over the engagements of one type. Every engagement first gets the stack that
	/// last cycle held that hex, if that stack is still free. Only then does the closest free stack
	/// fill the gaps. Running the whole preferred pass first keeps the closest-stack pass from
	/// taking a stack that a later engagement held last cycle.
	/// </summary>
	private static void UpdateResponse(GroupList groupList, StackList freeStacks, List<AIEngagement> engagementList, AIEngagementType typeOfEngagement)
	{
		for (int i = 0; i < engagementList.Count; i++)
		{
			AIEngagement engagement = engagementList[i];
			if (engagement.TypeOfEngagement == typeOfEngagement)
			{
				if (!engagement.Hex1.Equals(GameGlobal.NullHex))
				{
					// NullHex marks an unused slot, and such slots are never staffed.
					UpdateEngagementResponse_Preferred(groupList, engagement, freeStacks, 1);
				}
				if (!engagement.Hex2.Equals(GameGlobal.NullHex))
				{
					UpdateEngagementResponse_Preferred(groupList, engagement, freeStacks, 2);
				}
			}
		}

		for (int i = 0; i < engagementList.Count; i++)
		{
			AIEngagement engagement = engagementList[i];
			if (engagement.TypeOfEngagement == typeOfEngagement)
			{
				if (!engagement.Hex1.Equals(GameGlobal.NullHex))
				{
					UpdateEngagementResponse_Closest(groupList, engagement, freeStacks, 1);
				}
				if (!engagement.Hex2.Equals(GameGlobal.NullHex))
				{
					UpdateEngagementResponse_Closest(groupList, engagement, freeStacks, 2);
				}
			}
		}
	}
	
	/// <summary>
	/// Leaves a filled slot alone. Otherwise it looks in the stored engagements for the same hex,
	/// type and slot, and takes over that responder if it is still free and belongs to the group it
	/// was found in. The slot is marked preferred.
	/// </summary>
	private static void UpdateEngagementResponse_Preferred(GroupList groupList, AIEngagement engagement, StackList freeStacks, int responseIndex)
	{
		if (responseIndex == 1 && engagement.Response1 != null || responseIndex == 2 && engagement.Response2 != null)
		{
			return;
		}

		HexCoordinates hex = (responseIndex == 1) ? engagement.Hex1 : engagement.Hex2;
		AIEngagement preferred = GetPreferredHexEngagement(groupList, hex, engagement.TypeOfEngagement, freeStacks, responseIndex);
		if (preferred != null)
		{
			Stack stack = (responseIndex == 1) ? preferred.Response1 : preferred.Response2;
			engagement.UpdateResponse(stack, hex, true, responseIndex);
			freeStacks.Remove(stack);
		}
	}
	
	/// <summary>
	/// Fills an empty slot with the free stack closest to the slot's hex. A minimum combat ratio of
	/// 0 means any stack qualifies.
	/// </summary>
	private static void UpdateEngagementResponse_Closest(GroupList groupList, AIEngagement engagement, StackList freeStacks, int responseIndex)
	{
		if (responseIndex == 1 && engagement.Response1 != null || responseIndex == 2 && engagement.Response2 != null)
		{
			return;
		}

		HexCoordinates hex = (responseIndex == 1) ? engagement.Hex1 : engagement.Hex2;
		Stack stack = freeStacks.PopClosestStack(hex, null, null, null, 0.0f, false, false);
		if (stack != null)
		{
			engagement.UpdateResponse(stack, hex, false, responseIndex);
			freeStacks.Remove(stack);
		}
	}
	
	/// <summary>
	/// Staffs Enemy or EnemySiege engagements in six passes. First, last cycle's first responders
	/// that still have ammunition; then last cycle's second responders placed on the same hex; then
	/// last cycle's second responders placed elsewhere. Next, new first responders with a combat
	/// ratio of 1.0, or 0.25 when attacking; then a second stack for weak single-unit responders;
	/// and last, new second responders with a ratio of 0.5, then 0.1.
	/// </summary>
	private static void UpdateResponseEnemy(GroupList groupList, StackList groupStacks, HexPosition groupCentroid, Vector3 enemyCentroid, StackList freeStacks, List<AIEngagement> engagementList, AIEngagementType engagementType)
	{
		List<AIArea> areaOnlyList = GetAreaOnly(groupList[0]);
		int groupToEnemyDirection = Util.GetDirectionFromVector2(enemyCentroid, groupCentroid.Position);
		foreach (AIEngagement engagement in engagementList)
		{
			if (engagement.TypeOfEngagement == engagementType && engagement.Enemy != null && engagement.Response1 == null)
			{
				AIEngagement preferred = GetPreferredEnemyEngagement(groupList, engagement.Enemy, freeStacks, 1);
				if (preferred != null && preferred.Response1.HasAmmo)
				{
					// The response hex is a free hex next to the enemy, facing from the group
					// toward it. CheckResponseHex may keep the responder where it stands if it is
					// already adjacent.
					HexCoordinates? responseHex = GetEnemyResponseHex(groupList, engagementList, engagement, groupToEnemyDirection, areaOnlyList);
					responseHex = CheckResponseHex(responseHex, preferred.Response1, preferred.Enemy, engagementList, areaOnlyList);
					if (responseHex != null)
					{
						engagement.UpdateResponse1(preferred.Response1, responseHex.Value, true);
						freeStacks.Remove(preferred.Response1);
					}
				}
			}
		}
		foreach (AIEngagement engagement in engagementList)
		{
			// Doubling up happens only when the single-unit responder's combat ratio is below 1.5,
			// and only when the stored engagement had both responders on one hex.
			if (engagement.TypeOfEngagement == engagementType && engagement.Enemy != null && engagement.Response1 != null && engagement.Response2 == null && engagement.Response1.UnitCount == 1 && engagement.CombatRatio < 1.5f)
			{
				AIEngagement preferred = GetPreferredEnemyEngagement(groupList, engagement.Enemy, freeStacks, 2);
				if (preferred != null && preferred.Hex1.Equals(preferred.Hex2))
				{
					if (preferred.Response2.UnitCount == 1 && preferred.Response2.HasAmmo)
					{
						engagement.UpdateResponse2(preferred.Response2, engagement.Hex1, true);
						freeStacks.Remove(preferred.Response2);
					}
				}
			}
		}
		foreach (AIEngagement engagement in engagementList)
		{
			if (engagement.TypeOfEngagement == engagementType && engagement.Enemy != null && engagement.Response1 != null && engagement.Response2 == null)
			{
				AIEngagement preferred = GetPreferredEnemyEngagement(groupList, engagement.Enemy, freeStacks, 2);
				if (preferred != null && preferred.Response2.HasAmmo)
				{
					HexCoordinates? responseHex = GetEnemyResponseHex(groupList, engagementList, engagement, groupToEnemyDirection, areaOnlyList);
					responseHex = CheckResponseHex(responseHex, preferred.Response2, preferred.Enemy, engagementList, areaOnlyList);
					if (responseHex != null)
					{
						engagement.UpdateResponse2(preferred.Response2, responseHex.Value, true);
						freeStacks.Remove(preferred.Response2);
					}
				}
			}
		}
		foreach (AIEngagement engagement in engagementList)
		{
			if (engagement.TypeOfEngagement == engagementType && engagement.Enemy != null && engagement.Response1 == null)
			{
				if (!UpdateEnemyClosestResponse1(groupList, engagementList, engagement, freeStacks, groupToEnemyDirection, 1.0f, false, areaOnlyList, 1))
				{
					// If no stack reaches a ratio of 1.0, a ratio of 0.25 is accepted, but only
					// when the group is attacking or the enemy is already in combat.
					if (groupList[0].Mission.TypeOfMission == AIMissionType.Attack || groupList[0].Mission.TypeOfMission == AIMissionType.DefendAttack || engagement.Enemy.InCombat)
					{
						UpdateEnemyClosestResponse1(groupList, engagementList, engagement, freeStacks, groupToEnemyDirection, 0.25f, false, areaOnlyList, 2);
					}
				}
			}
		}
		foreach (AIEngagement engagement in engagementList)
		{
			if (engagement.TypeOfEngagement == engagementType && engagement.Enemy != null && engagement.Response1 != null && engagement.Response2 == null && engagement.Response1.UnitCount == 1 && engagement.CombatRatio < 1.5f)
			{
				// GetClosestStack only looks the stack up, so it is removed from freeStacks
				// explicitly below.
				Stack closest = freeStacks.GetClosestStack(engagement.Hex1, null, null, engagement.Enemy, 0.0f, true, true);
				if (closest != null)
				{
					if (closest.UnitCount == 2)
					{
						// A two-unit stack is split, and the half with the better combat ratio
						// against the enemy joins as the second responder.
						closest = GetBestCombatRatio(closest.SplitStack(), engagement.Enemy, out float combatRatio);
					}
					engagement.UpdateResponse2(closest, engagement.Hex1, false);
					freeStacks.Remove(closest);
				}
			}
		}
		foreach (AIEngagement engagement in engagementList)
		{
			if (engagement.TypeOfEngagement == engagementType && engagement.Enemy != null && engagement.Response1 != null && engagement.Response2 == null)
			{
				// The pass stops once the free pool is down to a quarter of the group's stacks,
				// rounded down. With 10 group stacks the limit is 2, and the method returns as
				// soon as 2 or fewer remain free, so later engagements get no second responder.
				int freeStacksLimit = Mathf.FloorToInt(groupStacks.Count / 4.0f);
				if (freeStacks.Count <= freeStacksLimit)
				{
					return;
				}
				if (!UpdateEnemyClosestResponse2(groupList, engagementList, engagement, freeStacks, groupToEnemyDirection, 0.5f, false, areaOnlyList, 1))
				{
					UpdateEnemyClosestResponse2(groupList, engagementList, engagement, freeStacks, groupToEnemyDirection, 0.1f, false, areaOnlyList, 2);
				}
			}
		}
	}

	/// <summary>
	/// A responder already within 1 hex of the enemy keeps its own hex if that hex passes
	/// HexAvailable with the responder itself ignored as an occupant. This saves a needless move.
	/// Otherwise the proposed hex is returned unchanged, including null.
	/// </summary>
	private static HexCoordinates? CheckResponseHex(HexCoordinates? originalHex, Stack responseStack, Stack enemy, List<AIEngagement> engagementList, List<AIArea> areaOnlyList)
	{
		if (Util.HexOffsetDistance(responseStack.HexCoord, enemy.HexCoord) <= 1.0f && HexAvailable(responseStack.IsAxis, responseStack.Grp, engagementList, responseStack.HexCoord, true, true, areaOnlyList, responseStack))
		{
			return responseStack.HexCoord;
		}
		return originalHex;
	}

	/// <summary>
	/// Lists every responder standing next to any stack of the other side. Take two engagements
	/// where A's responder is next to B's enemy and B's responder is next to A's enemy, and at
	/// least one responder is not next to its own enemy. Their responders are then swapped, so each
	/// fights the enemy it is already touching.
	/// </summary>
	private static void SwapResponses1(StackList freeStacks, List<AIEngagement> engagementList)
	{
		List<AISwapEnemyResponse> swapEnemyResponseList = new List<AISwapEnemyResponse>();
		for (int i = 0; i < engagementList.Count; i++)
		{
			AIEngagement engagement1 = engagementList[i];
			if (engagement1.Enemy == null)
			{
				continue;
			}
			
			foreach (Stack stack in ScenarioData.Stacks)
			{
				if (engagement1.Response1 != null && stack.IsAxis != engagement1.Response1.IsAxis && Util.IsHexAdjacent(engagement1.Response1.HexCoord, stack.HexCoord, false))
				{
					swapEnemyResponseList.Add(new AISwapEnemyResponse(engagement1, engagement1.Enemy, engagement1.Response1, stack == engagement1.Enemy, stack));
				}
				if (engagement1.Response2 != null && stack.IsAxis != engagement1.Response2.IsAxis && Util.IsHexAdjacent(engagement1.Response2.HexCoord, stack.HexCoord, false))
				{
					swapEnemyResponseList.Add(new AISwapEnemyResponse(engagement1, engagement1.Enemy, engagement1.Response2, stack == engagement1.Enemy, stack));
				}
			}
		}

		for (int i = 0; i < swapEnemyResponseList.Count; i++)
		{
			AISwapEnemyResponse pair1 = swapEnemyResponseList[i];
			for (int j = i + 1; j < swapEnemyResponseList.Count; j++)
			{
				AISwapEnemyResponse pair2 = swapEnemyResponseList[j];
				if (pair1.AdjacentEnemy == pair2.Enemy && pair2.AdjacentEnemy == pair1.Enemy)
				{
					if (!pair1.OnTarget || !pair2.OnTarget)
					{
						SwapStacks(pair1.Engagement, pair1.Response, pair2.Engagement, pair2.Response, freeStacks);
						// The break limits each entry to one swap per pass.
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// A non-routed stack held in enemy ZOC away from its assigned hex swaps with whoever holds an
	/// engagement of the same type on the hex where it stands. It then takes on the fight it is
	/// already in.
	/// </summary>
	private static void SwapResponses2(StackList groupStacks, StackList freeStacks, List<AIEngagement> engagementList)
	{
		List<Stack> groupStackCopy = groupStacks.Where(x => !x.InRout).ToList();
		foreach (Stack stack in groupStackCopy)
		{
			AIEngagement engagement = engagementList.FindEngagementByResponse(stack, out HexCoordinates oldEndHex);
			if (GameGlobal.IsInsideZOC(!stack.IsAxis, stack.HexCoord.Col, stack.HexCoord.Row) && engagement != null)
			{
				if (!stack.HexCoord.Equals(oldEndHex))
				{
					AIEngagement newEngagement = engagementList.FindEngagementByHexType(stack.HexCoord, engagement.TypeOfEngagement, null, stack, out Stack responseToStack);
					if (newEngagement != null)
					{
						SwapStacks(engagement, stack, newEngagement, responseToStack, freeStacks);
					}
				}
			}
		}
	}
	
	private static void SwapResponses3(GroupList groupList, StackList freeStacks, List<AIEngagement> engagementList)
	{
		// Swap engagements in case one stack is too far from enemy e.g. because of block from anther stack and likely to lose 
		for (int i = 0; i < engagementList.Count; i++)
		{
			AIEngagement engagement1 = engagementList[i];
			if (engagement1.Enemy == null || engagement1.Response1 == null || engagement1.Response2 == null || !engagement1.Hex1.Equals(engagement1.Hex2))
			{
				continue;
			}
			
			// Both responders share Hex1 here. When the second responder is on the hex or next to
			// the enemy and the first is neither, they swap slots, so slot 1 holds the stack in
			// contact.
			if (engagement1.Response2.HexCoord.Equals(engagement1.Hex1) || Util.IsHexAdjacent(engagement1.Response2.HexCoord, engagement1.Enemy.HexCoord))
			{
				if (!engagement1.Response1.HexCoord.Equals(engagement1.Hex1) && !Util.IsHexAdjacent(engagement1.Response1.HexCoord, engagement1.Enemy.HexCoord))
				{
					SwapStacks(engagement1, engagement1.Response1, engagement1, engagement1.Response2, freeStacks);
				}
			}
		}
	}
	
	/// <summary>
	/// A first responder that is not next to its own enemy but stands in the ZOC of another enemy
	/// is moved to that enemy's engagement at its current hex, into whichever slot is empty.
	/// RemoveResponse then clears it from the old engagement, moving that engagement's second
	/// responder up if it has one.
	/// </summary>
	private static void SwapResponses4(GroupList groupList, StackList freeStacks, List<AIEngagement> engagementList)
	{
		for (int i = 0; i < engagementList.Count; i++)
		{
			AIEngagement engagement = engagementList[i];
			if (engagement.Enemy == null || engagement.Response1 == null)
			{
				continue;
			}
			if (!Util.IsHexAdjacent(engagement.Response1.HexCoord, engagement.Enemy.HexCoord, false))
			{
				StackList zocStacks = Util.GetZOCStacks(engagement.Response1.HexCoord, !groupList[0].IsAxis, false, false);
				if (zocStacks.Count > 0)
				{
					AIEngagement previousEngagement = engagementList.FindEngagementByEnemy(zocStacks[0]);
					if (previousEngagement != null)
					{
						if (previousEngagement.Response1 == null)
						{
							previousEngagement.UpdateResponse1(engagement.Response1, engagement.Response1.HexCoord);
							RemoveResponse(engagement, 1, false);
						}
						else if (previousEngagement.Response2 == null)
						{
							previousEngagement.UpdateResponse2(engagement.Response1, engagement.Response1.HexCoord);
							RemoveResponse(engagement, 1, false);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Empty Objective, then SupplySource, then Airfield defence engagements each take the first
	/// responder of the nearest Hardpoint defence engagement, which is left empty. Objectives come
	/// first in the list, so they are filled before the others.
	/// </summary>
	private static void SwapResponses5(GroupList groupList, StackList freeStacks, List<AIEngagement> engagementList)
	{
		List<AIEngagement> emptyEngagements = engagementList.Where(x => 
		(x.TypeOfEngagement == AIEngagementType.DefenceBefore || x.TypeOfEngagement == AIEngagementType.DefenceAfter ||  x.TypeOfEngagement == AIEngagementType.DefenceBesiege) &&
		(x.Info == "Objective") && x.Response1 == null).ToList();

		emptyEngagements.AddRange(engagementList.Where(x => 
		(x.TypeOfEngagement == AIEngagementType.DefenceBefore || x.TypeOfEngagement == AIEngagementType.DefenceAfter ||  x.TypeOfEngagement == AIEngagementType.DefenceBesiege) &&
		(x.Info == "SupplySource") && x.Response1 == null).ToList());
			
		emptyEngagements.AddRange(engagementList.Where(x => 
		(x.TypeOfEngagement == AIEngagementType.DefenceBefore || x.TypeOfEngagement == AIEngagementType.DefenceAfter ||  x.TypeOfEngagement == AIEngagementType.DefenceBesiege) &&
		(x.Info == "Airfield") && x.Response1 == null).ToList());

		foreach (AIEngagement emptyEngagement in emptyEngagements)
		{
			AIEngagement swapEngagement = null;
			float distance = 0.0f;
			float minDistance = float.MaxValue;
			for (int i = 0; i < engagementList.Count; i++)
			{
				AIEngagement engagement = engagementList[i];
				if (engagement.Response1 == null || engagement == emptyEngagement)
				{
					continue;
				}
				distance = Util.HexOffsetDistance(engagement.Response1.HexCoord, emptyEngagement.Hex1);
				if ((engagement.TypeOfEngagement == AIEngagementType.DefenceBefore || engagement.TypeOfEngagement == AIEngagementType.DefenceAfter || engagement.TypeOfEngagement == AIEngagementType.DefenceBesiege) && engagement.Info == "Hardpoint" && distance < minDistance)
				{
					swapEngagement = engagement;
					minDistance = distance;
				}
			}
			if (swapEngagement != null)
			{
				SwapStacks(swapEngagement, swapEngagement.Response1, emptyEngagement, emptyEngagement.Response1, freeStacks);
			}
		}
	}
	
	/// <summary>
	/// An empty Hardpoint under enemy ZOC takes the responder from a neighbouring Hardpoint whose
	/// responder is already in place and whose hex is free of enemy ZOC. The quieter hardpoint is
	/// left empty, and each empty hardpoint takes at most one stack.
	/// </summary>
	private static void SwapResponses6(GroupList groupList, StackList freeStacks, List<AIEngagement> engagementList)
	{
		List<AIEngagement> responselessEngagements = engagementList.Where(x => (x.TypeOfEngagement == AIEngagementType.DefenceBefore || x.TypeOfEngagement == AIEngagementType.DefenceAfter || x.TypeOfEngagement == AIEngagementType.DefenceBesiege) && (x.Info == "Hardpoint") && x.Response1 == null).ToList();
		List<AIEngagement> respondingEngagements = engagementList.Where(x => (x.TypeOfEngagement == AIEngagementType.DefenceBefore || x.TypeOfEngagement == AIEngagementType.DefenceAfter || x.TypeOfEngagement == AIEngagementType.DefenceBesiege) && x.Info == "Hardpoint").ToList();
		foreach (AIEngagement responseless in responselessEngagements)
		{
			if (Util.GetZOCStacks(responseless.Hex1, !groupList[0].IsAxis, true, false).Count != 0)
			{
				for (int i = 0; i < respondingEngagements.Count; i++)
				{
					AIEngagement responding = respondingEngagements[i];
					if (responding == responseless || responding.Response1 == null)
					{
						continue;
					}
					if (responding.Response1.HexCoord.Equals(responding.Hex1) && Util.IsHexAdjacent(responding.Response1.HexCoord, responseless.Hex1))
					{
						if (Util.GetZOCStacks(responding.Hex1, !groupList[0].IsAxis, true, false).Count <= 0)
						{
							SwapStacks(responding, responding.Response1, responseless, responseless.Response1, freeStacks);
							break;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Reads group.AIEngagements, which at this point still holds the entries stored on the
	/// previous call rather than engagementList. Clearing tasks that are neither under way nor in
	/// place swap responders with any other engagement whose responder already stands on the
	/// clearing hex.
	/// </summary>
	private static void SwapResponses7(GroupList groupList, StackList freeStacks, List<AIEngagement> engagementList)
	{
		List<Group> groupListCopy = groupList.Where(x => x.Mission.TypeOfMission == AIMissionType.ClearMinefield).ToList();
		foreach (Group group in groupListCopy)
		{
			List<AIEngagement> clearEngagements = group.AIEngagements.Where(x => x.TypeOfEngagement == AIEngagementType.ClearMinefield).ToList();
			foreach (AIEngagement clearEngagement in clearEngagements)
			{
				if (clearEngagement.Response1 != null)
				{
					if (clearEngagement.Response1.IsRemovingMinefield())
					{
						continue;
					}
					if (clearEngagement.Response1.HexCoord.Equals(clearEngagement.Hex1))
					{
						continue;
					}
				}
				List<AIEngagement> engagements = group.AIEngagements.Where(x => !(x.TypeOfEngagement == AIEngagementType.ClearMinefield)).ToList();
				foreach (AIEngagement engagement in engagements)
				{
					if (engagement.Response1 != null)
					{
						if (engagement.Response1.HexCoord.Equals(clearEngagement.Hex1))
						{
							SwapStacks(clearEngagement, clearEngagement.Response1, engagement, engagement.Response1, freeStacks);
							break;
						}
					}
				}
			}
		}
	}

	private static void SwapResponses8(GroupList groupList, StackList freeStacks, List<AIEngagement> engagementList)
	{
		// Swap sieging Forts if not adjacent to enemy target
		foreach (AIEngagement engagement in engagementList)
		{
			if (engagement.TypeOfEngagement == AIEngagementType.Enemy || engagement.TypeOfEngagement == AIEngagementType.EnemySiege)
			{
				// Applies only when the responder is one hex from its assigned hex. Any empty fort
				// hex next to the responder that also touches the enemy becomes the new target,
				// provided IsInsideZOCActive is false for the responder's own side at its hex.
				// With no break, the last qualifying direction wins.
				if (engagement.Response1 != null && !engagement.Hex1.Equals(engagement.Response1.HexCoord) && Util.IsHexAdjacent(engagement.Hex1, engagement.Response1.HexCoord, false))
				{
					for (int j = 1; j <= 6; j++)
					{
						HexCoordinates hex = Util.GetAdjacentHex(engagement.Response1.HexCoord, j);
						if (GameGlobal.IsHexEmpty(hex) && MapManager.IsFort(hex) && Util.IsHexAdjacent(hex,engagement.Enemy.HexCoord, false) && !GameGlobal.IsInsideZOCActive(engagement.Response1.IsAxis, engagement.Response1.HexCoord.Col, engagement.Response1.HexCoord.Row))
						{
							engagement.Hex1 = hex;
						}
					}
				}
			}
			if (engagement.TypeOfEngagement == AIEngagementType.Enemy || engagement.TypeOfEngagement == AIEngagementType.EnemySiege)
			{
				if (engagement.Response2 != null && !engagement.Hex2.Equals(engagement.Response2.HexCoord) && Util.IsHexAdjacent(engagement.Hex2, engagement.Response2.HexCoord, false))
				{
					for (int j = 1; j <= 6; j++)
					{
						HexCoordinates hex = Util.GetAdjacentHex(engagement.Response2.HexCoord, j);
						if (GameGlobal.IsHexEmpty(hex) && MapManager.IsFort(hex) && Util.IsHexAdjacent(hex,engagement.Enemy.HexCoord, false) && !GameGlobal.IsInsideZOCActive(engagement.Response2.IsAxis, engagement.Response2.HexCoord.Col, engagement.Response2.HexCoord.Row))
						{
							engagement.Hex2 = hex;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Exchanges two stacks between engagement slots. All four responders are saved first, so that
	/// when both engagements are the same object, as in SwapResponses3, the second update still
	/// finds the right slot by its pre-swap value. A stack that matches neither slot of its
	/// engagement leaves that engagement unchanged.
	/// </summary>
	private static void SwapStacks(AIEngagement swapEngagement, Stack swapStack, AIEngagement otherEngagement, Stack otherStack, StackList freeStacks)
	{
		Stack swapResponse1 = (swapEngagement != null) ? swapEngagement.Response1 : null;
		Stack swapResponse2 = (swapEngagement != null) ? swapEngagement.Response2 : null;
		Stack otherResponse1 = (otherEngagement != null) ? otherEngagement.Response1 : null;
		Stack otherResponse2 = (otherEngagement != null) ? otherEngagement.Response2 : null;
		
		if (swapEngagement != null)
		{
			if (swapResponse1 == swapStack)
			{
				swapEngagement.UpdateResponse1(otherStack, swapEngagement.Hex1);
			}
			else if (swapResponse2 == swapStack)
			{
				swapEngagement.UpdateResponse2(otherStack, swapEngagement.Hex2);
			}
		}
		else
		{
			// A null engagement means the stack comes from the free pool, and that stack is added
			// back to freeStacks.
			freeStacks.Add(swapStack);
		}

		if (otherEngagement != null)
		{
			if (otherResponse1 == otherStack)
			{
				otherEngagement.UpdateResponse1(swapStack, otherEngagement.Hex1);
			}
			else if (otherResponse2 == otherStack)
			{
				otherEngagement.UpdateResponse2(swapStack, otherEngagement.Hex2);
			}
		}
		else
		{
			freeStacks.Add(otherStack);
		}
	}

	/// <summary>
	/// Compares each planned engagement with the stored ones on enemy, both responders, both hexes
	/// and type. A match keeps the stored object and refreshes its combat ratio, end time and cycle
	/// stamp. A new engagement is stored in its first responder's group, or in the first group.
	/// Stored entries not stamped with the current GameCycle are then removed.
	/// </summary>
	private static void UpdateEngagementList(GroupList groupList, List<AIEngagement> engagementList)
	{
		for (int i = 0; i < engagementList.Count; i++)
		{
			AIEngagement engagement = engagementList[i];
			AIEngagement currentEngagement = groupList.AIEngagements.Where(x => x.Enemy == engagement.Enemy && 
																				x.Response1 == engagement.Response1 && x.Hex1.Equals(engagement.Hex1) && 
																				x.Response2 == engagement.Response2 && x.Hex2.Equals(engagement.Hex2) &&
																				x.TypeOfEngagement == engagement.TypeOfEngagement).FirstOrDefault();
			if (currentEngagement != null)
			{
				currentEngagement.CombatRatio = engagement.CombatRatio;
				currentEngagement.EndTime = engagement.EndTime;
				currentEngagement.TimestampCycle = GameGlobal.GameCycle;
			}
			else
			{
				Group group = (engagement.Response1 != null && engagement.Response1.Grp != null) ? engagement.Response1.Grp : groupList[0];
				group.AIEngagements.Add(engagement);
			}
		}
		
		for (int i = 0; i < groupList.Count; i++)
		{
			Group group = groupList[i];
			// Walks backwards so that RemoveAt does not shift entries not yet checked.
			for (int j = group.AIEngagements.Count - 1; j >= 0; j--)
			{
				if (group.AIEngagements[j].TimestampCycle != GameGlobal.GameCycle)
				{
					group.AIEngagements.RemoveAt(j);
				}
			}
		}
	}

	/// <summary>
	/// Tries swaps between every pair of engagements for every slot pairing (1-1, 1-2, 2-1, 2-2),
	/// then lets free stacks replace assigned ones in slot 1 and then slot 2.
	/// </summary>
	private static void OptimizeEngagements(StackList freeStacks, bool isAxis, List<AIEngagement> engagementList)
	{
		OptimizeEngagements_Responses(engagementList, isAxis, 1, 1);
		OptimizeEngagements_Responses(engagementList, isAxis, 1, 2);
		OptimizeEngagements_Responses(engagementList, isAxis, 2, 1);
		OptimizeEngagements_Responses(engagementList, isAxis, 2, 2);
		OptimizeEngagements_FreeStacks(freeStacks, isAxis, engagementList, 1);
		OptimizeEngagements_FreeStacks(freeStacks, isAxis, engagementList, 2);
	}
	
	/// <summary>
	/// For each pair of same-type engagements, compares the summed distance from each stack to its
	/// own hex with the summed distance after swapping. Example: stackX 3 from hexX and 1 from
	/// hexY, stackY 4 from hexY and 2 from hexX, gives 7 against 3. The swap goes ahead if both new
	/// combat ratios are at least 0.5 and no fewer stacks end up near their HQ.
	/// </summary>
	private static void OptimizeEngagements_Responses(List<AIEngagement> engagementList, bool isAxis, int indexX, int indexY)
	{
		for (int i = 0; i < engagementList.Count - 1; i++)
		{
			AIEngagement engagementX = engagementList[i];
			Stack stackX = engagementX.GetResponse(indexX);
			HexCoordinates hexX = engagementX.GetHex(indexX);
			for (int j = i + 1; j < engagementList.Count; j++)
			{
				if (j == i) continue;
				AIEngagement engagementY = engagementList[j];
				if (engagementX.TypeOfEngagement != engagementY.TypeOfEngagement) continue;
				Stack stackY = engagementY.GetResponse(indexY);
				HexCoordinates hexY = engagementY.GetHex(indexY);
				
				bool needsBC = 	AIData.HasBC(!isAxis, AIData.GetAreaForHex(hexX)) || 
								AIData.HasBC(!isAxis, AIData.GetAreaForHex(hexY));
				
				// An empty slot counts as 1000. When one stack is missing, the test comes down to
				// whether the other stack is nearer the other hex.
				int distanceX = (stackX != null) ? (int)Util.HexOffsetDistance(stackX.HexCoord, hexX) : 1000;
				int distanceY = (stackY != null) ? (int)Util.HexOffsetDistance(stackY.HexCoord, hexY) : 1000;
				int engagementTotal = distanceX + distanceY;
				
				// A stack already on its hex stays put when the area has an opposing BC or the
				// stack is near its HQ.
				if (distanceX == 0)
				{
					if (needsBC) continue;
					if (HQManager.IsNearHQ(stackX)) continue;
				}
				if (distanceY == 0)
				{
					if (needsBC) continue;
					if (HQManager.IsNearHQ(stackY)) continue;
				}
				
				bool swap = false;
				int swapDistanceX = (stackX != null) ? (int)Util.HexOffsetDistance(stackX.HexCoord, hexY) : 1000;		// swap distance
				int swapDistanceY = (stackY != null) ? (int)Util.HexOffsetDistance(stackY.HexCoord, hexX) : 1000;
				int swapEngagementTotal = swapDistanceX + swapDistanceY;
				// A swap is forced when it puts a stack exactly on the other hex and either the
				// area has an opposing BC or the stack would be near its HQ there.
				if (swapDistanceX == 0 && (needsBC || HQManager.IsNearHQ(stackX, hexY)) ||
					swapDistanceY == 0 && (needsBC || HQManager.IsNearHQ(stackY, hexX)))
				{
					swap = true;
				}

				// Counts how many of the two stacks are near their HQ now, compared with how many
				// would be after the swap. An increase alone justifies a swap when no BC is
				// involved.
				int oldValueX = (stackX != null && stackX.IsNearHQ) ? 1 : 0;
				int oldValueY = (stackY != null && stackY.IsNearHQ) ? 1 : 0;
				int oldValue = oldValueX + oldValueY;
				
				int newValueX = (stackX != null && HQManager.IsNearHQ(stackX, hexY)) ? 1 : 0;
				int newValueY = (stackY != null && HQManager.IsNearHQ(stackY, hexX)) ? 1 : 0;
				int newValue = newValueX + newValueY;
				
				if (swap || swapEngagementTotal < engagementTotal || (!needsBC && (newValue > oldValue)))
				{
					if (!swap)
					{
						// Each ratio rates the incoming stack against that engagement's enemy,
						// with the engagement's current Response2 as partner.
						float combatRatioX = CombatManager.GetCombatRatio(engagementX.Enemy, stackY, engagementX.Response2);
						float combatRatioY = CombatManager.GetCombatRatio(engagementY.Enemy, stackX, engagementY.Response2);
						if (swapEngagementTotal < engagementTotal && combatRatioX >= 0.5f && combatRatioY >= 0.5f && newValue >= oldValue)
						{
							swap = true;
						}
						else if (!needsBC && (newValue > oldValue))
						{
							swap = true;
						}
					}
					
					if (swap)
					{
						// stackX and stackY are read again after the swap so that the remaining j
						// iterations compare against the stack now holding slot X.
						Stack temp = stackX;
						engagementX.UpdateResponse(stackY, indexX);
						engagementY.UpdateResponse(temp, indexY);
						stackX = engagementX.GetResponse(indexX);
						stackY = engagementY.GetResponse(indexY);
					}
				}
			}
		}
	}

	/// <summary>
	/// Lets a free stack replace an assigned one when it is closer, has a combat ratio of at least
	/// 1.0 and is not worse for HQ proximity, or when it improves HQ proximity with no BC involved.
	/// The displaced stack goes to the end of the free pool.
	/// </summary>
	private static void OptimizeEngagements_FreeStacks(StackList freeStackList, bool isAxis, List<AIEngagement> engagementList, int indexX)
	{
		for (int i = 0; i < engagementList.Count - 1; i++)
		{
			AIEngagement engagement = engagementList[i];
			Stack stack = engagement.GetResponse(indexX);
			HexCoordinates hex = engagement.GetHex(indexX);
			if (stack == null)
			{
				continue;
			}
			
			for (int j = 0; j < freeStackList.Count; j++)
			{
				Stack freeStack = freeStackList[j];
				
				bool needsBC = 	AIData.HasBC(!isAxis, AIData.GetAreaForHex(hex)) || 
								AIData.HasBC(!isAxis, freeStack.CurrentArea);
				
				int distance = (int)Util.HexOffsetDistance(stack.HexCoord, hex);
				if (distance == 0)
				{
					if (needsBC) continue;
					if (HQManager.IsNearHQ(stack)) continue;
				}
				
				bool swap = false;
				int freeDistance = (int)Util.HexOffsetDistance(freeStack.HexCoord, hex);
				if (freeDistance == 0)
				{
					if (needsBC || HQManager.IsNearHQ(freeStack, hex))
					{
						swap = true;
					}
				}

				int oldValue = (stack != null && stack.IsNearHQ) ? 1 : 0;
				int newValue = (freeStack != null && HQManager.IsNearHQ(freeStack, hex)) ? 1 : 0;
				if (swap || freeDistance < distance || (!needsBC && (newValue > oldValue)))
				{
					if (!swap)
					{
						float freeCombatRatio = CombatManager.GetCombatRatio(engagement.Enemy, freeStack, engagement.Response2);
						if (freeDistance < distance && freeCombatRatio >= 1.0f && newValue >= oldValue)
						{
							swap = true;
						}
						else if (!needsBC && (newValue > oldValue))
						{
							swap = true;
						}
					}
					
					if (swap)
					{
						Stack temp = stack;
						engagement.UpdateResponse(freeStack, indexX);
						freeStackList.Remove(freeStack);
						freeStackList.Add(temp);
						stack = engagement.GetResponse(indexX);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Searches the groups in order and returns the first stored engagement for this hex, type and
	/// slot whose responder is still free and belongs to that same group.
	/// </summary>
	private static AIEngagement GetPreferredHexEngagement(GroupList groupList, HexCoordinates hex, AIEngagementType typeOfEngagement, StackList freeStacks, int responseIndex)
	{
		foreach (Group group in groupList)
		{
			AIEngagement engagement = group.AIEngagements.FindEngagementByHexType(hex, typeOfEngagement, responseIndex, null, out Stack enemy);
			if (engagement != null && responseIndex == 1 && engagement.Response1 != null && freeStacks.Contains(engagement.Response1) && engagement.Response1.Grp != null && engagement.Response1.Grp == group)
			{
				return engagement;
			}
			if (engagement != null && responseIndex == 2 && engagement.Response2 != null && freeStacks.Contains(engagement.Response2) && engagement.Response2.Grp != null && engagement.Response2.Grp == group)
			{
				return engagement;
			}
		}
		return null;
	}

	/// <summary>
	/// The same search as GetPreferredHexEngagement, but matched by enemy stack rather than by hex
	/// and type.
	/// </summary>
	private static AIEngagement GetPreferredEnemyEngagement(GroupList groupList, Stack enemy, StackList freeStacks, int responseIndex)
	{
		foreach (Group group in groupList)
		{
			AIEngagement engagement = group.AIEngagements.FindEngagementByEnemy(enemy);
			if (engagement != null && responseIndex == 1 && engagement.Response1 != null && freeStacks.Contains(engagement.Response1) && engagement.Response1.Grp != null && engagement.Response1.Grp == group)
			{
				return engagement;
			}
			if (engagement != null && responseIndex == 2 && engagement.Response2 != null && freeStacks.Contains(engagement.Response2) && engagement.Response2.Grp != null && engagement.Response2.Grp == group)
			{
				return engagement;
			}
		}
		return null;
	}

	/// <summary>
	/// For each group, tries the five directions around the enemy's hex, first limited to the
	/// group's current areas, then without that limit. Empty hexes are always required. It returns
	/// the first hit, or null when no group finds one.
	/// </summary>
	private static HexCoordinates? GetEnemyResponseHex(GroupList groupList, List<AIEngagement> engagementList, AIEngagement engagement, int direction, List<AIArea> areaOnlyList)
	{
		foreach (Group group in groupList)
		{
			for (int i = 0; i < _responseDirections.Count; i++)
			{
				HexCoordinates? responseHex = Util.GetAdjacentHex(engagement.Enemy.HexCoord, direction + _responseDirections[i], group.IsAxis);
				if (HexAvailable(group.IsAxis, group, engagementList, responseHex, true, true, areaOnlyList))
				{
					return responseHex;
				}
			}

			for (int i = 0; i < _responseDirections.Count; i++)
			{
				HexCoordinates? responseHex = Util.GetAdjacentHex(engagement.Enemy.HexCoord, direction + _responseDirections[i], group.IsAxis);
				if (HexAvailable(group.IsAxis, group, engagementList, responseHex, false, true, areaOnlyList))
				{
					return responseHex;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Tries each direction around the enemy. At the first available hex, it takes the closest free
	/// stack that meets minCombatRatio against the enemy. The stack may then keep its own hex
	/// through CheckResponseHex. If no stack qualifies for one hex, the next direction is tried.
	/// </summary>
	private static bool UpdateEnemyClosestResponse1(GroupList groupList, List<AIEngagement> engagementList, AIEngagement engagement, StackList stackList, int direction, float minCombatRatio, bool currentAreaOnly, List<AIArea> areaOnlyList, int tempProfilerTag)
	{
		for (int i = 0; i < _responseDirections.Count; i++)
		{
			HexCoordinates? responseHex = Util.GetAdjacentHex(engagement.Enemy.HexCoord, direction + _responseDirections[i], groupList[0].IsAxis);
			if (HexAvailable(groupList[0].IsAxis, groupList[0], engagementList, responseHex, currentAreaOnly, true, areaOnlyList))
			{
				Stack stack = stackList.PopClosestStack(responseHex.Value, null, null, engagement.Enemy, minCombatRatio, false, true);
				if (stack != null)
				{
					responseHex = CheckResponseHex(responseHex, stack, engagement.Enemy, engagementList, areaOnlyList);
					engagement.UpdateResponse1(stack, responseHex.Value);
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// The same as UpdateEnemyClosestResponse1, but it fills the second responder slot.
	/// </summary>
	private static bool UpdateEnemyClosestResponse2(GroupList groupList, List<AIEngagement> engagementList, AIEngagement engagement, StackList stackList, int direction, float minCombatRatio, bool currentAreaOnly, List<AIArea> areaOnlyList, int tempProfilerTag)
	{
		for (int i = 0; i < _responseDirections.Count; i++)
		{
			HexCoordinates? responseHex = Util.GetAdjacentHex(engagement.Enemy.HexCoord, direction + _responseDirections[i], groupList[0].IsAxis);
			if (HexAvailable(groupList[0].IsAxis, groupList[0], engagementList, responseHex, currentAreaOnly, true, areaOnlyList))
			{
				Stack stack = stackList.PopClosestStack(responseHex.Value, null, null, engagement.Enemy, minCombatRatio, false, true);
				if (stack != null)
				{
					responseHex = CheckResponseHex(responseHex, stack, engagement.Enemy, engagementList, areaOnlyList);
					engagement.UpdateResponse2(stack, responseHex.Value);
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Applies a chain of filters: the hex must not be null; be empty, except for ignoreStack; be
	/// inside the group's current areas when asked; be passable; be inside areaOnlyList; and not be
	/// claimed by any engagement. For the side not on the offensive, it must also not be a
	/// minefield or lie past one on the path from the group centroid. Once a test fails, the later
	/// ones are skipped, so hex.Value is never read on null.
	/// </summary>
	private static bool HexAvailable(bool isAxis, Group group, List<AIEngagement> engagementList, HexCoordinates? hex, bool currentAreaOnly, bool emptyHexOnly, List<AIArea> areaOnlyList, Stack ignoreStack = null)
	{
		bool isMatch = true;
		if (isMatch && hex == null)
		{
			isMatch = false;
		}
		if (isMatch && emptyHexOnly && !GameGlobal.IsHexEmpty(hex.Value, ignoreStack, true))
		{
			isMatch = false;
		}
		if (isMatch && currentAreaOnly && group != null && !AIOpsManager.InCurrentArea(group, hex.Value))
		{
			isMatch = false;
		}
		if (isMatch && !Util.IsPassable(isAxis, hex.Value))
		{
			isMatch = false;
		}
		if (isMatch && areaOnlyList != null && !IsInArea(hex.Value, areaOnlyList))
		{
			isMatch = false;
		}
		if (isMatch && engagementList.ContainsHex(hex.Value))
		{
			isMatch = false;
		}
		if (isMatch && isAxis != ScenarioData.AxisOffensive)
		{
			if (MapManager.IsMinefield(hex.Value) || ((group != null) && Util.PathIntersectsMinefield(group.CentroidHex, hex.Value)))
			{
				isMatch = false;
			}
		}
		return isMatch;
	}
	
	/// <summary>
	/// Keeps the stack with the highest combat ratio against the enemy. A ratio must be above 0 to
	/// count, so when none is positive it returns null with bestCombatRatio set to 0.
	/// </summary>
	private static Stack GetBestCombatRatio(StackList stackList, Stack enemy, out float bestCombatRatio)
	{
		bestCombatRatio = 0.0f;
		Stack bestStack = null;
		foreach (Stack stack in stackList)
		{
			float combatRatio = CombatManager.GetCombatRatio(enemy, stack, null);
			if (combatRatio > bestCombatRatio)
			{
				bestCombatRatio = combatRatio;
				bestStack = stack;
			}
		}
		return bestStack;
	}

	/// <summary>
	/// Clearing slot 1 when slot 2 is empty leaves the engagement with no responder, and it may
	/// also be dropped from the group's stored list. When slot 2 is filled, its stack, hex and
	/// preferred flag move up to slot 1 and slot 2 is cleared, so slot 1 stays filled while any
	/// responder remains.
	/// </summary>
	private static void RemoveResponse(AIEngagement engagement, int position, bool deleteNullResponses)
	{
		if (position == 1 && engagement.Response2 == null)
		{
			// The group is read before the slot is cleared, because Response1 is null afterwards.
			Group group = engagement.Response1.Grp;
			engagement.UpdateResponse1(null, GameGlobal.NullHex);
			if (deleteNullResponses && group != null)
			{
				group.AIEngagements.Remove(engagement);
			}
		}
		else if (position == 1 && engagement.Response2 != null)
		{
			engagement.UpdateResponse1(engagement.Response2, engagement.Hex2, engagement.Preferred2);
			engagement.UpdateResponse2(null, GameGlobal.NullHex);
		}
		else if (position == 2)
		{
			engagement.UpdateResponse2(null, GameGlobal.NullHex);
		}
	}
}
