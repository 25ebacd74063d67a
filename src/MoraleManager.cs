using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class MoraleManager
{
    const float ROUT_THRESHOLD = 10f;
    /// <summary>
    /// These rates are per game-second. 20 / 8 / 3600 comes to about 0.000694 morale per second
    /// while moving.
    /// </summary>
    static float MoraleDefaultMovementLoss = 20f / 8f / 3600f; // Per unit, reduces morale by 20 every 8 hours while moving
    static float MoraleDefaultCombatLoss = 20 / 2f / 3600f; // Per unit, reduces morale by 20 every 2 hours during combat

    /// <summary>Morale is lost while moving or in combat and recovers while resting out of combat.</summary>
    public static void UpdateMoraleDay(float gameTimeDelta)
    {
        // Loops run backwards so LoseMorale can remove stacks or units without skipping any
        // entries.
        for (int i = ScenarioData.Stacks.Count - 1; i >= 0; i--)
        {
            Stack stack = ScenarioData.Stacks[i];

            for (int j = stack.Units.Count - 1; j >= 0; j--)
            {
                Unit unit = stack.Units[j];

                // A unit in formation loses movement morale even when it is not moving. Units at
                // or below ROUT_THRESHOLD lose no movement morale unless they are in formation.
                if ((unit.Morale > ROUT_THRESHOLD && stack.MovePath.Count > 0) || AIFormation.InFormation(stack))
                {
                    CombatManager.LoseMorale(unit, stack, gameTimeDelta * MoraleDefaultMovementLoss, false, false);
                }
                if (stack.InCombat)
                {
                    CombatManager.LoseMorale(unit, stack, gameTimeDelta * MoraleDefaultCombatLoss, true, true);
                }

                // Recovery only happens when a stack is neither moving nor in combat. The rate is
                // 2 morale per hour scaled by MoraleMax/100, so an Elite unit gets 3 per hour.
                if (stack.MovePath.Count == 0 && !stack.InCombat)
                {
                    RecoverMorale(unit, gameTimeDelta * GetMoraleRecovery(unit));
                }
            }
        }
    }

    /// <summary>Restores morale for every unit and unrouts stacks where possible.</summary>
    public static void EndDay(float gameTimeDelta)
    {
        foreach (Stack stack in ScenarioData.Stacks)
        {
            foreach (Unit unit in stack.Units)
            {
                // End-of-day recovery runs at twice the resting rate and is still capped at
                // MoraleMax.
                RecoverMorale(unit, 2f * gameTimeDelta * GetMoraleRecovery(unit));
            }

            // Unrouting is tried once per stack, after all of its units have recovered.
            AITacManager.UnroutStack(stack);
        }
    }

    // Private

    static void RecoverMorale(Unit unit, float increase)
    {
        unit.Morale = Mathf.Min(unit.Morale + increase, unit.MoraleMax);
    }
    private static float GetMoraleRecovery(Unit unit)
    {
        return 2f / 3600f * (unit.MoraleMax / 100f);
    }
}
