/// <summary>
/// Holds one mission goal with separate global and per-run minimum and maximum goal amounts, a flag
/// limiting it to global scope, and a weight, all set together by the constructor.
/// </summary>
public struct MissionConstraint {
    public MissionGoal goal;
    public bool globalScopeOnly;
    public int minGlobalGoal;
    public int maxGlobalGoal;
    public int minRunGoal;
    public int maxRunGoal;
    public int weight;
    public MissionConstraint(MissionGoal goal, bool globalScopeOnly, int minGlobalGoal, int maxGlobalGoal, int minRunGoal, int maxRunGoal, int weight) {
        this.goal = goal;
        this.globalScopeOnly = globalScopeOnly;
        this.minGlobalGoal = minGlobalGoal;
        this.maxGlobalGoal = maxGlobalGoal;
        this.minRunGoal = minRunGoal;
        this.maxRunGoal = maxRunGoal;
        this.weight = weight;
    }
}
