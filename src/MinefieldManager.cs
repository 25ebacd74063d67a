/*
 * Runs minefield clearing. StartRemoval assigns a stack's first unit to an adjacent minefield and
 * spends one of the side's removal allowances. StopRemoval and NullRemovingMinefield release
 * assignments. DoCycle wears each assigned minefield's StatePercent down and destroys it at zero.
 * EndDay runs a full day of clearing and restores the daily allowances. In multiplayer, non-host
 * clients send start and stop requests to the host instead of changing state themselves.
 */
using UnityEngine;
using HexMap;
using System.Collections.Generic;

public static class MinefieldManager
{
	/// <summary>
	/// StatePercent falls by gameTimeDelta times this rate; EndDay's delta of 86,400 removes 600 in
	/// one pass.
	/// </summary>
	public static float RemovalRate = 0.0069444445f;

	/// <summary>
	/// Sentinel meaning a unit is not clearing any minefield.
	/// </summary>
	public static HexCoordinates NullMinefield = GameGlobal.NullHex;

	public static void Initialize()
	{
	}

	/// <summary>
	/// The checks run in order: the side needs an allowance left, the stack must be adjacent to the
	/// hex, a non-host forwards the request, and the hex must hold a minefield.
	/// </summary>
	public static void StartRemoval(Stack stack, HexCoordinates hex)
	{
		if (ScenarioData.CurrentMineRemovals(stack.IsAxis) == 0)
			return;

		if (!Util.IsHexAdjacent(stack.HexCoord, hex, true))
			return;

		if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
		{
			NetworkMessage.Send_MinefieldStartRemoval(GameGlobal.Multiplayer_OpponentID, stack, hex);
			return;
		}

		Minefield minefield = ScenarioData.Minefields.InHex(hex);
		if (minefield == null)
			return;

		// Remove previous
		foreach (Unit unit in stack.Units)
		{
			NullRemovingMinefield(unit);
		}

		// The stack's old assignments are released first. If another active unit is already
		// clearing this minefield, the call returns without spending an allowance.
		foreach (Unit unit in ScenarioData.UnitsActive)
		{
			if (unit.RemovingMinefield.Equals(minefield.Hex))
				return;
		}

		// Set new
		stack.Units[0].RemovingMinefield = minefield.Hex;
		stack.Units[0].MinefieldGameTime = GameGlobal.GameTimeElapsed;
		minefield.IsRemoving = true;

		ScenarioData.UpdateCurrentMineRemovals(-1, stack.IsAxis);
	}

	public static void StopRemoval(Stack stack)
	{
		if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
		{
			NetworkMessage.Send_MinefieldStopRemoval(GameGlobal.Multiplayer_OpponentID, stack);
			return;
		}

		// Remove previous
		foreach (Unit unit in stack.Units)
		{
			NullRemovingMinefield(unit);
		}
	}

	/// <summary>
	/// Clears IsRemoving on the old minefield. The allowance is refunded only when the assignment
	/// is cancelled at the same GameTimeElapsed it was made, so a start followed by a stop in one
	/// tick costs nothing.
	/// </summary>
	private static void NullRemovingMinefield(Unit unit)
	{
		Minefield oldMinefield = ScenarioData.Minefields.InHex(unit.RemovingMinefield);
		if (oldMinefield != null)
			oldMinefield.IsRemoving = false;

		if (!unit.RemovingMinefield.Equals(NullMinefield))
		{
			unit.RemovingMinefield = NullMinefield;

			if (unit.MinefieldGameTime == GameGlobal.GameTimeElapsed)
				ScenarioData.UpdateCurrentMineRemovals(1, unit.IsAxis);
		}
	}

	public static void DoCycle(float gameTimeDelta)
	{
		foreach (Unit unit in ScenarioData.UnitsActive)
		{
			if (!unit.RemovingMinefield.Equals(NullMinefield))
			{
				Minefield minefield = ScenarioData.Minefields.InHex(unit.RemovingMinefield);
				// An assignment is dropped when its minefield no longer exists, the unit is
				// routed, or the unit is no longer adjacent.
				if (minefield == null || unit.InRout || !Util.IsHexAdjacent(unit.Hex, minefield.Hex, true))
				{
					NullRemovingMinefield(unit);
					continue;
				}

				minefield.StatePercent -= gameTimeDelta * RemovalRate;

				if (minefield.StatePercent <= 0f)
				{
					// A clearing by the other side is announced through a multiplayer notification
					// message; the player's own side gets the notification panel entry directly.
					if (unit.IsAxis != ScenarioData.IsPlayerAxis)
						GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AddNotification, 0, JsonUtility.ToJson(new Data_AddNotification(NotificationType.MinefieldCleared, null, true, "MINEFIELD CLEARED", minefield.Hex)));
					else
						PanelNotification.AddNotification(NotificationType.MinefieldCleared, null, true, "MINEFIELD CLEARED", minefield.Hex);

					minefield.StatePercent = 0f;

					// Fake Input to be processed in GameManager
					GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_MinefieldDelete, minefield.MinefieldId, "true");

					Minefield.DestroyMinefield(minefield, true);
					unit.RemovingMinefield = NullMinefield;

					// AI minefield links are updated only in single-player games.
					if (!ScenarioData.IsMultiplayer())
						AIData.UpdateMinefieldLinks(minefield.Hex);
				}
			}
		}
	}

	public static void EndDay()
	{
		// One day's worth of clearing runs before the allowances reset, so assigned minefields
		// finish wearing down first.
		DoCycle(24f * 60f * 60f);

		ScenarioData.CurrentMineRemovalsAX = ScenarioData.DailyMineRemovalsAX;
		ScenarioData.CurrentMineRemovalsAL = ScenarioData.DailyMineRemovalsAL;
	}
}
