// Stand-in for the framework's global features: which module features are switched on, read from configuration.
using Microsoft.Extensions.Configuration;

namespace Ixtetor.Vcp.GlobalFeatures;

public class GlobalFeatureManager
{
    public static GlobalFeatureManager Instance { get; } = new();

    public GlobalModuleFeatures Modules { get; } = new();

    public bool IsEnabled(string featureName) =>
        Modules.All.SelectMany(module => module.GetFeatures())
            .Any(feature => feature.FeatureName == featureName && feature.IsEnabled);

    /// <summary>
    /// Reads a section of the form "Module": { "FeatureName": true, ... }, replacing what was read before.
    /// </summary>
    public void Configure(IConfiguration section)
    {
        lock (Modules)
        {
            Modules.All = section.GetChildren()
                .Select(module => new GlobalModuleFeature(module.Key,
                    module.GetChildren().Select(f => new GlobalFeature(f.Key, f.Get<bool>())).ToList()))
                .ToList();
        }
    }
}

public class GlobalModuleFeatures
{
    internal IReadOnlyList<GlobalModuleFeature> All { get; set; } = [];

    public GlobalModuleFeature Get(string moduleName) =>
        All.FirstOrDefault(module => module.ModuleName == moduleName) ?? new GlobalModuleFeature(moduleName, []);
}

public class GlobalModuleFeature(string moduleName, IReadOnlyList<GlobalFeature> features)
{
    public string ModuleName { get; } = moduleName;

    public IReadOnlyList<GlobalFeature> GetFeatures() => features;
}

public record GlobalFeature(string FeatureName, bool IsEnabled);

public static class CmsKitGlobalModuleFeaturesExtensions
{
    public static GlobalModuleFeature CmsKit(this GlobalModuleFeatures modules) => modules.Get("CmsKit");
}
