/*
 * Holds a global AI variable's initial state and its transitions, which the save constructor
 * converts from script form through AITransition.TransitionListFromScript.
 */
using System.Collections.Generic;

public class AIGlobalVariable
{
    public string InitialState;
    public List<AITransition> Transitions;

    public AIGlobalVariable() { }

    public AIGlobalVariable(AIGlobalVariableSave globalVariableSave)
    {
        InitialState = globalVariableSave.InitialState;
        Transitions = AITransition.TransitionListFromScript(globalVariableSave.Transitions);
    }
}
