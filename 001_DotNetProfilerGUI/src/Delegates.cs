// The profiler's own event handler types stand under these names in ProfilerEngine and MainFrm.
global using HandleNewMethodPercentType = System.EventHandler<ClrProfilerManager.Kernel.NewMethodPercentEventArgs>;
global using HandleProfiledAppTerminationType = System.EventHandler<ClrProfilerManager.Kernel.ProfiledAppTerminationEventArgs>;

using ClrProfilerManager.Kernel;

namespace DotNetProfilerGUI
{
    /// <summary>
    /// A ProfilerEngine action run by MainFrm.ExecuteEngine, which reports its success.
    /// </summary>
    internal delegate void EngineActionType();

    internal delegate void BuildNewMethodPercentType(ProfilerManager profilerManager, NewMethodPercentEventArgs e);

    internal delegate void BuildTreeType();
}
