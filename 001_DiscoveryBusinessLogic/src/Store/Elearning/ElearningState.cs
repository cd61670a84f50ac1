/*
 * Click-counter feature state; the private parameterless constructor gives an initial count of 10.
 */
using Fluxor;

namespace Discovery.BusinessLogic.Store.Elearning;

[FeatureState]
public class ElearningState {
    public int NbrClics { get; } = 10; 

    private ElearningState() { }

    public ElearningState(int nbrClics) {
        this.NbrClics = nbrClics;
    }
}
