using Discovery.BusinessLogic.Store.Elearning.Actions;
using Fluxor;

namespace Discovery.BusinessLogic.Store.Elearning;
public static class ElearningReducer {

    /// <summary>
    /// With the other ClicAddOne reducer this adds 1 and 5; the effects then overwrite the count
    /// with the value carried by the action minus 10, e.g. 10 becomes 0.
    /// </summary>
    [ReducerMethod(typeof(ClicAddOne))]
    public static ElearningState ReduceClicAddOne(ElearningState state) => new ElearningState(state.NbrClics + 1);

    /// <summary>
    /// Met à jour la valeur du state courant avec le resultat de l'effet
    /// </summary>
    [ReducerMethod]
    public static ElearningState ReduceClicAddOneUpdateByEffectActionAction(ElearningState state, ClicAddOneUpdateByEffect action) => new ElearningState(action.NbrClicsByEffect);

    [ReducerMethod(typeof(ClicAddOne))]
    public static ElearningState ReduceClicAddOne2(ElearningState state) => new ElearningState(state.NbrClics + 5);
}
