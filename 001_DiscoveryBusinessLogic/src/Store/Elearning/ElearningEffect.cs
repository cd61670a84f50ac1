using Discovery.BusinessLogic.Store.Elearning.Actions;
using Fluxor;

namespace Discovery.BusinessLogic.Store.Elearning; 

internal class ElearningEffect {


    /// <summary>
    /// Fluxor runs an effect after the reducers for the same action, so the result dispatched here
    /// replaces the count they produced.
    /// </summary>
    [EffectMethod]
    public async Task HandleClicAddOne(ClicAddOne action, IDispatcher dispatcher) {
        // Peut faire des appels à des services ici si on veut les injecter dans l'action ou dans le constructeur
        // Ceci est une simulation pour avoir un effet
        int result = action.CurrentStateNbrClics - 10;

        // ici on envoi une autre action pour mettre à jour le resultat de l'effet
        dispatcher.Dispatch(new ClicAddOneUpdateByEffect(result));
    }


    /// <summary>
    /// Both effects handle ClicAddOne and dispatch the same update, so each click sends two
    /// ClicAddOneUpdateByEffect actions.
    /// </summary>
    [EffectMethod]
    public async Task HandleClicAddOne2(ClicAddOne action, IDispatcher dispatcher) {
        // Peut faire des appels à des services ici si on veut les injecter dans l'action ou dans le constructeur
        // Ceci est une simulation pour avoir un effet
        int result = action.CurrentStateNbrClics - 10;

        // ici on envoi une autre action pour mettre à jour le resultat de l'effet
        dispatcher.Dispatch(new ClicAddOneUpdateByEffect(result));
    }


}
