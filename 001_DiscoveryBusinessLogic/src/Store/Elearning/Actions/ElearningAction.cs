/*
 * Actions for the click counter: ClicAddOne carries the current count, and
 * ClicAddOneUpdateByEffect carries an effect-computed replacement value.
 */
namespace Discovery.BusinessLogic.Store.Elearning.Actions;
public class ClicAddOne {
    public ClicAddOne(int nbrClics) {
        CurrentStateNbrClics = nbrClics;
    }

    public int CurrentStateNbrClics { get; set; }
}

public class ClicAddOneUpdateByEffect {
    public ClicAddOneUpdateByEffect(int nbrClicsByEffect) {
        this.NbrClicsByEffect = nbrClicsByEffect;
    }

    public int NbrClicsByEffect { get; set; }
}
