namespace Discovery.Client.Components.Inputs;

/// <summary>
/// Resource names of the input localizers (IStringLocalizer&lt;T&gt;); they hold no members.
/// </summary>
public class DiscoveryInput { }

public class DiscoveryInputPasswordLoc { }

public class Password { }
