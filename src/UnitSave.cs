/*
 * Captures a unit's full state as a serializable record, rebuilds a unit from it, and answers
 * whether the saved unit is inactive at a given time. The constructor copies plain fields
 * directly, wraps hex locations in HexSave, and copies the parent stack's move path, planned path
 * and progress into the Temp fields. Create reverses this by turning stored hexes back into
 * coordinates before handing everything to Unit.Create. IsInactive reads only the three date
 * strings.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UnitSave
{
	public int UnitId;
	public string UnitName;
	public string UnitNameShort;
	public string ParentName;
	public string RegimentName;
	public string CompanyParent;
	public bool IsAxis;
	public UnitCountry Country;
	public UnitSymbol Symbol;
	/// <summary>
	/// Derived from Symbol on every read rather than stored, so it always matches the saved symbol.
	/// </summary>
	public UnitType TypeOfUnit { get { return Unit.GetUnitType(Symbol); } }
	public ModelType Model;
	public bool IsHard;
	public float StrengthFloat;
	public float StartingStrengthFloat;
	public int AttackFactorSoft;
	public int AttackFactorHard;
	public int DefenceFactor;
	public int MovementFactor;
	public int Firepower;
	public int Range;
	public int ArtilleryStrikeAvailable;
	public float ArtilleryStrikeAvailableInSeconds;
	public int ArtilleryFireRemaining;
	public float ArtilleryFireInSeconds;
	public string ArtilleryTargetName;
	public float Morale;
	public float SurrenderCounter;
	public float SupplyFuel;
	public float SupplyAmmo;
	public float Experience;
	public UnitState State;
	public bool InRout;
	public bool IsDetached;
	public bool Disorganized;
	public float DisorganizedFinish;
	public string ActivationDate;
	public string WithdrawalDate;
	public string ReturnDate;
	public float DailyLosses;
	public float CasualtiesDead;
	public float Casualties1;
	public float Casualties2;
	public float Casualties3;
	public float Casualties4;
	public float Casualties5;
	public float Casualties6;
	public float Casualties7;
	public float EnemiesKilled;
	public bool SupplyBoost;
	public float SupplyRTT;
	public float LastResupply;
	public float NextResupply;
	public float ResupplyETA;
	public HexSave RemovingMinefield;
	public HexSave RemovingBridge;
	public HexSave BuildingBridge;
	public FireModeType FireMode;
	public HexSave Hex;
	/// <summary>
	/// Left null when the unit had no parent stack or the stack had no such path; Create treats
	/// null as an empty path.
	/// </summary>
	public List<HexSave> TempMovePathHex;
	public List<HexSave> TempPlannedPathHex;
	public float TempMoveProgress;

	public UnitSave(Unit unit)
	{
		UnitId = unit.UnitId;
		UnitName = unit.UnitName;
		UnitNameShort = unit.UnitNameShort;
		ParentName = unit.ParentName;
		RegimentName = unit.RegimentName;
		CompanyParent = unit.CompanyParent;
		IsAxis = unit.IsAxis;
		Country = unit.Country;
		Symbol = unit.Symbol;
		Model = unit.Model;
		IsHard = unit.IsHard;
		StrengthFloat = unit.StrengthFloat;
		StartingStrengthFloat = unit.StartingStrengthFloat;
		AttackFactorSoft = unit.AttackFactorSoft;
		AttackFactorHard = unit.AttackFactorHard;
		DefenceFactor = unit.DefenceFactor;
		MovementFactor = unit.MovementFactor;
		Firepower = unit.Firepower;
		Range = unit.Range;
		ArtilleryStrikeAvailable = unit.ArtilleryStrikeAvailable;
		ArtilleryStrikeAvailableInSeconds = unit.ArtilleryStrikeAvailableInSeconds;
		ArtilleryFireRemaining = unit.ArtilleryFireRemaining;
		ArtilleryFireInSeconds = unit.ArtilleryFireInSeconds;
		ArtilleryTargetName = unit.ArtilleryTargetName;
		Morale = unit.Morale;
		SurrenderCounter = unit.SurrenderCounter;
		SupplyFuel = unit.SupplyFuel;
		SupplyAmmo = unit.SupplyAmmo;
		Experience = unit.Experience;
		State = unit.State;
		InRout = unit.InRout;
		IsDetached = unit.IsDetached;
		Disorganized = unit.Disorganized;
		DisorganizedFinish = unit.DisorganizedFinish;
		ActivationDate = unit.ActivationDate;
		WithdrawalDate = unit.WithdrawalDate;
		ReturnDate = unit.ReturnDate;
		DailyLosses = unit.DailyLosses;
		CasualtiesDead = unit.CasualtiesDead;
		Casualties1 = unit.Casualties1;
		Casualties2 = unit.Casualties2;
		Casualties3 = unit.Casualties3;
		Casualties4 = unit.Casualties4;
		Casualties5 = unit.Casualties5;
		Casualties6 = unit.Casualties6;
		Casualties7 = unit.Casualties7;
		EnemiesKilled = unit.EnemiesKilled;
		SupplyBoost = unit.SupplyBoost;
		SupplyRTT = unit.SupplyRTT;
		LastResupply = unit.LastResupply;
		NextResupply = unit.NextResupply;
		ResupplyETA = unit.ResupplyETA;
		// Each hex-valued field is stored as a HexSave so that Create can pass its column and row
		// separately.
		RemovingMinefield = new HexSave(unit.RemovingMinefield);
		RemovingBridge = new HexSave(unit.RemovingBridge);
		BuildingBridge = new HexSave(unit.BuildingBridge);
		FireMode = unit.FireMode;
		Hex = new HexSave(unit.Hex);
		// Paths live on the parent stack, so every unit in a stack saves its own copy of the same
		// path. Each null check keeps a missing stack or path from throwing.
		if (unit.ParentStack != null && unit.ParentStack.MovePathHex != null)
		{
			TempMovePathHex = new List<HexSave>();
			foreach (HexMap.HexCoordinates p in unit.ParentStack.MovePathHex)
			{
				TempMovePathHex.Add(new HexSave(p));
			}
		}
		if (unit.ParentStack != null && unit.ParentStack.PlannedPathHex != null)
		{
			TempPlannedPathHex = new List<HexSave>();
			foreach (HexMap.HexCoordinates p in unit.ParentStack.PlannedPathHex)
			{
				TempPlannedPathHex.Add(new HexSave(p));
			}
		}
		// Progress is saved only when there is a parent stack; otherwise it keeps its default of
		// 0.
		if (unit.ParentStack != null)
		{
			TempMoveProgress = unit.ParentStack.MoveProgress;
		}
	}

	public Unit Create()
	{
		// Null Temp lists become empty lists, so Unit.Create always receives non-null path lists,
		// even for units saved without a parent stack.
		List<HexMap.HexCoordinates> movePathHex = new List<HexMap.HexCoordinates>();
		if (TempMovePathHex != null) { foreach (HexSave p in TempMovePathHex) { movePathHex.Add(p.Hex()); } }
		List<HexMap.HexCoordinates> plannedPathHex = new List<HexMap.HexCoordinates>();
		if (TempPlannedPathHex != null) { foreach (HexSave p in TempPlannedPathHex) { plannedPathHex.Add(p.Hex()); } }

		// Arguments are positional and must follow Unit.Create's parameter order. The four HexSave
		// fields must be non-null here, which is how the constructor leaves them.
		return Unit.Create(UnitId, UnitName, UnitNameShort, ParentName, RegimentName, CompanyParent, IsAxis, Country, Symbol, Model, IsHard,
						   StrengthFloat, StartingStrengthFloat,
						   AttackFactorSoft, AttackFactorHard, DefenceFactor, MovementFactor, Firepower, Range,
						   ArtilleryStrikeAvailable, ArtilleryStrikeAvailableInSeconds, ArtilleryFireRemaining, ArtilleryFireInSeconds, ArtilleryTargetName,
						   Morale, SurrenderCounter, SupplyFuel, SupplyAmmo, Experience, State, InRout, IsDetached, Disorganized, DisorganizedFinish,
						   ActivationDate, WithdrawalDate, ReturnDate,
						   DailyLosses, CasualtiesDead, Casualties1, Casualties2, Casualties3, Casualties4, Casualties5, Casualties6, Casualties7, EnemiesKilled,
						   SupplyBoost, SupplyRTT, LastResupply, NextResupply, ResupplyETA,
						   RemovingMinefield.Col, RemovingMinefield.Row, RemovingBridge.Col, RemovingBridge.Row, BuildingBridge.Col, BuildingBridge.Row, FireMode,
						   Hex.Col, Hex.Row,
						   movePathHex, plannedPathHex, TempMoveProgress);
	}

	/// <summary>
	/// Returns true when the unit is not active at dateTime, checking the dates in priority order.
	/// A return date that has passed reactivates the unit. Otherwise a passed withdrawal date
	/// deactivates it. Otherwise the unit is active once its activation date has passed, or if it
	/// has none. For example, with activation and withdrawal both before dateTime and return after
	/// it, the withdrawal branch applies and the result is true.
	/// </summary>
	public bool IsInactive(DateTime dateTime)
	{
		bool isActive;
		// Null and empty strings count as no date. DateTime.Parse throws FormatException on any
		// other text it cannot read, and its parsing follows the current culture.
		if (ReturnDate != null && ReturnDate != "" && DateTime.Parse(ReturnDate) <= dateTime)
		{
			isActive = true;
		} else if (WithdrawalDate != null && WithdrawalDate != "" && DateTime.Parse(WithdrawalDate) <= dateTime)
		{
			isActive = false;
		} else if (ActivationDate == null || ActivationDate == "" || DateTime.Parse(ActivationDate) <= dateTime)
		{
			isActive = true;
		} else
		{
			isActive = false;
		}
		return !isActive;
	}
}
