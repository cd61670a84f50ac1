/*
 * Holds the current SaaS launcher state, returning SaasLauncherState.Empty until
 * SetSaasLauncherState supplies one.
 */
using Discovery.Client.States;

namespace Discovery.Client.SaasLauncher;

public class AppStore
{
    private SaasLauncherState? saasLauncherState;
    public SaasLauncherState SaasLauncherState => saasLauncherState ?? States.SaasLauncherState.Empty;

    public void SetSaasLauncherState(SaasLauncherState state)
    {
        saasLauncherState = state;
    }
}
