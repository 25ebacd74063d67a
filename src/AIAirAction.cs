/*
 * Holds an air action string and six trigger lists taken from a strike save record; the lists are
 * assigned by reference, so they are shared with the save.
 */
using System.Collections.Generic;

public class AIAirAction {

   public string Action;
   public List<string> Trigger;
   public List<string> Trigger2;
   public List<string> Trigger3;
   public List<string> Trigger4;
   public List<string> Trigger5;
   public List<string> Trigger6;

   public AIAirAction(AIStrikeSave strikeSave) {
      Action = strikeSave.Action;
      Trigger = strikeSave.Trigger;
      Trigger2 = strikeSave.Trigger2;
      Trigger3 = strikeSave.Trigger3;
      Trigger4 = strikeSave.Trigger4;
      Trigger5 = strikeSave.Trigger5;
      Trigger6 = strikeSave.Trigger6;
   }

}
