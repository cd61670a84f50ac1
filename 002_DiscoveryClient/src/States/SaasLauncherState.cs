/*
 * Immutable state holding a non-negative count and a collection of folder models. Empty gives a
 * count of zero and no folders.
 */
using System;
using System.Collections.Generic;
using Discovery.BusinessLogic.Models;

namespace Discovery.Client.States;

public class SaasLauncherState
{
    public int CurrentCount { get; }
    
    public IReadOnlyCollection<SaasFolderModel> Folders { get; }
    
    public static SaasLauncherState Empty => new SaasLauncherState(0, Array.Empty<SaasFolderModel>());
    
    public SaasLauncherState(int currentCount, IReadOnlyCollection<SaasFolderModel> folders)
    {
        // Only negative counts are rejected; folders is stored as given, without a null check.
        if (currentCount < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(currentCount));
        }

        CurrentCount = currentCount;
        Folders = folders;
    }
}
