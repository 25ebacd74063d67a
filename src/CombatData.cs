/*
 * Holds one combat's participants, luck and shift, attack, defence and firepower values, the
 * computed losses and morale loss, and the tooltip text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CombatData {
  public Unit Attacker;
  public Stack AttackerStack;

  public Unit Defender;
  public Stack DefenderStack;

  public AirUnit AirAttacker;

  public int Luck;

  public int CombatShift;

  public int Difference;

  public bool IsHard;

  public int AF;
  public int DF;
  public int FP;

  public float LossCoeff;

  public float Efficency;

  public float Loss;

  public float MoraleLoss;

  public string TooltipDiff;
  public string TooltipEff;
}
