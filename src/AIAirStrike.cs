/*
 * Records an air unit's strike against a target unit at a given launch time.
 */
using System;

public class AIAirStrike {

   public AirUnit StrikingAirUnit;
   public DateTime LaunchTime;
   public Unit TargetUnit;

   public AIAirStrike(AirUnit strikingAirUnit, DateTime launchTime, Unit targetUnit) {
      StrikingAirUnit = strikingAirUnit;
      LaunchTime = launchTime;
      TargetUnit = targetUnit;
   }

}
