/*
 * Runs the close-combat step for every scenario stack and exposes the same loss maths as public
 * methods. DoCombat needs its passes in order: reset per-stack flags, let each eligible stack pick
 * a target and build per-unit CombatData, apply time-weighted strength and morale losses, then
 * remove destroyed or surrendered units. A loss comes from a combat difference turned into a loss
 * coefficient, then scaled by an efficiency product and LossModifier. The difference is attack
 * minus defence plus unit-type, terrain and luck shifts, clamped to -3..6. A lighter path through
 * FastCombatData estimates retreat times for choosing targets and for GetCombatRatio.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class CombatManager
{
    /// <summary>
    /// Number of models in stacks that found a target during the last DoCombat. It is reset to zero
    /// before the attacker pass and raised only by DoCombat_Attacker calls that pass true.
    /// </summary>
    public static int ActiveCombatants = 0;

    /// <summary>
    /// Multiplies every loss. For example, a coefficient of 1.5 at full efficiency gives 1.5 ×
    /// 2.5E-05 = 3.75E-05 strength per unit of gameTimeDelta.
    /// </summary>
    private static float LossModifier = 2.5E-05f; // balance - to increase combat frequency (decrease time taken for a loss)

    /// <summary>
    /// Shared across calls. GetCombatData clears both builders, and GetCombatShift appends its
    /// shift lines into the diff builder in between, so a tooltip is only complete when built
    /// within a single GetCombatData call.
    /// </summary>
    private static StringBuilder _tooltipBuilderDiff = new StringBuilder();
    private static StringBuilder _tooltipBuilderEff = new StringBuilder();

    //---------------------------------------------------------------------------------------------
    public static void DoCombat(float gameTimeDelta)
    {
        // reset combat manager
        for (int i = 0; i < ScenarioData.Stacks.Count; i++)
        {
            // Every stack is reset before any attacker runs. The attacker pass also adds entries
            // to defenders' InCombatList, and a defender reset later in the same loop would lose
            // them.
            DoCombat_Reset(ScenarioData.Stacks[i]);
        }

        // fight unit if needed
        ActiveCombatants = 0;
        for (int i = 0; i < ScenarioData.Stacks.Count; i++)
        {
            // Each stack decides here whether it can fight and whom to target, and stores its
            // per-unit CombatData in TargetLosses. No strength changes happen yet, so all stacks
            // compute against the same pre-loss state.
            DoCombat_Attacker(ScenarioData.Stacks[i], true);
        }

        // apply losses
        StackList combatTargets = new StackList();
        for (int i = 0; i < ScenarioData.Stacks.Count; i++)
        {
            Stack stack = ScenarioData.Stacks[i];

            if (stack.Target != null)
            {
                foreach (CombatData combatData in stack.TargetLosses)
                {
                    // Loss and MoraleLoss in CombatData are rates. Multiplying by gameTimeDelta
                    // makes damage proportional to elapsed game time, e.g. a loss of 4.99E-05 over
                    // a delta of 100 removes about 0.005 strength.
                    float weightedLoss = gameTimeDelta * combatData.Loss;
                    // Both calls pass false so that destruction and surrender wait for the final
                    // pass, and no unit is removed while other stacks' losses are still being
                    // applied.
                    LoseStrength(combatData.Defender, stack.Target, weightedLoss, false);
                    LoseMorale(combatData.Defender, stack.Target, gameTimeDelta * combatData.MoraleLoss, true, false);

                    // Sums the unweighted morale-loss rates the target receives this tick;
                    // DoCombat_Reset zeroed it.
                    stack.Target.OwnMoraleLosses += combatData.MoraleLoss;

                    // The attacker is credited with the time-weighted strength loss, not the
                    // morale loss.
                    combatData.Attacker.EnemiesKilled += weightedLoss;
                }

                // to check surrender
                if (!combatTargets.Contains(stack.Target))
                {
                    combatTargets.Add(stack.Target);
                }
            }
        }

        // check defenders for destruct or surrender
        for (int i = ScenarioData.Stacks.Count - 1; i >= 0; i--)
        {
            // Runs backwards over ScenarioData.Stacks so the loop stays valid if removing units
            // takes a stack out of the list. Every stack is checked, not only targets, and
            // CheckSurrender acts only on stacks in rout.
            Stack stack = ScenarioData.Stacks[i];
            CheckDestroy(stack);
            CheckSurrender(stack);
        }
    }
    //---------------------------------------------------------------------------------------------
    public static void DoCombat_Reset(Stack stack)
    {
        // IsSurrounded and IsGeneralRout are cached on the stack once per tick here. GetCombatData
        // and LoseMorale later in the tick read these cached flags instead of scanning
        // neighbouring hexes again.
        stack.InCombat = false;
        stack.InCombatList.Clear();

        stack.OwnMoraleLosses = 0;
        stack.TargetLosses.Clear();

        stack.IsSurrounded = IsSurrounded(stack);
        stack.IsGeneralRout = IsGeneralRout(stack);
    }
    //---------------------------------------------------------------------------------------------
    public static bool DoCombat_Attacker(Stack attacker, bool incrementActiveCombatants)
    {
        // recalc luck if needed
        if (attacker.Luck == 0 || attacker.NextLuckRecalc <= GameGlobal.GameTimeElapsed)
        {
            // Luck is redrawn when it is zero or its scheduled time has passed. RecalculateLuck
            // stores a new value from GetRandomLuck and schedules the next redraw 7200 to 21599
            // after the current elapsed game time, because Unity's integer Random.Range excludes
            // its maximum.
            RecalculateLuck(attacker);
        }

        // no combat possible?
        if (attacker.InRout || !attacker.HasAmmo || attacker.IsMoving)
        {
            // Stacks that are routing, out of ammo or moving get a null Target and return false.
            // The later true return only means a stack passed these checks, even if no target was
            // found.
            attacker.Target = null;
            return false;
        }

        // not in zoc?
        if (!GameGlobal.IsInsideZOC(!attacker.IsAxis, attacker.HexCoord.Col, attacker.HexCoord.Row))
        {
            // The opposite side is passed, so the check concerns the enemy's zone of control at
            // the attacker's hex.
            attacker.Target = null;
            return false;
        }

        // unlock group
        if (attacker.Grp.IsLocked)
        {
            // Entering combat releases the attacker's group lock and that of every other group
            // sharing the same lock name, with player notifications.
            UnlockAllGroups(attacker.Grp.Locked);
        }

        // reset target
        StackList adjacentEnemies = Util.GetZOCStacks(attacker.HexCoord, !attacker.IsAxis, false, false);
        // Only the enemy stacks returned for the attacker's hex are candidates. ResetTarget always
        // assigns Target, possibly to null.
        ResetTarget(attacker, adjacentEnemies);

        // is combat possible?
        if (attacker.Target != null)
        {
            // calculate combat data
            CalculateCombat(attacker);

            // end artillery strike
            if (attacker.Units.Count >= 1 && attacker.Units[0].TypeOfUnit == UnitType.Artillery)
            {
                // Only the first two units are examined. An artillery unit going into close combat
                // has its strike ended through ArtilleryManager.
                ArtilleryManager.EndStrike(attacker.Units[0]);
            }
            if (attacker.Units.Count >= 2 && attacker.Units[1].TypeOfUnit == UnitType.Artillery)
            {
                ArtilleryManager.EndStrike(attacker.Units[1]);
            }

            // increase counter
            if (incrementActiveCombatants)
            {
                // Counts models rather than units, e.g. two units with 3 and 4 models add 7.
                foreach (Unit unit in attacker.Units)
                {
                    ActiveCombatants += unit.ModelList.Count;
                }
            }
        }
        // Reached whether or not a target was set.
        return true;
    }
    //---------------------------------------------------------------------------------------------
    private static void CalculateCombat(Stack attackerStack)
    {
        // Marks both stacks as in combat and adds each to the other's InCombatList at most once; a
        // defender attacked by several stacks collects all of them. It then stores the attacker's
        // per-unit losses, with tooltips built.
        Stack defenderStack = attackerStack.Target;

        // attacker->defender add to lists
        attackerStack.InCombat = true;
        if (!attackerStack.InCombatList.Contains(defenderStack))
        {
            attackerStack.InCombatList.Add(defenderStack);
        }

        // defender->attacker add to lists
        defenderStack.InCombat = true;
        if (!defenderStack.InCombatList.Contains(attackerStack))
        {
            defenderStack.InCombatList.Add(attackerStack);
        }

        // combat units attack chosen units
        attackerStack.TargetLosses = GetTargetLosses(attackerStack, defenderStack, true);
    }
    //---------------------------------------------------------------------------------------------
    public static List<CombatData> GetTargetLosses(Stack attackerStack, Stack defenderStack, bool updateTooltip, int? overrideLuck = null)
    {
        // Builds one CombatData per pair of a usable attacker unit and a defender unit. Routing
        // attackers and those with zero SupplyAmmo add none, so two units against two give four
        // entries, or two if one attacker routs. Null stacks give an empty list. overrideLuck
        // replaces the stack's Luck for every pair.
        List<CombatData> combatDataList = new List<CombatData>();

        if (attackerStack == null || defenderStack == null)
        {
            return combatDataList;
        }

        // for each attacker-defender
        for (int i = 0; i < attackerStack.Units.Count; i++)
        {
            Unit attacker = attackerStack.Units[i];
            if (attacker.InRout || attacker.SupplyAmmo == 0)
            {
                continue;
            }

            for (int j = 0; j < defenderStack.Units.Count; j++)
            {
                Unit defender = defenderStack.Units[j];

                int luck = attackerStack.Luck;
                if (overrideLuck.HasValue)
                {
                    luck = overrideLuck.Value;
                }

                combatDataList.Add(GetCombatData(attacker, defender, attackerStack, defenderStack, updateTooltip, luck));
            }
        }

        return combatDataList;
    }
    //---------------------------------------------------------------------------------------------
    private static void FastTargetLosses(Stack attackerStack, Stack defenderStack, out float moraleLoss1, out float moraleLoss2)
    {
        // Sums only morale-loss rates, split by defender slot: losses on defender unit 0 go to
        // moraleLoss1 and those on unit 1 to moraleLoss2, and later units are ignored. Both stay 0
        // for null stacks or when no attacker unit can fire.
        moraleLoss1 = 0;
        moraleLoss2 = 0;

        if (attackerStack == null || defenderStack == null)
        {
            return;
        }

        // for each attacker-defender
        for (int i = 0; i < attackerStack.Units.Count; i++)
        {
            Unit attacker = attackerStack.Units[i];
            if (attacker.InRout || attacker.SupplyAmmo == 0)
            {
                continue;
            }

            for (int j = 0; j < defenderStack.Units.Count; j++)
            {
                Unit defender = defenderStack.Units[j];

                if (j == 0)
                {
                    moraleLoss1 += FastCombatData(attacker, defender, defenderStack);
                }
                else if (j == 1)
                {
                    moraleLoss2 += FastCombatData(attacker, defender, defenderStack);
                }
            }
        }
    }
    //---------------------------------------------------------------------------------------------
    private static float FastCombatData(Unit attacker, Unit defender, Stack defenderStack)
    {
        // A lighter version of GetCombatData that returns only the morale-loss rate. Luck is fixed
        // at 2 for the shift, no tooltip is built, and the HQ-distance and artillery factors are
        // left out, so its result can differ from the full calculation.
        bool isFort = MapManager.IsFort(attacker.Hex) || MapManager.IsSmallFort(attacker.Hex) || MapManager.IsBox(attacker.Hex);

        float combatDiff = 0, lossCoeff = 0, loss = 0, moraleLoss = 0;

        // attack factor
        int af = (!defender.IsHard ? attacker.AFs_Modified : attacker.AFh_Modified);

        // defence factor
        int df = defender.DF_Modified;

        // combat factors
        int shiftValue = GetCombatShift(attacker, defender, GetDefenderOther(defender, defenderStack), 2, null, false);

        // diff
        int combatDiffDoubled = af - df + shiftValue;
        // Same -3..6 range that GetCombatData enforces, so GetLossCoeff only sees values from its
        // tables.
        combatDiffDoubled = Mathf.Clamp(combatDiffDoubled, -3, 6);

        // loss coeff
        lossCoeff = GetLossCoeff(defender.IsAxis, defender.IsHard, combatDiffDoubled);

        // combat efficiency of attacker
        combatDiff = 1;

        // strength aspect
        int strength = attacker.Strength + (isFort ? 1 : 0);

        // Effective strength 1 gives 0.5, 2 gives 0.75, 3 or 4 gives 1, and any other value gives
        // 1.25.
        float combatStrengthCoeff = 1;
        if (strength == 1)
        {
            combatStrengthCoeff = 0.5f;
        }
        else if (strength == 2)
        {
            combatStrengthCoeff = 0.75f;
        }
        else if (strength == 3 || strength == 4)
        {
            combatStrengthCoeff = 1f;
        }
        else
        {
            combatStrengthCoeff = 1.25f;
        }
        combatDiff *= combatStrengthCoeff;

        // group's strength aspect
        if (defender.Strength != defenderStack.Strength)
        {
            // Scales by the defender's share of its stack's strength, e.g. strength 2 in a stack
            // of strength 5 gives 0.4. When the unit holds the whole stack strength, no scaling
            // happens.
            combatDiff *= (float)defender.Strength / (float)defenderStack.Strength;
        }

        // disorganized aspect
        if (attacker.Disorganized)
        {
            combatDiff *= 0.5f;
        }

        // surrounded aspect
        if (defenderStack.IsSurrounded)
        {
            combatDiff *= 1.25f;
        }

        // loss (for time progression)
        loss = lossCoeff * combatDiff * LossModifier;

        // morale loss (for GUI)
        moraleLoss = GetMoraleLoss(defender, loss);

        // make combat data
        return moraleLoss;
    }
    //---------------------------------------------------------------------------------------------
    public static CombatData GetCombatData(Unit attacker, Unit defender, Stack attackerStack, Stack defenderStack, bool updateTooltip, int luck = (int)LuckType.Normal)
    {
        // combat data
        CombatData combatData = new CombatData()
        {
            Attacker = attacker,
            AttackerStack = attackerStack,

            Defender = defender,
            DefenderStack = defenderStack,

            Luck = luck,
            IsHard = defender.IsHard,

            TooltipDiff = "",
            TooltipEff = "",
        };

        // calc
        if (updateTooltip)
        {
            // Full per-pair calculation. The attack factor (soft or hard, chosen by
            // defender.IsHard) minus the defence factor plus GetCombatShift is clamped and mapped
            // through GetLossCoeff, then multiplied by attacker efficiency. Example: AF 5 against
            // soft DF 3 with shift +2 gives 4, coefficient 2.66; a strength-3 attacker far from HQ
            // has efficiency 0.75, so loss = 2.66 × 0.75 × 2.5E-05 ≈ 4.99E-05 with no AI
            // adjustment. With updateTooltip false the shared builders are left untouched.
            _tooltipBuilderDiff.Clear();
            _tooltipBuilderEff.Clear();
        }

        // A fort, small fort or box on the attacker's hex adds 1 to its effective strength below.
        bool isFort = MapManager.IsFort(attacker.Hex) || MapManager.IsSmallFort(attacker.Hex) || MapManager.IsBox(attacker.Hex);

        // attack factor part
        int af = (!defender.IsHard ? attacker.AFs_Modified : attacker.AFh_Modified);
        if (updateTooltip)
        {
            _tooltipBuilderDiff.Append(string.Format("<color={0}>+{1}</color> : {2} Attack Factor\n", (defender.IsHard ? "red" : "white"), af, (defender.IsHard ? "Hard" : "Soft")));
        }

        // defence factor part
        int df = (defender.DF_Modified);
        if (updateTooltip)
        {
            // GetCombatShift appends its own lines to this builder next. That is why the AF and DF
            // lines come first and the DIFF total after.
            _tooltipBuilderDiff.Append(string.Format("<color={0}>-{1}</color> : {2} Defence Factor\n", (defender.IsHard ? "red" : "white"), df, (defender.IsHard ? "Hard" : "Soft")));
        }

        // combat shift part
        int shiftValue = GetCombatShift(attacker, defender, GetDefenderOther(defender, defenderStack), luck, combatData, updateTooltip);

        // diff = combination of parts
        int combatDiff = af - df + shiftValue;

        // clamp diff
        string clampNote = "";
        // Out-of-range values are clamped and flagged. For example, AF 4, DF 8 and shift -3 give
        // -7, shown as DIFF = -3 (clamped).
        if (combatDiff < -3)
        {
            combatDiff = -3;
            clampNote = " (clamped)";
        }
        if (combatDiff > 6)
        {
            combatDiff = 6;
            clampNote = " (clamped)";
        }
        if (updateTooltip)
        {
            _tooltipBuilderDiff.Append("---------------------------\n");
            _tooltipBuilderDiff.Append(string.Format("DIFF = {0}{1}", combatDiff, clampNote));
        }

        // from combat diff -> loss coeff
        float lossCoeff = GetLossCoeff(defender.IsAxis, defender.IsHard, combatDiff);

        // combat efficiency of attacker
        float combatDif = 1;

        // attacker-side combat eff modifiers

        // hq dist type
        if (!attackerStack.IsNearHQ)
        {
            // Efficiency starts at 1 and every applicable factor multiplies it, so factors
            // compound; e.g. HQ far (0.75) and disorganised (0.5) give 0.375.
            combatDif *= 0.75f;
            if (updateTooltip)
            {
                _tooltipBuilderEff.Append("75% : HQ Far\n");
            }
        }
        if (attacker.TypeOfUnit == UnitType.Artillery)
        {
            // Artillery fights close combat at a quarter of its efficiency.
            combatDif *= 0.25f;
            if (updateTooltip)
            {
                _tooltipBuilderEff.Append("25% : Artillery in Close Combat\n");
            }
        }

        // strength aspect
        int strength = attacker.Strength + (isFort ? 1 : 0);

        // Same table as FastCombatData. Strength 3 or 4 adds no tooltip line because its factor is
        // neutral.
        float attackerStrengthCoeff = 1;
        if (strength == 1)
        {
            attackerStrengthCoeff = 0.5f;
            if (updateTooltip)
            {
                _tooltipBuilderEff.Append("50% : Attacker Strength 1\n");
            }
        }
        else if (strength == 2)
        {
            attackerStrengthCoeff = 0.75f;
            if (updateTooltip)
            {
                _tooltipBuilderEff.Append("75% : Attacker Strength 2\n");
            }
        }
        else if (strength == 3 || strength == 4)
        {
            attackerStrengthCoeff = 1f;
        }
        else
        {
            attackerStrengthCoeff = 1.25f;
            if (updateTooltip)
            {
                _tooltipBuilderEff.Append("125% : Attacker Strength 5+\n");
            }
        }
        combatDif *= attackerStrengthCoeff;

        // group's strength aspect
        if (defender.Strength != defenderStack.Strength)
        {
            // Shown as a rounded percentage, e.g. 2 of 3 appears as 67%.
            float defenderStengthCoeff = (float)defender.Strength / (float)defenderStack.Strength;
            if (updateTooltip)
            {
                _tooltipBuilderEff.Append(Mathf.RoundToInt(defenderStengthCoeff * 100.0f).ToString() + "% : Multiple Defenders\n");
            }
            combatDif *= defenderStengthCoeff;
        }

        // disorganized aspect
        if (attacker.Disorganized)
        {
            combatDif *= 0.5f;
            if (updateTooltip)
            {
                _tooltipBuilderEff.Append("50% : Disorganised\n");
            }
        }

        // surrounded defender aspect
        if (defenderStack.IsSurrounded)
        {
            combatDif *= 1.25f;
            if (updateTooltip)
            {
                _tooltipBuilderEff.Append("125% : Defender Surrounded\n");
            }
        }

        // end of eff
        if (updateTooltip)
        {
            _tooltipBuilderEff.Append("---------------------------\n");
            _tooltipBuilderEff.Append(string.Format("EFF = {0}%", Mathf.RoundToInt(combatDif * 100.0f)));
        }

        // loss weighted for time progression
        float loss = lossCoeff * combatDif * LossModifier;

        // affect diff (it changes every day for morale loss display)
        combatData.AF = af;
        // AF, DF, shift and the clamped difference are stored even when no tooltip text is built.
        combatData.DF = df;
        combatData.CombatShift = shiftValue;
        combatData.Difference = combatDiff;

        // affect loss
        combatData.LossCoeff = lossCoeff;
        combatData.Efficency = combatDif;
        // A rate per unit of game time; DoCombat multiplies it by gameTimeDelta before applying
        // it.
        combatData.Loss = loss;

        // affect morale loss
        float moraleLoss = GetMoraleLoss(defender, loss);
        // Derived from the strength-loss rate and the defender's effective strength, not from the
        // difference directly.
        combatData.MoraleLoss = moraleLoss;

        if (updateTooltip)
        {
            combatData.TooltipDiff = _tooltipBuilderDiff.ToString();
            combatData.TooltipEff = _tooltipBuilderEff.ToString();
        }

        // remove newlines
        if (updateTooltip)
        {
            combatData.TooltipDiff = Util.RemoveNewlineFromEnd(combatData.TooltipDiff);
            combatData.TooltipDiff = Util.RemoveNewlineFromEnd(combatData.TooltipDiff);
            combatData.TooltipEff = Util.RemoveNewlineFromEnd(combatData.TooltipEff);
            combatData.TooltipEff = Util.RemoveNewlineFromEnd(combatData.TooltipEff);
        }

        // done
        return combatData;
    }
    //---------------------------------------------------------------------------------------------
    private static Unit GetDefenderOther(Unit defender, Stack defenderStack)
    {
        // Returns the other unit of a defender stack holding two or more units, looking only at
        // the first two slots, and null for a single-unit stack. GetCombatShift uses it to see
        // what backs the defender.
        Unit defenderOther = null;
        if (defenderStack.Units.Count > 1)
        {
            if (defenderStack.Units[0] != defender)
            {
                defenderOther = defenderStack.Units[0];
            }
            else if (defenderStack.Units[1] != defender)
            {
                defenderOther = defenderStack.Units[1];
            }
        }
        return defenderOther;
    }
    //---------------------------------------------------------------------------------------------
    public static float GetMoraleLoss(Unit defender, float loss)
    {
        // if in fort - defence is 1 higher
        bool isFort = MapManager.IsFort(defender.Hex) || MapManager.IsSmallFort(defender.Hex) || MapManager.IsBox(defender.Hex);

        // Divides the strength-loss rate by a divisor from effective strength (1 gives 2, 2 gives
        // 3, 3 or 4 gives 4, any other value gives 5), with +1 strength in a fort, small fort or
        // box. Hard defenders use 200 × loss / divisor; soft ones use 0.5 × 0.5 / 0.75 × 1600 ≈
        // 533.3 instead of 200. Example: loss 4.99E-05 on a soft strength-3 defender in open
        // ground gives 533.3 × 4.99E-05 / 4 ≈ 0.0067.
        float moraleLoss = 4;

        // strength aspect
        int strength = defender.Strength + (isFort ? 1 : 0);

        if (strength == 1)
        {
            moraleLoss = 2;
        }
        else if (strength == 2)
        {
            moraleLoss = 3;
        }
        else if (strength == 3 || strength == 4)
        {
            moraleLoss = 4;
        }
        else // 5+
        {
            moraleLoss = 5;
        }

        // soft or hard attacks modifier
        float moraleModifier = 0;
        if (defender.IsHard)
        {
            moraleModifier = 200 * loss / moraleLoss;
        }
        else
        {
            moraleModifier = 0.5f * 0.5f / 0.75f * 1600 * loss / moraleLoss;
        }

        // done
        return moraleModifier;
    }
    //---------------------------------------------------------------------------------------------
    public static float GetLossCoeff(bool defenderAxis, bool isHard, int difference)
    {
        // Looks up separate soft and hard tables. Differences below -3 or above 6 fall into the
        // end rows, so every integer gets a nonzero coefficient. Hard targets lose more from -1
        // upward (e.g. 3 against 1.5 at 0) and less at -2 or below.
        float lossCoeff = 0;

        if (!isHard)
        {
            if (difference <= -3)
            {
                lossCoeff = 0.75f;
            }
            else if (difference == -2)
            {
                lossCoeff = 0.97f;
            }
            else if (difference == -1)
            {
                lossCoeff = 1.22f;
            }
            else if (difference == 0)
            {
                lossCoeff = 1.5f;
            }
            else if (difference == 1)
            {
                lossCoeff = 1.8f;
            }
            else if (difference == 2)
            {
                lossCoeff = 2.1f;
            }
            else if (difference == 3)
            {
                lossCoeff = 2.4f;
            }
            else if (difference == 4)
            {
                lossCoeff = 2.66f;
            }
            else if (difference == 5)
            {
                lossCoeff = 2.88f;
            }
            else if (difference >= 6)
            {
                lossCoeff = 3.03f;
            }
        }
        else // if hard
        {
            if (difference <= -3)
            {
                lossCoeff = 0.6f;
            }
            else if (difference == -2)
            {
                lossCoeff = 0.6f;
            }
            else if (difference == -1)
            {
                lossCoeff = 1.5f;
            }
            else if (difference == 0)
            {
                lossCoeff = 3;
            }
            else if (difference == 1)
            {
                lossCoeff = 3.6f;
            }
            else if (difference == 2)
            {
                lossCoeff = 4.2f;
            }
            else if (difference == 3)
            {
                lossCoeff = 4.8f;
            }
            else if (difference == 4)
            {
                lossCoeff = 5.32f;
            }
            else if (difference == 5)
            {
                lossCoeff = 5.76f;
            }
            else if (difference >= 6)
            {
                lossCoeff = 6.06f;
            }
        }

        // AI def factor
        if (ScenarioData.IsAIvsHuman(defenderAxis))
        {
            // When ScenarioData.IsAIvsHuman holds for the defender's side, that defender's losses
            // shrink by AI level: Easy ×1, Normal ×0.8, Hard ×0.6. For example, soft difference 0
            // gives 1.5 × 0.6 = 0.9 on Hard.
            if (ScenarioData.AILevel == AILevelType.Easy)
            {
                lossCoeff *= 1;
            }
            else if (ScenarioData.AILevel == AILevelType.Normal)
            {
                lossCoeff *= 0.8f;
            }
            else if (ScenarioData.AILevel == AILevelType.Hard)
            {
                lossCoeff *= 0.6f;
            }
        }
        return lossCoeff;
    }
    //---------------------------------------------------------------------------------------------
    public static int GetCombatShift(Unit attacker, Unit defender, Unit defenderOther, int luck, CombatData combatData, bool updateTooltip)
    {
        // Adds up integer shifts from unit types, fortifications, settlements, terrain,
        // minefields, bridges and luck. Each rule is independent except within the tank chain and
        // the infantry chain, where only the first matching branch applies. Example: infantry in a
        // fort attacking a lone artillery unit in open ground gets +2 and +3, so +5. Lines go to
        // the shared diff builder only when updateTooltip is set.
        int value = 0;

        // bArray is chosen by the direction from the attacker's hex to the defender's and is
        // indexed by cg from the defender's coordinates. The slope and escarpment shifts apply
        // only when that byte equals the matching CombatWeight.
        int cg = GameGlobal.GridLocation(defender.Hex.Col, defender.Hex.Row);
        bool isVillage = MapManager.IsVillage(defender.Hex);
        bool isTown = MapManager.IsTown(defender.Hex);
        bool isFortAttacker = MapManager.IsFort(attacker.Hex);
        bool isFortDefender = MapManager.IsFort(defender.Hex);
        // Boxes share the small-fort shifts on both sides, while the full-fort flags cover forts
        // only.
        bool isSmallFortAttacker = MapManager.IsSmallFort(attacker.Hex) || MapManager.IsBox(attacker.Hex);
        bool isSmallFortDefender = MapManager.IsSmallFort(defender.Hex) || MapManager.IsBox(defender.Hex);
        bool isSlopeAttacker = MapManager.IsSlope(attacker.Hex);
        bool isSlopeDefender = MapManager.IsSlope(defender.Hex);
        bool isCliffAttacker = MapManager.IsEscarpment(attacker.Hex);
        bool isCliffDefender = MapManager.IsEscarpment(defender.Hex);
        bool isWadiAttacker = MapManager.IsWadi(attacker.Hex);
        bool isWadiDefender = MapManager.IsWadi(defender.Hex);

        bool isMinefieldAttacker = MapManager.IsMinefield(attacker.Hex);
        bool isMinefieldDefender = MapManager.IsMinefield(defender.Hex);
        bool isBridgeCrossing = MapManager.IsBridgeCrossing(attacker.Hex, false);

        byte[] bArray = GameGlobal.GetCombatGrid(Util.GetHexDirectionAdjacent(attacker.Hex, defender.Hex));

        // tanks vs inf - units behind might need to be included
        if (attacker.TypeOfUnit == UnitType.Tank && (defender.TypeOfUnit == UnitType.Infantry || defender.TypeOfUnit == UnitType.Artillery)
            && (defenderOther == null || defenderOther.TypeOfUnit == UnitType.Infantry || defenderOther.TypeOfUnit == UnitType.Artillery) &&
            !isFortDefender && !isSmallFortDefender)
        {
            // Tank chain: +2 against infantry or artillery that is alone or backed only by
            // infantry or artillery, and +1 against infantry backed by a tank or anti-tank unit,
            // both only outside forts, small forts and boxes. The -5 against anti-tank applies
            // anywhere.
            value += 2;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("+2 : Tank vs Infantry or Artillery\n");
            }
        }
        else if (attacker.TypeOfUnit == UnitType.Tank && defender.TypeOfUnit == UnitType.Infantry && defenderOther != null &&
          (defenderOther.TypeOfUnit == UnitType.Tank || defenderOther.TypeOfUnit == UnitType.AntiTank) &&
            !isFortDefender && !isSmallFortDefender)
        {
            value += 1;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("+1 : Tank vs Protected Infantry\n");
            }
        }
        else if (attacker.TypeOfUnit == UnitType.Tank && defender.TypeOfUnit == UnitType.AntiTank)
        {
            value -= 5;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-5 : Tank vs Anti-Tank\n");
            }
        }

        // inf vs art - units behind might need to be included
        if (attacker.TypeOfUnit == UnitType.Infantry && defender.TypeOfUnit == UnitType.Artillery &&
            (defenderOther == null || defenderOther.TypeOfUnit == UnitType.Artillery) &&
            !isFortDefender && !isSmallFortDefender)
        {
            // Infantry chain: +2 against artillery that is alone or backed only by artillery,
            // outside fortifications; -2 against anti-tank backed by a tank or infantry, fortified
            // or not.
            value += 2;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("+2 : Infantry vs Artillery\n");
            }
        }
        else if (attacker.TypeOfUnit == UnitType.Infantry && defender.TypeOfUnit == UnitType.AntiTank && defenderOther != null &&
          (defenderOther.TypeOfUnit == UnitType.Tank || defenderOther.TypeOfUnit == UnitType.Infantry))
        {
            value -= 2;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-2 : Infantry vs Protected Anti-Tank\n");
            }
        }

        // hard attacks in fort
        if (isFortAttacker && attacker.TypeOfUnit != UnitType.Tank)
        {
            // Any non-tank attacker standing in a fortification gains: +3 in a full fort, +2 in a
            // small fort or box.
            value += 3;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("+3 : Soft Attacker in Fort\n");
            }
        }
        if (isSmallFortAttacker && attacker.TypeOfUnit != UnitType.Tank)
        {
            value += 2;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("+2 : Soft Attacker in Small Fort or Box\n");
            }
        }
        // Against soft defenders, a tank takes -4 in a fort or -3 in a small fort or box, and any
        // other attacker takes -3 or -2. Hard defenders instead get a flat -2 or -1 whatever the
        // attacker, and a town or village adds -1 for soft defenders only.
        if (isFortDefender && attacker.TypeOfUnit == UnitType.Tank && !defender.IsHard)
        {
            value -= 4;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-4 : Tank vs Fort\n");
            }
        }
        if (isSmallFortDefender && attacker.TypeOfUnit == UnitType.Tank && !defender.IsHard)
        {
            value -= 3;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-3 : Tank vs Small Fort or Box\n");
            }
        }
        if (isFortDefender && attacker.TypeOfUnit != UnitType.Tank && !defender.IsHard)
        {
            value -= 3;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-3 : Soft Unit vs Fort\n");
            }
        }
        if (isSmallFortDefender && attacker.TypeOfUnit != UnitType.Tank && !defender.IsHard)
        {
            value -= 2;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-2 : Soft Unit vs Small Fort or Box\n");
            }
        }

        // hard defender in fort
        if (isFortDefender && defender.IsHard)
        {
            value -= 2;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-2 : Hard Defender in Fort\n");
            }
        }
        if (isSmallFortDefender && defender.IsHard)
        {
            value -= 1;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-1 : Hard Defender in Small Fort or Box\n");
            }
        }
        if (isTown && !defender.IsHard)
        {
            value -= 1;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-1 : Soft Defender in Town\n");
            }
        }
        if (isVillage && !defender.IsHard)
        {
            value -= 1;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-1 : Soft Defender in Village\n");
            }
        }

        // terrain shifts
        if (isSlopeDefender && !isSlopeAttacker && bArray[cg] == (byte)CombatWeight.SlopeRoughWadi && !defender.IsHard)
        {
            // Needs the defender on slope, the attacker off it and the grid byte to match; soft
            // defenders give -2, hard ones -1. Escarpment follows the same pattern.
            value -= 2;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-2 : Defender is above Slope\n");
            }
        }
        if (isSlopeDefender && !isSlopeAttacker && bArray[cg] == (byte)CombatWeight.SlopeRoughWadi && defender.IsHard)
        {
            value -= 1;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-1 : Hard Defender is above Slope\n");
            }
        }
        if (isCliffDefender && !isCliffAttacker && bArray[cg] == (byte)CombatWeight.Escarpment && !defender.IsHard)
        {
            value -= 2;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-2 : Defender is on Escarpment\n");
            }
        }
        if (isCliffDefender && !isCliffAttacker && bArray[cg] == (byte)CombatWeight.Escarpment && defender.IsHard)
        {
            value -= 1;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-1 : Hard Defender is on Escarpment\n");
            }
        }
        // Keyed on the attacker being in a wadi and the defender not, unless the attacker's hex is
        // a bridge crossing, which instead costs -1 further down.
        if (isWadiAttacker && !isWadiDefender && !isBridgeCrossing && !defender.IsHard)
        {
            value -= 2;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-2 : Defender is above Wadi\n");
            }
        }
        if (isWadiAttacker && !isWadiDefender && !isBridgeCrossing && defender.IsHard)
        {
            value -= 1;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-1 : Hard Defender is above Wadi\n");
            }
        }
        // Attacking out of a minefield into a hex without one costs -5.
        if ((isMinefieldAttacker) && !isMinefieldDefender)
        {
            value -= 5;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-5 : Attacker is in Minefield\n");
            }
        }
        if (isBridgeCrossing)
        {
            value--;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-1 : Attacker is on Bridge\n");
            }
        }
        // back to general...
        if (luck == (int)LuckType.VeryBad)
        {
            // Only VeryBad and VeryGood shift the result, by -1 and +1; other luck values add
            // nothing.
            value--;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("-1 : Luck\n");
            }
        }
        else if (luck == (int)LuckType.VeryGood)
        {
            value++;
            if (updateTooltip)
            {
                _tooltipBuilderDiff.Append("+1 : Luck\n");
            }
        }

        return value;
    }
    //---------------------------------------------------------------------------------------------
    private static float GetRetreatTime(Stack defenderStack, Stack response1, Stack response2)
    {
        // Estimates how long defenderStack takes to reach zero morale under the combined per-slot
        // rates of response1 and, if given, response2. The stack's time is the larger of its first
        // two units' times; null or empty stacks return float.MaxValue.
        if (defenderStack == null || defenderStack.Units.Count == 0)
        {
            return float.MaxValue;
        }

        float lossT1 = 0, lossT2 = 0, lossR1 = 0, lossR2 = 0;

        FastTargetLosses(response1, defenderStack, out lossR1, out lossR2);
        if (response2 != null)
        {
            FastTargetLosses(response2, defenderStack, out lossT1, out lossT2);
            lossR1 += lossT1;
            lossR2 += lossT2;
        }

        // Example: morale 10 at 0.002 gives 5000 and morale 6 at 0.003 gives 2000, so the stack's
        // time is 5000.
        float waitTime = defenderStack.Units[0].Morale / lossR1;
        if (defenderStack.Units.Count > 1 && (defenderStack.Units[1].Morale / lossR2) > waitTime)
        {
            waitTime = (defenderStack.Units[1].Morale / lossR2);
        }

        return waitTime;
    }
    //---------------------------------------------------------------------------------------------
    public static float GetCombatRatio(Stack enemy, Stack response1, Stack response2 = null)
    {
        // Compares how long response1 survives against enemy with how long enemy survives against
        // response1 plus optional response2. Values above 1 mean the responders outlast the enemy.
        if (enemy == null)
        {
            return 100;
        }

        float enemyWaitTime = GetRetreatTime(enemy, response1, response2);
        float playerWaitTime = GetRetreatTime(response1, enemy, null);

        // A null enemy or an enemy time of 0 returns the 100 cap; two float.MaxValue times give 1.
        if (enemyWaitTime == 0)
        {
            return 100;
        }
        if (playerWaitTime == float.MaxValue && enemyWaitTime == float.MaxValue)
        {
            return 1;
        }

        // Example: a player time of 6000 against an enemy time of 3000 gives 2; anything above 100
        // is capped.
        return Mathf.Min(playerWaitTime / enemyWaitTime, 100);
    }
    //---------------------------------------------------------------------------------------------
    private static void ResetTarget(Stack attacker, StackList adjacentEnemies)
    {
        // combat stack target
        Stack stackDefenderNotRouting = null, stackDefenderRouting = null;

        // look for defender
        float waitTime = 0, shortestWaitTime = float.MaxValue;
        // A routing enemy is a candidate only if the attacker would inflict a positive combined
        // morale loss, because largestLossTotal starts at 0.
        float loss1 = 0, loss2 = 0, largestLossTotal = 0;

        foreach (Stack adjacentEnemy in adjacentEnemies)
        {
            if (!adjacentEnemy.InRout)
            {
                // This enemy's retreat time under the attacker alone; the shortest marks the enemy
                // that breaks soonest, and ties keep the first found.
                waitTime = GetRetreatTime(adjacentEnemy, attacker, null);
                if (waitTime < shortestWaitTime)
                {
                    shortestWaitTime = waitTime;
                    stackDefenderNotRouting = adjacentEnemy;
                }
            }
            else if (adjacentEnemy.InRout)
            {
                // both routing
                FastTargetLosses(attacker, adjacentEnemy, out loss1, out loss2);
                if ((loss1 + loss2) > largestLossTotal)
                {
                    largestLossTotal = loss1 + loss2;
                    stackDefenderRouting = adjacentEnemy;
                }
            }
        }

        // set target
        if (attacker.DesignatedTarget != null)
        {
            // A designated target always wins, even when it is not among adjacentEnemies.
            attacker.Target = attacker.DesignatedTarget;
            return;
        }
        // Default defers to a HoldFire side default.
        if (stackDefenderNotRouting != null &&
            attacker.FireMode != FireModeType.HoldFire &&
            (!(attacker.FireMode == FireModeType.Default && ScenarioData.DefaultFireMode(attacker.IsAxis) == FireModeType.HoldFire)))
        {
            // Chosen next unless the fire mode is HoldFire, or Default while the side default is
            // HoldFire.
            attacker.Target = stackDefenderNotRouting;
            return;
        }
        // Routing enemies are skipped in FireActive, including Default when the side default is
        // FireActive.
        if (stackDefenderRouting != null &&
            attacker.FireMode != FireModeType.HoldFire && attacker.FireMode != FireModeType.FireActive &&
            (!(attacker.FireMode == FireModeType.Default && ScenarioData.DefaultFireMode(attacker.IsAxis) == FireModeType.HoldFire)) &&
            (!(attacker.FireMode == FireModeType.Default && ScenarioData.DefaultFireMode(attacker.IsAxis) == FireModeType.FireActive)))
        {
            // Used only when no non-routing target was taken. When nothing qualifies, Target
            // becomes null below.
            attacker.Target = stackDefenderRouting;
            return;
        }

        attacker.Target = null;
    }
    //---------------------------------------------------------------------------------------------
    public static void LoseStrength(Unit defender, Stack defenderStack, float loss, bool checkDestroy)
    {
        // lose strength of unit
        int oldStrength = defender.Strength;
        // StrengthFloat is floored at 0, while DailyLosses and ScenarioData.AddStrengthLoss get
        // the full loss even past zero. Models of every unit in the stack are refreshed only when
        // Strength differs from its value before the loss. Destruction is checked here only when
        // checkDestroy is set; DoCombat passes false and checks in its final pass.
        defender.StrengthFloat -= loss;
        if (defender.StrengthFloat < 0)
        {
            defender.StrengthFloat = 0;
        }
        defender.DailyLosses += loss;

        ScenarioData.AddStrengthLoss(defender, loss);

        // change model if needed
        if (defender.Strength != oldStrength)
        {
            foreach (Unit unit in defenderStack.Units)
            {
                UnitModel.UpdateUnitModels(unit, defenderStack);
            }
        }

        // check units
        if (checkDestroy)
        {
            CheckDestroy(defenderStack);
        }
    }
    //---------------------------------------------------------------------------------------------
    private static void CheckDestroy(Stack stack)
    {
        // check for destruction
        for (int i = stack.Units.Count - 1; i >= 0; i--)
        {
            // Backwards so every unit is still visited if DestroySurrenderUnit removes one from
            // the list. A StrengthFloat of exactly 0 counts as destroyed.
            Unit unit = stack.Units[i];
            if (unit.StrengthFloat <= 0)
            {
                stack.DestroySurrenderUnit(unit, UnitState.Destroyed);
            }
        }
    }
    //---------------------------------------------------------------------------------------------
    public static void LoseMorale(Unit defender, Stack defenderStack, float moraleLoss, bool increaseSurrenderCounter, bool checkSurrender)
    {
        // Morale is floored at 0. Only routing units build SurrenderCounter, at 1.5 times the
        // morale loss in a general rout (cached in DoCombat_Reset) and 1 time otherwise, so a loss
        // of 2 adds 3 or 2.
        int oldMorale = Mathf.CeilToInt(defender.Morale);

        // lose morale
        defender.Morale = Mathf.Max(defender.Morale - moraleLoss, 0);

        // surrender counter
        if (increaseSurrenderCounter && defender.InRout)
        {
            defender.SurrenderCounter += (defenderStack.IsGeneralRout ? 1.5f : 1.0f) * moraleLoss;
        }

        // check
        if (checkSurrender)
        {
            CheckSurrender(defenderStack);
        }
    }
    //---------------------------------------------------------------------------------------------
    private static void CheckSurrender(Stack stack)
    {
        // Only stacks in rout are checked.
        if (!stack.InRout)
        {
            return;
        }

        for (int i = stack.Units.Count - 1; i >= 0; i--)
        {
            Unit unit = stack.Units[i];
            // A unit surrenders once its counter reaches twice MoraleMax, e.g. 20 for MoraleMax
            // 10. Its remaining strength is first removed through LoseStrength so the loss is
            // recorded, and then it is marked Surrendered.
            if (unit.SurrenderCounter >= 2 * unit.MoraleMax)
            {
                LoseStrength(unit, stack, unit.StrengthFloat, false);
                stack.DestroySurrenderUnit(unit, UnitState.Surrendered);
            }
        }
    }
    //---------------------------------------------------------------------------------------------
    private static bool IsSurrounded(Stack stack)
    {
        // Counts adjacent hexes holding at least one non-routing enemy stack; the break counts
        // each hex once. Returns true as soon as three such hexes are found, and null hex lists
        // count as empty.
        int enemies = 0;

        // count adjacent stacks
        for (int dir = 1; dir <= 6; dir++)
        {
            StackList stacks = GameGlobal.GetStacksInHex(Util.GetAdjacentHex(stack.HexCoord, dir));
            if (stacks != null)
            {
                foreach (Stack other in stacks)
                {
                    if (other.IsAxis != stack.IsAxis && !other.InRout)
                    {
                        enemies++;
                        break;
                    }
                }
            }
            if (enemies >= 3)
            {
                return true;
            }
        }
        return false;
    }
    //---------------------------------------------------------------------------------------------
    private static bool IsGeneralRout(Stack stack)
    {
        // Totals the units of routing friendly stacks in the stack's own hex, as returned when the
        // stack itself is passed, and in the six neighbours. Four or more routing units make a
        // general rout.
        int routingUnitsCount = 0;

        // count in-hex stacks
        StackList stacks = GameGlobal.GetStacksInHex(stack.HexCoord, stack);
        if (stacks != null)
        {
            foreach (Stack other in stacks)
            {
                if (other.IsAxis == stack.IsAxis && other.InRout)
                {
                    routingUnitsCount += other.UnitCount;
                }
            }
        }

        // count adjacent stacks
        for (int dir = 1; dir <= 6; dir++)
        {
            stacks = GameGlobal.GetStacksInHex(Util.GetAdjacentHex(stack.HexCoord, dir));
            if (stacks != null)
            {
                foreach (Stack other in stacks)
                {
                    if (other.IsAxis == stack.IsAxis && other.InRout)
                    {
                        routingUnitsCount += other.UnitCount;
                    }
                }
            }
        }

        // general rout
        if (routingUnitsCount >= 4)
        {
            return true;
        }

        return false;
    }
    //---------------------------------------------------------------------------------------------
    private static void RecalculateLuck(Stack stack)
    {
        // get new luck
        stack.Luck = GetRandomLuck(stack.IsAxis);

        // next luck recalc time
        stack.NextLuckRecalc = GameGlobal.GameTimeElapsed + UnityEngine.Random.Range(7200, 21600);
    }
    //---------------------------------------------------------------------------------------------
    public static int GetRandomLuck(bool isAxis)
    {
        // random luck
        int luck = UnityEngine.Random.Range((int)LuckType.VeryBad, (int)LuckType.VeryGood + 1);

        // The draw covers VeryBad to VeryGood inclusive, since the +1 offsets the exclusive upper
        // bound. An AI side facing a human then shifts by -1 on Easy and +1 on Hard. The clamp
        // folds the overflow back, so on Hard VeryGood gets twice the chance of any other value.
        if (ScenarioData.IsAIvsHuman(isAxis))
        {
            if (ScenarioData.AILevel == AILevelType.Easy)
            {
                luck--;
            }
            else if (ScenarioData.AILevel == AILevelType.Hard)
            {
                luck++;
            }
        }

        // clamp
        luck = Mathf.Clamp(luck, (int)LuckType.VeryBad, (int)LuckType.VeryGood);

        return luck;
    }
    //---------------------------------------------------------------------------------------------
    public static void EndDay()
    {
        // reset target every day
        foreach (Stack stack in ScenarioData.Stacks)
        {
            // Only Target is cleared at day end; DesignatedTarget is left as it is.
            stack.Target = null;
        }
    }
    //---------------------------------------------------------------------------------------------
    public static void UnlockAllGroups(string lockName = null)
    {
        // unlocks
        // this is called everytime a target is to be removed
        // and alerts the player when they are no longer locked.
        List<Group> locks = new(ScenarioData.Groups.Where(x => x.Locked != null && x.Locked != ""));
        // Clears the lock of groups whose Locked matches lockName, or of every locked group when
        // lockName is null. The locked groups are copied to a list before any Locked value
        // changes. Groups on the player's side with an HQ unit raise the unlock notice twice: once
        // queued as a multiplayer data message and once shown locally.
        foreach (Group group in locks)
        {
            if (lockName == null || group.Locked == lockName)
            {
                group.Locked = "";
                if (group.IsAxis == ScenarioData.IsPlayerAxis && group.HQUnit != null)
                {
                    GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AddNotification, 0, JsonUtility.ToJson(new Data_AddNotification(NotificationType.Unlock, true, true, "GROUP UNLOCKED: " + group.FullName, group.HQUnit.Hex)));
                    PanelNotification.AddNotification(NotificationType.Unlock, true, true, "GROUP UNLOCKED: " + group.FullName, group.HQUnit.Hex);
                }
            }
        }
    }
}
