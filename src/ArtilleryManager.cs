/*
 * Runs artillery strikes: a strike fires a fixed number of volleys spaced in time, and each volley
 * builds explosion data for every defender and spends a share of the firing unit's morale and
 * ammo. ExecuteStrike checks CanExecuteStrike and records the target by the name of its first
 * unit. DoCycle counts down the gap between volleys and calls ExecuteFire, which looks the target
 * stack up again each time. EndDay refills daily strikes and clears any firing state.
 * GetArtyCombatData and GetArtyCombatShift write into the same static tooltip builders, so the
 * shift must be computed inside the data call, between its firepower lines and its DIFF total.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public static class ArtilleryManager
{
    /// <summary>
    /// Strikes per unit per day; EndDay sets ArtilleryStrikeAvailable back to this value.
    /// </summary>
    private static int DailyStrikes = 3;
    /// <summary>
    /// Reload delay in game seconds (3600 = one hour), set when a strike starts but only counted
    /// down by DoCycle while the unit is not firing.
    /// </summary>
    public static int ReloadSeconds = 3600;
    /// <summary>
    /// Ammo cost of a whole strike, spent in equal parts per volley: 1 / 10 = 0.1 ammo per volley
    /// with the defaults.
    /// </summary>
    public static float StrikeAmmoExpenditure = 1f;
    /// <summary>
    /// Morale cost of a whole strike, split like ammo (20 / 10 = 2 per volley); CanExecuteStrike
    /// also requires morale above this value.
    /// </summary>
    public static float StrikeMoraleLoss = 20f;
    /// <summary>
    /// Volleys per strike; it also divides each explosion's loss in GetArtyExplosionList.
    /// </summary>
    public static int FiresPerStrike = 10;
    /// <summary>
    /// Game seconds between volleys: 5 * 60 = 300.
    /// </summary>
    public static float FireSeconds = 5 * 60;

    /// <summary>
    /// Scratch builders shared by all calls; GetArtyCombatData clears them on entry and copies
    /// their text out before returning.
    /// </summary>
    private static StringBuilder _tooltipBuilderDiff = new StringBuilder();
    private static StringBuilder _tooltipBuilderEff = new StringBuilder();

    public static void Initialize()
    {
    }

    //Called after dawn so that strikes are not available until the day after they are researched
    public static void EndDay()
    {
        // Every active artillery unit is reset, which cancels a strike still in progress directly
        // instead of going through EndStrike.
        foreach (Unit unit in ScenarioData.UnitsActive)
        {
            if (unit.TypeOfUnit == UnitType.Artillery)
            {
                unit.ArtilleryStrikeAvailable = DailyStrikes;
                unit.ArtilleryStrikeAvailableInSeconds = 0;
                unit.ArtilleryFireRemaining = 0;
                unit.ArtilleryFireInSeconds = 0;
                unit.ArtilleryTargetName = null;

                // Per-model animation state is cleared so no queued explosions carry into the new
                // day.
                foreach (UnitModel model in unit.ModelList)
                {
                    model.NextFireTime = 0;
                    model.ArtilleryExplosionList = null;
                    model.ArtilleryMultiplayerTrigger = false;
                }
            }
        }
    }

    public static void DoCycle(float gameTimeDelta)
    {
        foreach (Unit unit in ScenarioData.UnitsActive)
        {
            // Disorganization is cleared here for every active unit, not only artillery, once its
            // finish time has passed.
            if (unit.DisorganizedFinish <= GameGlobal.GameTimeElapsed)
            {
                unit.Disorganized = false;
                unit.DisorganizedFinish = 0;
            }

            if (unit.TypeOfUnit == UnitType.Artillery)
            {
                // Idle units count down their reload, clamped at 0 so IsStrikeAvailable's "> 0"
                // test releases them.
                if (unit.ArtilleryTargetName == null)
                {
                    if (unit.ArtilleryStrikeAvailableInSeconds > 0)
                    {
                        unit.ArtilleryStrikeAvailableInSeconds -= gameTimeDelta;
                    }

                    if (unit.ArtilleryStrikeAvailableInSeconds < 0)
                    {
                        unit.ArtilleryStrikeAvailableInSeconds = 0;
                    }
                }
                else if (unit.ArtilleryTargetName != null && !unit.ParentStack.InCombat)
                {
                    unit.ArtilleryFireInSeconds -= gameTimeDelta;
                    if (unit.ArtilleryFireInSeconds <= 0)
                    {
                        // ArtilleryFireInSeconds starts at 0, so the first volley fires on the
                        // first cycle after ExecuteStrike.
                        ExecuteFire(unit);

                        // If ExecuteFire ended the strike because the target vanished, this drops
                        // the count to -1 and the EndStrike call below does nothing, because the
                        // unit is no longer firing.
                        unit.ArtilleryFireRemaining--;
                        if (unit.ArtilleryFireRemaining > 0)
                            unit.ArtilleryFireInSeconds = FireSeconds;
                        else
                            EndStrike(unit);
                    }
                }
            }
        }
    }

    //Strike
    //-------------------------------------------------

    public static bool CanExecuteStrike(Unit artilleryUnit)
    {
        // The "<=" tests need strictly more than a full strike's cost: morale 20 against
        // StrikeMoraleLoss 20 fails, as does ammo 1 against StrikeAmmoExpenditure 1.
        if (artilleryUnit.ArtilleryStrikeAvailable == 0 || artilleryUnit.ArtilleryStrikeAvailableInSeconds > 0 ||
            artilleryUnit.Morale <= StrikeMoraleLoss || artilleryUnit.SupplyAmmo <= StrikeAmmoExpenditure ||
            artilleryUnit.ParentStack.IsMoving || artilleryUnit.ParentStack.InCombat ||
            artilleryUnit.InRout)
        {
            return false;
        }

        return true;
    }

    //Starts artillery strike action
    public static void ExecuteStrike(Unit artilleryUnit, Stack target)
    {
        // A multiplayer client only sends the request; the host runs the rest of this method.
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_ArtilleryExecuteStrike(GameGlobal.Multiplayer_OpponentID, artilleryUnit, target);
            return;
        }

        // The host checks the conditions again, whichever side asked.
        if (!CanExecuteStrike(artilleryUnit))
            return;

        if (target.Units.Count == 0)
            return;

        artilleryUnit.ArtilleryFireRemaining = FiresPerStrike;
        artilleryUnit.ArtilleryFireInSeconds = 0;
        // Only the first unit's name is kept; ExecuteFire finds that unit's current stack on each
        // volley, so the strike follows it.
        artilleryUnit.ArtilleryTargetName = target.Units[0].UnitName;

        // The strike and its reload are charged at the start, not per volley.
        artilleryUnit.ArtilleryStrikeAvailable--;
        artilleryUnit.ArtilleryStrikeAvailableInSeconds = ReloadSeconds;

        // This timestamp lets EndStrike give the strike back if it ends in the same cycle it
        // began.
        artilleryUnit.ArtilleryGameTime = GameGlobal.GameTimeElapsed;
    }

    private static void ExecuteFire(Unit artilleryUnit)
    {
        Stack targetStack = ScenarioData.GetUnitStack(artilleryUnit.ArtilleryTargetName);
        // A target unit that can no longer be found ends the strike without firing.
        if (targetStack == null) //Target stack no longer exists
        {
            EndStrike(artilleryUnit);
            return;
        }

        // One explosion list per volley, with one explosion per model, and every model shares the
        // same list.
        List<ExplosionData> explosionDataList = GetArtyExplosionList(artilleryUnit.ParentStack, artilleryUnit, targetStack, artilleryUnit.ModelList.Count);

        //Activate model animation
        float nextFireTime = 0.25f;
        // Only the first model is flagged as opening the volley.
        bool first = true;
        // Models fire in sequence: the first at 0.25, each later one 0.5 to 1.5 after the
        // previous, e.g. 0.25, 1.1, 2.4.
        for (int i = 0; i < artilleryUnit.ModelList.Count; i++)
        {
            // Each model's fire is also queued as a multiplayer cycle message, keyed by unit id
            // and model index.
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_UnitModelFire, artilleryUnit.UnitId, i.ToString());

            UnitModel model = artilleryUnit.ModelList[i];
            model.NextFireTime = nextFireTime;
            model.ArtilleryExplosionList = explosionDataList;
            model.ArtilleryStrikeFirst = first;
            nextFireTime += UnityEngine.Random.Range(0.5f, 1.5f);
            first = false;
        }

        //Morale and supply loss
        CombatManager.LoseMorale(artilleryUnit, artilleryUnit.ParentStack, StrikeMoraleLoss / FiresPerStrike, false, false);
        // Each volley spends its tenth of the strike's ammo; the clamp keeps ammo from going
        // negative.
        artilleryUnit.SupplyAmmo -= StrikeAmmoExpenditure / FiresPerStrike;
        if (artilleryUnit.SupplyAmmo < 0)
            artilleryUnit.SupplyAmmo = 0;
    }

    public static void EndStrike(Unit artilleryUnit)
    {
        // Calls on a unit that is not firing return at once, so repeated calls do nothing.
        if (!IsArtilleryFiring(artilleryUnit))
            return;

        // A client asks the host to end the strike and changes nothing locally.
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
        {
            NetworkMessage.Send_ArtilleryEndStrike(GameGlobal.Multiplayer_OpponentID, artilleryUnit);
            return;
        }

        // Clearing ArtilleryTargetName is what marks the unit as no longer firing.
        artilleryUnit.ArtilleryFireRemaining = 0;
        artilleryUnit.ArtilleryFireInSeconds = 0;
        artilleryUnit.ArtilleryTargetName = null;

        //Backtrack reload time if strike was called this cycle
        if (artilleryUnit.ArtilleryGameTime == GameGlobal.GameTimeElapsed)
        {
            // Ending in the same cycle as ExecuteStrike returns the strike and clears the reload.
            artilleryUnit.ArtilleryStrikeAvailable++;
            artilleryUnit.ArtilleryStrikeAvailableInSeconds = 0;
        }
    }

    public static bool IsArtilleryFiring(Unit artilleryUnit)
    {
        // The target name doubles as the firing flag; there is no separate boolean.
        return artilleryUnit.ArtilleryTargetName != null;
    }

    //Manage artillery units available to strike
    //------------

    public static Unit NextArtilleryUnit(Stack stack, bool availableOnly, Unit fromUnit)
    {
        // The search goes round the stack in a circle starting after fromUnit, so repeated calls
        // step through its artillery units in turn.
        int index = stack.Units.IndexOf(fromUnit);

        //Search following units
        for (int i = index + 1; i < stack.Units.Count; i++)
        {
            Unit unit = stack.Units[i];
            // With availableOnly false, any artillery unit matches, whatever its state.
            if (unit.TypeOfUnit == UnitType.Artillery && (!availableOnly || IsStrikeAvailable(unit)))
                return unit;
        }

        //If end of list is reached, then see if fromUnit was found
        if (index == -1) //Search entire list
            return null;

        //Start search from beginning of list
        for (int i = 0; i <= index; i++)
        {
            // The wrapped pass includes fromUnit itself, so it is returned when it is the only
            // match.
            Unit unit = stack.Units[i];
            if (unit.TypeOfUnit == UnitType.Artillery && (!availableOnly || IsStrikeAvailable(unit)))
                return unit;
        }

        return null;
    }
    //------------

    public static bool IsStrikeAvailable(Unit unit)
    {
        // A lighter test than CanExecuteStrike: it ignores morale, movement, combat and rout, and
        // only needs some ammo.
        if (unit.ArtilleryStrikeAvailable <= 0)
            return false;

        if (unit.ArtilleryStrikeAvailableInSeconds > 0)
            return false;

        if (unit.SupplyAmmo <= 0)
            return false;

        return true;
    }
    //------------

    private static List<ExplosionData> GetArtyExplosionList(Stack artilleryStack, Unit artilleryUnit, Stack defenderStack, int explosionCount)
    {
        List<ExplosionData> explosionDataList = new List<ExplosionData>();

        // One luck roll per volley, used for every defender in it.
        int luck = CombatManager.GetRandomLuck(artilleryUnit.IsAxis);

        foreach (Unit defender in defenderStack.Units)
        {
            ExplosionData data;

            data = new ExplosionData();
            data.Data = GetArtyCombatData(artilleryUnit, defender, artilleryStack, defenderStack, luck);
            // Losses are spread over all explosions of the strike: with 4 models and 10 volleys,
            // each explosion carries 1/40 of the computed loss.
            data.Data.Loss /= explosionCount * FiresPerStrike;
            data.Data.MoraleLoss /= explosionCount * FiresPerStrike;

            data.Disorganized = true;
            // Each hit leaves the defender disorganized for 1800 game seconds; DoCycle clears it
            // when that time passes.
            data.DisorganizedFinish = GameGlobal.GameTimeElapsed + 1800; //30 min

            explosionDataList.Add(data);
        }

        return explosionDataList;
    }

    public static CombatData GetArtyCombatData(Unit attacker, Unit defender, Stack attackerStack, Stack defenderStack, int luck = (int)LuckType.Normal)
    {
        CombatData result = new CombatData();

        result.Attacker = attacker;
        result.AttackerStack = attackerStack;
        result.Defender = defender;
        result.DefenderStack = defenderStack;
        result.Luck = luck;

        result.TooltipDiff = "";
        result.TooltipEff = "";

        // The shared builders are cleared before this call and GetArtyCombatShift append to them.
        _tooltipBuilderDiff.Clear();
        _tooltipBuilderEff.Clear();

        //Differential Calculation
        //-------------------------

        int firepower = attacker.FP_Modified;
        _tooltipBuilderDiff.Append("+" + firepower + " : Firepower");
        _tooltipBuilderDiff.Append("\n");

        _tooltipBuilderDiff.Append("-1 : Defence Factor for Artillery Strike");
        _tooltipBuilderDiff.Append("\n");

        // GetArtyCombatShift appends its own lines to the diff tooltip, so it must run after the
        // firepower lines and before the DIFF line.
        int combatShift = GetArtyCombatShift(defender, luck, result);
        // Differential = firepower − 1 + shift, clamped to [-3, 99]; e.g. FP 4, defender is
        // artillery (-3) in a town (-1): 4 − 1 − 4 = -1; FP 2 with a soft defender in a fort (-3)
        // and artillery (-3) gives -5, clamped to -3.
        int combatDifferential = firepower - 1 + combatShift;

        string clampText = "";
        if (combatDifferential < -3)
        {
            combatDifferential = -3;
            clampText = " (clamped)";
        }
        if (combatDifferential > 99)
        {
            combatDifferential = 99;
            clampText = " (clamped)";
        }

        _tooltipBuilderDiff.Append("---------------------------\n");
        _tooltipBuilderDiff.Append("DIFF = " + combatDifferential + clampText);

        //Efficiency Calculation
        //-------------------------

        float lossCoeff = CombatManager.GetLossCoeff(defender.IsAxis, false, combatDifferential);

        //Efficency
        float combatEfficency = 1;

        //Far from Command
        if (!attackerStack.IsNearHQ)
        {
            combatEfficency *= 0.75f;

            _tooltipBuilderEff.Append("75% : HQ Far");
            _tooltipBuilderEff.Append("\n");
        }

        //Strength
        float attackerStrengthPercent = 1;
        // Strength factor: 1 → 50%, 2 → 75%, 3–4 → 100%, 5+ → 125%; any other value leaves 100%.
        if (attacker.Strength == 1)
        {
            attackerStrengthPercent = 0.5f;

            _tooltipBuilderEff.Append("50% : Strength 1");
            _tooltipBuilderEff.Append("\n");
        }
        else if (attacker.Strength == 2)
        {
            attackerStrengthPercent = 0.75f;

            _tooltipBuilderEff.Append("75% : Strength 2");
            _tooltipBuilderEff.Append("\n");
        }
        else if (attacker.Strength == 3 || attacker.Strength == 4)
        {
            attackerStrengthPercent = 1;
        }
        else if (attacker.Strength >= 5)
        {
            attackerStrengthPercent = 1.25f;

            _tooltipBuilderEff.Append("125% : Strength 5+");
            _tooltipBuilderEff.Append("\n");
        }
        combatEfficency *= attackerStrengthPercent;

        //Multiple Defenders
        float defenderStrengthPercent = (float)defender.Strength / (float)defenderStack.Strength;
        // The defender's share of its stack's strength, e.g. strength 2 in a stack of 6 gives 33%;
        // a lone defender gives 100% and adds no tooltip line.
        if (defenderStrengthPercent != 1)
        {
            _tooltipBuilderEff.Append(Mathf.RoundToInt(defenderStrengthPercent * 100).ToString() + "% : Multiple Defenders");
            _tooltipBuilderEff.Append("\n");
        }
        combatEfficency *= defenderStrengthPercent;

        //Disorganised
        if (attacker.Disorganized)
        {
            // The attacker's own disorganization halves efficiency.
            combatEfficency *= 0.5f;

            _tooltipBuilderEff.Append("50% : Disorganised");
            _tooltipBuilderEff.Append("\n");
        }

        //Luck
        if (luck == (int)LuckType.VeryBad)
        {
            // Very bad or very good luck also moved the differential by one in GetArtyCombatShift,
            // so luck acts twice.
            combatEfficency *= 0.75f;

            _tooltipBuilderEff.Append("75% : Luck");
            _tooltipBuilderEff.Append("\n");
        }
        else if (luck == (int)LuckType.VeryGood)
        {
            combatEfficency *= 1.25f;

            _tooltipBuilderEff.Append("125% : Luck");
            _tooltipBuilderEff.Append("\n");
        }

        _tooltipBuilderEff.Append("---------------------------\n");
        // Example: HQ far (0.75) × strength 2 (0.75) × defender share 0.5 = 0.28125, shown as "EFF
        // = 28%".
        _tooltipBuilderEff.Append("EFF = " + Mathf.RoundToInt(combatEfficency * 100) + "%");

        //-------------------------

        //Calculate loss for both parties
        float lossCoeffCorrection = 0.045f;
        // The loss is the table coefficient scaled by efficiency and the fixed 0.045 factor;
        // GetArtyExplosionList later divides it over the explosions.
        float loss = lossCoeff * combatEfficency * lossCoeffCorrection;

        result.FP = firepower;
        result.CombatShift = combatShift;
        result.Difference = combatDifferential;
        result.LossCoeff = lossCoeff;
        result.Efficency = combatEfficency;
        result.Loss = loss;

        // Morale loss is derived from this loss, after it has been computed.
        float moraleLoss = CombatManager.GetMoraleLoss(defender, loss);
        result.MoraleLoss = moraleLoss;

        result.TooltipDiff = _tooltipBuilderDiff.ToString();
        result.TooltipEff = _tooltipBuilderEff.ToString();

        result.TooltipDiff = Util.RemoveNewlineFromEnd(result.TooltipDiff);
        result.TooltipDiff = Util.RemoveNewlineFromEnd(result.TooltipDiff);
        result.TooltipEff = Util.RemoveNewlineFromEnd(result.TooltipEff);
        result.TooltipEff = Util.RemoveNewlineFromEnd(result.TooltipEff);

        return result;
    }

    private static int GetArtyCombatShift(Unit defender, int luck, CombatData combatData)
    {
        int shift = 0;

        // Terrain is read from the defender's own hex.
        bool isTown = MapManager.IsTown(defender.Hex);
        bool isFort = MapManager.IsFort(defender.Hex);
        bool isSmallFortOrBox = MapManager.IsSmallFort(defender.Hex) || MapManager.IsBox(defender.Hex);

        // Unit type penalty: -3 against artillery, -1 against anti-tank, none otherwise.
        if (defender.TypeOfUnit == UnitType.Artillery)
        {
            shift -= 3;
            _tooltipBuilderDiff.Append("-3 : Artillery vs Artillery");
            _tooltipBuilderDiff.Append("\n");
        }
        else
        if (defender.TypeOfUnit == UnitType.AntiTank)
        {
            shift -= 1;
            _tooltipBuilderDiff.Append("-1 : Artillery vs Anti-Tank");
            _tooltipBuilderDiff.Append("\n");
        }

        // The four fort checks are independent, so a hex reporting both a fort and a small fort or
        // box takes both penalties, and a town adds another -1 on top.
        if (isFort && !defender.IsHard)
        {
            shift -= 3;
            _tooltipBuilderDiff.Append("-3 : Defender in Fort");
            _tooltipBuilderDiff.Append("\n");
        }

        if (isFort && defender.IsHard)
        {
            shift -= 2;
            _tooltipBuilderDiff.Append("-2 : Hard Defender in Fort");
            _tooltipBuilderDiff.Append("\n");
        }

        if (isSmallFortOrBox && !defender.IsHard)
        {
            shift -= 2;
            _tooltipBuilderDiff.Append("-2 : Defender in Small Fort or Box");
            _tooltipBuilderDiff.Append("\n");
        }

        if (isSmallFortOrBox && defender.IsHard)
        {
            shift -= 1;
            _tooltipBuilderDiff.Append("-1 : Hard Defender in Small Fort or Box");
            _tooltipBuilderDiff.Append("\n");
        }

        if (isTown)
        {
            shift -= 1;
            _tooltipBuilderDiff.Append("-1 : Defender in Town");
            _tooltipBuilderDiff.Append("\n");
        }

        // Only the two extreme luck values change the shift; any other luck adds nothing.
        if (luck == (int)LuckType.VeryBad)
        {
            shift -= 1;
            _tooltipBuilderDiff.Append("-1 : Luck");
            _tooltipBuilderDiff.Append("\n");
        }
        else
        if (luck == (int)LuckType.VeryGood)
        {
            shift += 1;
            _tooltipBuilderDiff.Append("+1 : Luck");
            _tooltipBuilderDiff.Append("\n");
        }

        return shift;
    }
}
